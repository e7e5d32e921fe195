/*
 * Runs a four-page wizard that imports categories and tables into a GXDevice through a protocol
 * add-in: from a device over a chosen media, from files of the add-in's type, or by merging saved
 * device files of the same protocol. m_CurrentPage and m_CurrentCustomPage drive navigation.
 * btnNext_Click does each page's work and advances, UpdateButtons shows the matching panel and
 * button states, and btnBack_Click returns to page 0 from any page. The protocol's extra pages,
 * found by scanning the add-in's assembly, are shown one at a time on page 1 by moving their
 * controls into a temporary panel. The import runs on page 2, and SearchFinished then lists the
 * device's tables and categories on page 3, where Finish removes the unchecked ones. The chosen
 * media, its COM property pages and its saved settings live under a current-user registry key
 * named after the add-in.
 */
using System;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Messaging;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Quarinix.Win32;
using Quarinix.Device;
using Quarinix.Device.Editor;
using Quarinix.Communication.Internal;
namespace GXDeviceEditor
{
    /// <summary>
    /// Wizard form that also implements IPropertyPageSite with members that do nothing.
    /// </summary>
    internal class ImportDlg : System.Windows.Forms.Form, IPropertyPageSite
    {
        /// <summary>
        /// Ticks once per second during an import to count elapsed seconds in ElapsedTime. It is
        /// started on entering page 2 and stopped by SearchFinished or by Cancel.
        /// </summary>
        System.Windows.Forms.Timer m_Timer;
        private System.ComponentModel.IContainer m_Components;
        public System.Collections.Hashtable m_Protocols;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        /// <summary>
        /// Wizard step: 0 chooses the source, 1 lists files or shows the media settings and the
        /// protocol's extra pages, 2 shows the running import, 3 lets the user pick which items to
        /// keep.
        /// </summary>
        private int m_CurrentPage = 0;
        private System.Drawing.Bitmap HeaderPic;
        private System.Windows.Forms.Button CancelBtn;
        private System.Drawing.Font HeaderTextFont;
        string BtnFinishText = "Finish";
        string BtnNextText = "Next >";
        string Page0Text;
        string Page1FileText;
        string Page1DeviceText;
        string Page2FileText;
        string Page2DeviceText;
        string Page3Text;
        public System.Windows.Forms.ProgressBar ProgressBar1;
        private System.Windows.Forms.Label ElapsedTime;
        /// <summary>
        /// Background import started from page 1 when no debugger is attached; CancelBtn_Click
        /// aborts it while it is still alive.
        /// </summary>
        private System.Threading.Thread m_SearchThread;
        private System.Windows.Forms.Panel MIBPanel;
        private System.Windows.Forms.TextBox TraceTB;
        private System.Windows.Forms.ColumnHeader DeviceListName;
        private System.Windows.Forms.Button AddMIBBtn;
        private System.Windows.Forms.ListView MIBList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Panel SearchPanel;
        /// <summary>
        /// Set to true only by CancelBtn_Click, right before the search thread is aborted.
        /// </summary>
        public bool m_IsClosing = false;
        private GXProtocolAddIn m_GXAddIn;
        private GXDevice m_GXDevice;
        private System.Windows.Forms.TextBox TraceOutput;
        private System.Windows.Forms.Panel ProtocolPanel;
        private System.Windows.Forms.RadioButton CustomProtocolRB;
        private System.Windows.Forms.Panel PropertiesPanel;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.Button SelectAllBtn;
        private System.Windows.Forms.Button DeselectAllBtn;
        private System.Windows.Forms.ColumnHeader NameClm;
        public System.Windows.Forms.RadioButton DeviceRB;
        private System.Windows.Forms.Panel MediaPanel;
        /// <summary>
        /// Created by LoadCustomPanel for each extra page. It holds that page's controls while
        /// shown and keeps the page Form in Tag, where BackupCustomPanel and ImportDlg_Paint reach
        /// it.
        /// </summary>
        private System.Windows.Forms.Panel CustomPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox MediasCB;
        /// <summary>
        /// Media created by MediasCB_SelectedIndexChanged for the chosen media name, null until one
        /// is chosen. UpdateButtons treats null as "preselect a media"; errors and closing the
        /// dialog close it.
        /// </summary>
        public IGXMedia2 SelectedMedia = null;
        private GXMediaFrame m_MediaFrame;
        private Button DefaultBtn;
        /// <summary>
        /// COM property pages of SelectedMedia, active inside m_MediaFrame. They are applied before
        /// the media opens or its settings are saved, and deactivated when the media changes or the
        /// dialog closes.
        /// </summary>
        System.Collections.ArrayList m_MediaPropertyPages = new ArrayList();
        /// <summary>
        /// Other properties Customs Form pages.
        /// </summary>
        internal System.Collections.Generic.List<System.Windows.Forms.Form> m_ProtocolCustomPages = new List<Form>();
        /// <summary>
        /// Index into m_ProtocolCustomPages of the extra page now in CustomPanel, or -1 while none
        /// is shown. After the last page is applied it keeps its value until btnBack_Click resets
        /// it.
        /// </summary>
        private int m_CurrentCustomPage = -1;
        /// <summary>
        /// Filter for the file picker, taken from the add-in's FileTypesFilter.
        /// </summary>
        private string m_fileFilters = string.Empty;
        /// <summary>
        /// Copied from RegistryDeviceRb when leaving page 0. True merges the listed device files;
        /// false runs the add-in's own import with its extra pages and media.
        /// </summary>
        private bool m_FromPublishedDevice = true;
        private IContainer components;
        private RadioButton RegistryDeviceRb;

        /// <summary>
        /// Builds the controls, applies localized texts, preselects a source option and collects
        /// the add-in's extra pages; any exception is shown.
        /// </summary>
        public ImportDlg(GXProtocolAddIn gxAddIn, GXDevice gxDevice, ref System.Windows.Forms.TextBox traceOutput)
        {
            try
            {
                GXCommon.Owner = this;
                InitializeComponent();
                m_GXAddIn = gxAddIn;
                m_GXDevice = gxDevice;
                TraceOutput = traceOutput;
                // Runs after InitializeComponent so the localized texts replace the designer
                // texts; the CustomProtocolRB caption set below is left as set here.
                UpdateResources();
                RegistryDeviceRb.Checked = true;
                // These assignments follow RegistryDeviceRb being checked. Within a radio group,
                // the last option set to Checked wins, so "From Device" is preselected if it is
                // enabled, otherwise the file option.
                CustomProtocolRB.Text = gxAddIn.Name + " File";
                m_fileFilters = gxAddIn.FileTypesFilter;
                CustomProtocolRB.Checked = CustomProtocolRB.Enabled = gxAddIn.ImportFromFileEnabled;
                DeviceRB.Enabled = DeviceRB.Checked = gxAddIn.ImportFromDeviceEnabled;
                IGXPropertyPages pageSource;
                System.Windows.Forms.Form[] pages;
                // Each type in the add-in's assembly that implements IGXPropertyPages is created
                // through its parameterless constructor and asked for its OtherPage pages. The
                // returned pages are appended in discovery order and later shown one by one on
                // page 1.
                foreach (System.Reflection.Module thisModule in m_GXAddIn.GetType().Assembly.GetModules())
                {
                    foreach (System.Type thisType in thisModule.GetTypes())
                    {
                        // A type that fails to be created or to return pages is skipped silently,
                        // so the remaining types are still scanned.
                        try
                        {
                            // The interface is matched by its full name string.
                            if (thisType.GetInterface(typeof(IGXPropertyPages).ToString()) != null)
                            {
                                pageSource = (IGXPropertyPages)Activator.CreateInstance(thisType);
                                pages = pageSource.GetPages(gxAddIn.Name, GXPropertyPageType.OtherPage, m_GXDevice);
                                if (pages != null)
                                {
                                    m_ProtocolCustomPages.AddRange(pages);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (System.Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
                // With DialogResult at None the form carries no closing result after the error;
                // the handlers below do the same.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the media and its pages are released
            // in ImportDlg_Closing.
            if (disposing) 
            {
                if (components != null) 
                {
                    components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            this.m_Timer = new System.Windows.Forms.Timer(this.components);
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.MIBPanel = new System.Windows.Forms.Panel();
            this.btnRemove = new System.Windows.Forms.Button();
            this.MIBList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.AddMIBBtn = new System.Windows.Forms.Button();
            this.SearchPanel = new System.Windows.Forms.Panel();
            this.TraceTB = new System.Windows.Forms.TextBox();
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.ElapsedTime = new System.Windows.Forms.Label();
            this.DeviceListName = new System.Windows.Forms.ColumnHeader();
            this.ProtocolPanel = new System.Windows.Forms.Panel();
            this.RegistryDeviceRb = new System.Windows.Forms.RadioButton();
            this.DeviceRB = new System.Windows.Forms.RadioButton();
            this.CustomProtocolRB = new System.Windows.Forms.RadioButton();
            this.PropertiesPanel = new System.Windows.Forms.Panel();
            this.DeselectAllBtn = new System.Windows.Forms.Button();
            this.SelectAllBtn = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.NameClm = new System.Windows.Forms.ColumnHeader();
            this.MediaPanel = new System.Windows.Forms.Panel();
            this.m_MediaFrame = new GXDeviceEditor.GXMediaFrame();
            this.panel1 = new System.Windows.Forms.Panel();
            this.MediasCB = new System.Windows.Forms.ComboBox();
            this.DefaultBtn = new System.Windows.Forms.Button();
            this.MIBPanel.SuspendLayout();
            this.SearchPanel.SuspendLayout();
            this.ProtocolPanel.SuspendLayout();
            this.PropertiesPanel.SuspendLayout();
            this.MediaPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Timer
            // 
            this.m_Timer.Interval = 1000;
            this.m_Timer.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // btnBack
            // 
            this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.btnBack.Location = new System.Drawing.Point(240, 396);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(75, 23);
            this.btnBack.TabIndex = 10;
            this.btnBack.Text = "< Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.btnNext.Location = new System.Drawing.Point(315, 396);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 11;
            this.btnNext.Text = "Next >";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(408, 396);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(75, 23);
            this.CancelBtn.TabIndex = 12;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // MIBPanel
            // 
            this.MIBPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.MIBPanel.Controls.Add(this.btnRemove);
            this.MIBPanel.Controls.Add(this.MIBList);
            this.MIBPanel.Controls.Add(this.AddMIBBtn);
            this.MIBPanel.Location = new System.Drawing.Point(0, 55);
            this.MIBPanel.Name = "MIBPanel";
            this.MIBPanel.Size = new System.Drawing.Size(514, 318);
            this.MIBPanel.TabIndex = 17;
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(392, 40);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(96, 23);
            this.btnRemove.TabIndex = 15;
            this.btnRemove.Text = "Remove file";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // MIBList
            // 
            this.MIBList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.MIBList.FullRowSelect = true;
            this.MIBList.Location = new System.Drawing.Point(8, 8);
            this.MIBList.Name = "MIBList";
            this.MIBList.Size = new System.Drawing.Size(376, 232);
            this.MIBList.TabIndex = 14;
            this.MIBList.UseCompatibleStateImageBehavior = false;
            this.MIBList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 150;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Folder";
            this.columnHeader2.Width = 220;
            // 
            // AddMIBBtn
            // 
            this.AddMIBBtn.Location = new System.Drawing.Point(392, 8);
            this.AddMIBBtn.Name = "AddMIBBtn";
            this.AddMIBBtn.Size = new System.Drawing.Size(96, 23);
            this.AddMIBBtn.Click += new System.EventHandler(this.AddMIBBtn_Click);
            this.AddMIBBtn.TabIndex = 13;
            this.AddMIBBtn.Text = "Add file...";
            // 
            // SearchPanel
            // 
            this.SearchPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SearchPanel.Controls.Add(this.TraceTB);
            this.SearchPanel.Location = new System.Drawing.Point(0, 55);
            this.SearchPanel.Name = "SearchPanel";
            this.SearchPanel.Size = new System.Drawing.Size(514, 318);
            this.SearchPanel.TabIndex = 22;
            // 
            // TraceTB
            // 
            this.TraceTB.Location = new System.Drawing.Point(8, 8);
            this.TraceTB.Multiline = true;
            this.TraceTB.Name = "TraceTB";
            this.TraceTB.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TraceTB.Size = new System.Drawing.Size(440, 232);
            this.TraceTB.TabIndex = 0;
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressBar1.Location = new System.Drawing.Point(8, 406);
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new System.Drawing.Size(224, 8);
            this.ProgressBar1.Step = 1;
            this.ProgressBar1.TabIndex = 23;
            // 
            // ElapsedTime
            // 
            this.ElapsedTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ElapsedTime.Location = new System.Drawing.Point(8, 390);
            this.ElapsedTime.Name = "ElapsedTime";
            this.ElapsedTime.Size = new System.Drawing.Size(104, 16);
            this.ElapsedTime.TabIndex = 25;
            this.ElapsedTime.Text = "0";
            this.ElapsedTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // DeviceListName
            // 
            this.DeviceListName.Text = "Name";
            this.DeviceListName.Width = 489;
            // 
            // ProtocolPanel
            // 
            this.ProtocolPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ProtocolPanel.Controls.Add(this.RegistryDeviceRb);
            this.ProtocolPanel.Controls.Add(this.DeviceRB);
            this.ProtocolPanel.Controls.Add(this.CustomProtocolRB);
            this.ProtocolPanel.Location = new System.Drawing.Point(0, 55);
            this.ProtocolPanel.Name = "ProtocolPanel";
            this.ProtocolPanel.Size = new System.Drawing.Size(514, 318);
            this.ProtocolPanel.TabIndex = 26;
            // 
            // RegistryDeviceRb
            // 
            this.RegistryDeviceRb.Location = new System.Drawing.Point(144, 104);
            this.RegistryDeviceRb.Name = "RegistryDeviceRb";
            this.RegistryDeviceRb.Size = new System.Drawing.Size(168, 24);
            this.RegistryDeviceRb.TabIndex = 3;
            this.RegistryDeviceRb.Text = "LOC_FromPublishedDevice";
            // 
            // DeviceRB
            // 
            this.DeviceRB.Checked = true;
            this.DeviceRB.Location = new System.Drawing.Point(144, 56);
            this.DeviceRB.Name = "DeviceRB";
            this.DeviceRB.Size = new System.Drawing.Size(168, 24);
            this.DeviceRB.TabIndex = 0;
            this.DeviceRB.TabStop = true;
            this.DeviceRB.Text = "From Device";
            // 
            // CustomProtocolRB
            // 
            this.CustomProtocolRB.Location = new System.Drawing.Point(144, 80);
            this.CustomProtocolRB.Name = "CustomProtocolRB";
            this.CustomProtocolRB.Size = new System.Drawing.Size(168, 24);
            this.CustomProtocolRB.TabIndex = 2;
            this.CustomProtocolRB.Text = "Custom File Type";
            this.CustomProtocolRB.CheckedChanged += new System.EventHandler(this.CustomProtocolRB_CheckedChanged);
            // 
            // PropertiesPanel
            // 
            this.PropertiesPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.PropertiesPanel.Controls.Add(this.DeselectAllBtn);
            this.PropertiesPanel.Controls.Add(this.SelectAllBtn);
            this.PropertiesPanel.Controls.Add(this.listView1);
            this.PropertiesPanel.Location = new System.Drawing.Point(0, 55);
            this.PropertiesPanel.Name = "PropertiesPanel";
            this.PropertiesPanel.Size = new System.Drawing.Size(514, 318);
            this.PropertiesPanel.TabIndex = 27;
            // 
            // DeselectAllBtn
            // 
            this.DeselectAllBtn.Location = new System.Drawing.Point(392, 48);
            this.DeselectAllBtn.Name = "DeselectAllBtn";
            this.DeselectAllBtn.Size = new System.Drawing.Size(96, 23);
            this.DeselectAllBtn.TabIndex = 14;
            this.DeselectAllBtn.Text = "Deselect All";
            this.DeselectAllBtn.Click += new System.EventHandler(this.DeselectAllBtn_Click);
            // 
            // SelectAllBtn
            // 
            this.SelectAllBtn.Location = new System.Drawing.Point(392, 16);
            this.SelectAllBtn.Name = "SelectAllBtn";
            this.SelectAllBtn.Size = new System.Drawing.Size(96, 23);
            this.SelectAllBtn.TabIndex = 13;
            this.SelectAllBtn.Text = "Select All";
            this.SelectAllBtn.Click += new System.EventHandler(this.SelectAllBtn_Click);
            // 
            // listView1
            // 
            this.listView1.CheckBoxes = true;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.NameClm});
            this.listView1.Location = new System.Drawing.Point(8, 8);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(376, 232);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // NameClm
            // 
            this.NameClm.Text = "Name";
            this.NameClm.Width = 372;
            // 
            // MediaPanel
            // 
            this.MediaPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.MediaPanel.Controls.Add(this.m_MediaFrame);
            this.MediaPanel.Controls.Add(this.panel1);
            this.MediaPanel.Location = new System.Drawing.Point(0, 55);
            this.MediaPanel.Name = "MediaPanel";
            this.MediaPanel.Size = new System.Drawing.Size(514, 318);
            this.MediaPanel.TabIndex = 28;
            // 
            // m_MediaFrame
            // 
            this.m_MediaFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_MediaFrame.Location = new System.Drawing.Point(0, 32);
            this.m_MediaFrame.Name = "m_MediaFrame";
            this.m_MediaFrame.Size = new System.Drawing.Size(496, 286);
            this.m_MediaFrame.TabIndex = 1;
            this.m_MediaFrame.TabStop = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.MediasCB);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(514, 32);
            this.panel1.TabIndex = 0;
            // 
            // MediasCB
            // 
            this.MediasCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MediasCB.Location = new System.Drawing.Point(64, 8);
            this.MediasCB.Name = "MediasCB";
            this.MediasCB.Size = new System.Drawing.Size(200, 21);
            this.MediasCB.Sorted = true;
            this.MediasCB.TabIndex = 0;
            this.MediasCB.SelectedIndexChanged += new System.EventHandler(this.MediasCB_SelectedIndexChanged);
            // 
            // DefaultBtn
            // 
            this.DefaultBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.DefaultBtn.Location = new System.Drawing.Point(8, 396);
            this.DefaultBtn.Name = "DefaultBtn";
            this.DefaultBtn.Size = new System.Drawing.Size(192, 23);
            this.DefaultBtn.TabIndex = 29;
            this.DefaultBtn.Text = "Default";
            this.DefaultBtn.Visible = false;
            this.DefaultBtn.Click += new System.EventHandler(this.DefaultBtn_Click);
            // 
            // ImportDlg
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(495, 428);
            this.ControlBox = false;
            this.Controls.Add(this.ProtocolPanel);
            this.Controls.Add(this.MediaPanel);
            this.Controls.Add(this.DefaultBtn);
            this.Controls.Add(this.MIBPanel);
            this.Controls.Add(this.SearchPanel);
            this.Controls.Add(this.ElapsedTime);
            this.Controls.Add(this.ProgressBar1);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.PropertiesPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportDlg";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device File Import";
            this.Load += new System.EventHandler(this.ImportDlg_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ImportDlg_Paint);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ImportDlg_Closing);
            this.MIBPanel.ResumeLayout(false);
            this.SearchPanel.ResumeLayout(false);
            this.SearchPanel.PerformLayout();
            this.ProtocolPanel.ResumeLayout(false);
            this.PropertiesPanel.ResumeLayout(false);
            this.MediaPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }        

        /// <summary>
        /// Counts seconds: each tick parses the label's number and writes it back plus one, so "41"
        /// becomes "42". A label that does not hold a number throws, and the error is shown.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            
            try
            {
                UInt64 value = Convert.ToUInt64(ElapsedTime.Text) + 1;
                ElapsedTime.Text = value.ToString();
                
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Closes the dialog and shows any exception from Close instead of passing it on.
        /// </summary>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            try
            {
                Close();
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Prepares the header image and bold font that ImportDlg_Paint draws, fills the media list
        /// and lays out page 0.
        /// </summary>
        private void ImportDlg_Load(object sender, System.EventArgs e)
        {
            try
            {
                HeaderPic = global::GXDeviceEditor.Properties.Resources.ImportHeader01;
                //Load the font for the device caption
                HeaderTextFont = new System.Drawing.Font(Font, FontStyle.Bold);
                MediasCB.Items.Clear();
                // No allowed media types allows every media, as in the device properties.
                foreach (GXMediaType it in m_GXDevice.AllowedMediaTypes.Count == 0 ? GXDeviceList.GetMediaTypes() : m_GXDevice.AllowedMediaTypes)
                {
                    // Only names are listed; the combo box is sorted, so the order here does not
                    // matter.
                    MediasCB.Items.Add(it.Name);
                }
                UpdateButtons();
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Loads each caption from the localized resources, including the Next and Finish texts
        /// that UpdateButtons swaps onto btnNext.
        /// </summary>
        private void UpdateResources()
        {
            Page0Text = Properties.Resources.ChooseFileTypeTxt;
            Page1FileText = Properties.Resources.AddToImportTxt;
            Page1DeviceText = Properties.Resources.SetMediaSettingsTxt;
            Page2FileText = Properties.Resources.ImportFromFilesTxt;
            Page2DeviceText = Properties.Resources.ImportingFromDeviceTxt;
            Page3Text = Properties.Resources.ChoosePropertiesTxt;
            BtnNextText = Properties.Resources.NextArrowTxt;
            BtnFinishText = Properties.Resources.FinishTxt;
            DefaultBtn.Text = Properties.Resources.SaveAsDefaultSettingsTxt;
            btnBack.Text = Properties.Resources.BackArrowTxt;
            btnNext.Text = Properties.Resources.NextArrowTxt;
            CancelBtn.Text = Properties.Resources.CancelTxt;
            btnRemove.Text = Properties.Resources.RemoveFileTxt;
            columnHeader1.Text = Properties.Resources.NameTxt;
            columnHeader2.Text = Properties.Resources.FolderTxt;
            AddMIBBtn.Text = Properties.Resources.AddFileTxt;
            DeviceListName.Text = Properties.Resources.NameTxt;            
            RegistryDeviceRb.Text = Properties.Resources.FromPublishedDeviceTxt;
            DeviceRB.Text = Properties.Resources.FromDeviceTxt;
            DeselectAllBtn.Text = Properties.Resources.DeselectAllTxt;
            SelectAllBtn.Text = Properties.Resources.SelectAllTxt;
            NameClm.Text = Properties.Resources.NameTxt;
            Text = Properties.Resources.DeviceFileImportTxt;
        }        

        /// <summary>
        /// Ends an import: re-enables the buttons and stops the elapsed timer. With ret false the
        /// wizard stays on page 2 with Next disabled and Back usable. With ret true it moves to
        /// page 3 by running the page-2 step of btnNext_Click, which lists the items.
        /// </summary>
        public void SearchFinished(bool ret)
        {
            try
            {
                btnNext.Enabled = btnBack.Enabled = true;
                m_Timer.Stop();
                btnNext.Select();
                if (!ret)
                {
                    UpdateButtons();
                    btnNext.Enabled = false;
                }
                else
                {
                    // Forced to 2 so btnNext_Click runs the listing step whatever page was
                    // current; that step then moves on to page 3.
                    m_CurrentPage = 2;
                    btnNext_Click(null, null);
                    UpdateButtons();
                }
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Draws the header image and a title for the current step. On an extra protocol page the
        /// title is the hosted form's Text; on pages 1 and 2 it depends on whether the device
        /// source is chosen.
        /// </summary>
        private void ImportDlg_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                Point pPic = new Point(0, 0);
                e.Graphics.DrawImage(HeaderPic, pPic);
                string text = null;
                if (m_CurrentCustomPage != -1)
                {
                    if (CustomPanel != null && CustomPanel.Tag is Form)
                    {
                        text = ((Form)CustomPanel.Tag).Text;
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
                else if (m_CurrentPage == 0)
                {
                    text = Page0Text;
                }
                else if (m_CurrentPage == 1)
                {
                    if (DeviceRB.Checked)
                    {
                        text = Page1DeviceText;
                    }
                    else
                    {
                        text = Page1FileText;
                    }
                }
                else if (m_CurrentPage == 2)
                {
                    if (DeviceRB.Checked)
                    {
                        text = Page2DeviceText;
                    }
                    else
                    {
                        text = Page2FileText;
                    }
                }
                else if (m_CurrentPage == 3)
                {
                    text = Page3Text;
                }
                // A page number outside 0 to 3 gives no title; otherwise the title is drawn at x
                // 40, y 10 over the header image.
                if (text != null)
                {
                    System.Drawing.PointF pt = new System.Drawing.PointF();
                    int left = 40;
                    float top = HeaderTextFont.Size + 2;
                    pt.X = left;
                    top = 10;
                    pt.Y = top;
                    e.Graphics.DrawString(text, HeaderTextFont, Brushes.Black, pt);
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Matches the visible panel and button states to m_CurrentPage and m_CurrentCustomPage,
        /// then invalidates the form so the header title is repainted. It runs after every page
        /// change and after errors.
        /// </summary>
        private void UpdateButtons()
        {
            // An extra protocol page on page 1 hides all standard panels and the progress display,
            // shows CustomPanel and enables both buttons. LoadCustomPanel creates CustomPanel
            // before this case can arise.
            if (m_CurrentCustomPage != -1 && m_CurrentPage == 1)
            {
                MIBPanel.Visible = false;
                MediaPanel.Visible = false;
                ProtocolPanel.Visible = false;
                SearchPanel.Visible = false;
                PropertiesPanel.Visible = false;
                ProgressBar1.Visible = false;
                ElapsedTime.Visible = false;
                btnNext.Text = BtnNextText;
                btnNext.Enabled = true;
                btnBack.Enabled = true;
                CustomPanel.Visible = true;
            }
            else
            {
                if (CustomPanel != null)
                {
                    CustomPanel.Visible = false;
                }
                // On page 1 both file sources show the file list; only the device source shows the
                // media settings.
                MIBPanel.Visible = (m_CurrentPage == 1 && !DeviceRB.Checked);
                MediaPanel.Visible = (m_CurrentPage == 1 && DeviceRB.Checked);
                if (m_CurrentPage == 1 && DeviceRB.Checked)
                {
                    // The first time the device source reaches page 1, the media saved as
                    // DefaultMedia by DefaultBtn_Click is preselected, or the first entry when
                    // none is saved. Setting SelectedIndex raises MediasCB_SelectedIndexChanged,
                    // which creates SelectedMedia. A saved name missing from the list gives index
                    // -1 and leaves Next disabled.
                    if (SelectedMedia == null && MediasCB.Items.Count > 0)
                    {                        
                        String path = "Software\\Quarinix\\GXDeviceEditor\\" + m_GXAddIn.Name;
                        RegistryKey key = Registry.CurrentUser.OpenSubKey(path);
                        object selectedMedia = null;
                        if (key != null)
                        {
                            selectedMedia = key.GetValue("DefaultMedia");
                            key.Close();
                            if (selectedMedia != null)
                            {
                                MediasCB.SelectedIndex = MediasCB.FindStringExact((string)selectedMedia);
                            }
                            else
                            {
                                MediasCB.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            MediasCB.SelectedIndex = 0;
                        }
                    }
                    btnNext.Enabled = (MediasCB.SelectedIndex != -1);
                }
                else if (m_CurrentPage == 1 && !DeviceRB.Checked)
                {
                    // Either file source needs at least one listed file before Next is enabled.
                    btnNext.Enabled = (MIBList.Items.Count != 0);
                }
                else if (m_CurrentPage == 1 && !RegistryDeviceRb.Checked)
                {
                    btnNext.Enabled = (MIBList.Items.Count > 0);
                }

                ProtocolPanel.Visible = m_CurrentPage == 0;
                SearchPanel.Visible = m_CurrentPage == 2;
                PropertiesPanel.Visible = m_CurrentPage == 3;
                // On page 3 Next becomes Finish; Back is disabled only on page 0.
                btnNext.Text = (m_CurrentPage == 3) ? BtnFinishText : BtnNextText;
                btnBack.Enabled = m_CurrentPage > 0;
                ProgressBar1.Visible = m_CurrentPage == 2;
                ElapsedTime.Visible = m_CurrentPage == 2; 
            }
            Invalidate();
        }

        /// <summary>
        /// Back always returns to page 0, dropping the shown extra page, the listed items and the
        /// trace. MIBList, SelectedMedia and any items already merged into the device are kept.
        /// </summary>
        private void btnBack_Click(object sender, System.EventArgs e)
        {            
            try
            {
                DefaultBtn.Visible = (m_CurrentPage == 2 && DeviceRB.Checked);
                if (m_CurrentCustomPage > -1)
                {
                    // The shown extra page gets its controls back before CustomPanel is dropped,
                    // so LoadCustomPanel can show it again on a later pass.
                    BackupCustomPanel();
                }
                CustomPanel = null;
                m_CurrentCustomPage = -1;
                m_CurrentPage = 0;
                listView1.Items.Clear();     
                TraceTB.Clear();
                btnNext.Enabled = true;
                UpdateButtons();
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Shows the extra page at m_CurrentCustomPage by moving all of its form's controls into a
        /// new panel with MediaPanel's bounds and anchor, then hands the page the device. The page
        /// must implement IGXPropertyPage, or the final cast throws.
        /// </summary>
        private void LoadCustomPanel()
        {
            //Release the old page...
            if (CustomPanel != null)
            {
                Controls.Remove(CustomPanel);
            }
            Form page = m_ProtocolCustomPages[m_CurrentCustomPage];
            CustomPanel = new System.Windows.Forms.Panel();
            CustomPanel.Visible = true;
            CustomPanel.Tag = page;
            CustomPanel.Bounds = MediaPanel.Bounds;
            CustomPanel.Anchor = MediaPanel.Anchor;
            Controls.Add(CustomPanel);
            page.Bounds = CustomPanel.Bounds;
            // Adding a control to another parent removes it from the form, so the loop keeps
            // taking index 0 until the form is empty.
            while (page.Controls.Count != 0)
            {
                CustomPanel.Controls.Add(page.Controls[0]);
            }
            ((IGXPropertyPage)CustomPanel.Tag).SetDevice(m_GXDevice);
        }

        /// <summary>
        /// Undoes LoadCustomPanel: moves the controls back into the page's form, stores the form
        /// again and removes the panel from the dialog. CustomPanel must not be null, and
        /// m_CurrentCustomPage must be a valid index.
        /// </summary>
        private void BackupCustomPanel()
        {
            Form page = (Form)CustomPanel.Tag;
            while (CustomPanel.Controls.Count != 0)
            {
                page.Controls.Add(CustomPanel.Controls[0]);
            }
            m_ProtocolCustomPages[m_CurrentCustomPage] = page;
            Controls.Remove(CustomPanel);
        }

        /// <summary>
        /// Does the work of the current page and advances: page 0 records the source, page 1 walks
        /// the extra pages and starts the import, page 2 lists the items, page 3 removes the
        /// unchecked ones and closes with OK. Any exception closes the media, refreshes the buttons
        /// and is shown.
        /// </summary>
        private void btnNext_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The save-as-default button is shown only when leaving page 0 with the device
                // source; any other Next hides it.
                DefaultBtn.Visible = (m_CurrentPage == 0 && DeviceRB.Checked);
                if (m_CurrentPage == 0)
                {
                    // The "published device" choice sets m_FromPublishedDevice to true. Page 1 then
                    // skips the protocol's custom pages and media handling, and the import merges
                    // items from the listed device files instead of calling the add-in.
                    m_FromPublishedDevice = RegistryDeviceRb.Checked;                                     
                    ++m_CurrentPage;                    
                    UpdateButtons();
                    return;
                }
                if (m_CurrentPage == 1)
                {
                    // With two extra pages, m_CurrentCustomPage goes from -1 to 0 on the first
                    // Next, then from 0 to 1 after page 0 is applied, and the third Next applies
                    // page 1 and falls through to the import. With none, -1 equals Count - 1 but
                    // CustomPanel is null and the next check fails too, so the import starts at
                    // once.
                    if (!m_FromPublishedDevice)
                    {
                        //If last page execute function and go next.
                        if (m_CurrentCustomPage == m_ProtocolCustomPages.Count - 1 && CustomPanel != null)
                        {
                            if (CustomPanel.Tag is IGXPropertyPage)
                            {
                                ((IGXPropertyPage)CustomPanel.Tag).OnApply();
                            }
                        }
                        //If last page is not reached go to next page.                    
                        else if (m_ProtocolCustomPages.Count != 0 && m_CurrentCustomPage < m_ProtocolCustomPages.Count - 1)
                        {
                            if (CustomPanel != null && Controls.Contains(CustomPanel))
                            {
                                if (CustomPanel.Tag is IGXPropertyPage)
                                {
                                    ((IGXPropertyPage)CustomPanel.Tag).OnApply();
                                }
                                BackupCustomPanel();
                            }

                            ++m_CurrentCustomPage;
                            LoadCustomPanel();
                            UpdateButtons();
                            return;
                        }                        

                        // The media is closed before its property pages apply, so new settings
                        // take effect on the OpenMedia call that follows. If OpenMedia throws, the
                        // catch below closes the media again and the wizard stays on page 1. A
                        // file import leaves the media that an earlier pass selected alone.
                        if (DeviceRB.Checked && SelectedMedia != null)
                        {
                            SelectedMedia.Close();                           
                            foreach (IPropertyPage page in m_MediaPropertyPages)
                            {
                                page.Apply();
                            }
                            TraceTB.Text = "--- Connecting ---\r\n";
                            SelectedMedia.OpenMedia();
                        }
                    }
                    // Entering page 2 shows the progress display. Both buttons stay disabled and
                    // the timer counts seconds until SearchFinished runs.
                    ++m_CurrentPage;
                    UpdateButtons();
                    ProgressBar1.Visible = true;
                    ElapsedTime.Visible = true;
                    ElapsedTime.Text = "0";
                    btnNext.Enabled = false;
                    btnBack.Enabled = false;
                    m_Timer.Start();
                    ArrayList fileNames = new ArrayList();
                    foreach (System.Windows.Forms.ListViewItem item in MIBList.Items)
                    {
                        string fileName = item.SubItems[1].Text + item.SubItems[0].Text;
                        fileNames.Add(fileName);
                    }
                    if (!m_FromPublishedDevice)
                    {
                        // With a debugger attached, the add-in import runs on the UI thread and
                        // SearchFinished follows directly. Otherwise a GXThread gets the inputs
                        // and runs SearchThread on a new thread, and this handler returns with the
                        // buttons still disabled.
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            bool ret = false;
                            if (DeviceRB.Checked)
                            {
                                // The device import also gets the extra pages, the opened media,
                                // and the trace box and progress bar to write to.
                                ret = m_GXAddIn.ImportFromDevice(m_ProtocolCustomPages.ToArray(), m_GXDevice, ref TraceTB, SelectedMedia, ref ProgressBar1);
                            }
                            else
                            {
                                ret = m_GXAddIn.ImportFromFile(m_GXDevice, ref TraceTB, fileNames, ref ProgressBar1);
                            }
                            SearchFinished(ret);
                        }
                        else
                        {
                            GXThread search = new GXThread(this);
                            search.FileNames = fileNames;
                            search.GXAddIn = m_GXAddIn;
                            search.Trace = TraceTB;
                            search.Device = m_GXDevice;
                            search.ProgressBar = ProgressBar1;
                            m_SearchThread = new System.Threading.Thread(new ThreadStart(search.SearchThread));
                            m_SearchThread.Start();
                        }
                    }
                    else
                    {
                        // Device files are merged synchronously on the UI thread; an empty list
                        // merges nothing and still finishes.
                        foreach (string it2 in fileNames)
                        {
                            // Each listed file is read, so its protocol check and merge run once
                            // per listed file. A protocol mismatch throws, ends the loop and lands
                            // in the catch below.
                            GXDevice device = GXDevice.Load(it2, m_GXAddIn);
                            if (device.ProtocolName != m_GXAddIn.Name)
                            {
                                throw new Exception("Device \"" + device.DeviceType + "\" uses different protocol than the current device.");
                            }
                            //Copy data
                            foreach (GXCategory cat in device.Categories)
                            {
                                // Items are matched by name only, and one whose name the device
                                // already has is skipped. If two files both hold a category named
                                // A, only the first file's A is added.
                                if (m_GXDevice.Categories.Find(cat.Name) == null)
                                {
                                    m_GXDevice.Categories.Add(cat);
                                }
                            }
                            foreach (GXTable tb in device.Tables)
                            {
                                if (m_GXDevice.Tables.Find(tb.Name) == null)
                                {
                                    m_GXDevice.Tables.Add(tb);
                                }
                            }
                            // Event categories and tables are merged the same way into the
                            // device's Events collections.
                            foreach (GXCategory cat in device.Events.Categories)
                            {
                                if (m_GXDevice.Events.Categories.Find(cat.Name) == null)
                                {
                                    m_GXDevice.Events.Categories.Add(cat);
                                }
                            }
                            foreach (GXTable tb in device.Events.Tables)
                            {
                                if (m_GXDevice.Events.Tables.Find(tb.Name) == null)
                                {
                                    m_GXDevice.Events.Tables.Add(tb);
                                }
                            }
                        }
                        // Goes straight to page 3 through SearchFinished.
                        SearchFinished(true);
                    }
                }
                else if (m_CurrentPage == 2)
                {
                    // Reached through SearchFinished. Every table and category of the device,
                    // including those it held before the import, is listed with a path-like name
                    // and the object in Tag; Events items are listed only when Events is not null.
                    foreach (GXTable tb in m_GXDevice.Tables)
                    {
                        System.Windows.Forms.ListViewItem item = listView1.Items.Add("Tables." + tb.Name);
                        item.ImageIndex = 5;
                        item.Tag = tb;
                    }
                    foreach (GXCategory cat in m_GXDevice.Categories)
                    {
                        System.Windows.Forms.ListViewItem item = listView1.Items.Add("Categories." + cat.Name);
                        item.ImageIndex = 3;
                        item.Tag = cat;
                    }
                    if (m_GXDevice.Events != null)
                    {
                        foreach (GXCategory cat in m_GXDevice.Events.Categories)
                        {
                            System.Windows.Forms.ListViewItem item = listView1.Items.Add("Notifies.Categories." + cat.Name);
                            item.ImageIndex = 3;
                            item.Tag = cat;
                        }
                        foreach (GXTable tb in m_GXDevice.Events.Tables)
                        {
                            System.Windows.Forms.ListViewItem item = listView1.Items.Add("Notifies.Tables." + tb.Name);
                            item.ImageIndex = 5;
                            item.Tag = tb;
                        }
                    }
                    // All listed items start checked.
                    SelectAllBtn_Click(null, null);
                    ++m_CurrentPage;
                    UpdateButtons();
                }
                else if (m_CurrentPage == 3)
                {
                    // The collection that holds an unchecked object decides where it is removed
                    // from: the main ones or those of the notifications.
                    foreach (ListViewItem it in listView1.Items)
                    {
                        if (!it.Checked)
                        {
                            // Parent is compared by reference with the device's own collection;
                            // anything else is removed from the Events collections.
                            if (it.Tag is GXCategory)
                            {
                                GXCategory cat = (GXCategory)it.Tag;
                                if (cat.Parent == m_GXDevice.Categories)
                                {
                                    m_GXDevice.Categories.Remove(cat);
                                }
                                else
                                {
                                    m_GXDevice.Events.Categories.Remove(cat);
                                }
                            }
                            else if (it.Tag is GXTable)
                            {
                                GXTable tb = (GXTable)it.Tag;
                                if (tb.Parent == m_GXDevice.Tables)
                                {
                                    m_GXDevice.Tables.Remove(tb);
                                }
                                else
                                {
                                    m_GXDevice.Events.Tables.Remove(tb);
                                }
                            }
                        }
                    }
                    // OK is set before Close so the caller receives it; ImportDlg_Closing then
                    // releases the media.
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    ++m_CurrentPage;
                    UpdateButtons();
                }
            }
            catch (Exception Ex)
            {
                //Close Interface if error occurs.
                if (SelectedMedia != null)
                {
                    // The media is closed on any failure, whatever page failed.
                    SelectedMedia.Close();
                }
                UpdateButtons();
                GXCommon.ShowError(this, Ex);
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// CancelBtn's DialogResult is Cancel, so a click normally closes the dialog. While the
        /// search thread is alive, it is aborted instead, DialogResult goes back to None so the
        /// dialog stays open, and SearchFinished(true) lists whatever the device holds on page 3.
        /// </summary>
        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                m_Timer.Stop();
                if (m_SearchThread != null && m_SearchThread.IsAlive)
                {
                    m_IsClosing = true;
                    m_SearchThread.Abort();
                    m_SearchThread = null;
                    DialogResult = DialogResult.None;
                    SearchFinished(true);
                }
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Lets the user pick several files matching the add-in's filter and appends each one as a
        /// name plus folder row; picking the same file twice lists it twice.
        /// </summary>
        private void AddMIBBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Multiselect = true;
                dlg.Filter = m_fileFilters;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (string it in dlg.FileNames)
                    {
                        // The folder ends with a separator: the name is appended to it when the
                        // files are imported.
                        MIBList.Items.Add(Path.GetFileName(it)).SubItems.Add(Path.GetDirectoryName(it) + Path.DirectorySeparatorChar);
                    }
                    btnNext.Enabled = (MIBList.Items.Count != 0);
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        private void btnRemove_Click(object sender, System.EventArgs e)
        {
            try
            {
                foreach (System.Windows.Forms.ListViewItem it in MIBList.SelectedItems)
                {
                    MIBList.Items.Remove(it);
                }
                // Next stays disabled once the last file is removed.
                btnNext.Enabled = (MIBList.Items.Count != 0);
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
                DialogResult = DialogResult.None;
            }
        }
                
        /// <summary>
        /// Fires both when the file option becomes checked and when it is unchecked. Any change
        /// through it empties the file list, including the preselection in the constructor.
        /// </summary>
        private void CustomProtocolRB_CheckedChanged(object sender, System.EventArgs e)
        {
            try
            {
                MIBList.Items.Clear();
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
                DialogResult = DialogResult.None;
            }
        }        

        /// <summary>
        /// Also called from the page-2 step with null arguments.
        /// </summary>
        private void SelectAllBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                foreach (System.Windows.Forms.ListViewItem it in listView1.Items)
                {
                    it.Checked = true;
                }
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
                DialogResult = DialogResult.None;
            }
        }

        private void DeselectAllBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                foreach (System.Windows.Forms.ListViewItem it in listView1.Items)
                {
                    it.Checked = false;
                }
            }
            catch(Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Replaces the current media with the one named by the selection. The old property pages
        /// are deactivated, the media is created through the device's client, its settings are
        /// loaded and its COM property pages are created inside m_MediaFrame. An index of -1 is
        /// ignored and keeps the previous media.
        /// </summary>
        private void MediasCB_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (MediasCB.SelectedIndex == -1)
                {
                    return;
                }
                foreach (IPropertyPage it in m_MediaPropertyPages)
                {
                    it.Deactivate();
                }
                m_MediaPropertyPages.Clear();
                SelectedMedia = (IGXMedia2)m_GXDevice.GXClient.SelectMedia(MediasCB.Items[MediasCB.SelectedIndex].ToString());
                GXMediaTypeCollection types = m_GXDevice.AllowedMediaTypes;
                ActiveXMessageFormatter.InitStreamedObject(SelectedMedia);
                object[] objects = new object[1];
                objects[0] = SelectedMedia;
                // The allowed entry for this media supplies the default settings. When the media
                // is not in AllowedMediaTypes, as when that list is empty and all media types were
                // offered, the defaults stay null.
                GXMediaType type = types[SelectedMedia.MediaTypeAsString];
                string sdefaultSettings = null;
                if (type != null)
                {
                    sdefaultSettings = type.DefaultMediaSettings;
                }
                // Settings saved under the add-in key plus the media name take precedence over the
                // defaults; the key is opened only to test that it exists.
                String path = "Software\\Quarinix\\GXDeviceEditor\\" + m_GXAddIn.Name + "\\" + MediasCB.Text;
                RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true);
                if (key != null)
                {
                    key.Close();
                    SelectedMedia.LoadSettings(path, false);
                }
                else
                {
                    SelectedMedia.SetSettings(sdefaultSettings);
                }
                // The media must implement ISpecifyPropertyPages. Each CLSID it returns becomes
                // one page: sited on m_MediaFrame, bound to the media, sized from its page info
                // and shown in the frame's window.
                ISpecifyPropertyPages pages = (ISpecifyPropertyPages)SelectedMedia;
                CAUUID ppages = new CAUUID();
                pages.GetPages(ref ppages);
                Guid[] guids = ppages.GetPages();
                foreach (Guid it in guids)
                {
                    System.Type typ = System.Type.GetTypeFromCLSID(it);
                    IPropertyPage page = (IPropertyPage)System.Activator.CreateInstance(typ);
                    page.SetPageSite(m_MediaFrame);
                    page.SetObjects(1, objects);
                    Rectangle rect = Rectangle.Empty;
                    PROPPAGEINFO info = new PROPPAGEINFO();
                    page.GetPageInfo(ref info);
                    rect.Width = info.size.Width;
                    rect.Height = info.size.Height;
                    // Kept so the pages can be applied before opening or saving, and deactivated
                    // later.
                    m_MediaPropertyPages.Add(page);
                    page.Activate(m_MediaFrame.Handle, ref rect, false);
                    page.Show(1);
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        #region IPropertyPageSite Members
        /// <summary>
        /// The site members do nothing because the media pages are sited on m_MediaFrame. This one
        /// returns 0.
        /// </summary>
        public uint TranslateAccelerator(System.Windows.Forms.Message msg)
        {
            return 0;
        }
        #endregion

        #region IPropertyPageSite Members
        public void GetPageContainer(ref object ppUnk)
        {
        }
        #endregion

        #region IPropertyPageSite Members
        public void GetLocaleID(ref uint localeID)
        {
        }
        #endregion

        #region IPropertyPageSite Members
        public void OnStatusChange(PropPageStatus dwFlags)
        {
        }
        #endregion

        /// <summary>
        /// Runs on each close, with OK, Cancel or otherwise. It deactivates the media pages and
        /// closes the media, so nothing stays open once the dialog is gone.
        /// </summary>
        private void ImportDlg_Closing(object sender, CancelEventArgs e)
        {
            foreach (IPropertyPage it in m_MediaPropertyPages)
            {
                it.Deactivate();
            }
            m_MediaPropertyPages.Clear();
            if (SelectedMedia != null)
            {
                SelectedMedia.Close();
                SelectedMedia = null;
            }
        }

        /// <summary>
        /// Stores the chosen media as the add-in's DefaultMedia, which UpdateButtons reads back. It
        /// then applies the pages so the media holds what the user entered, and saves its settings
        /// under a subkey named by the media type. Nothing happens without a selected media.
        /// </summary>
        private void DefaultBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (SelectedMedia != null)
                {
                    String path = "Software\\Quarinix\\GXDeviceEditor\\" + m_GXAddIn.Name;
                    RegistryKey key = Registry.CurrentUser.CreateSubKey(path);
                    key.SetValue("DefaultMedia", SelectedMedia.MediaTypeAsString);
                    key.Close();
                    foreach (IPropertyPage it in m_MediaPropertyPages)
                    {
                        it.Apply();
                    }
                    path += "\\" + SelectedMedia.MediaTypeAsString;
                    SelectedMedia.SaveSettings(path, false);
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }
    }
}
