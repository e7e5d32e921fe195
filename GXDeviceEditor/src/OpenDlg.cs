/*
 * Lists the device types that GXDeviceList reports, one row each with its name and protocol, and
 * exposes the selected one through DeviceType. OK, Enter and a double click all go to OKBtn_Click,
 * which closes the dialog only when a row is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;

namespace GXDeviceEditor
{
    /// <summary>
    /// Lists the saved device types and returns the chosen one.
    /// </summary>
    internal class OpenDlg : Form
    {
        ListView TypesList = new ListView();

        public OpenDlg()
        {
            Button ok = new Button(), cancel = new Button();
            Text = GXDeviceEditor.Properties.Resources.OpenProjectTxt;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 260);
            TypesList.SetBounds(12, 12, 336, 206);
            TypesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            TypesList.View = View.Details;
            TypesList.FullRowSelect = true;
            // At most one row can be selected, so DeviceType reads the first selected item;
            // HideSelection false keeps the row highlighted when the list loses focus.
            TypesList.MultiSelect = false;
            TypesList.HideSelection = false;
            TypesList.Sorting = SortOrder.Ascending;
            TypesList.Columns.Add(GXDeviceEditor.Properties.Resources.NameTxt, 200);
            TypesList.Columns.Add(GXDeviceEditor.Properties.Resources.TypeTxt, 130);
            foreach (GXDeviceType it in new GXDeviceList().GetDeviceTypes(string.Empty, false))
            {
                ListViewItem item = TypesList.Items.Add(it.Name);
                item.SubItems.Add(it.Protocol);
                // The tag keeps the device type object, which DeviceType returns as it is.
                item.Tag = it;
            }
            TypesList.DoubleClick += new EventHandler(OKBtn_Click);
            ok.SetBounds(192, 226, 75, 23);
            ok.Anchor = cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ok.Text = GXDeviceEditor.Properties.Resources.OKTxt;
            ok.Click += new EventHandler(OKBtn_Click);
            cancel.SetBounds(273, 226, 75, 23);
            cancel.Text = GXDeviceEditor.Properties.Resources.CancelTxt;
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { TypesList, ok, cancel });
        }

        /// <summary>
        /// The chosen device type.
        /// </summary>
        public GXDeviceType DeviceType
        {
            get
            {
                // Null when no row is selected.
                return TypesList.SelectedItems.Count == 0 ? null : (GXDeviceType)TypesList.SelectedItems[0].Tag;
            }
        }

        private void OKBtn_Click(object sender, EventArgs e)
        {
            // With nothing selected the click is ignored and the dialog stays open; Cancel or Esc
            // still closes it.
            if (DeviceType != null)
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
