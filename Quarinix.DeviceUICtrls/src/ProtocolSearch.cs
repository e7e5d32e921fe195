/*
 * Runs a three-page device search wizard. Page 0 picks a protocol name from Protocols, page 1
 * shows that add-in's own settings form, and page 2 lists the devices found so they can be checked
 * and added to DeviceList. CurrentPage decides which panel ShowPages shows and what Next and Back
 * do. Next on page 1 starts GXThread.SearchThread on a worker thread, which fills the shared
 * m_FindGroup through the add-in and posts FinishSearch back to the dialog's thread, where the
 * results move into the list view. A one-second timer counts elapsed seconds during the search,
 * and Cancel aborts a running search.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using Quarinix.Device;

namespace Quarinix.DeviceUICtrls
{
    public class ProtocolSearchDlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Timer m_Timer1;
        private System.ComponentModel.IContainer m_Components;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Label ProtocolLbl;
        private System.Windows.Forms.Panel ProtocolPage;
        private System.Windows.Forms.Panel ProtocolPanel;
        /// <summary>
        /// 0 is the protocol page, 1 the add-in settings panel and 2 the found devices page; it
        /// starts at 0 because an int field defaults to zero.
        /// </summary>
        private int CurrentPage;
        private Bitmap HeaderPic;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Panel DevicesPage;
        private Font HeaderTextFont;
        private string Page1Text;
        private string Page2Text;
        private string Page3Text;
        private string BtnFinishText;
        private string BtnNextText;
        private System.Windows.Forms.Label DevicesLbl;
        private GXSortedListView m_DevList;
        private System.Windows.Forms.ColumnHeader DeviceListName;
        private System.Windows.Forms.Label ElapsedTime;
        /// <summary>
        /// Keys are the names shown in ProtocolsCB, and each value is cast to GXProtocolSearchAddIn
        /// when looked up by the combo box text.
        /// </summary>
        public Hashtable Protocols;
        public System.Windows.Forms.ComboBox ProtocolsCB;
        public GXDeviceList DeviceList;
        private Thread m_SearchThread;
        /// <summary>
        /// Filled by the add-in on the worker thread, then read and emptied by FinishSearch on the
        /// dialog's thread.
        /// </summary>
        public GXDeviceGroup m_FindGroup;
        public ProgressBar ProgressBar1;
        /// <summary>
        /// Set by Cancel before it aborts the thread, so the worker's catch block shows no error
        /// for that abort.
        /// </summary>
        internal bool IsClosing;

        /// <summary>
        /// Show progress dialog.
        /// </summary>
        /// <param name="deviceList"></param>
        /// <param name="protocols"></param>
        public ProtocolSearchDlg(GXDeviceList deviceList, Hashtable protocols)
        {
            InitializeComponent();
            m_FindGroup = new GXDeviceGroup();
            Protocols = protocols;
            DeviceList = deviceList;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_Components != null)
            {
                m_Components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// custom initialization code required for Windows Forms designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.m_Components = new System.ComponentModel.Container();
            this.m_Timer1 = new System.Windows.Forms.Timer(this.m_Components);
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.ProtocolPage = new System.Windows.Forms.Panel();
            this.ProtocolLbl = new System.Windows.Forms.Label();
            this.ProtocolsCB = new System.Windows.Forms.ComboBox();
            this.ProtocolPanel = new System.Windows.Forms.Panel();
            this.DevicesPage = new System.Windows.Forms.Panel();
            this.DevicesLbl = new System.Windows.Forms.Label();
            this.m_DevList = new GXSortedListView();
            this.DeviceListName = new System.Windows.Forms.ColumnHeader();
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.ElapsedTime = new System.Windows.Forms.Label();
            this.ProtocolPage.SuspendLayout();
            this.DevicesPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Timer1
            // 
            this.m_Timer1.Interval = 1000;
            this.m_Timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(240, 326);
            this.btnBack.Name = "btnBack";
            this.btnBack.TabIndex = 10;
            this.btnBack.Text = "< &Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(315, 326);
            this.btnNext.Name = "btnNext";
            this.btnNext.TabIndex = 11;
            this.btnNext.Text = "&Next >";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(408, 326);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.TabIndex = 12;
            this.CancelBtn.Text = "&Cancel";
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // ProtocolPage
            // 
            this.ProtocolPage.Controls.Add(this.ProtocolLbl);
            this.ProtocolPage.Controls.Add(this.ProtocolsCB);
            this.ProtocolPage.Location = new System.Drawing.Point(0, 62);
            this.ProtocolPage.Name = "ProtocolPage";
            this.ProtocolPage.Size = new System.Drawing.Size(514, 248);
            this.ProtocolPage.TabIndex = 17;
            // 
            // ProtocolLbl
            // 
            this.ProtocolLbl.Location = new System.Drawing.Point(56, 32);
            this.ProtocolLbl.Name = "ProtocolLbl";
            this.ProtocolLbl.Size = new System.Drawing.Size(72, 16);
            this.ProtocolLbl.TabIndex = 2;
            this.ProtocolLbl.Text = "Protocollbl";
            // 
            // ProtocolsCB
            // 
            this.ProtocolsCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ProtocolsCB.Location = new System.Drawing.Point(152, 32);
            this.ProtocolsCB.Name = "ProtocolsCB";
            this.ProtocolsCB.Size = new System.Drawing.Size(240, 21);
            this.ProtocolsCB.Sorted = true;
            this.ProtocolsCB.TabIndex = 0;
            // 
            // ProtocolPanel
            // 
            this.ProtocolPanel.Location = new System.Drawing.Point(0, 62);
            this.ProtocolPanel.Name = "ProtocolPanel";
            this.ProtocolPanel.Size = new System.Drawing.Size(514, 248);
            this.ProtocolPanel.TabIndex = 21;
            // 
            // DevicesPage
            // 
            this.DevicesPage.Controls.Add(this.DevicesLbl);
            this.DevicesPage.Controls.Add(this.m_DevList);
            this.DevicesPage.Location = new System.Drawing.Point(0, 62);
            this.DevicesPage.Name = "DevicesPage";
            this.DevicesPage.Size = new System.Drawing.Size(514, 248);
            this.DevicesPage.TabIndex = 22;
            // 
            // DevicesLbl
            // 
            this.DevicesLbl.Location = new System.Drawing.Point(16, 8);
            this.DevicesLbl.Name = "DevicesLbl";
            this.DevicesLbl.Size = new System.Drawing.Size(312, 16);
            this.DevicesLbl.TabIndex = 1;
            this.DevicesLbl.Text = "Devices";
            // 
            // DeviceListView
            // 
            this.m_DevList.CheckBoxes = true;
            this.m_DevList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.DeviceListName });
            this.m_DevList.FullRowSelect = true;
            // 
            // DeviceList
            // 
            this.m_DevList.Location = new System.Drawing.Point(8, 32);
            this.m_DevList.Name = "DeviceList";
            this.m_DevList.Size = new System.Drawing.Size(480, 200);
            this.m_DevList.TabIndex = 0;
            this.m_DevList.View = System.Windows.Forms.View.Details;
            // 
            // DeviceListName
            // 
            this.DeviceListName.Text = "Name";
            this.DeviceListName.Width = 342;
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Location = new System.Drawing.Point(8, 336);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new System.Drawing.Size(224, 8);
            this.ProgressBar1.Step = 1;
            this.ProgressBar1.TabIndex = 23;
            // 
            // ElapsedTime
            // 
            this.ElapsedTime.Location = new System.Drawing.Point(8, 320);
            this.ElapsedTime.Name = "ElapsedTime";
            this.ElapsedTime.Size = new System.Drawing.Size(104, 16);
            this.ElapsedTime.TabIndex = 25;
            this.ElapsedTime.Text = "0";
            this.ElapsedTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ProtocolSearchDlg
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(495, 358);
            this.ControlBox = false;
            this.Controls.Add(this.ElapsedTime);
            this.Controls.Add(this.ProgressBar1);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.DevicesPage);
            this.Controls.Add(this.ProtocolPanel);
            this.Controls.Add(this.ProtocolPage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProtocolSearchDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Protocol Search";
            this.Load += new System.EventHandler(this.ProtocolSearchDlg_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ProtocolSearchDlg_Paint);
            this.ProtocolPage.ResumeLayout(false);
            this.DevicesPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Form Events
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            try
            {
                // The elapsed seconds live only in the label text, which is parsed back each tick,
                // so "41" becomes "42"; btnNext_Click resets it to "0" before the timer starts.
                UInt64 seconds = Convert.ToUInt64(ElapsedTime.Text);
                ++seconds;
                ElapsedTime.Text = seconds.ToString();
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        private void ProtocolSearchDlg_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Key order doesn't matter here because ProtocolsCB is sorted; the first sorted
                // name is then preselected when there is any.
                foreach (string it in Protocols.Keys)
                {
                    ProtocolsCB.Items.Add(it);
                }
                if (ProtocolsCB.Items.Count > 0)
                {
                    ProtocolsCB.SelectedIndex = 0;
                }

                BtnFinishText = Quarinix.DeviceUICtrls.Properties.Resources.FinishTxt;
                BtnNextText = btnNext.Text = Quarinix.DeviceUICtrls.Properties.Resources.NextTxt;
                CancelBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.CancelTxt;
                btnBack.Text = Quarinix.DeviceUICtrls.Properties.Resources.BackTxt;
                DevicesLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.DevicesTxt;
                ProtocolLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.ProtocolTxt;
                Text = Quarinix.DeviceUICtrls.Properties.Resources.DeviceSearchTxt;
                Page1Text = Quarinix.DeviceUICtrls.Properties.Resources.SelectProtocolTxt;
                Page2Text = Quarinix.DeviceUICtrls.Properties.Resources.ProtocolSettingsTxt;
                Page3Text = Quarinix.DeviceUICtrls.Properties.Resources.FoundDevicesTxt;
                HeaderPic = Quarinix.DeviceUICtrls.Properties.Resources.DeviceHeader;

                HeaderTextFont = new Font(Font, FontStyle.Bold);

                // Runs after the texts are loaded, because ShowPages sets the Next button text
                // from BtnNextText or BtnFinishText.
                ShowPages();
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        /// <summary>
        /// Called on the UI thread: by cancel, and posted by the search thread.
        /// </summary>
        public void FinishSearch(bool ret)
        {
            try
            {
                // Undoes what starting the search did: the buttons come back and the elapsed-time
                // count stops.
                btnNext.Enabled = btnBack.Enabled = true;
                m_Timer1.Stop();
                btnNext.Select();
                // On failure the wizard stays on the current page with the buttons enabled again,
                // and what the failed search found is dropped.
                if (!ret)
                {
                    m_FindGroup.Devices.Clear();
                    ShowPages();
                    return;
                }
                // Results are shown even if the user was not on page 2, and the list is rebuilt
                // from scratch on every successful search.
                CurrentPage = 2; //Go to devices page.
                m_DevList.Items.Clear();
                bool found = false;
                foreach (GXDevice it in m_FindGroup.Devices)
                {
                    found = false;
                    foreach (ListViewItem it2 in m_DevList.Items)
                    {
                        // A device whose Name equals one already listed is skipped, so two found
                        // devices both named "Meter" give one row; each row keeps its device in
                        // Tag and starts checked.
                        if (string.Compare(((GXDevice)it2.Tag).Name, it.Name) == 0)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        ListViewItem item = m_DevList.Items.Add(it.Name);
                        item.Tag = it;
                        item.Checked = true;
                    }
                }
                // Emptied after use so the next search starts from an empty group, while the list
                // rows still hold the device objects.
                m_FindGroup.Devices.Clear();
                ShowPages();
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        private void ProtocolSearchDlg_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Point point = new Point(0, 0);
                // The header picture is drawn at the top-left corner, with the page title at (40,
                // 10); any page other than 0 or 1 uses Page3Text. Any exception while painting is
                // ignored.
                e.Graphics.DrawImage(HeaderPic, point);
                string str = null;
                if (CurrentPage == 0)
                {
                    str = Page1Text;
                }
                else
                    if (CurrentPage == 1)
                    {
                        str = Page2Text;
                    }
                    else
                        str = Page3Text;
                if (str != null)
                {
                    System.Drawing.PointF location = new System.Drawing.PointF(40.0f, 10.0f);
                    e.Graphics.DrawString(str, HeaderTextFont, System.Drawing.Brushes.Black, location);
                }
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// Besides switching pages, every call hides the progress bar and elapsed time and enables
        /// the panel again, so it also clears the look of a running search.
        /// </summary>
        private void ShowPages()
        {
            ProtocolPage.Visible = CurrentPage == 0;
            ProtocolPanel.Visible = CurrentPage == 1;
            DevicesPage.Visible = CurrentPage == 2;
            btnNext.Text = CurrentPage == 2 ? BtnFinishText : BtnNextText;
            btnBack.Enabled = CurrentPage > 0;
            ProgressBar1.Visible = false;
            ProtocolPanel.Enabled = true;
            ElapsedTime.Visible = false;
            Invalidate();
        }

        #region On Button Click

        private void btnBack_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Back is disabled on page 0 by ShowPages, so this never goes below zero.
                --CurrentPage;
                ShowPages();
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        private void btnNext_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (CurrentPage == 0)
                {
                    // Removes the previous add-in's controls when the user comes back to page 0
                    // and picks a protocol again.
                    ProtocolPanel.Controls.Clear();
                    GXProtocolSearchAddIn addin = (GXProtocolSearchAddIn)Protocols[ProtocolsCB.Text];
                    Form form = addin.GetWizardForm();
                    addin.SetProgressBar(ProgressBar1);
                    // A Form must stop being top-level before it can be added to another control's
                    // Controls collection.
                    form.TopLevel = false;
                    form.TabStop = false;
                    //Move controls from form to panel.
                    while (form.Controls.Count > 0)
                    {
                        // Setting Parent takes the control out of form.Controls, so index 0 always
                        // holds the next control and the loop ends once the form is empty.
                        Control it = form.Controls[0];
                        if (it != null)
                        {
                            it.Parent = ProtocolPanel;
                        }
                    }
                    ProtocolPanel.Controls.Add(form);
                    form.Visible = true;
                    ++CurrentPage;
                    ShowPages();
                    form.Select();
                    // Moves focus to the first control after the hosted form, with wrap-around and
                    // nested controls included.
                    ProtocolPanel.SelectNextControl(form, true, true, true, true);
                }
                else
                    if (CurrentPage == 1)//If start search.
                    {
                        GXProtocolSearchAddIn addin = (GXProtocolSearchAddIn)Protocols[ProtocolsCB.Text];
                        // The add-in checks its own settings first; if it refuses, nothing changes
                        // and the wizard stays on page 1.
                        if (addin.OkToContinue())
                        {
                            ProtocolPanel.Enabled = false;
                            ProgressBar1.Visible = true;
                            ElapsedTime.Visible = true;
                            ElapsedTime.Text = "0";
                            m_Timer1.Start();
                            // Both buttons stay disabled until FinishSearch runs on the dialog's
                            // thread.
                            btnNext.Enabled = btnBack.Enabled = false;
                            IsClosing = false;
                            GXThread th = new GXThread(this);
                            m_SearchThread = new Thread(new ThreadStart(th.SearchThread));
                            m_SearchThread.Start();
                        }
                    }
                    else
                        if (CurrentPage == 2)
                        {
                            GXDeviceGroup group = null;
                            // The devices go into the group selected in DeviceList; otherwise they
                            // go into its first group, and a group named "Default" is created
                            // first when there is none.
                            object selected = DeviceList.SelectedItem;
                            if (selected is GXDeviceGroup)
                            {
                                group = (GXDeviceGroup)selected;
                            }
                            else //if user selected the device list.
                            {
                                if (DeviceList.DeviceGroups.Count == 0)
                                {
                                    group = new GXDeviceGroup();
                                    group.Name = "Default";
                                    DeviceList.DeviceGroups.Add(group);
                                }
                                group = DeviceList.DeviceGroups[0];
                            }

                            foreach (ListViewItem it in m_DevList.Items)
                            {
                                if (it.Checked)
                                {
                                    // Only checked rows are added, and as clones, so the found
                                    // objects are not shared with DeviceList.
                                    group.Devices.Add(((GXDevice)it.Tag).Clone());
                                }
                            }
                            this.DialogResult = DialogResult.OK;
                            Close();
                        }
                        else
                        {
                            ++CurrentPage;
                            ShowPages();
                        }

            }
            catch (Exception Ex)
            {
                // After an error the current page is shown again, and setting DialogResult to None
                // keeps the modal dialog open.
                ShowPages();
                GXCommon.ShowError(Ex);
                this.DialogResult = DialogResult.None;
            }
        }

        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                // CancelBtn has DialogResult Cancel, which would close the dialog. During a
                // search, the abort is followed by Join, DialogResult is reset to None so the
                // dialog stays open, and FinishSearch(true) shows the devices found so far.
                if (m_SearchThread != null && m_SearchThread.IsAlive)
                {
                    IsClosing = true;
                    m_SearchThread.Abort();
                    m_SearchThread.Join();
                    m_SearchThread = null;
                    this.DialogResult = DialogResult.None;
                    FinishSearch(true);
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        #endregion

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The popup appears next to the control under the mouse, only when the help resource
            // text is non-empty, and the event is marked handled either way.
            Control child = this.GetChildAtPoint(this.PointToClient(hevent.MousePos));
            string str = Quarinix.DeviceUICtrls.Properties.Resources.HelpNotAvailable;
            if (str != "")
            {
                Help.ShowPopup(child, str, hevent.MousePos);
            }
            hevent.Handled = true;
        }
    }

    /// <summary>
    /// Carries the dialog to the worker thread, which reads Protocols, ProtocolsCB and m_FindGroup
    /// through it.
    /// </summary>
    class GXThread
    {
        public ProtocolSearchDlg m_Parent;

        public GXThread(ProtocolSearchDlg parent)
        {
            m_Parent = parent;
        }


        /// <summary>
        /// Runs on a worker thread and reports back only through FinishSearch, posted to the
        /// dialog's thread, including when FindDevices throws.
        /// </summary>
        public void SearchThread()
        {
            try
            {
                GXProtocolSearchAddIn addin = (GXProtocolSearchAddIn)m_Parent.Protocols[m_Parent.ProtocolsCB.Text];
                bool ret = addin.FindDevices(m_Parent.m_FindGroup);
                // BeginInvoke posts FinishSearch to the dialog's thread without waiting, because
                // the worker must not touch the controls directly.
                m_Parent.BeginInvoke(new Action<bool>(m_Parent.FinishSearch), ret);
            }
            catch (Exception Ex)
            {
                // A failure, including the abort from Cancel, still reports false to the dialog;
                // the error is shown only when Cancel has not set IsClosing.
                m_Parent.BeginInvoke(new Action<bool>(m_Parent.FinishSearch), false);
                if (!m_Parent.IsClosing)
                {
                    GXCommon.ShowError(Ex);
                }
            }
        }
    }
}
