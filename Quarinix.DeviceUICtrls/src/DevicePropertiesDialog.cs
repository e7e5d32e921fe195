/*
 * Modal form that edits an existing device, or creates a new one, for a device group or for the
 * collection of active devices. The constructor works out the target group or collection, fills
 * the device type list and the media list, and loads the device's name, resend count, wait time,
 * refresh rate and disabled actions into the controls. When the user picks another device type, a
 * new device replaces the old one; a device that already belongs to a group is kept in
 * m_ReplacedDevice until OK. On OK the values are validated and written back, any replaced device
 * is removed and disposed, and the device is placed in its group or collection. Cancel disposes
 * only a device that has no parent.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System;
using Quarinix.Communication;
using Quarinix.Communication.Internal;
using Quarinix.Device;
using Quarinix.Device.Editor;
using Microsoft.Win32;

namespace Quarinix.DeviceUICtrls
{
    internal class DevicePropertiesDialog : System.Windows.Forms.Form
    {

        private System.ComponentModel.IContainer m_Components = null;
        /// <summary>
        /// Supplies the extra disabled-actions tab page; OK copies its DisabledActions back to the
        /// device.
        /// </summary>
        private DisabledAction m_DisActions;
        private GXDeviceGroup m_DeviceGroup = null;
        /// <summary>
        /// Set only when the dialog is opened on a device collection. When it is not null, the
        /// group picker and refresh rate are disabled and OK adds the device to this collection
        /// instead of to a group.
        /// </summary>
        private GXDeviceCollection m_ActiveServers = null;
        private GXDeviceList m_DeviceList = null;
        private GXDevice m_Device = null;
        /// <summary>
        /// Original device of a group, kept after a type change so that Cancel leaves it untouched;
        /// OK removes and disposes it.
        /// </summary>
        private GXDevice m_ReplacedDevice = null;
        /// <summary>
        /// Media of the device being edited, reread whenever the media selection changes; the
        /// settings button opens its property page.
        /// </summary>
        private IGXMedia2 m_NewMedia = null;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button OKBtn;
        private System.Windows.Forms.Label DeviceTypeLbl;
        private System.Windows.Forms.ComboBox DeviceTypeCb;
        private System.Windows.Forms.ComboBox MediaListCb;
        private System.Windows.Forms.Button MediaSettingsBtn;
        private System.Windows.Forms.Label DeviceMediaLbl;
        private System.Windows.Forms.Label RefreshRateLbl;
        private System.Windows.Forms.TextBox DeviceNameTb;
        private System.Windows.Forms.Label DeviceNameLbl;
        private System.Windows.Forms.Label DeviceGroupLbl;
        private DeviceGroupView DeviceGroupCb;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage GeneralTab;
        private System.Windows.Forms.PropertyGrid editParamPg;
        private System.Windows.Forms.TabPage ParametersTab;
        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.Button DefaultDeviceTypeBtn;
        private System.Windows.Forms.Label ResendCountLbl;
        private System.Windows.Forms.Label WaitTimeLbl;
        private System.Windows.Forms.DateTimePicker WaitTimeTb;
        private System.Windows.Forms.PropertyGrid ShowParamPg;
        private System.Windows.Forms.TextBox ResendCountTb;
        private System.Windows.Forms.DateTimePicker RefreshRateTp;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Sets exactly one of m_DeviceGroup or m_ActiveServers from the tree node the dialog was
        /// opened on. Devices, tables, categories and properties resolve to the grandparent of
        /// their device, which is cast to a group. Any other node type throws, and the
        /// constructor's catch then closes the dialog.
        /// </summary>
        private void GetDeviceGroup(Object target)
        {
            if (target is GXDeviceGroup)
            {
                m_DeviceGroup = (GXDeviceGroup)target;
            }
            else if (target is GXDevice)
            {
                m_DeviceGroup = (GXDeviceGroup)((GXDevice)target).Parent.Parent;
            }
            else if (target is GXTable)
            {
                m_DeviceGroup = (GXDeviceGroup)((GXTable)target).Device.Parent.Parent;
            }
            else if (target is GXCategory)
            {
                m_DeviceGroup = (GXDeviceGroup)((GXCategory)target).Device.Parent.Parent;
            }
            else if (target is GXProperty)
            {
                m_DeviceGroup = (GXDeviceGroup)((GXProperty)target).Device.Parent.Parent;
            }
            else if (target is GXDeviceCollection)
            {
                m_ActiveServers = (GXDeviceCollection)target;
            }
            else
            {
                throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.ErrUnknownNodeTxt);
            }
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="device"></param>
        /// <param name="target"></param>
        /// <param name="list"></param>
        public DevicePropertiesDialog(GXDevice device, Object target, GXDeviceList list)
        {
            try
            {
                //Required for Windows Form Designer support
                InitializeComponent();
                // Must run before the device fields are loaded, because the group fallback and the
                // active-collection mode below depend on what it sets.
                GetDeviceGroup(target);
                //Setup language specific strings that cannot be localized with resx..
                DeviceTypeCb.DrawMode = DrawMode.OwnerDrawFixed;
                DeviceTypeCb.DrawItem += new DrawItemEventHandler(DeviceTypeCb_DrawItem);
                CancelBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.CancelTxt;
                OKBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.OKTxt;
                MediaSettingsBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.OptionsTxt;
                DeviceNameLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.DeviceNameTxt;
                DeviceGroupLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.DeviceGroupTxt;
                RefreshRateLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.RefreshRateTxt;
                DeviceMediaLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.MediaTxt;
                DeviceTypeLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.DeviceTypeTxt;
                DefaultDeviceTypeBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.SetDefaultDeviceTypeTxt;
                this.ResendCountLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.ResendCountTxt;
                this.WaitTimeLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.WaitTimeMsTxt;
                this.GeneralTab.Text = Quarinix.DeviceUICtrls.Properties.Resources.GeneralTxt;
                this.ParametersTab.Text = Quarinix.DeviceUICtrls.Properties.Resources.ParametersTxt;
                this.Text = Quarinix.DeviceUICtrls.Properties.Resources.DevicePropertiesTxt;
                helpProvider1.SetHelpString(DeviceNameTb, Quarinix.DeviceUICtrls.Properties.Resources.DeviceNameHelp);
                helpProvider1.SetHelpString(DeviceGroupCb, Quarinix.DeviceUICtrls.Properties.Resources.DeviceGroupHelp);
                helpProvider1.SetHelpString(DeviceTypeCb, Quarinix.DeviceUICtrls.Properties.Resources.DeviceTypeHelp);
                helpProvider1.SetHelpString(MediaListCb, Quarinix.DeviceUICtrls.Properties.Resources.MediaListHelp);
                helpProvider1.SetHelpString(RefreshRateTp, Quarinix.DeviceUICtrls.Properties.Resources.RefreshRateHelp);
                helpProvider1.SetHelpString(OKBtn, Quarinix.DeviceUICtrls.Properties.Resources.OKHelp);
                helpProvider1.SetHelpString(CancelBtn, Quarinix.DeviceUICtrls.Properties.Resources.CancelHelp);
                //Update device groups and device list.
                DeviceGroupCb.UpdateTree(list);
                DeviceGroupCb.ShowContextMenu = false;

                //Fille device info.
                if (device == null)
                {
                    DeviceGroupCb.SelectedObject = m_DeviceGroup;
                }
                else
                {
                    // A device that is not yet in a collection has no grandparent, so the group
                    // the dialog was opened on is used instead.
                    if (device.Parent != null && device.Parent.Parent != null)
                    {
                        DeviceGroupCb.SelectedObject = device.Parent.Parent;
                    }
                    else
                    {
                        DeviceGroupCb.SelectedObject = m_DeviceGroup;
                    }
                    DeviceNameTb.Text = device.Name;
                    m_Device = device;
                    // Read before SetupMediaList so that the device's current media is preselected
                    // rather than replaced.
                    m_NewMedia = m_Device.GXClient.Media as IGXMedia2;
                    this.UpdateResendCnt(m_Device.ResendCount);
                    this.UpdateWaitTime(m_Device.WaitTime);
                }
                // The group picker is enabled unless the dialog was opened on the active device
                // collection.
                DeviceGroupCb.Enabled = m_ActiveServers == null;
                m_DeviceList = list;
                // With no device given, this is where m_Device is first created from the default
                // or first device type, so the lines below it can dereference m_Device.
                SetupDeviceTypesList();

                // The handler is detached while the list is filled so that setting the selection
                // does not select and assign a new media to the device.
                this.MediaListCb.SelectedIndexChanged -= new EventHandler(this.OnSelectedMediaChanged);
                SetupMediaList();
                this.MediaListCb.SelectedIndexChanged += new EventHandler(this.OnSelectedMediaChanged);

                // The picker shows a duration as a time of day: UpdateInterval seconds are added
                // to the picker's minimum date, which starts at midnight. For example, 90 seconds
                // displays as 00:01:30.
                RefreshRateTp.Value = new DateTime(m_Device.UpdateInterval * TimeSpan.TicksPerSecond + RefreshRateTp.MinDate.Ticks);
                // While the device is connected or monitoring, its media, type and the OK button
                // are locked.
                this.MediaListCb.Enabled = this.DeviceTypeCb.Enabled = OKBtn.Enabled = (m_Device.Status & (States.Connected | States.Monitoring)) == 0;
                m_DisActions = new DisabledAction(m_Device, m_Device.DisabledActions);
                tabControl1.TabPages.Add(m_DisActions.DisabledActionsTB);
                RefreshRateTp.Enabled = RefreshRateLbl.Enabled = (m_ActiveServers == null);
                UpdateParameterGrids();


            }
            catch (Exception ex)
            {
                OKBtn.Enabled = false;
                GXCommon.ShowError(ex);
                this.DialogResult = DialogResult.Cancel;
                // The form is not shown yet, so closing is deferred to Load; ShowDialog then
                // returns at once with Cancel.
                this.Load += delegate { this.Close(); };
            }
        }

        /// <summary>
        /// Creates a device from the type at defaultIndex when none exists yet, then selects that
        /// type. If creation fails, that type is dropped from the list and the first remaining type
        /// is tried, repeating until one succeeds; if every type fails and the list empties, the
        /// exception from RemoveAt reaches the caller.
        /// </summary>
        private void SelectDefaultDevice(int defaultIndex)
        {
            try
            {
                GXDeviceType devType = DeviceTypeCb.Items[defaultIndex] as GXDeviceType;
                if (m_Device == null)
                {
                    m_Device = GXDevice.Create(devType.Protocol, devType.Name, "");
                }
                DeviceTypeCb.SelectedIndex = defaultIndex;
            }
            catch (Exception)
            {
                m_Device = null;
                DeviceTypeCb.Items.RemoveAt(defaultIndex);
                SelectDefaultDevice(0);
            }
        }

        /// <summary>
        /// Fills device types to list.
        /// </summary>
        private void SetupDeviceTypesList()
        {
            // The default is stored as "path;protocol" by DefaultDeviceTypeBtn_Click. A value such
            // as "A;B" gives name A and protocol B; any value without exactly one separator is
            // ignored and the first type is used.
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Quarinix\\GXDirector");
            string name = key == null ? null : Convert.ToString(key.GetValue("DefaultDeviceType"));
            if (key != null)
            {
                key.Close();
            }
            string proName = string.Empty;
            bool defaultSet = false;
            if (name != null && name.Split(';').Length == 2)
            {
                proName = name.Split(';')[1];
                name = name.Split(';')[0];
                defaultSet = true;
            }
            // Types are sorted by path followed by protocol. Two types with the same path and
            // protocol make SortedList.Add throw, which ends construction with an error.
            SortedList groups = new SortedList();
            foreach (GXDeviceType it in m_DeviceList.GetDeviceTypes(string.Empty, false))
            {
                groups.Add(it.Path + it.Protocol, it);
            }
            foreach (GXDeviceType it in groups.GetValueList())
            {
                DeviceTypeCb.Items.Add(it);
            }
            if (DeviceTypeCb.Items.Count == 0)
            {
                throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.NoDevicesInstalledTxt);
            }
            else if (m_Device != null)
            {
                //Set selected device type if known.
                foreach (GXDeviceType it in DeviceTypeCb.Items)
                {
                    // An existing device is matched by type name and protocol, ignoring case; if
                    // several entries match, the last one wins.
                    if (string.Compare(it.Name, m_Device.DeviceType, true) == 0 &&
                        string.Compare(it.Protocol, m_Device.ProtocolName, true) == 0)
                    {
                        DeviceTypeCb.SelectedIndex = DeviceTypeCb.Items.IndexOf(it);
                    }
                }
            }
            else
            {
                //Search default device type or select first in the list.
                int defaultIndex = 0;
                if (defaultSet)
                {
                    foreach (GXDeviceType it in DeviceTypeCb.Items)
                    {
                        // The stored default is matched by path, not by name, and
                        // case-sensitively, unlike the match above.
                        if (it.Path == name && it.Protocol == proName)
                        {
                            defaultIndex = DeviceTypeCb.Items.IndexOf(it);
                        }
                    }
                }
                if (defaultIndex < 0)
                {
                    defaultIndex = 0;
                }
                SelectDefaultDevice(defaultIndex);
                // Fills the media list for the new device; the media handler is still attached
                // here, so selecting the first media also assigns it to the device.
                SetupMediaListWhenDeviceChange(true);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the reference is dropped here; the device is not disposed, since a group may
            // own it. Temporary devices are disposed by Cancel or a type change.
            if (disposing)
            {
                if (m_Device != null)
                {
                    m_Device = null;
                }
                if (m_Components != null)
                {
                    m_Components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.DeviceTypeLbl = new System.Windows.Forms.Label();
            this.DeviceTypeCb = new System.Windows.Forms.ComboBox();
            this.MediaListCb = new System.Windows.Forms.ComboBox();
            this.MediaSettingsBtn = new System.Windows.Forms.Button();
            this.DeviceMediaLbl = new System.Windows.Forms.Label();
            this.RefreshRateLbl = new System.Windows.Forms.Label();
            this.DeviceNameTb = new System.Windows.Forms.TextBox();
            this.DeviceNameLbl = new System.Windows.Forms.Label();
            this.DeviceGroupLbl = new System.Windows.Forms.Label();
            this.DeviceGroupCb = new Quarinix.DeviceUICtrls.DeviceGroupView();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.GeneralTab = new System.Windows.Forms.TabPage();
            this.WaitTimeTb = new System.Windows.Forms.DateTimePicker();
            this.editParamPg = new System.Windows.Forms.PropertyGrid();
            this.RefreshRateTp = new System.Windows.Forms.DateTimePicker();
            this.WaitTimeLbl = new System.Windows.Forms.Label();
            this.ResendCountTb = new System.Windows.Forms.TextBox();
            this.ResendCountLbl = new System.Windows.Forms.Label();
            this.DefaultDeviceTypeBtn = new System.Windows.Forms.Button();
            this.ParametersTab = new System.Windows.Forms.TabPage();
            this.ShowParamPg = new System.Windows.Forms.PropertyGrid();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.tabControl1.SuspendLayout();
            this.GeneralTab.SuspendLayout();
            this.ParametersTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // CancelBtn
            // 
            this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right) | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Location = new System.Drawing.Point(288, 448);
            this.CancelBtn.Name = "CancelBtn";
            this.helpProvider1.SetShowHelp(this.CancelBtn, true);
            this.CancelBtn.Size = new System.Drawing.Size(72, 24);
            this.CancelBtn.TabIndex = 102;
            this.CancelBtn.Text = "&Cancel";
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // OKBtn
            // 
            this.OKBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right) | System.Windows.Forms.AnchorStyles.Right)));
            this.OKBtn.Location = new System.Drawing.Point(208, 448);
            this.OKBtn.Name = "OKBtn";
            this.helpProvider1.SetShowHelp(this.OKBtn, true);
            this.OKBtn.Size = new System.Drawing.Size(72, 24);
            this.OKBtn.TabIndex = 101;
            this.OKBtn.Text = "&OK";
            this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
            // 
            // DeviceTypeLbl
            // 
            this.DeviceTypeLbl.Location = new System.Drawing.Point(8, 64);
            this.DeviceTypeLbl.Name = "DeviceTypeLbl";
            this.DeviceTypeLbl.Size = new System.Drawing.Size(100, 16);
            this.DeviceTypeLbl.TabIndex = 25;
            this.DeviceTypeLbl.Text = "Device type:";
            // 
            // DeviceTypeCb
            // 
            this.DeviceTypeCb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DeviceTypeCb.Location = new System.Drawing.Point(120, 64);
            this.DeviceTypeCb.Name = "DeviceTypeCb";
            this.helpProvider1.SetShowHelp(this.DeviceTypeCb, true);
            this.DeviceTypeCb.Size = new System.Drawing.Size(224, 21);
            this.DeviceTypeCb.TabIndex = 2;
            this.DeviceTypeCb.SelectionChangeCommitted += new System.EventHandler(this.DeviceTypeCb_SelectionChangeCommitted);
            // 
            // MediaListCb
            // 
            this.MediaListCb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MediaListCb.Location = new System.Drawing.Point(120, 88);
            this.MediaListCb.Name = "MediaListCb";
            this.helpProvider1.SetShowHelp(this.MediaListCb, true);
            this.MediaListCb.Size = new System.Drawing.Size(120, 21);
            this.MediaListCb.Sorted = true;
            this.MediaListCb.TabIndex = 3;
            this.MediaListCb.SelectedIndexChanged +=new EventHandler(OnSelectedMediaChanged);
            // 
            // MediaSettingsBtn
            // 
            this.MediaSettingsBtn.Location = new System.Drawing.Point(248, 88);
            this.MediaSettingsBtn.Name = "MediaSettingsBtn";
            this.helpProvider1.SetShowHelp(this.MediaSettingsBtn, true);
            this.MediaSettingsBtn.Size = new System.Drawing.Size(96, 23);
            this.MediaSettingsBtn.TabIndex = 4;
            this.MediaSettingsBtn.Text = "&Settings...";
            this.MediaSettingsBtn.Click += new System.EventHandler(this.MediaSettingsBtn_Click);
            // 
            // DeviceMediaLbl
            // 
            this.DeviceMediaLbl.Location = new System.Drawing.Point(8, 88);
            this.DeviceMediaLbl.Name = "DeviceMediaLbl";
            this.DeviceMediaLbl.Size = new System.Drawing.Size(100, 16);
            this.DeviceMediaLbl.TabIndex = 23;
            this.DeviceMediaLbl.Text = "Media:";
            // 
            // RefreshRateLbl
            // 
            this.RefreshRateLbl.Location = new System.Drawing.Point(8, 112);
            this.RefreshRateLbl.Name = "RefreshRateLbl";
            this.RefreshRateLbl.Size = new System.Drawing.Size(100, 16);
            this.RefreshRateLbl.TabIndex = 21;
            this.RefreshRateLbl.Text = "Refresh rate:";
            // 
            // DeviceNameTb
            // 
            this.DeviceNameTb.Location = new System.Drawing.Point(120, 16);
            this.DeviceNameTb.Name = "DeviceNameTb";
            this.helpProvider1.SetShowHelp(this.DeviceNameTb, true);
            this.DeviceNameTb.Size = new System.Drawing.Size(224, 20);
            this.DeviceNameTb.TabIndex = 0;
            // 
            // DeviceNameLbl
            // 
            this.DeviceNameLbl.Location = new System.Drawing.Point(8, 16);
            this.DeviceNameLbl.Name = "DeviceNameLbl";
            this.DeviceNameLbl.Size = new System.Drawing.Size(100, 16);
            this.DeviceNameLbl.TabIndex = 14;
            this.DeviceNameLbl.Text = "Device Name:";
            // 
            // DeviceGroupLbl
            // 
            this.DeviceGroupLbl.Location = new System.Drawing.Point(8, 40);
            this.DeviceGroupLbl.Name = "DeviceGroupLbl";
            this.DeviceGroupLbl.Size = new System.Drawing.Size(100, 16);
            this.DeviceGroupLbl.TabIndex = 26;
            this.DeviceGroupLbl.Text = "Device Group:";
            // 
            // DeviceGroupCb
            // 
            this.DeviceGroupCb.CheckBoxes = false;
            this.DeviceGroupCb.Location = new System.Drawing.Point(120, 40);
            this.DeviceGroupCb.Name = "DeviceGroupCb";
            this.DeviceGroupCb.ShowContextMenu = true;
            this.DeviceGroupCb.ShowDeviceGroups = true;
            this.DeviceGroupCb.ShowDeviceList = false;
            this.DeviceGroupCb.ShowDevices = false;
            this.helpProvider1.SetShowHelp(this.DeviceGroupCb, true);
            this.DeviceGroupCb.ShowNotifies = false;
            this.DeviceGroupCb.ShowProperties = false;
            this.DeviceGroupCb.Size = new System.Drawing.Size(224, 20);
            this.DeviceGroupCb.TabIndex = 1;
            this.DeviceGroupCb.TextReadOnly = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.GeneralTab);
            this.tabControl1.Controls.Add(this.ParametersTab);
            this.tabControl1.Location = new System.Drawing.Point(8, 8);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(360, 434);
            this.tabControl1.TabIndex = 28;
            // 
            // GeneralTab
            // 
            this.GeneralTab.Controls.Add(this.WaitTimeTb);
            this.GeneralTab.Controls.Add(this.editParamPg);
            this.GeneralTab.Controls.Add(this.RefreshRateTp);
            this.GeneralTab.Controls.Add(this.WaitTimeLbl);
            this.GeneralTab.Controls.Add(this.ResendCountTb);
            this.GeneralTab.Controls.Add(this.ResendCountLbl);
            this.GeneralTab.Controls.Add(this.DeviceNameLbl);
            this.GeneralTab.Controls.Add(this.DeviceGroupLbl);
            this.GeneralTab.Controls.Add(this.DeviceMediaLbl);
            this.GeneralTab.Controls.Add(this.RefreshRateLbl);
            this.GeneralTab.Controls.Add(this.MediaListCb);
            this.GeneralTab.Controls.Add(this.DeviceGroupCb);
            this.GeneralTab.Controls.Add(this.DeviceTypeLbl);
            this.GeneralTab.Controls.Add(this.DeviceTypeCb);
            this.GeneralTab.Controls.Add(this.MediaSettingsBtn);
            this.GeneralTab.Controls.Add(this.DeviceNameTb);
            this.GeneralTab.Controls.Add(this.DefaultDeviceTypeBtn);
            this.GeneralTab.Location = new System.Drawing.Point(4, 22);
            this.GeneralTab.Name = "GeneralTab";
            this.GeneralTab.Size = new System.Drawing.Size(352, 408);
            this.GeneralTab.TabIndex = 0;
            this.GeneralTab.Text = "GeneralTab";
            this.GeneralTab.UseVisualStyleBackColor = true;
            // 
            // WaitTimeTb
            // 
            this.WaitTimeTb.CustomFormat = "HH:mm:ss";
            this.WaitTimeTb.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.WaitTimeTb.Location = new System.Drawing.Point(120, 162);
            this.WaitTimeTb.Name = "WaitTimeTb";
            this.helpProvider1.SetShowHelp(this.WaitTimeTb, true);
            this.WaitTimeTb.ShowUpDown = true;
            this.WaitTimeTb.Size = new System.Drawing.Size(224, 20);
            this.WaitTimeTb.TabIndex = 8;
            // 
            // editParamPg
            // 
            this.editParamPg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.editParamPg.Location = new System.Drawing.Point(11, 186);
            this.editParamPg.Name = "editParamPg";
            this.editParamPg.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.editParamPg.Size = new System.Drawing.Size(333, 152);
            this.editParamPg.TabIndex = 39;
            this.editParamPg.ToolbarVisible = false;
            // 
            // RefreshRateTp
            // 
            this.RefreshRateTp.CustomFormat = "HH:mm:ss";
            this.RefreshRateTp.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.RefreshRateTp.Location = new System.Drawing.Point(120, 112);
            this.RefreshRateTp.Name = "RefreshRateTp";
            this.helpProvider1.SetShowHelp(this.RefreshRateTp, true);
            this.RefreshRateTp.ShowUpDown = true;
            this.RefreshRateTp.Size = new System.Drawing.Size(224, 20);
            this.RefreshRateTp.TabIndex = 6;
            // 
            // WaitTimeLbl
            // 
            this.WaitTimeLbl.Location = new System.Drawing.Point(8, 160);
            this.WaitTimeLbl.Name = "WaitTimeLbl";
            this.WaitTimeLbl.Size = new System.Drawing.Size(100, 16);
            this.WaitTimeLbl.TabIndex = 35;
            this.WaitTimeLbl.Text = "Wait Time:";
            // 
            // ResendCountTb
            // 
            this.ResendCountTb.Location = new System.Drawing.Point(120, 136);
            this.ResendCountTb.Name = "ResendCountTb";
            this.helpProvider1.SetShowHelp(this.ResendCountTb, true);
            this.ResendCountTb.Size = new System.Drawing.Size(224, 20);
            this.ResendCountTb.TabIndex = 7;
            // 
            // ResendCountLbl
            // 
            this.ResendCountLbl.Location = new System.Drawing.Point(8, 136);
            this.ResendCountLbl.Name = "ResendCountLbl";
            this.ResendCountLbl.Size = new System.Drawing.Size(112, 16);
            this.ResendCountLbl.TabIndex = 33;
            this.ResendCountLbl.Text = "Resend Count:";
            // 
            // DefaultDeviceTypeBtn
            // 
            this.DefaultDeviceTypeBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.DefaultDeviceTypeBtn.Location = new System.Drawing.Point(8, 344);
            this.DefaultDeviceTypeBtn.Name = "DefaultDeviceTypeBtn";
            this.DefaultDeviceTypeBtn.Size = new System.Drawing.Size(144, 24);
            this.DefaultDeviceTypeBtn.TabIndex = 14;
            this.DefaultDeviceTypeBtn.Text = "Set as default device type";
            this.DefaultDeviceTypeBtn.Click += new System.EventHandler(this.DefaultDeviceTypeBtn_Click);
            // 
            // ParametersTab
            // 
            this.ParametersTab.Controls.Add(this.ShowParamPg);
            this.ParametersTab.Location = new System.Drawing.Point(4, 22);
            this.ParametersTab.Name = "ParametersTab";
            this.ParametersTab.Size = new System.Drawing.Size(352, 408);
            this.ParametersTab.TabIndex = 1;
            this.ParametersTab.Text = "ParametersTab";
            this.ParametersTab.UseVisualStyleBackColor = true;
            // 
            // ShowParamPg
            // 
            this.ShowParamPg.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ShowParamPg.Location = new System.Drawing.Point(3, 3);
            this.ShowParamPg.Name = "ShowParamPg";
            this.ShowParamPg.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
            this.ShowParamPg.Size = new System.Drawing.Size(345, 402);
            this.ShowParamPg.TabIndex = 40;
            this.ShowParamPg.ToolbarVisible = false;
            // 
            // DevicePropertiesDialog
            // 
            this.AcceptButton = this.OKBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(378, 488);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.CancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DevicePropertiesDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Device properties";
            this.Load += new System.EventHandler(this.DevicePropertiesDialog_Load);
            this.tabControl1.ResumeLayout(false);
            this.GeneralTab.ResumeLayout(false);
            this.GeneralTab.PerformLayout();
            this.ParametersTab.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// A device with no parent was created by this dialog and is owned by it, so it is
        /// disposed. A device of a group, including one kept in m_ReplacedDevice, stays as it was.
        /// </summary>
        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            if (m_Device.Parent == null)
            {
                //Remove temp device.
                m_Device.Dispose();
            }
            this.Close();
        }

        /// <summary>
        /// Lists the media types the device allows, where an empty allowed set means every type is
        /// allowed. The list is sorted, so the index returned by Add is the item's sorted position,
        /// and that index is used to preselect the device's current media.
        /// </summary>
        private void SetupMediaList()
        {
            try
            {
                string devType = m_Device.DeviceType;
                // A device without a type has no media rules yet, so the list is left as it is.
                if (devType == null || devType == string.Empty)
                {
                    return;
                }
                this.MediaListCb.Items.Clear();
                foreach (GXMediaType it in GXDeviceList.GetMediaTypes())
                {
                    string name = it.Name;
                    if (m_Device.AllowedMediaTypes.Count == 0 || m_Device.AllowedMediaTypes[name] != null)
                    {
                        int index = this.MediaListCb.Items.Add(name);

                        if (m_NewMedia != null && it.Name == m_NewMedia.MediaTypeAsString)
                        {
                            this.MediaListCb.SelectedIndex = index;
                        }
                    }
                }
                if (m_NewMedia == null && this.MediaListCb.Items.Count > 0)
                {
                    this.MediaListCb.SelectedIndex = 0;
                    // The selection handler is detached during this call, so it is invoked
                    // directly to assign the first media to a device that has none.
                    this.OnSelectedMediaChanged(null, null);
                }
                if (this.MediaListCb.Items.Count == 0)
                {
                    this.MediaListCb.SelectedIndex = -1;
                    this.MediaListCb.Enabled = false;
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        /// <summary>
        /// Update media types when device type is changed.
        /// </summary>
        private void SetupMediaListWhenDeviceChange(bool init)
        {
            try
            {
                // When the user changes the type, a new device of that type replaces the current
                // one and keeps the name typed so far.
                if (!init)
                {
                    GXDeviceType selectedType = this.DeviceTypeCb.SelectedItem as GXDeviceType;
                    // A device that the dialog made is disposed; a device of a group is replaced
                    // on OK, so that Cancel keeps it.
                    if (m_Device.Parent == null)
                    {
                        m_Device.Dispose();
                    }
                    else
                    {
                        m_ReplacedDevice = m_Device;
                    }
                    m_Device = GXDevice.Create(selectedType.Protocol, selectedType.Name, this.DeviceNameTb.Text);
                }
                // Clearing resets the selection to -1, so setting index 0 below always raises
                // SelectedIndexChanged, which assigns the first media to the new device and
                // refreshes the resend and wait-time fields.
                this.MediaListCb.Items.Clear();
                if (this.DeviceTypeCb.SelectedIndex == -1)
                {
                    this.MediaListCb.SelectedIndex = -1;
                }
                if (!(this.DeviceTypeCb.SelectedItem is GXDeviceType))
                {
                    throw new Exception("SetupMediaListWhenDeviceChange failed: Unknown DeviceType");
                }
                foreach (GXMediaType it in GXDeviceList.GetMediaTypes())
                {
                    string name = it.Name;
                    if (m_Device.AllowedMediaTypes.Count == 0 || m_Device.AllowedMediaTypes[name] != null)
                    {
                        this.MediaListCb.Items.Add(name);
                    }
                }
                if (this.MediaListCb.Items.Count == 0)
                {
                    this.MediaListCb.Enabled = false;
                    this.MediaListCb.SelectedIndex = -1;
                }
                else
                {
                    this.MediaListCb.SelectedIndex = 0;
                    this.MediaListCb.Enabled = true;
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        /// <summary>
        /// OK button action.
        /// </summary>
        private void OKBtn_Click(object sender, System.EventArgs e)
        {
            // Errors are shown and DialogResult is reset to None, so the dialog stays open for
            // correction.
            try
            {
                //Make sure there is no cursor in text fields.                
                CancelBtn.Focus();
                OKBtn.Focus();

                if (!(DeviceTypeCb.SelectedItem is GXDeviceType))
                {
                    throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.ErrDeviceTypeMissingTxt);
                }
                GXDeviceType type = (GXDeviceType)DeviceTypeCb.SelectedItem;
                string deviceName = DeviceNameTb.Text.Trim();
                if (deviceName.Length == 0)
                {
                    throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.ErrNameEmptyTxt);
                }
                double parsedCount;
                // -3 is written back when the field is read-only, matching the value
                // UpdateResendCnt treats as not set.
                int resendCount = -3;
                if (!ResendCountTb.ReadOnly)
                {
                    string tmp = ResendCountTb.Text.Trim();
                    if (tmp.Length == 0)
                    {
                        throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.ResendCountMustBeSetTxt);
                    }
                    // Integer style allows a leading sign, so a negative count passes this check.
                    if (!double.TryParse(tmp, System.Globalization.NumberStyles.Integer,
                        System.Globalization.NumberFormatInfo.CurrentInfo, out parsedCount))
                    {
                        throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.IncorrectResendCountTxt);
                    }
                    resendCount = (int)parsedCount;
                }

                int WaitTime = -3;
                if (WaitTimeTb.Enabled)
                {
                    // Converts the picker's time of day to milliseconds; for example, 00:00:05
                    // gives 5000.
                    WaitTime = (WaitTimeTb.Value.Hour * 3600 + WaitTimeTb.Value.Minute * 60 + WaitTimeTb.Value.Second) * 1000;
                }            
                GXDeviceGroup group = (GXDeviceGroup)DeviceGroupCb.SelectedObject;
                if (group == null && m_ActiveServers == null)
                {
                    throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.UnknownDeviceGroupTxt);
                }
                m_Device.DisabledActions = m_DisActions.DisabledActions;
                m_Device.WaitTime = WaitTime;
                m_Device.ResendCount = resendCount;
                m_Device.Name = DeviceNameTb.Text;
                // Converts the picker back to whole seconds, the inverse of the constructor;
                // 00:01:30 gives 90. The date part is ignored, so the range is 0 to 86399.
                m_Device.UpdateInterval = RefreshRateTp.Value.Second + RefreshRateTp.Value.Minute * 60 + RefreshRateTp.Value.Hour * 3600;
                // The replaced device is removed only now, after every check has passed, so a
                // failed validation or a Cancel leaves the original device in its group.
                if (m_ReplacedDevice != null)
                {
                    m_ReplacedDevice.Parent.Remove(m_ReplacedDevice);
                    m_ReplacedDevice.Dispose();
                }
                //Move group to another device group
                if (group != null && !group.Devices.Contains(m_Device))
                {
                    if (m_Device.Parent != null)
                    {
                        m_Device.Parent.Remove(m_Device);
                    }
                    group.Devices.Add(m_Device);
                }
                //If active device.
                else if (m_ActiveServers != null && !m_ActiveServers.Contains(m_Device))
                {
                    m_ActiveServers.Add(m_Device);
                }
                this.m_DeviceList.SelectedItem = m_Device;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Shows media settings.
        /// </summary>
        private void MediaSettingsBtn_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Opens the media's own settings window owned by this dialog. With no media
                // selected, the exception is caught and shown.
                m_NewMedia.Properties(this.Handle);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Select device name when dialog is shown.
        /// </summary>
        private void DevicePropertiesDialog_Load(object sender, System.EventArgs e)
        {
            try
            {
                this.DeviceNameTb.Select();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Help button is clicked.
        /// </summary>
        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
        {
            // Every control gets the same not-available text; nothing pops up when that text is
            // empty, and Handled stops the default help processing.
            Control item = this.GetChildAtPoint(this.PointToClient(hevent.MousePos));
            string helpStr = Quarinix.DeviceUICtrls.Properties.Resources.HelpNotAvailable;
            if (helpStr != "")
            {
                Help.ShowPopup(item, helpStr, hevent.MousePos);
            }
            hevent.Handled = true;
        }

        /// <summary>
        /// SelectionChangeCommitted fires only for user changes, so the constructor's programmatic
        /// selections never replace the device.
        /// </summary>
        private void DeviceTypeCb_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            SetupMediaListWhenDeviceChange(false);
            UpdateParameterGrids();
        }

        /// <summary>
        /// Both grids show the same device object. This must be called after every replacement of
        /// m_Device so the grids do not edit a disposed device.
        /// </summary>
        private void UpdateParameterGrids()
        {
            this.editParamPg.SelectedObject = m_Device;
            this.ShowParamPg.SelectedObject = m_Device;
        }

        private void DefaultDeviceTypeBtn_Click(object sender, System.EventArgs e)
        {
            // Creates the key if it is missing and stores "path;protocol", the format
            // SetupDeviceTypesList parses. Nothing is written when no type is selected.
            RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Quarinix\\GXDirector");
            if (DeviceTypeCb.SelectedItem is GXDeviceType)
            {
                GXDeviceType type = (GXDeviceType)DeviceTypeCb.SelectedItem;
                key.SetValue("DefaultDeviceType", type.Path + ";" + type.Protocol);
            }
            key.Close();
        }

        /// <summary>
        /// -3 marks a count that is not set on the device: the box becomes read-only and shows
        /// "Protocol", and OK then writes -3 back unchanged.
        /// </summary>
        void UpdateResendCnt(int resendCnt)
        {
            bool use_property = (resendCnt != -3);

            ResendCountTb.ReadOnly = !use_property;
            this.ResendCountLbl.Enabled = use_property;

            ResendCountTb.Text = use_property ? resendCnt.ToString() : "Protocol";
        }

        /// <summary>
        /// With -3 the picker is disabled and keeps its previous value. Otherwise milliseconds are
        /// added to today's midnight, so 5000 displays as 00:00:05.
        /// </summary>
        void UpdateWaitTime(int wt)
        {
            bool use_property = (wt != -3);

            WaitTimeLbl.Enabled = WaitTimeTb.Enabled = use_property;
            if (use_property)
            {
                WaitTimeTb.Value = DateTime.Now.Date.AddMilliseconds(wt);
            }
        }

        /// <summary>
        /// Reuses the device's current media when its type matches the selection; otherwise it
        /// creates a media of the chosen type and assigns it to the device. The resend and
        /// wait-time fields are then reloaded, since they are read from the device after the media
        /// change.
        /// </summary>
        private void OnSelectedMediaChanged(object sender, EventArgs e)
        {
            try
            {
                string media = this.MediaListCb.SelectedItem.ToString();
                m_NewMedia = m_Device.GXClient.Media as IGXMedia2;
                if (m_NewMedia == null || media != m_NewMedia.MediaTypeAsString)
                {
                    m_NewMedia = (IGXMedia2)m_Device.GXClient.SelectMedia(media);
                    m_Device.GXClient.AssignMedia(m_NewMedia);
                }
                this.UpdateResendCnt(m_Device.ResendCount);
                this.UpdateWaitTime(m_Device.WaitTime);
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        /// <summary>
        /// Owner drawing shows each type as "Name (Protocol)" so that types sharing a name can be
        /// told apart. For index -1 nothing is drawn, and both brushes are disposed on each call.
        /// </summary>
        private void DeviceTypeCb_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Draw the background of the item.         
            if (e.Index == -1)
            {
                return;
            }
            SolidBrush backBrush = new SolidBrush(e.BackColor);
            e.Graphics.FillRectangle(backBrush, e.Bounds);
            backBrush.Dispose();
            SolidBrush labelBrush = new SolidBrush(e.ForeColor);
            if (DeviceTypeCb.Items[e.Index] is GXDeviceType)
            {
                GXDeviceType dt = (GXDeviceType)DeviceTypeCb.Items[e.Index];
                string value = dt.Name + " (" + dt.Protocol + ")";
                e.Graphics.DrawString(value, e.Font, labelBrush, e.Bounds);
            }
            labelBrush.Dispose();
        }
    }
}
