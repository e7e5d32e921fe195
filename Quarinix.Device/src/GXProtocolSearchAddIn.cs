using System;
using System.Windows.Forms;

namespace Quarinix.Device
{
    /// <summary>
    /// Searches the devices of a protocol: the search dialog shows its settings form, and then
    /// runs the search on a thread of its own.
    /// </summary>
    public abstract class GXProtocolSearchAddIn
    {
        /// <summary>
        /// The form whose controls ask the settings of the search.
        /// </summary>
        public abstract Form GetWizardForm();

        /// <summary>
        /// The progress bar that the search moves. It belongs to the thread of the dialog.
        /// </summary>
        public abstract void SetProgressBar(ProgressBar progressBar);

        /// <summary>
        /// Checks the settings before the search starts.
        /// </summary>
        public abstract bool OkToContinue();

        /// <summary>
        /// Adds the devices that are found to the group. Runs on the thread of the search.
        /// </summary>
        /// <returns>True if the search succeeded.</returns>
        public abstract bool FindDevices(GXDeviceGroup target);
    }
}
