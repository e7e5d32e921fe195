/*
 * Holds a pointer to a native control and exposes it as a managed object through GetOcx, both
 * directly and through the component-host interface, while disposal routes cleanup through Destroy
 * or Release.
 */
namespace Quarinix.SMS
{
    public sealed partial class GXSMSMessage : System.IDisposable, Quarinix.Common.IGXComponentHost
    {
        private unsafe NativeControl* m_base;
        [System.ComponentModel.Description("Retrieves a reference to the underlying ActiveX control.")]
        internal unsafe object GetOcx()
        {
            return Module1.ObjectForIUnknown((IUnknown*)GetBase());
        }
        /// <summary>
        /// Explicit implementation forwarding to the internal GetOcx, so code outside the assembly
        /// reaches the control only through the interface.
        /// </summary>
        object Quarinix.Common.IGXComponentHost.GetOcx()
        {
            return this.GetOcx();
        }
        private void Destroy()
        {
            Release();
        }
        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both branches end in Release(), so the native resources are released whether the caller
            // passes true or false.
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Tells the garbage collector not to finalize this object, since cleanup has already
            // run.
            System.GC.SuppressFinalize(this);
        }
    }
}
