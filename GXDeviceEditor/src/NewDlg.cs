/*
 * Asks for a protocol add-in and a name, creates the device type through GXDevice.Create and hands
 * it to the design panel. The constructor fills the protocol list from the loaded add-ins and
 * throws when there are none. OKBtn_Click validates the name, asks before replacing a type whose
 * template file exists, and on success sets Device and closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Quarinix.Device;
using Quarinix.DeviceUICtrls;

namespace GXDeviceEditor
{
    /// <summary>
    /// Creates a new device type of a protocol add-in and opens it in the designer.
    /// </summary>
    internal class NewDlg : Form
    {
        GXDesignPanel m_Panel;
        GXDevice m_Device;
        ComboBox ProtocolCb = new ComboBox();
        TextBox NameTb = new TextBox();

        public NewDlg(GXDesignPanel panel)
        {
            m_Panel = panel;
            Label protocolLbl = new Label(), nameLbl = new Label();
            Button ok = new Button(), cancel = new Button();
            Text = GXDeviceEditor.Properties.Resources.NewProjectTxt;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 130);
            protocolLbl.SetBounds(12, 12, 276, 16);
            protocolLbl.Text = GXDeviceEditor.Properties.Resources.TypeTxt;
            ProtocolCb.SetBounds(12, 30, 276, 21);
            ProtocolCb.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (GXProtocolAddIn it in GXDeviceList.Protocols.Values)
            {
                ProtocolCb.Items.Add(it.Name);
            }
            // The exception leaves the constructor, so the caller must handle it and no dialog is
            // shown.
            if (ProtocolCb.Items.Count == 0)
            {
                throw new Exception(GXDeviceEditor.Properties.Resources.NoProtocolsFoundTxt);
            }
            // The first add-in is preselected in a drop-down list, so SelectedItem is not null in
            // OKBtn_Click.
            ProtocolCb.SelectedIndex = 0;
            nameLbl.SetBounds(12, 58, 276, 16);
            nameLbl.Text = GXDeviceEditor.Properties.Resources.NexDeviceTypeTxt;
            NameTb.SetBounds(12, 76, 276, 20);
            ok.SetBounds(132, 102, 75, 23);
            ok.Text = GXDeviceEditor.Properties.Resources.OKTxt;
            ok.Click += new EventHandler(OKBtn_Click);
            cancel.SetBounds(213, 102, 75, 23);
            cancel.Text = GXDeviceEditor.Properties.Resources.CancelTxt;
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { protocolLbl, ProtocolCb, nameLbl, NameTb, ok, cancel });
            // Focus starts in the name box, and AcceptButton makes Enter run OKBtn_Click.
            ActiveControl = NameTb;
        }

        /// <summary>
        /// The new device.
        /// </summary>
        public GXDevice Device
        {
            get
            {
                // Null until OKBtn_Click succeeds.
                return m_Device;
            }
        }

        private void OKBtn_Click(object sender, EventArgs e)
        {
            try
            {
                string name = NameTb.Text.Trim();
                // Backslash and colon are rejected explicitly as well, since the invalid file name
                // characters differ by platform; e.g. "Meter:1" or "  " fails with the invalid
                // name message and the dialog stays open.
                if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1 || name.IndexOfAny(new char[] { '\\', ':' }) != -1)
                {
                    throw new Exception(GXDeviceEditor.Properties.Resources.InvalidNameTxt);
                }
                GXDevice device = GXDevice.Create((string)ProtocolCb.SelectedItem, name, "");
                // A device type of that name exists already: it is made again only if the user
                // overwrites it.
                if (File.Exists(device.DeviceTemplatePath))
                {
                    if (MessageBox.Show(this, GXDeviceEditor.Properties.Resources.OverwriteTxt, GXDeviceEditor.Properties.Resources.OverwriteCaptionTxt,
                        MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        // Answering No returns without a DialogResult, so the dialog stays open
                        // for another name.
                        return;
                    }
                    // The old template and UI files are removed, and the device is created again
                    // from the same protocol and name.
                    File.Delete(device.DeviceTemplatePath);
                    File.Delete(device.DeviceUIPath);
                    device = GXDevice.Create((string)ProtocolCb.SelectedItem, name, "");
                }
                m_Panel.SelectDeviceType(device);
                m_Panel.Validate(device);
                // The panel's dirty flag is cleared while the device's is set, so the unsaved
                // state is carried by the device.
                m_Panel.Dirty = false;
                // The new device type is not saved yet.
                device.Dirty = true;
                m_Device = device;
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }
    }
}
