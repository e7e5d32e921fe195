using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Quarinix.Common;

namespace Quarinix.Device
{
    /// <summary>
    /// The add-in manager: installs the protocol add-ins that the update source offers. A new
    /// add-in is installed in the add-in folder and loaded at once; an update of a loaded add-in
    /// goes to the cached folder, which the program moves into the add-in folder when it starts.
    /// </summary>
    public static class GXProtocolUpdater
    {
        public delegate void CheckUpdatesEventHandler();

        [Flags]
        public enum ProtocolUpdateStatus
        {
            None = 0,
            /// <summary>
            /// New add-ins were loaded.
            /// </summary>
            Updated = 0x1,
            /// <summary>
            /// Add-ins were updated; they are taken into use when the program starts again.
            /// </summary>
            RestartNeeded = 0x2
        }

        /// <summary>
        /// The add-ins of the update source that are not installed or are newer than the
        /// installed ones.
        /// </summary>
        static List<GXUpdate> GetNewAddIns()
        {
            List<GXUpdate> list = new List<GXUpdate>();
            foreach (GXUpdate it in GXUpdate.GetUpdates())
            {
                GXProtocolAddIn addIn = GXDeviceList.Protocols[it.Name];
                if (it.Kind == "AddIn" && (addIn == null || addIn.GetType().Assembly.GetName().Version < it.Version))
                {
                    list.Add(it);
                }
            }
            return list;
        }

        /// <summary>
        /// Calls the CheckUpdatesEventHandler given as the state when the update source offers
        /// new add-ins.
        /// </summary>
        public static void CheckUpdates(object state)
        {
            try
            {
                if (GetNewAddIns().Count != 0)
                {
                    ((CheckUpdatesEventHandler)state)();
                }
            }
            catch (WebException)
            {
                //The update source is not reachable now.
            }
        }

        /// <summary>
        /// Shows the installed add-ins, unless only the new ones are asked for, and the offered
        /// ones, and installs the offered ones that the user checks.
        /// </summary>
        public static ProtocolUpdateStatus ShowAddins(IWin32Window owner, bool onlyNew)
        {
            List<GXUpdate> offers;
            try
            {
                offers = GetNewAddIns();
            }
            catch (WebException)
            {
                offers = new List<GXUpdate>();
            }
            using (Form dlg = new Form())
            {
                ListView list = new ListView();
                Button ok = new Button(), cancel = new Button();
                dlg.Text = "Protocol Add-ins";
                dlg.ClientSize = new Size(400, 250);
                dlg.StartPosition = FormStartPosition.CenterParent;
                list.SetBounds(12, 12, 376, 192);
                list.View = View.Details;
                list.CheckBoxes = true;
                list.Columns.Add("Name", 150);
                list.Columns.Add("Version", 100);
                list.Columns.Add("State", 100);
                if (!onlyNew)
                {
                    foreach (GXProtocolAddIn it in GXDeviceList.Protocols.Values)
                    {
                        list.Items.Add(new ListViewItem(new string[] { it.Name, it.GetType().Assembly.GetName().Version.ToString(), "Installed" }));
                    }
                }
                foreach (GXUpdate it in offers)
                {
                    ListViewItem item = new ListViewItem(new string[] { it.Name, it.Version.ToString(), GXDeviceList.Protocols[it.Name] == null ? "New" : "Update" });
                    item.Tag = it;
                    item.Checked = true;
                    list.Items.Add(item);
                }
                ok.SetBounds(232, 215, 75, 23);
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                cancel.SetBounds(313, 215, 75, 23);
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                dlg.AcceptButton = ok;
                dlg.CancelButton = cancel;
                dlg.Controls.AddRange(new Control[] { list, ok, cancel });
                if (dlg.ShowDialog(owner) != DialogResult.OK)
                {
                    return ProtocolUpdateStatus.None;
                }
                List<GXUpdate> install = new List<GXUpdate>();
                foreach (ListViewItem it in list.CheckedItems)
                {
                    if (it.Tag is GXUpdate)
                    {
                        install.Add((GXUpdate)it.Tag);
                    }
                }
                return Install(install);
            }
        }

        static ProtocolUpdateStatus Install(List<GXUpdate> updates)
        {
            ProtocolUpdateStatus status = ProtocolUpdateStatus.None;
            foreach (GXUpdate it in updates)
            {
                string name = Path.GetFileName(it.File.LocalPath);
                if (GXDeviceList.Protocols[it.Name] == null)
                {
                    it.Download(Path.Combine(GXCommon.ProtocolAddInsPath, name));
                    GXDeviceList.UpdateProtocols();
                    status |= ProtocolUpdateStatus.Updated;
                }
                else
                {
                    it.Download(Path.Combine(GXCommon.ProtocolAddInsPath, "cached", name));
                    status |= ProtocolUpdateStatus.RestartNeeded;
                }
            }
            return status;
        }
    }
}
