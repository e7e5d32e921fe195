using System;
using System.Runtime.InteropServices;
using Quarinix.Stubs;

namespace Quarinix.SMS
{
    /// <summary>
    /// The native COM object of the hosted control, as the wrapper holds it.
    /// </summary>
    internal struct NativeControl
    {
        public IntPtr lpVtbl;
    }

    /// <summary>
    /// The COM IUnknown.
    /// </summary>
    internal struct IUnknown
    {
        public IntPtr lpVtbl;
    }

    internal static class Module1
    {
        /// <summary>
        /// The managed object of a COM IUnknown.
        /// </summary>
        internal static unsafe object ObjectForIUnknown(IUnknown* unknown)
        {
            return Marshal.GetObjectForIUnknown((IntPtr)unknown);
        }
    }

    /// <summary>
    /// Construction and release of the hosted SMS control.
    /// </summary>
    public sealed partial class GXSMSMessage
    {
        public unsafe GXSMSMessage()
        {
            m_base = (NativeControl*)Marshal.GetIUnknownForObject(new SMSControl());
        }

        ~GXSMSMessage()
        {
            Dispose(false);
        }

        private unsafe NativeControl* GetBase()
        {
            if (m_base == null)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            return m_base;
        }

        /// <summary>
        /// Releases the control once.
        /// </summary>
        private unsafe void Release()
        {
            if (m_base != null)
            {
                Marshal.Release((IntPtr)m_base);
                m_base = null;
            }
        }
    }
}
