using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;
using Quarinix.DeviceUICtrls.Properties;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Adds, edits and deletes the items of a device list through their dialogs.
    /// </summary>
    public class GXDialogManager
    {
        Control m_Parent;

        /// <param name="parent">Owner of the dialogs, or null.</param>
        public GXDialogManager(Control parent)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// Asks a name in a small dialog. Returns null if the user cancels or gives no name.
        /// </summary>
        string AskName(string title, string name)
        {
            using (Form dlg = new Form())
            {
                TextBox tb = new TextBox();
                tb.Text = name;
                tb.SetBounds(8, 8, 272, 20);
                Button ok = new Button(), cancel = new Button();
                ok.Text = Resources.OKTxt;
                ok.DialogResult = DialogResult.OK;
                ok.SetBounds(124, 40, 75, 23);
                cancel.Text = Resources.CancelTxt;
                cancel.DialogResult = DialogResult.Cancel;
                cancel.SetBounds(205, 40, 75, 23);
                dlg.Controls.AddRange(new Control[] { tb, ok, cancel });
                dlg.AcceptButton = ok;
                dlg.CancelButton = cancel;
                dlg.Text = title;
                dlg.ClientSize = new Size(288, 72);
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.MaximizeBox = dlg.MinimizeBox = dlg.ShowInTaskbar = false;
                dlg.StartPosition = FormStartPosition.CenterParent;
                if (dlg.ShowDialog(m_Parent) != DialogResult.OK || tb.Text.Trim().Length == 0)
                {
                    return null;
                }
                return tb.Text.Trim();
            }
        }

        /// <summary>
        /// Adds a device group to the device list or to the group that is the target. A new group
        /// (group is null) is named by the user first.
        /// </summary>
        /// <returns>The added group, or null if the user cancelled.</returns>
        public GXDeviceGroup NewDeviceGroup(GXDeviceGroup group, object target)
        {
            GXDeviceGroupCollection groups = target is GXDeviceList ? ((GXDeviceList)target).DeviceGroups :
                target is GXDeviceGroup ? ((GXDeviceGroup)target).DeviceGroups : null;
            if (groups == null)
            {
                throw new Exception(Resources.ErrUnknownNodeTxt);
            }
            if (group == null)
            {
                string name = AskName(Resources.AddDeviceGroupTxt, Resources.DeviceGroupTxt + " " + (groups.Count + 1));
                if (name == null)
                {
                    return null;
                }
                group = new GXDeviceGroup();
                group.Name = name;
            }
            groups.Add(group);
            return group;
        }

        /// <summary>
        /// Adds a device (a new one if device is null) to the group of the target through the
        /// device properties dialog.
        /// </summary>
        public DialogResult NewDevice(GXDevice device, object target, GXDeviceList list)
        {
            using (DevicePropertiesDialog dlg = new DevicePropertiesDialog(device, target, list))
            {
                return dlg.ShowDialog(m_Parent);
            }
        }

        /// <summary>
        /// Edits the device list, a device group or a device (the device of a category, table or
        /// property) in its dialog.
        /// </summary>
        public void EditItem(object item)
        {
            if (item is GXDeviceList)
            {
                using (DeviceListDialog dlg = new DeviceListDialog((GXDeviceList)item))
                {
                    dlg.ShowDialog(m_Parent);
                }
                return;
            }
            if (item is GXDeviceGroup)
            {
                string name = AskName(Resources.DeviceGroupTxt, ((GXDeviceGroup)item).Name);
                if (name != null)
                {
                    ((GXDeviceGroup)item).Name = name;
                }
                return;
            }
            GXDevice device = GetDevice(item);
            if (device == null)
            {
                throw new Exception(Resources.ErrUnknownNodeTxt);
            }
            using (DevicePropertiesDialog dlg = new DevicePropertiesDialog(device, item, device.DeviceList))
            {
                dlg.ShowDialog(m_Parent);
            }
        }

        static GXDevice GetDevice(object item)
        {
            if (item is GXCategory)
            {
                return ((GXCategory)item).Device;
            }
            if (item is GXTable)
            {
                return ((GXTable)item).Device;
            }
            if (item is GXProperty)
            {
                return ((GXProperty)item).Device;
            }
            return item as GXDevice;
        }

        /// <summary>
        /// Removes the item, or each device of a device collection, from the device list when the
        /// user accepts it. Removed devices are closed.
        /// </summary>
        public void DeleteItem(object item)
        {
            ArrayList items = item is GXDeviceCollection ? new ArrayList((GXDeviceCollection)item) : new ArrayList(new object[] { item });
            if (items.Count == 0 || GXCommon.ShowExclamation(m_Parent, Resources.RemoveDlgTxt) != DialogResult.Yes)
            {
                return;
            }
            foreach (object it in items)
            {
                IList parent = it is GXDeviceGroup ? ((GXDeviceGroup)it).Parent : it is GXDevice ? ((GXDevice)it).Parent :
                    it is GXCategory ? ((GXCategory)it).Parent : it is GXTable ? ((GXTable)it).Parent :
                    it is GXProperty ? (IList)((GXProperty)it).Parent : null;
                if (parent == null)
                {
                    throw new Exception(Resources.ErrUnknownNodeTxt);
                }
                parent.Remove(it);
                if (it is GXDevice)
                {
                    ((GXDevice)it).Dispose();
                }
            }
        }

        /// <summary>
        /// Sets the read and write counts and the execution times of the item and of everything
        /// in it to zero.
        /// </summary>
        public void ResetValueCounters(object item)
        {
            IEnumerable items = null;
            if (item is GXDeviceList)
            {
                items = ((GXDeviceList)item).DeviceGroups;
            }
            else if (item is GXDeviceGroup)
            {
                ResetValueCounters(((GXDeviceGroup)item).DeviceGroups);
                items = ((GXDeviceGroup)item).Devices;
            }
            else if (item is GXDevice)
            {
                ((GXDevice)item).Statistics.Reset();
                ResetValueCounters(((GXDevice)item).Categories);
                ResetValueCounters(((GXDevice)item).Tables);
                ResetValueCounters(((GXDevice)item).Events);
            }
            else if (item is GXEvents)
            {
                ResetValueCounters(((GXEvents)item).Categories);
                items = ((GXEvents)item).Tables;
            }
            else if (item is GXCategory)
            {
                items = ((GXCategory)item).Properties;
            }
            else if (item is GXTable)
            {
                items = ((GXTable)item).Columns;
            }
            else if (item is GXProperty)
            {
                ((GXProperty)item).Statistics.Reset();
            }
            else if (item is IEnumerable)
            {
                items = (IEnumerable)item;
            }
            foreach (object it in items == null ? new object[0] : items)
            {
                ResetValueCounters(it);
            }
        }
    }
}
