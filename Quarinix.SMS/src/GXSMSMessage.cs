namespace Quarinix.SMS
{
    public sealed partial class GXSMSMessage : System.IDisposable, Quarinix.Common.IGXComponentHost
    {
        private unsafe at* m_base;
        [System.ComponentModel.Description("Retrieves a reference to the underlying ActiveX control.")]
        internal unsafe object GetOcx()
        {
            object e = Module1.afr((IUnknown*)GetBase());
            return e;
        }
        object Quarinix.Common.IGXComponentHost.GetOcx()
        {
            return this.GetOcx();
        }
        private void Destroy()
        {
            aod();
        }
        protected void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool e)
        {
            // Both branches end in aod(), so the native resources are released whether the caller
            // passes true or false.
            if (e)
            {
                Destroy();
            }
            else
            {
                aod();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // Runs after teardown, so the garbage collector skips finalizing an object already
            // released.
            System.GC.SuppressFinalize(this);
        }
    }
}
