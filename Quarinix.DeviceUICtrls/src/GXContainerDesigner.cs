using System.ComponentModel;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using Quarinix.Device.Editor;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Designer for container controls.
    /// </summary>
    public class GXContainerDesigner : ParentControlDesigner
    {
        public GXContainerDesigner()
        {
        }

        /// <summary>
        /// You can use the PreFilterProperties method to alter the way the designer
        /// shows the properties for a control. Your control designer can define new
        /// properties by first filtering out the properties it no longer wants and
        /// then adding new properties to the list.
        /// </summary>

        protected override void PreFilterProperties(IDictionary properties)
        {
            // Design-time properties are removed before the base filter runs, so the base designer
            // adds its own entries to the already reduced set.
            GXDesigner.RemoveDesignTimeProperties(properties);
            base.PreFilterProperties(properties);
        }

        /// <summary>
        /// Sizing handles are dropped when the control reports AutoSize and is not locked, since
        /// the control sets its own size then. Reading SizeMode by reflection requires the designed
        /// control to expose a public SizeMode property; without it InvokeMember throws.
        /// </summary>
        public override SelectionRules SelectionRules
        {
            get
            {
                SelectionRules selectionRules = base.SelectionRules;

                // Be sure the picture box size mode is auto size
                // before disabling the controls.
                PictureBoxSizeMode pictureBoxSizeMode = (PictureBoxSizeMode)this.Control.GetType().InvokeMember("SizeMode",
                    System.Reflection.BindingFlags.GetProperty, null, this.Control, null);

                // If the control is not locked and the picture box
                // SizeMode is AutoSize, disable sizing.
                if ((selectionRules & SelectionRules.Locked) == 0
                    && pictureBoxSizeMode == PictureBoxSizeMode.AutoSize)
                {
                    // Every sizeable bit is cleared, whichever of them base.SelectionRules set.
                    selectionRules = (selectionRules & ~SelectionRules.AllSizeable);
                }
                return selectionRules;
            }
        }
    }

}
