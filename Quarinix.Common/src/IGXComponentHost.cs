namespace Quarinix.Common
{
    /// <summary>
    /// A wrapper that hosts an ActiveX control.
    /// </summary>
    public interface IGXComponentHost
    {
        /// <summary>
        /// The hosted control.
        /// </summary>
        object GetOcx();
    }
}
