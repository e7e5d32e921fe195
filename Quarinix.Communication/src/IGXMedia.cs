using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Quarinix.Communication.Internal
{
    /// <summary>
    /// Media objects are objects that communicate with the meters.
    /// </summary>
    /// <remarks>
    /// Media is used to communicate whit the meters.
    /// There are several media objects available. 
    /// Example media objects are serial, IP, Bluetooth and IrDA.
    /// </remarks>
    [ComImport]
    [Guid("5E11FE90-C430-11D4-8EFB-00A024AB1498")]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    internal interface IGXMedia
    {
        /// <summary>
        /// Close media. All listeners that are registered to the OnReceived -event are removed. 
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void Close();

        /// <summary>
        /// Copy media content to the target.
        /// </summary>
        /// <param name="target"></param>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void Copy([In, MarshalAs(UnmanagedType.IUnknown)] object target);

        /// <summary>
        /// Is media open.
        /// </summary>
        [DispId(3)]
        bool IsOpen
        {
            // Accessor attributes are repeated on the getter because COM dispatch binds to the
            // accessor method; the DispId must match the property's DispId or late-bound callers
            // reach a different member.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(3)]
            get;
        }

        /// <summary>
        /// Load media settings from the windows registry.
        /// </summary>
        /// <param name="regPath">Windows registry path to read settings from.</param>
        /// <param name="localMachine">Load media settings from local machine.</param>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        void LoadSettings([In, MarshalAs(UnmanagedType.BStr)] string regPath, [In] bool localMachine);

        /// <summary>
        /// Unique media name.
        /// </summary>
        [DispId(5)]
        string Name
        {
            // The name comes back as a BSTR, which the marshaller frees after copying it into a
            // managed string, so the caller owns no native memory.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Open media. After media is opened, all listeners, that are registered to the 
        /// OnReceived -event, are listening received data. 
        /// Opening media, notifies not only client listeners, but also server listeners.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        void OpenMedia();

        /// <summary>
        /// Show media properties dialog.
        /// </summary>
        /// <param name="ParentWindow">Parent window handle. Set to null to get the desktop window handle</param>
        /// <returns>True if user pressed OK. False if user pressed cancel.</returns>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        bool Properties([In] IntPtr ParentWindow);

        /// <summary>
        /// Save media settings to the windows registry.
        /// </summary>
        /// <param name="regPath">Windows registry path to save setting to.</param>
        /// <param name="localMachine">Save media settings to local machine.</param>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        void SaveSettings([In, MarshalAs(UnmanagedType.BStr)] string regPath, [In] bool localMachine);

        /// <summary>
        /// Send data using media. 
        /// </summary>
        /// <param name="data">The message. The type can either be string or an array of bytes.</param>
        /// <param name="receiver">Receiver info (IP, phone number etc). Refer to Quarinix Programmers Guide or the specific implementation of ISerializable object for more information.</param>       
        /// <remarks>
        /// <seealso cref="Close"/>
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        void Send([In, Out, MarshalAs(UnmanagedType.Struct)] ref object data, [In, MarshalAs(UnmanagedType.BStr)] string receiver);

        /// <summary>
        /// Media type as string.
        /// </summary>
        [DispId(10)]
        string MediaTypeAsString
        {
            // Marshalled as BSTR like Name; the text is for display, and code that branches on
            // media kind should read a numeric type instead.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Compares an System.Object with the value of the current Quarinix.Plugin.Media object.
        /// </summary>
        /// <param name="Item"></param>
        /// <returns>true if the Object is equal to the value of this instance; otherwise, false.</returns>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        bool Equals([In, MarshalAs(UnmanagedType.IUnknown)] object Item);
    }

    /// <summary>
    /// Values are not contiguous and several are powers of two, so casting an arbitrary integer can
    /// yield a name-less value; keep these numbers fixed because the native side and the event
    /// callbacks pass them as plain 32-bit integers.
    /// </summary>
    internal enum MediaType : int
    {
        /// <summary>
        /// None media.
        /// </summary>
        None = 0,
        /// <summary>
        /// Serial port.
        /// </summary>
        Serial = 1,
        /// <summary>
        /// Ethernet TCP, UDP or Multicast.
        /// </summary>
        Net = 2,
        /// <summary>
        /// Simple Network Management Protocol.
        /// </summary>
        Snmp = 17,
        /// <summary>
        /// Short message service.
        /// </summary>
        Sms = 34,
        /// <summary>
        /// General Packet Radio Service.
        /// </summary>
        Gprs = 49,
        /// <summary>
        /// Telecommunication Terminal Equipment.
        /// </summary>
        Terminal = 66,
        /// <summary>
        /// Dial Up access via a modem.
        /// </summary>
        Dialup = 81,
        /// <summary>
        /// Universal Serial Bus.
        /// </summary>
        Usb = 96,
        /// <summary>
        /// CAN bus.
        /// </summary>
        Canopen = 128,
        /// <summary>
        /// File.
        /// </summary>
        File = 256,
        /// <summary>
        /// Ping.
        /// </summary>
        Ping = 512,
        /// <summary>
        /// FTP.
        /// </summary>
        Ftp = 1024,
        /// <summary>
        /// E-mail.
        /// </summary>
        Email = 2048
    };    
}
