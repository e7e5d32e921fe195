using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Quarinix.Device;


namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Property grid with a context menu to reset the selected property and to show or hide the
    /// description pane.
    /// </summary>
    [ToolboxBitmap(typeof(PropertyGrid))]
    [ToolboxItem(false)]
    public class GXPropertyGrid : PropertyGrid
    {
        public MenuItem ResetMnu;
        public MenuItem DescriptionMnu;

        public GXPropertyGrid()
        {
            ResetMnu = new MenuItem("&Reset", new EventHandler(OnResetMnu));
            DescriptionMnu = new MenuItem("&Description", new EventHandler(OnDescriptionMnu));

            this.ContextMenu = new ContextMenu(new MenuItem[] { ResetMnu, DescriptionMnu });
            ContextMenu.Popup += new EventHandler(OnContextMenuPopup);

        }

        /// <summary>
        /// Runs before each popup, so the menu always matches the current selection. Reset is
        /// enabled only when a property is selected and its descriptor can reset the selected
        /// object.
        /// </summary>
        public virtual void OnContextMenuPopup(object sender, EventArgs e)
        {
            try
            {
                DescriptionMnu.Checked = HelpVisible;
                GridItem item = SelectedGridItem;
                if (item == null || item.PropertyDescriptor == null)
                {
                    ResetMnu.Enabled = false;
                }
                else
                {
                    ResetMnu.Enabled = item.PropertyDescriptor.CanResetValue(SelectedObject);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Relies on the popup disabling Reset when there is no selected item or descriptor.
        /// Every selected object is reset. Selecting the item again shows the value after the
        /// reset; Refresh would select the objects again, which Mono has replaced with the owners
        /// of their properties (a settings page with the object it shows).
        /// </summary>
        private void OnResetMnu(object sender, System.EventArgs e)
        {
            try
            {
                GridItem item = SelectedGridItem;
                foreach (object it in SelectedObjects)
                {
                    item.PropertyDescriptor.ResetValue(it);
                }
                SelectedGridItem = item.Parent;
                SelectedGridItem = item;
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        private void OnDescriptionMnu(object sender, System.EventArgs e)
        {
            HelpVisible = !HelpVisible;
        }

        /// <summary>
        /// Delete is never passed to the base, so parent forms and menus never get it as a
        /// shortcut. It goes on to the focused editor instead.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Delete)
            {
                return false;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
