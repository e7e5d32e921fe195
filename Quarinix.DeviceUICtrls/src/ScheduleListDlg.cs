/*
 * Dialog for adding, editing and deleting the schedules shown in a GXScheduleList bound to the
 * given device list, and for viewing the dates of one selected schedule. The constructor builds
 * the controls, loads localized texts and help strings, and starts a timer. Every 5 seconds the
 * timer copies the total run count and failed-run count into read-only boxes. Edit, Delete and
 * Show Dates are enabled only while exactly one row is selected. Handler exceptions go to
 * GXCommon.ShowError.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;
using Quarinix.Device.Editor;
using Quarinix.Device.Properties;

namespace Quarinix.DeviceUICtrls
{
	/// <summary>
	/// Summary description for ScheduleList.
	/// </summary>
	public class ScheduleListDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds the schedule list collection.
		/// </summary>
		private GXScheduleList ScheduleList1;
		private System.Windows.Forms.Button AddBtn;
		private System.Windows.Forms.Button DeleteBtn;
		private System.Windows.Forms.Button EditBtn;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button ShowDatesBtn;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Label TotalRunCountLbl;
        private System.Windows.Forms.Label TotalFailCountLbl;
        private System.Windows.Forms.TextBox TotalRunCountTb;
        private System.Windows.Forms.TextBox TotalFailCountTb;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container m_Components = null;
        /// <summary>
        /// Created with the form and disposed directly in Dispose, since it is not added to
        /// m_Components.
        /// </summary>
        System.Windows.Forms.Timer m_TotalCountTimer = new Timer();
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="deviceList">A reference list to all device objects.</param>
        public ScheduleListDlg(GXDeviceList deviceList)
		{
            // Any setup failure is shown and then swallowed, so the form can still open with later
            // steps skipped, for example with the timer not started.
            try
            {
                //Required for Windows Form Designer support
                InitializeComponent();
                // Set after InitializeComponent, which sets DeviceList to null.
                ScheduleList1.DeviceList = deviceList;
                UpdateResources();                
                m_TotalCountTimer.Tick += new EventHandler(TotalCountTimer_Tick);
                // Fills the counts at once, because the first Tick only arrives after the 5000 ms
                // interval.
                TotalCountTimer_Tick(null, null);
                m_TotalCountTimer.Interval = 5000;
                m_TotalCountTimer.Start();
            }
            catch (Exception E)
            {
                GXCommon.ShowError(E);
            }
		}

        /// <summary>
        /// Replaces the designer's fixed English texts with resource strings and gives each main
        /// control a popup help string.
        /// </summary>
        private void UpdateResources()
        {
            AddBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.AddTxt;
            DeleteBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.DeleteTxt;
            EditBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.EditTxt; 
            OKBtn.Text= Quarinix.DeviceUICtrls.Properties.Resources.OKTxt;
            CancelBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.CancelTxt;
            ShowDatesBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.ScheduledDatesTxt;
            TotalRunCountLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.TotalRunCountTxt;
            TotalFailCountLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.FailedRunCountTxt;
            this.Text = Quarinix.DeviceUICtrls.Properties.Resources.ScheduleTxt;
            helpProvider1.SetHelpString(ScheduleList1, Quarinix.DeviceUICtrls.Properties.Resources.ScheduleListHelp);                
            helpProvider1.SetHelpString(ShowDatesBtn, Quarinix.DeviceUICtrls.Properties.Resources.ScheduleDatesHelp);                
            helpProvider1.SetHelpString(AddBtn, Quarinix.DeviceUICtrls.Properties.Resources.ScheduleAddHelp);                
            helpProvider1.SetHelpString(EditBtn, Quarinix.DeviceUICtrls.Properties.Resources.ScheduleEditHelp);                
            helpProvider1.SetHelpString(DeleteBtn, Quarinix.DeviceUICtrls.Properties.Resources.ScheduleDeleteHelp);           
            helpProvider1.SetHelpString(OKBtn, Quarinix.DeviceUICtrls.Properties.Resources.OKHelp);                
            helpProvider1.SetHelpString(CancelBtn, Quarinix.DeviceUICtrls.Properties.Resources.CancelHelp);                        
        }

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Both disposals run only when disposing is true, that is from Dispose and not from
			// finalization.
			if( disposing && m_Components != null )
				m_Components.Dispose();
			if( disposing )
				m_TotalCountTimer.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.AddBtn = new System.Windows.Forms.Button();
            this.DeleteBtn = new System.Windows.Forms.Button();
            this.EditBtn = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.ScheduleList1 = new Quarinix.DeviceUICtrls.GXScheduleList();
            this.ShowDatesBtn = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.TotalRunCountLbl = new System.Windows.Forms.Label();
            this.TotalFailCountLbl = new System.Windows.Forms.Label();
            this.TotalRunCountTb = new System.Windows.Forms.TextBox();
            this.TotalFailCountTb = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // AddBtn
            // 
            this.AddBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AddBtn.Location = new System.Drawing.Point(552, 8);
            this.AddBtn.Name = "AddBtn";
            this.AddBtn.Size = new System.Drawing.Size(72, 24);
            this.AddBtn.TabIndex = 1;
            this.AddBtn.Text = "Add";
            this.AddBtn.Click += new System.EventHandler(this.AddBtn_Click);
            // 
            // DeleteBtn
            // 
            this.DeleteBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DeleteBtn.Enabled = false;
            this.DeleteBtn.Location = new System.Drawing.Point(552, 72);
            this.DeleteBtn.Name = "DeleteBtn";
            this.DeleteBtn.Size = new System.Drawing.Size(72, 24);
            this.DeleteBtn.TabIndex = 3;
            this.DeleteBtn.Text = "Delete";
            this.DeleteBtn.Click += new System.EventHandler(this.DeleteBtn_Click);
            // 
            // EditBtn
            // 
            this.EditBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.EditBtn.Enabled = false;
            this.EditBtn.Location = new System.Drawing.Point(552, 40);
            this.EditBtn.Name = "EditBtn";
            this.EditBtn.Size = new System.Drawing.Size(72, 24);
            this.EditBtn.TabIndex = 2;
            this.EditBtn.Text = "Edit";
            this.EditBtn.Click += new System.EventHandler(this.EditBtn_Click);
            // 
            // OKBtn
            // 
            this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKBtn.Location = new System.Drawing.Point(472, 288);
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Size = new System.Drawing.Size(72, 24);
            this.OKBtn.TabIndex = 4;
            this.OKBtn.Text = "OK";
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(552, 288);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(72, 24);
            this.CancelBtn.TabIndex = 5;
            this.CancelBtn.Text = "Cancel";
            // 
            // ScheduleList1
            // 
            this.ScheduleList1.AllowColumnReorder = true;
            this.ScheduleList1.DeviceList = null;
            this.ScheduleList1.FullRowSelect = true;
            this.ScheduleList1.Location = new System.Drawing.Point(8, 8);
            this.ScheduleList1.Name = "ScheduleList1";
            this.ScheduleList1.Size = new System.Drawing.Size(536, 272);
            this.ScheduleList1.TabIndex = 0;
            this.ScheduleList1.VerticalHeader = false;
            this.ScheduleList1.View = System.Windows.Forms.View.Details;
            this.ScheduleList1.SelectedIndexChanged += new System.EventHandler(this.ScheduleList1_SelectedIndexChanged);
            // 
            // ShowDatesBtn
            // 
            this.ShowDatesBtn.Enabled = false;
            this.ShowDatesBtn.Location = new System.Drawing.Point(8, 288);
            this.ShowDatesBtn.Name = "ShowDatesBtn";
            this.ShowDatesBtn.Size = new System.Drawing.Size(144, 24);
            this.ShowDatesBtn.TabIndex = 6;
            this.ShowDatesBtn.Text = "ShowDates";
            this.ShowDatesBtn.Click += new System.EventHandler(this.ShowDatesBtn_Click);
            // 
            // TotalRunCountLbl
            // 
            this.TotalRunCountLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TotalRunCountLbl.Location = new System.Drawing.Point(544, 120);
            this.TotalRunCountLbl.Name = "TotalRunCountLbl";
            this.TotalRunCountLbl.Size = new System.Drawing.Size(88, 32);
            this.TotalRunCountLbl.TabIndex = 7;
            this.TotalRunCountLbl.Text = "Total Run Count:";
            // 
            // TotalFailCountLbl
            // 
            this.TotalFailCountLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TotalFailCountLbl.Location = new System.Drawing.Point(544, 176);
            this.TotalFailCountLbl.Name = "TotalFailCountLbl";
            this.TotalFailCountLbl.Size = new System.Drawing.Size(88, 32);
            this.TotalFailCountLbl.TabIndex = 8;
            this.TotalFailCountLbl.Text = "Failed Run Count:";
            // 
            // TotalRunCountTb
            // 
            this.TotalRunCountTb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TotalRunCountTb.Location = new System.Drawing.Point(544, 152);
            this.TotalRunCountTb.Name = "TotalRunCountTb";
            this.TotalRunCountTb.ReadOnly = true;
            this.TotalRunCountTb.Size = new System.Drawing.Size(88, 20);
            this.TotalRunCountTb.TabIndex = 9;
            this.TotalRunCountTb.TabStop = false;
            this.TotalRunCountTb.Text = "";
            // 
            // TotalFailCountTb
            // 
            this.TotalFailCountTb.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TotalFailCountTb.Location = new System.Drawing.Point(544, 208);
            this.TotalFailCountTb.Name = "TotalFailCountTb";
            this.TotalFailCountTb.ReadOnly = true;
            this.TotalFailCountTb.Size = new System.Drawing.Size(88, 20);
            this.TotalFailCountTb.TabIndex = 10;
            this.TotalFailCountTb.TabStop = false;
            this.TotalFailCountTb.Text = "";
            // 
            // ScheduleListDlg
            // 
            this.AcceptButton = this.OKBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(634, 319);
            this.Controls.Add(this.TotalFailCountTb);
            this.Controls.Add(this.TotalRunCountTb);
            this.Controls.Add(this.TotalFailCountLbl);
            this.Controls.Add(this.TotalRunCountLbl);
            this.Controls.Add(this.ShowDatesBtn);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.EditBtn);
            this.Controls.Add(this.DeleteBtn);
            this.Controls.Add(this.AddBtn);
            this.Controls.Add(this.ScheduleList1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScheduleListDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Schedule List";
            this.Load += new System.EventHandler(this.ScheduleListDlg_Load);
            this.ResumeLayout(false);

        }
		#endregion

        private void ScheduleListDlg_Load(object sender, System.EventArgs e)
        {
        }

        private void AddBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                ScheduleList1.CreateNewSchedule();
            }
            catch (Exception E)
            {
                GXCommon.ShowError(E);
            }
        }

        private void DeleteBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                ScheduleList1.DeleteSelectedItems();
            }
            catch (Exception E)
            {
                GXCommon.ShowError(E);
            }
        }

        private void EditBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                ScheduleList1.EditSelectedSchedule();
            }
            catch (Exception E)
            {
                GXCommon.ShowError(E);
            }
        }

        private void ScheduleList1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                // The chained assignment sets all three buttons from one test. For example, zero
                // rows or two selected rows disable them.
                ShowDatesBtn.Enabled = EditBtn.Enabled = DeleteBtn.Enabled = (ScheduleList1.SelectedItems.Count == 1);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }

        private void ShowDatesBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                ScheduleList1.ShowScheduledDatesFromSelected();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The event gives the mouse position in screen coordinates, which must be converted to
            // client coordinates before finding the child under the cursor.
            Control child = GetChildAtPoint(PointToClient(hevent.MousePos));
            string txt = Quarinix.DeviceUICtrls.Properties.Resources.HelpNotAvailable;
            // An empty resource text shows no popup, but the event is still marked handled.
            if (txt != "")
            {
                Help.ShowPopup(child, txt, hevent.MousePos);
            }
            hevent.Handled = true;
        }

        /// <summary>
        /// Reads the schedule collection once for each count. A box is written only when its text
        /// differs, so an unchanged count leaves the box untouched.
        /// </summary>
        void TotalCountTimer_Tick(object sender, EventArgs e)
        {
            string str;
            str = ScheduleList1.GetSchedules().RunCount.ToString();
            if (TotalRunCountTb.Text != str)
            {
                TotalRunCountTb.Text = str;
            }
            str = ScheduleList1.GetSchedules().RunFailCount.ToString();
            if (TotalFailCountTb.Text != str)
            {
                TotalFailCountTb.Text = str;
            }
        }
	}
}
