using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace Quarinix.Communication.Internal
{
    /// <summary>
    /// Media objects are objects that communicate with the meters.
    /// </summary>
    /// <remarks>
    /// Media is used to communicate whit the meters.
    /// There are several media objects available. 
    /// Example media objects are serial, Net, and .
    /// </remarks>
    [ComImport]
    [Guid("63D204E2-0626-46FA-9DDD-3FED5CA41F14")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IGXMedia2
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
            // The DispId on the getter must stay equal to the property DispId of 3, which matches
            // the slot used by IGXMedia, so callers of either interface reach the same member.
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
            // DispIds 1 to 11 repeat IGXMedia exactly; reordering or renumbering them breaks
            // late-bound callers that were written against the older interface.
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
            // Returned as BSTR; DispId 10 must stay aligned with the same member in IGXMedia.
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

        /// <summary>
        /// Media implementation specific settings as XML.
        /// </summary>
        /// <remarks>
        /// Returns media implementation specific settings.
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetSettings();

        /// <summary>
        /// Media implementation specific settings as XML.
        /// </summary>
        /// <remarks>
        /// Sets media implementation specific settings.
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        void SetSettings([In, MarshalAs(UnmanagedType.BStr)] string value);

        /// <summary>
        /// Media device ID.
        /// </summary>
        /// <remarks>
        /// Returns the media device ID.
        /// </remarks>
        /// <seealso cref="UseDeviceID"/>
        [DispId(14)]
        String DeviceID
        {
            // Both accessors carry DispId 14 so the dispatch property get and put share one id, as
            // IDispatch requires for a read-write property.
            [DispId(14)]
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // The setter takes a managed string that is marshalled as a BSTR by default; the value
            // matters only when UseDeviceID reports true.
            [DispId(14)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// Is device ID used.
        /// </summary>
        /// <seealso cref="DeviceID"/>
        /// <remarks>
        /// Returns is device ID used on media. Many media objects, like
        /// modems and USB devices is accessed using device ID. 
        /// </remarks>
        [DispId(15)]
        bool UseDeviceID
        {
            // Read-only here, so whether a device ID applies is decided by the media object, not
            // by the caller.
            [DispId(15)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Media locale ID.
        /// </summary>
        /// <remarks>
        /// Media may have locale ID that is used to on media specific strings, for example temporary file names.
        /// </remarks>
        [DispId(16)]
        Int32 LocaleIdentifier
        {
            // The locale is a 32-bit integer; valid values are the ones
            // GetAvailableLocaleIdentifiers returns.
            [DispId(16)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // The setter is flagged hidden and non-browsable, so type-library browsers do not list
            // it, but it can still be called through this interface.
            [DispId(16)]
            [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
            set;
        }

        /// <summary>
        /// Available Locale Identifiers.
        /// </summary>
        /// <remarks>
        /// Available Locale Identifiers as string array.
        /// <seealso cref="LocaleIdentifier"/>
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(17)]
        Object GetAvailableLocaleIdentifiers();

        /// <summary>
        /// Send data to the meter synchronously.
        /// </summary>
        /// <param name="data">Data to send.</param>
        /// <param name="dataType">Sent data type.</param>
        /// <param name="receiver">Receiver info (IP, phone number etc). See Quarinix Programmers Guide or the specific implementation of IGXSynchronousMedia object for more information.</param>       
        /// <param name="replyTerminator">Terminator, that indicates that all reply data is received (<seealso cref="Quarinix.Plugin.ReplyTerminator">Terminator</seealso>). For example string "\r\n" is used to tell that all GX model data is received. This parameter can be null, if the end of the reply message can be found from the received data. The type can either be string, byte or array of bytes.</param>       
        /// <param name="replyByteCnt">Expected reply byte count to wait (<seealso cref="Quarinix.Plugin.ReplyTerminator"/>, <seealso cref="Quarinix.Plugin.ReplyChars"/>). This parameter can be used to wait reply if end of the message can't be found. This is faster way to found the end of the reply message than 'replyTerminator'. Set this value zero if you want to use replyTerminator.</param>
        /// <param name="waitTime">Maximum wait time for the reply in milliseconds (ms) (<seealso cref="Quarinix.Plugin.WaitTime"/>). This parameter tells how long SendSync and ReceiveSync functions are waited to get the end of the reply message. If time is exceeded (no reply received) TimeoutException is thrown.</param>
        /// <param name="copyAllData">
        /// Copy data even if one or more conditions are met. 
        /// For example: if ReplyTerminator or ReplyChars is given, not all data ending to terminator or the count of reply chars is copied to the reply.
        /// This parameter tells, will all the received data copied to the 'replyData', if one or more condinditions are met.</param>
        /// <param name="replyDataType">Data type of reply data.</param>
        /// <param name="replyData">Reply data.</param>
        /// <returns>True, if all reply data is received. Returns second parameter 'replyData, the count of reply bytes is “replyByteCnt”.</returns>
        /// <remarks>This function waits reply from the meter. 'waitTime' private variable indicates how long function is wait reply from the meter. 'replyTerminator', 'replyByteCnt', 'waitTime', and 'copyAllData' parameters can be used to tell that the message is received.</remarks>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(18)]
        Boolean SendSync([In, MarshalAs(UnmanagedType.Struct)] Object data, [In] VariantType dataType, [In, MarshalAs(UnmanagedType.Struct)] Object receiver, [In, MarshalAs(UnmanagedType.Struct)] Object replyTerminator, [In] Int32 replyByteCnt, [In] Int32 waitTime, [In] Boolean copyAllData, [In] VariantType replyDataType, [MarshalAs(UnmanagedType.Struct)] out Object replyData);
        
        /// <summary>
        /// Get reply data size.
        /// </summary>
        /// <remarks>
        /// Returns reply data size. Using this property user can wait reply from the meter. 
        /// <example>
        /// <code>
        ///        while (client.BytesReceived == 0)
        ///        {
        ///            System.Threading.Thread.Sleep(10);
        ///        } 
        /// </code>
        /// </example>
        /// </remarks>
        /// <seealso cref="ResetByteCounters"/>
        [DispId(19)]
        Int32 ReplyDataSize
        {
            // The getter is hidden from browsers; the count reflects data not yet fetched by
            // GetReplyData, so polling it while zero, as the example shows, is the wait loop that
            // pairs with ResetByteCounters.
            [DispId(19)]
            [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
            get;
        }

        /// <summary>
        /// Returns data that is received earlier but is not handled yet.
        /// </summary>
        /// <param name="ReplyDataType">Receiver data type.</param>
        /// <returns>Received data.</returns>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        [return: MarshalAs(UnmanagedType.Struct)]
        Object GetReplyData([In] VariantType ReplyDataType);

        /// <summary>
        /// This function can be used to wait more data if end of packet is not found.
        /// </summary>
        /// <param name="replyTerminator">Terminator, that indicates that all reply data is received (<seealso cref="Quarinix.Plugin.ReplyTerminator">Terminator</seealso>).  This parameter can be null, if the end of the reply message can be found from the received data. The type can either be string, byte or array of bytes.</param>       
        /// <param name="replyByteCnt">expected reply byte count to wait (<seealso cref="Quarinix.Plugin.ReplyTerminator"/>, <seealso cref="Quarinix.Plugin.ReplyChars"/>). This parameter can be used to wait reply if end of the message can't be found. This is faster way to found the end of the reply message than 'replyTerminator'. Set this value zero if you want to use replyTerminator.</param> 
        /// <param name="waitTime">Maximum wait time for the reply in milliseconds (<seealso cref="Quarinix.Plugin.WaitTime"/>). This parameter tells how long SendSync and ReceiveSync functions are waited to get the end of the reply message.</param>
        /// <param name="copyAllData">
        /// Copy data even if one or more conditions are met. 
        /// For example: if ReplyTerminator or ReplyChars is given, not all data ending to terminator or the count of reply chars is copied to the reply. 
        /// This parameter tells, will all the received data copied to the 'replyData', if one or more condinditions are met.</param>
        /// <param name="type">Data type of reply data.</param>
        /// <param name="data">Reply data that is read earlier.</param>
        /// <returns>True, if all reply data is received.</returns>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(21)]
        Boolean WaitMoreReplyData([In, MarshalAs(UnmanagedType.Struct)] Object replyTerminator, [In] Int32 replyByteCnt, [In] Int32 waitTime, [In] Boolean copyAllData, [In] VariantType type, [In, Out, MarshalAs(UnmanagedType.Struct)] ref Object data);

        /// <summary>
        /// Has send / receive data completed.
        /// </summary>
        [DispId(22)]
        Boolean SendSyncComplete
        {
            // Both accessors share DispId 22; the setter lets the caller mark a synchronous
            // exchange as finished or restart it.
            [DispId(22)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // Writing this flag from the caller changes the state that SendSync and
            // WaitMoreReplyData report, so set it only between exchanges.
            [DispId(22)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// Bytes sent. 
        /// </summary>
        /// <remarks>
        /// get byteSent. This is protected because it is possible that interface does support 
        /// multiple services (for example FTP, HTTP, EMAIL) and it is
        /// wanted that all services uses the same interface.
        /// Because the interface does not know what kind of data is send
        /// it can't increment the bytes send. Because of this reason we are use this functionality.
        /// </remarks>
        [DispId(23)]
        UInt64 BytesSent
        {
            // The counter is a 64-bit unsigned value, so it does not wrap within any realistic
            // session, and it drops back only through ResetByteCounters.
            [DispId(23)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Bytes received.
        /// </summary>
        /// <remarks>
        /// This is protected because it is possible that interface does support 
        /// multiple services (for example FTP, HTTP, EMAIL) and it is
        /// wanted that all services uses the same interface.
        /// Because the interface does not know what kind of data is receivedbytes received. 
        /// it can't increment the received send. Because of this reason we are use this functionality.
        /// </remarks>
        [DispId(24)]
        UInt64 BytesReceived
        {
            // This getter is hidden and non-browsable, unlike BytesSent, but it is still reachable
            // through this interface. It counts the same way as BytesSent.
            [DispId(24)]
            [MethodImpl(MethodImplOptions.InternalCall), TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
            get;
        }

        /// <summary>
        /// Reset byte counters.
        /// </summary>
        /// <seealso cref="BytesSent"/>
        /// <seealso cref="BytesReceived"/>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(25)]
        void ResetByteCounters();

        /// <summary>
        /// Owner object.
        /// </summary>
        /// <remarks>
        /// Object that is using media.
        /// </remarks>
        [DispId(26)]
        Object Owner
        {
            // The owner is marshalled as a raw IUnknown, so any COM object can be returned; cast
            // it to the expected interface before using it.
            [DispId(26)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get;
            // The setter marshals the owner as a raw IUnknown too, as the getter returns it.
            [DispId(26)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.IUnknown)]
            set;
        }

        /// <summary>
        /// Is media sharable. Sharable media's Send and SendSync are syncronous. 
        /// </summary>
        /// <remarks>
        /// Is object shared. If this is TRUE owner is not allowed to send data by calling Send/SendSync.
        /// If shared is not possible this interface can be ignored.
        /// </remarks>
        [DispId(27)]
        Boolean IsShareable
        {
            // When this returns true the owner must not call Send or SendSync, so callers should
            // check it before sending on shared media.
            [DispId(27)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Validate media connection.
        /// </summary>
        /// <remarks>
        ///  Returns new object that contains new media settings (if any).
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(28)]
        Object Validate();

        /// <summary>
        /// The data will send and receive.
        /// </summary>
        /// <remarks>
        /// If this is false user can open media, but it will not use serial port pins.
        /// This ensures that multiple users can share the same serial port.
        /// OperationMode is send and receive, all, by default.
        /// </remarks>
        [DispId(29)]
        Int32 OperationMode
        {
            // The mode is a plain integer; valid values are limited to the ones reported by
            // AvailableOperationModes.
            [DispId(29)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // Setting a mode that reads and writes nothing lets the media be opened without
            // claiming the serial port pins, so several users can share one port.
            [DispId(29)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
        
        /// <summary>
        /// Media type.
        /// </summary>
        [DispId(30)]
        Int32 MediaType
        {
            // The value is a raw 32-bit integer that matches the values of the MediaType enum;
            // cast it to that enum to compare against named media kinds.
            [DispId(30)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// Return the window handle that is used to receive events.
        /// ProcessMessage method is used to check the window events and then the events are parsed and sent to correct media.
        /// ProcessMessage is exists only for remote communication.
        /// </summary>
        /// <param name="Parent">Handle to the parent window, that the window is going to premanently belong to or null.</param>
        /// <param name="Interval">If ProcessMessages method is never called the window messages are not received. 
        /// Using this parameters it is possible to tell the window to check the messages in specific intervals using timer.</param>
        /// <remarks>
        /// Get media parameters dialog window.
        /// </remarks>
        [DispId(1610809368)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        IntPtr GetInfoWindow([In] IntPtr Parent, [In] Int32 Interval);


        /// <summary>
        /// Dirty tells if media configuration is changed and needs to save.
        /// </summary>
        [DispId(31)]
        Boolean Dirty
        {
            // Both accessors use DispId 31; a change to this flag is what the OnDirty event
            // reports to listeners.
            [DispId(31)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // Set it to false after saving settings, or the configuration keeps reporting that
            // unsaved changes exist.
            [DispId(31)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// Is media used as server.
        /// </summary>
        /// <remarks>
        /// Media server reseives messages as a connectionless server and sends answer using receiver information.
        /// Media server can also accept clients. If IGXBaseMedia.AcceptClients is set to true, the media server listens
        /// are listening clients and answers to client request.
        /// </remarks>
        [DispId(32)]
        Boolean IsServer
        {
            // The value is read-only, so whether the media acts as a server is decided by the
            // media object itself.
            [DispId(32)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
        
        /// <summary>
        /// OperationModes that are available.
        /// </summary>
        [DispId(33)]
        Int32 AvailableOperationModes
        {
            // The value holds the set of operation modes the media accepts, and OperationMode
            // should be given only values from that set.
            [DispId(33)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Media message terminator character(s)
        /// </summary>
        [DispId(34)]
        Object EOP
        {
            // The terminator is passed as a variant, so it may hold a string, a byte or a byte
            // array, the same forms accepted as a reply terminator.
            [DispId(34)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // The new terminator changes how the end of a message is found for later receives, so
            // set it before sending or waiting on a reply.
            [DispId(34)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        /// <summary>
        /// Is control visible in send, settings, properties or media info description form. 
        /// Each OR bit tells what interface item to show.
        /// </summary>
        [DispId(35)]
        Int32 VisibleControls
        {
            // The value is a bit set in which each set bit shows one interface item; combine items
            // with a bitwise OR.
            [DispId(35)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            // Writing the value replaces the whole mask, so read it first and OR in any new bits
            // to keep the items already shown.
            [DispId(35)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }
}
