using System.Windows.Forms;

namespace Quarinix.Device.Editor
{
    /// <summary>
    /// Kind of the property pages that an add-in is asked for.
    /// </summary>
    public enum GXPropertyPageType
    {
        OtherPage
    }

    /// <summary>
    /// Implemented by a class of a protocol add-in that gives extra pages to the import wizard.
    /// </summary>
    public interface IGXPropertyPages
    {
        Form[] GetPages(string protocolName, GXPropertyPageType type, GXDevice device);
    }

    /// <summary>
    /// Implemented by a page that IGXPropertyPages gives.
    /// </summary>
    public interface IGXPropertyPage
    {
        /// <summary>
        /// The device that the page edits, given when the page is shown.
        /// </summary>
        void SetDevice(GXDevice device);

        /// <summary>
        /// Called when the page is left with Next.
        /// </summary>
        void OnApply();
    }
}
