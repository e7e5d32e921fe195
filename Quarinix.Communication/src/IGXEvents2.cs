using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml.Serialization;
using Quarinix.Common;

namespace Quarinix.Communication.Internal
{
    /// <summary>
    /// Receives all communication media notifications, such as data reception and connection state changes. 
    /// This is a source interface, you provide the implementation of the interface and the media object 
    /// calls this interface when events happen relevant to its transport method and state.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    [Guid("3A204D99-6402-4231-A24E-58107CAC6FB8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IGXEvents2
    {
        /// <summary>
        /// Called if client is using packet media and data is received.
        /// </summary>
        /// <param name="data">Received data</param>
        /// <param name="isPacket">Is IGXPacket returned</param>
        /// <param name="senderInfo">Extra information on data sender, like IP-EndPoint etc. 
        /// If systems sender information is not available, thisparameter is an empty string.</param>
        /// <remarks>
        /// Returns received data and remote/sender info.
        /// </remarks>
        /// <remarks>
        /// Called when data or packet is received.
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnReceived([In, MarshalAs(UnmanagedType.Struct)] ref object data, [In] bool isPacket, [In, MarshalAs(UnmanagedType.BStr)] string senderInfo);

        /// <summary>
        /// Called if error occurs on receiving data.
        /// </summary>
        /// <param name="error"></param>
        /// <remarks>
        /// Returns error information.
        /// </remarks>
        /// <remarks>
        /// Called when there is an error.
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnError([In, MarshalAs(UnmanagedType.BStr)] string error);

        /// <summary>
        /// Called when media status is changed. 
        /// </summary>   
        /// <remarks>
        /// Called if media state is changed.
        /// </remarks>
        /// <param name="state">Updated media state.</param>
        /// <param name="succeeded">Indicating whether state changing succeeds or not. Application can also use this flag to indicate whether it 
        /// accepts notification or not. This feature is added to support VLAN intercept functionality.</param>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMediaStateChange([In] MediaState state, [In, Out] ref bool succeeded);

        /// <summary>
        /// A new client is connected to the media.
        /// </summary>
        /// <param name="mediaType"></param>
        /// <param name="info">A connection information provided by media.</param>
        /// <remarks>
        /// Called when client is connected to server.
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnClientConnected([In] MediaType mediaType, [In, MarshalAs(UnmanagedType.Struct)] object info);

        /// <summary>
        /// A client has disconnected from the media.
        /// </summary>
        /// <param name="mediaType"></param>
        /// <param name="info">Disconnected client information.</param>
        /// <remarks>
        /// Called when Client is disconnected.
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnClientDisconnected([In] MediaType mediaType, [In, MarshalAs(UnmanagedType.Struct)] object info);

        /// <summary>
        /// Quarinix media calls this event to give chance to owner to accept 
        /// the connection before connection is actually accepted.
        /// </summary>
        /// <param name="mediaType"></param>
        /// <param name="info">Remote client information.</param>
        /// <param name="accept">Is the connection accepted. 
        /// If accept is false, data connection to the client is closed if media type is UDP or TCP/IP.</param>
        /// <remarks>
        /// Called when client is accepted to the server.
        /// When client (for example modem) is connected to the server, server decides if connection is accepted.
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnAcceptClient([In] MediaType mediaType, [In, MarshalAs(UnmanagedType.Struct)] object info, [Out] out bool accept);

        /// <summary>
        /// If API object state is changed. 
        /// </summary>
        /// <param name="sender">IGXSynchronousSetting object.</param>
        /// <param name="isDirty">Is object dirty.</param>
        /// <remarks>
        /// Called when client object is in dirty state.
        /// </remarks>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnDirty([In, MarshalAs(UnmanagedType.IDispatch)] object sender, [In] bool isDirty);
    }
}
