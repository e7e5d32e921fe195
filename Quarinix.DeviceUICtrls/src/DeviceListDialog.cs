/*
 * Lets the user rename a GXDeviceList and edit its disabled actions in a modal dialog. The
 * constructor loads the list's name into the General tab. It then adds a second tab from a
 * DisabledAction editor built from the list's current disabled actions. Nothing is written to the
 * list until OK passes every name check; then the name and the editor's disabled actions are
 * copied back. Cancel, or a failed check, leaves the list's name unchanged.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using System.Resources;
using Quarinix.Device;
using Quarinix.Device.Editor;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using Quarinix.DeviceUICtrls.Properties;

#endregion

namespace Quarinix.DeviceUICtrls
{
    internal class DeviceListDialog : System.Windows.Forms.Form
    {
        private DisabledAction m_DisActions;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtDeviceListName;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private Quarinix.Device.GXDeviceList m_List;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage GeneralTab;
        private System.Windows.Forms.HelpProvider m_HelpProvider1;
        // Required designer variable.
        private System.ComponentModel.Container m_Components;

        public DeviceListDialog(Quarinix.Device.GXDeviceList list)
        {
            m_List = list;
            InitializeComponent();
            btnCancel.Text = Quarinix.DeviceUICtrls.Properties.Resources.CancelTxt;
            btnOK.Text = Quarinix.DeviceUICtrls.Properties.Resources.OKTxt;
            label1.Text = Quarinix.DeviceUICtrls.Properties.Resources.DeviceListTxt + ":";
            this.Text = Quarinix.DeviceUICtrls.Properties.Resources.DeviceListTxt;
            GeneralTab.Text = Quarinix.DeviceUICtrls.Properties.Resources.GeneralTxt;
            txtDeviceListName.Text = list.Name;
            // The editor starts from the list's DisabledActions, and its result is assigned back
            // to the list only in btnOK_Click.
            m_DisActions = new DisabledAction(null, m_List.DisabledActions);
            // The editor's tab page comes after General because it is added once
            // InitializeComponent has placed GeneralTab.
            tabControl1.TabPages.Add(m_DisActions.DisabledActionsTB);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_Components != null)
                {
                    m_Components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtDeviceListName = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.GeneralTab = new System.Windows.Forms.TabPage();
            this.m_HelpProvider1 = new System.Windows.Forms.HelpProvider();
            this.tabControl1.SuspendLayout();
            this.GeneralTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name:";
            // 
            // txtDeviceListName
            // 
            this.txtDeviceListName.Location = new System.Drawing.Point(112, 16);
            this.txtDeviceListName.Name = "txtDeviceListName";
            this.txtDeviceListName.Size = new System.Drawing.Size(168, 20);
            this.txtDeviceListName.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(208, 352);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(288, 352);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.GeneralTab);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(360, 336);
            this.tabControl1.TabIndex = 3;
            // 
            // GeneralTab
            // 
            this.GeneralTab.Controls.Add(this.label1);
            this.GeneralTab.Controls.Add(this.txtDeviceListName);
            this.GeneralTab.Location = new System.Drawing.Point(4, 22);
            this.GeneralTab.Name = "GeneralTab";
            this.GeneralTab.Size = new System.Drawing.Size(352, 310);
            this.GeneralTab.TabIndex = 0;
            this.GeneralTab.Text = "GeneralTab";
            // 
            // DeviceListDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(378, 383);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceListDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device List";
            this.tabControl1.ResumeLayout(false);
            this.GeneralTab.ResumeLayout(false);
            this.GeneralTab.PerformLayout();
            this.ResumeLayout(false);

        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Only this blank test trims. The later checks and the stored name use the text as
                // typed, so " a " passes and keeps its spaces.
                if (txtDeviceListName.Text.Trim().Length == 0)
                {
                    throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.ErrDevListNameEmptyTxt);
                }
                // A dot is refused along with the platform's invalid file-name characters, so
                // "plant.1" and "a/b" both fail.
                if (txtDeviceListName.Text.IndexOfAny(Path.GetInvalidFileNameChars()) != -1 ||
                     txtDeviceListName.Text.IndexOf(".") != -1)
                {
                    throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.InvalidCharsNameTxt);
                }
                double number;
                // Text that the current culture reads as a number is refused. With
                // NumberStyles.Number, " 1,000 " parses in an English culture, while "12a" does
                // not.
                if (double.TryParse(txtDeviceListName.Text, NumberStyles.Number, NumberFormatInfo.CurrentInfo, out number))
                {
                    throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.NameIsNumberTxt);
                }
                m_List.Name = txtDeviceListName.Text;
                m_List.DisabledActions = m_DisActions.DisabledActions;
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
                // None keeps the modal dialog open after the message, so the user can correct the
                // name.
                DialogResult = DialogResult.None;
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The mouse point is converted from screen to client coordinates to find the child
            // control under it.
            Control control = this.GetChildAtPoint(this.PointToClient(hevent.MousePos));
            string helpStr = Quarinix.DeviceUICtrls.Properties.Resources.HelpNotAvailable;
            // Every control gets the same resource text, and the popup appears only when that text
            // is not empty.
            if (helpStr != "")
            {
                Help.ShowPopup(control, helpStr, hevent.MousePos);
            }
            hevent.Handled = true;
        }
    }
}
