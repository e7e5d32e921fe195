/*
 * Shows the devices of a GXDeviceList as rows of a details list view, one row per device with
 * name, group, type and status columns, and keeps those rows in step with the list's events. The
 * DeviceList setter subscribes to the list, and UpdateDevices rebuilds all rows by walking either
 * the whole list or only VisibleDeviceGroup and its nested groups. m_ObjectSwapNode maps each
 * device to its row so that later events can find it. Update, error and progress events may arrive
 * on other threads, so they are marshalled to the UI thread with BeginInvoke before
 * DeviceStateChange and TransactionProgress change the icon, status text and progress values. The
 * context menu sends commands for the selected rows to the transaction manager, the device itself
 * or a dialog manager, and the Status column is custom drawn as a progress bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Quarinix.Device;
using System.Globalization;
using Quarinix.Device.Editor;
using System.Drawing;
using System.ComponentModel;
using Quarinix.DeviceUICtrls.Properties;
using System.Reflection;
using System.Diagnostics;

namespace Quarinix.DeviceUICtrls
{    
    /// <summary>
    /// GXDevicesListView is used to show devices.
    /// </summary>
    public class GXDevicesListView : GXBaseListView
    {
        /// <summary>
        /// Identifies the four columns. The values are the ids given to GXColumnHeader in
        /// CreateColumns and are also used as plain indexes into Columns in
        /// OnLocaleIdentifierChanged. AddDevice and DeviceStateChange write sub-items 0 to 3
        /// directly, so the enum order must match the column order created there.
        /// </summary>
        public enum GXDeviceListColumnIdentifier
        {
            Name,
            Group,
            Type,
            Status,
        }

        /// <summary>
        /// The list being shown; null means no rows and a disabled Add item. Set it only through
        /// DeviceList so that its event handlers are attached and detached in pairs.
        /// </summary>
        GXDeviceList m_List;
        private MenuItem AddMnu;
        private MenuItem SeparatorMnu;
        private MenuItem SeparatorMnu2;
        private MenuItem SeparatorMnu3;
        private MenuItem SeparatorMnu4;
        private MenuItem SeparatorMnu5;
        private MenuItem ReadMnu;
        private MenuItem WriteMnu;
        private MenuItem OptionsMnu;
        private MenuItem DeleteMnu;
        private MenuItem ResetPropertiesMnu;
        private MenuItem ResetDeviceMnu;
        private MenuItem CancelTransactionMnu;
        private MenuItem ResetErrorsMnu;
        private MenuItem StartMonitorMnu;
        private MenuItem StopMonitorMnu;
        private MenuItem ConnectMnu;
        private MenuItem DisconnectMnu;
        /// <summary>
        /// Status texts cached from Resources and written into the Status cell.
        /// OnLocaleIdentifierChanged reloads them, but cells already written keep their old text
        /// until their status is written again.
        /// </summary>
        string m_DeviceErrorStatusTxt, m_DeviceOKStatusTxt,
            m_DeviceWritingStatusTxt, m_DeviceReadingStatusTxt;
        /// <summary>
        /// When false, ReadDevice and WriteDevice swallow their errors instead of showing them.
        /// </summary>
        bool m_PopupErrorMessage = true;
        /// <summary>
        /// Null shows the devices of every group of m_List; otherwise only this group's devices and
        /// those of its nested groups are shown.
        /// </summary>
        GXDeviceGroup m_VisibleDeviceGroup = null;
        /// <summary>
        /// Maps each shown GXDevice to its GXListViewItem2 row. UpdateDevices, OnClear and
        /// OnDeviceRemoved keep it in step with Items. AddDevice uses Hashtable.Add, which throws
        /// if the same device is added twice without a clear in between.
        /// </summary>
        Hashtable m_ObjectSwapNode = new Hashtable();
        /// <summary>
        /// Runs the connect, disconnect, read, write and monitoring commands for the tags of the
        /// selected rows.
        /// </summary>
        GXTransactionManager m_TransactionManager = new GXTransactionManager();

        public GXDevicesListView()
		{
            // A double-click pushes the selection to m_List; see OnDoubleClick.
            this.DoubleClick += new EventHandler(OnDoubleClick);
            this.View = View.Details;
            AddMnu = new MenuItem(Resources.AddDeviceTxt);
            AddMnu.Click += new EventHandler(AddNewDevice);
            // Each separator is its own MenuItem, because one MenuItem object cannot appear twice
            // in a menu. SeparatorMnu3 is also shown and hidden on its own in OnContextMenuPopup.
            SeparatorMnu = new MenuItem("-");
            SeparatorMnu2 = new MenuItem("-");
            SeparatorMnu3 = new MenuItem("-");
            SeparatorMnu4 = new MenuItem("-");
            SeparatorMnu5 = new MenuItem("-");
            m_DeviceOKStatusTxt = Resources.DeviceOKStatusTxt;
            m_DeviceErrorStatusTxt = Resources.DeviceErrorStatusTxt;
            m_DeviceWritingStatusTxt = Resources.WritingTxt;
            m_DeviceReadingStatusTxt = Resources.ReadingTxt;
            ReadMnu = new MenuItem(Resources.ReadTxt);
            ReadMnu.Click += new EventHandler(ReadDevice);
            WriteMnu = new MenuItem(Resources.WriteTxt);
            WriteMnu.Click += new EventHandler(WriteDevice);
            OptionsMnu = new MenuItem(Resources.OptionsTxt);
            OptionsMnu.Click += new EventHandler(Options);
            DeleteMnu = new MenuItem(Resources.DeleteTxt);
            DeleteMnu.Click += new EventHandler(DeleteDevice);
            StartMonitorMnu = new MenuItem(Resources.StartMonitorTxt);
            StartMonitorMnu.Click += new EventHandler(StartMonitorDevice);
            StopMonitorMnu = new MenuItem(Resources.StopMonitorTxt);
            StopMonitorMnu.Click += new EventHandler(StopMonitorDevice);
            ResetPropertiesMnu = new MenuItem(Resources.ResetPropertiesTxt);
            ResetPropertiesMnu.Click += new EventHandler(ResetProperties);
            ResetErrorsMnu = new MenuItem(Resources.ResetErrorsTxt);
            ResetErrorsMnu.Click += new EventHandler(ResetErrors);
            CancelTransactionMnu = new MenuItem(Resources.CancelTransactionTxt);
            CancelTransactionMnu.Click += new EventHandler(CancelTransaction);
            ResetDeviceMnu = new MenuItem(Resources.ResetDeviceTxt);
            ResetDeviceMnu.Click += new EventHandler(ResetDevice);
            ConnectMnu = new MenuItem(Resources.ConnectTxt);
            ConnectMnu.Click += new EventHandler(Connect);
            DisconnectMnu = new MenuItem(Resources.DisconnectTxt);
            DisconnectMnu.Click += new EventHandler(Disconnect);
            //Create context menu.
            this.ContextMenu = new ContextMenu();
            // Items appear in this order. The five separators split them into add/delete,
            // connection, read/write, reset, monitoring and options.
            this.ContextMenu.MenuItems.AddRange(new MenuItem[] {
                AddMnu,
                DeleteMnu,
                SeparatorMnu,
                ConnectMnu,
                DisconnectMnu,
                SeparatorMnu5,
                ReadMnu, 
                WriteMnu,
                SeparatorMnu4,
                ResetDeviceMnu,
                ResetPropertiesMnu,
                ResetErrorsMnu,
                CancelTransactionMnu,
                SeparatorMnu2,
                StartMonitorMnu,
                StopMonitorMnu,
                SeparatorMnu3,
                OptionsMnu});
            // Popup recomputes which items are enabled and visible from the current selection each
            // time the menu opens.
            this.ContextMenu.Popup += new EventHandler(OnContextMenuPopup);
            CreateColumns();
            // EnableTransactionProgress is backed by OwnerDraw, so this sets OwnerDraw to true by
            // default, which matches the DefaultValue(true) on that property.
            EnableTransactionProgress = true;
            // A fresh image list filled by GXDevicesTreeView.LoadDefaultImages. The ImageIndex
            // numbers set in AddDevice and DeviceStateChange index into this set, so its image
            // order must stay as loaded.
            this.SmallImageList = new ImageList();
            Quarinix.DeviceUICtrls.GXDevicesTreeView.LoadDefaultImages(this.GetType().Assembly,
                this.SmallImageList.Images);
        }
        
        /// <summary>
        /// Create default columns.
        /// </summary>
        private void CreateColumns()
        {            
            // Clearing first lets the method rebuild the columns without duplicates if it is
            // called again.
            this.Columns.Clear();                                       
            this.AllowColumnReorder = true;
            // Each header carries its enum value as its id, and lookups such as GetColumn and
            // FindColumnIndex go by this id. The user may drag columns because AllowColumnReorder
            // is set above.
            this.Columns.AddRange(new GXColumnHeader[] {
                    new GXColumnHeader((int) GXDeviceListColumnIdentifier.Name, Resources.DeviceNameTxt, -2),
                    new GXColumnHeader((int) GXDeviceListColumnIdentifier.Group, Resources.DeviceGroupTxt, -2),
                    new GXColumnHeader((int) GXDeviceListColumnIdentifier.Type, Resources.TypeTxt, -2),
                    new GXColumnHeader((int) GXDeviceListColumnIdentifier.Status, Resources.StatusTxt, -2)});
            // The Status column is centred. OnDrawSubItem reads this alignment when it draws the
            // text over the progress bar.
            GXColumnHeader header = GetColumn((int)GXDeviceListColumnIdentifier.Status);
            if (header != null)
            {
                header.TextAlign = HorizontalAlignment.Center;
            }
        }

        /// <summary>
        /// Show find item dialog.
        /// </summary>
        public void FindItem()
        {
            // The dialog is given this view and shown modally, so the list cannot be used until
            // the dialog closes.
            FindDlg dlg = new FindDlg(this);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Process command key(Press Ctrl + F) to show find dialog.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+F arriving as message 256 opens the find dialog and returns true, so the key is
            // not processed further. Other keys, and Ctrl+F after its error has been shown, fall
            // through to the base class.
            try
            {
                if (keyData == (Keys.F | Keys.Control) 
                    && msg.Msg == 256)
                {
                    FindItem();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Exclusive end index for Find; -1 means search to the end of Items. It is set only while
        /// Find runs its wrap-around pass.
        /// </summary>
        int m_FindStopper = -1;
        /// <summary>
        /// Find next item from the list.
        /// </summary>
        /// <returns></returns>
        public ListViewItem Find(int startIndex, string text, bool matchCase, bool wholeWord, bool nameOnly)
        {
            // Searches from startIndex to the end, then wraps to the beginning, and returns the
            // first row that MatchItem accepts, or null. An empty list returns null at once.
            if (this.Items.Count == 0)
            {
                return null;
            }
            //Start from beginning if start index is not set.
            if (startIndex >= this.Items.Count || startIndex < 0)
            {
                // An out-of-range start, such as -1 or Count, searches the whole list once from
                // row 0, with no wrap pass.
                startIndex = 0;
            }
            if (!matchCase)
            {
                // Lowering here matches Compare, which also lowers both strings when matchCase is
                // false.
                text = text.ToLower();
            }
            ListViewItem item = null;
            int end = this.Items.Count;
            // During the wrap pass the loop stops where the first pass began, so no row is tested
            // twice.
            if (this.m_FindStopper != -1)
            {
                end = this.m_FindStopper;
            }
            for (int pos = startIndex; pos < end; ++pos)
            {
                item = this.MatchItem(this.Items[pos], text, matchCase, wholeWord, nameOnly);
                if (item != null)
                {
                    break;
                }
            }
            // Wrap-around example: with 10 rows and startIndex 7, rows 7 to 9 are searched first.
            // If none match, m_FindStopper is set to 7 and the recursive call searches rows 0 to
            // 6. That call starts at 0, so it never wraps again, and the stopper goes back to -1
            // afterwards.
            if (startIndex != 0 && item == null)
            {
                this.m_FindStopper = startIndex;
                item = this.Find(0, text, matchCase, wholeWord, nameOnly);
                this.m_FindStopper = -1;
            }
            return item;
        }

        /// <summary>
        /// Find and select next item from the list.
        /// </summary>
        /// <returns></returns>
        public ListViewItem MatchItem(ListViewItem item, string text, bool matchCase, bool wholeWord, bool nameOnly)
        {
            // The row's own text is tested first. Sub-item texts are tested only when nameOnly is
            // false, and the first match returns the row.
            if (Compare(text, item.Text, matchCase, wholeWord))
            {
                return item;
            }
            if (!nameOnly)
            {
                foreach (ListViewItem.ListViewSubItem it in item.SubItems)
                {
                    if (Compare(text, it.Text, matchCase, wholeWord))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Compare search value to current item.
        /// </summary>
        /// <param name="a">Search text.</param>
        /// <param name="b">Compared item.</param>
        /// <returns></returns>
        bool Compare(string a, string b, bool matchCase, bool wholeWord)
        {
            // Without matchCase both strings are lowered. Example: searching "met" in "Meter 1"
            // without wholeWord checks whether "meter 1" contains "met", which is true; with
            // wholeWord the two strings must be equal, so the result is false.
            if (!matchCase)
            {
                a = a.ToLower();
                b = b.ToLower();
            }
            if (!wholeWord)
            {
                return b.LastIndexOf(a) != -1;
            }
            // Whole-word means the entire cell must equal the search text. The ignoreCase argument
            // is true when matchCase is false.
            return string.Compare(a, b, !matchCase) == 0;
        }

        /// <summary>
        /// Defines which device group is shown in list box.
        /// </summary>
        /// <example>
        /// Show only child devices of device group [a].
        /// VisibleDeviceGroup = a;
        /// </example>
        /// <example>
        /// Show child devices of all device groups.
        /// VisibleDeviceGroup = null;
        /// </example>
        [Description("Show device group items and child items.")]
        [Category("Behavior")]
        public GXDeviceGroup VisibleDeviceGroup
        {
            get
            {
                return m_VisibleDeviceGroup;
            }
            set
            {
                // Assigning the same group again does nothing. Any other value, including null,
                // rebuilds every row through UpdateDevices.
                if (m_VisibleDeviceGroup == value)
                {
                    return;
                }
                m_VisibleDeviceGroup = value;
                UpdateDevices();
            }            
        }

        /// <summary>
        /// Handles Win32 messages.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message msg)
        {
            // The selection veto applies only while the control is visible. When it is hidden,
            // every message goes straight to the base class.
            if (this.Visible)
            {
                //Reflected WM_NOTIFY.
                if (msg.Msg == Quarinix.Win32.User32.WM_REFLECT_NOTIFY)
                {
                    // The reflected notification is read from LParam as an NMLISTVIEW structure.
                    Quarinix.Win32.NMLISTVIEW nm = (Quarinix.Win32.NMLISTVIEW)msg.GetLParam(typeof(Quarinix.Win32.NMLISTVIEW));
                    //LVN_ITEMCHANGING with LVIF_STATE.
                    if (nm.hdr.code == -100 && (nm.uChanged & 8u) != 0)
                    {
                        // This is a state change notification
                        object tag = null;
                        // An iItem of -1 means the change is not for a single row. The tag then
                        // stays null, and m_List is asked with null.
                        if (nm.iItem != -1)
                        {
                            tag = this.Items[nm.iItem].Tag;
                        }
                        // If the list refuses the object as the new selection, Result is set to 1
                        // and base.WndProc is skipped. For this notification that tells the list
                        // view control not to change the item state.
                        if (this.m_List != null && !this.m_List.CanChangeSelectedItem(tag))
                        {
                            msg.Result = new IntPtr(1);
                            return;
                        }
                    }
                }
            }
            base.WndProc(ref msg);
        }
        
        /// <summary>
        /// Add device to the device list.
        /// </summary>
        /// <param name="list">Rows to add.</param>
        /// <param name="device">added device.</param>
        void AddDevice(ArrayList list, GXDevice device, int index)
        {
            // Every device must sit in a collection. When its parent's parent is a GXDeviceGroup,
            // that group supplies the Group cell; otherwise the cell is left unset.
            if (device.Parent == null)
            {
                throw new Exception("Failed to add device to device tree. Device group is unknown.");
            }
            index = -1;
            // InsertRowTempl creates the row as a GXListViewItem2 against list. Callers later copy
            // list into Items with AddRange.
            ListViewItem item = InsertRowTempl(list, index, typeof(GXListViewItem2));
            // The row is registered before it is filled so that DeviceStateChange, called at the
            // end, can find it through m_ObjectSwapNode.
            this.m_ObjectSwapNode.Add(device, item);
            // Device name.
            SetSubItemText(item, 0, device.Name);
            if ((device.Parent.Parent is GXDeviceGroup))
            {
                // Device group name.
                SetSubItemText(item, 1, ((GXDeviceGroup)device.Parent.Parent).Name);
            }
            //Device type.
            SetSubItemText(item, 2, device.DeviceType);
            // Device Status
            SetSubItemText(item, 3, device.IsErrorOccurred ? m_DeviceErrorStatusTxt : m_DeviceOKStatusTxt);
            // The tag is what the menu commands, WndProc and the double-click handler read back to
            // reach the device.
            item.Tag = device;
            // Sets a starting icon from the Connected bit. DeviceStateChange on the next line may
            // replace it and the status text according to the full state.
            item.ImageIndex = ((device.Status & States.Connected) != 0) ? 6 : 5;
            // Passing device.Status as the event status makes DeviceStateChange use the current
            // state. A device whose status is 0 gets only its name and type written.
            DeviceStateChange(device, new GXDeviceEventArgs(device, device.Status));
        }

        /// <summary>
        /// Add devices to the device list.
        /// </summary>
        /// <param name="list">Rows to add.</param>
        /// <param name="devices">Devices to add.</param>
        void AddDevices(ArrayList list, GXDeviceCollection devices)
        {
            int index = 0;
            // Devices are added in collection order, each through AddDevice.
            foreach (GXDevice device in devices)
            {
                AddDevice(list, device, index);
                ++index;
            }
        }

        /// <summary>
        /// Adds a group's own devices first and then recurses into its nested groups, so rows come
        /// out depth-first. Example: group A's devices, then those of A's first subgroup and its
        /// subgroups, then A's next subgroup.
        /// </summary>
        void AddDeviceGroup(ArrayList list, GXDeviceGroup group)
        {
            AddDevices(list, group.Devices);
            AddDeviceGroups(list, group.DeviceGroups);
        }

        void AddDeviceGroups(ArrayList list, GXDeviceGroupCollection groups)
        {
            foreach (GXDeviceGroup it in groups)
            {
                AddDeviceGroup(list, it);
            }
        }

        /// <summary>
        /// Update devices.
        /// </summary>
        void UpdateDevices()
        {
            // BeginUpdate stops repainting while the rows are rebuilt. Every path, including the
            // early return, reaches EndUpdate.
            this.BeginUpdate();
            this.Items.Clear();
            // The map is cleared together with the rows, so it never points at rows that have been
            // removed.
            this.m_ObjectSwapNode.Clear();
            GXDeviceGroupCollection groups = null;
            //Collect rows and add them all at once.
            ArrayList rows = new ArrayList();
            if (m_VisibleDeviceGroup == null)
            {
                // With no visible group and no list there is nothing to show, and the view stays
                // empty.
                if (this.m_List == null)
                {
                    this.EndUpdate();
                    return;
                }
                // The whole-list view starts from the top-level groups only; devices are reached
                // through those groups.
                groups = this.m_List.DeviceGroups;
            }
            else
            {
                // A visible group shows its own devices first and then its nested groups, the same
                // order AddDeviceGroup uses.
                AddDevices(rows, m_VisibleDeviceGroup.Devices);
                groups = this.m_VisibleDeviceGroup.DeviceGroups;
            }
            AddDeviceGroups(rows, groups);
            // The collected rows are added in a single AddRange call rather than one at a time.
            ListViewItem[] tmp = new ListViewItem[rows.Count];
            rows.CopyTo(tmp, 0);
            this.Items.AddRange(tmp);
            this.EndUpdate();
        }

        /// <summary>
        /// If error is occurered and data can't read show error message.
        /// </summary>
        [Description("Show popup message on error.")]
        [Category("Behavior")]
        public bool PopupErrorMessage
        {
            get
            {
                return m_PopupErrorMessage;
            }
            set
            {
                // This value is read when an error is caught, so a change takes effect on the next
                // read or write command.
                m_PopupErrorMessage = value;
            }
        }

        /// <summary>
        /// Show context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void OnContextMenuPopup(object sender, EventArgs e)
        {
            // Adding needs a device list. The commands in the next statement need at least one
            // selected row.
            AddMnu.Enabled = m_List != null;
            ResetDeviceMnu.Enabled = DisconnectMnu.Enabled = ConnectMnu.Enabled = ResetPropertiesMnu.Enabled = ResetErrorsMnu.Enabled =
                ReadMnu.Enabled = WriteMnu.Enabled = OptionsMnu.Enabled = this.SelectedItems.Count != 0;
            // With no selection nothing can be deleted, and the monitor items and their separator
            // are hidden.
            if (this.SelectedItems.Count == 0)
            {
                DeleteMnu.Enabled = false;
                // Connect, Disconnect and the monitor items are shown or hidden when devices are
                // selected. Connect and Disconnect keep the visibility of the last popup here.
                SeparatorMnu3.Visible = StartMonitorMnu.Visible = StopMonitorMnu.Visible = false;
            }
            else
            {
                SeparatorMnu3.Visible = true;                
                bool enable = true;
                // Delete is offered only when every selected row carries a GXDevice tag; a single
                // other tag disables it.
                foreach (ListViewItem it in this.SelectedItems)
                {
                    if (!(it.Tag is GXDevice))
                    {
                        enable = false;
                    }
                }
                DeleteMnu.Enabled = enable;
                // For one selected device, its state decides the items. When it is not connected,
                // Connect is shown and Read and Write are disabled; when it is connected,
                // Disconnect is shown and they are enabled. While monitoring, only Stop monitor is
                // shown; otherwise only Start monitor.
                if (enable && this.SelectedItems.Count == 1)
                {
                    States status = ((GXDevice)this.SelectedItems[0].Tag).Status;
                    bool connected = (status & States.Connected) != 0;
                    ConnectMnu.Visible = !connected;
                    ReadMnu.Enabled = WriteMnu.Enabled = DisconnectMnu.Visible = connected;
                    bool monitoring = (status & States.Monitoring) != 0;
                    StopMonitorMnu.Visible = monitoring;
                    StartMonitorMnu.Visible = !monitoring;
                }
                else
                {
                    // With several rows selected the device states may differ, so both connect
                    // and both monitor commands are offered.
                    ConnectMnu.Visible = DisconnectMnu.Visible = StopMonitorMnu.Visible = StartMonitorMnu.Visible = true;
                    // With several rows selected, the monitor commands are enabled only while a
                    // device list is set.
                    StopMonitorMnu.Enabled = StartMonitorMnu.Enabled = m_List != null;
                }
            }
        }

        /// <summary>
        /// Connect to selected device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Connect(object sender, System.EventArgs e)
        {
            // Each selected row's tag is passed to the transaction manager in selection order. An
            // exception ends the loop, so later rows are not handled, and the error is shown.
            try
            {
                foreach (ListViewItem it in this.SelectedItems)
                {
                    m_TransactionManager.Connect(it.Tag);
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Disconnect from the selected device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Disconnect(object sender, System.EventArgs e)
        {
            // Same pattern as Connect: the first failing row stops the loop, and the error is
            // shown.
            try
            {
                foreach (ListViewItem it in this.SelectedItems)
                {
                    m_TransactionManager.Disconnect(it.Tag);
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Reset device data, status and errors.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ResetDevice(object sender, System.EventArgs e)
        {
            try
            {
                // A row tagged with the GXDeviceList resets the status of the whole list and ends
                // the loop. A device row resets only that device, and other tags are ignored.
                foreach (ListViewItem it in this.SelectedItems)
                {
                    if (it.Tag is GXDeviceList)
                    {
                        m_List.Reset(ResetTypes.Status);
                        break;
                    }
                    if (it.Tag is GXDevice)
                    {
                        ((GXDevice)it.Tag).Reset(ResetTypes.Status);
                    }
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Reset errors.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ResetErrors(object sender, System.EventArgs e)
        {
            try
            {
                // Same selection walk as ResetDevice, but it passes ResetTypes.Errors.
                foreach (ListViewItem it in this.SelectedItems)
                {
                    if (it.Tag is GXDeviceList)
                    {
                        m_List.Reset(ResetTypes.Errors);
                        break;
                    }
                    if (it.Tag is GXDevice)
                    {
                        ((GXDevice)it.Tag).Reset(ResetTypes.Errors);
                    }
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Cancel device transaction.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CancelTransaction(object sender, System.EventArgs e)
        {
            try
            {
                foreach (ListViewItem it in this.SelectedItems)
                {
                    if (it.Tag is GXDeviceList)
                    {
                        m_List.Reset(ResetTypes.Status);
                        break;
                    }
                    if (it.Tag is GXDevice)
                    {
                        ((GXDevice)it.Tag).Reset(ResetTypes.Status);
                    }
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Reset properties.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ResetProperties(object sender, System.EventArgs e)
        {
            try
            {
                // Same selection walk as ResetDevice, but it passes ResetTypes.LastRead.
                foreach (ListViewItem it in this.SelectedItems)
                {
                    if (it.Tag is GXDeviceList)
                    {
                        m_List.Reset(ResetTypes.LastRead);
                        break;
                    }
                    if (it.Tag is GXDevice)
                    {
                        ((GXDevice)it.Tag).Reset(ResetTypes.LastRead);
                    }
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Add new device to the device list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AddNewDevice(object sender, System.EventArgs e)
        {
            try
            {
                object selectedItem = null;
                //If device group is not selected.
                if (this.SelectedItems.Count < 1)
                {
                    // With nothing selected, the new device goes to the first top-level group. A
                    // list with no groups raises the localized error, which is shown below.
                    if (this.m_List.DeviceGroups.Count == 0)
                    {
                        throw new Exception(Resources.CreateDeviceGroupErrTxt);
                    }
                    selectedItem = this.m_List.DeviceGroups[0];
                }
                else
                {
                    // Otherwise the first selected row's tag is passed to NewDevice as the
                    // selected item, together with m_List.
                    selectedItem = this.SelectedItems[0].Tag;
                }
                // The dialog manager is created on this control's parent.
                GXDialogManager mngr = new GXDialogManager(this.Parent);
                mngr.NewDevice(null, selectedItem, m_List);
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Read values from selected device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ReadDevice(object sender, System.EventArgs e)
        {
            try
            {
                foreach (ListViewItem it in this.SelectedItems)
                {
                    m_TransactionManager.Read(it.Tag);
                }
            }
            catch (Exception ex)
            {
                // Read errors are shown only when PopupErrorMessage is true; otherwise they are
                // dropped. Either way, the rows after the failing one are not read.
                if (m_PopupErrorMessage)
                {
                    Quarinix.Device.GXCommon.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Write values to selected device.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void WriteDevice(object sender, System.EventArgs e)
        {
            try
            {
                foreach (ListViewItem it in this.SelectedItems)
                {
                    m_TransactionManager.Write(it.Tag);
                }
            }
            catch (Exception ex)
            {
                // Same rule as ReadDevice: the error is shown only when PopupErrorMessage is true.
                if (m_PopupErrorMessage)
                {
                    Quarinix.Device.GXCommon.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Stop monitoring device(s).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void StopMonitorDevice(object sender, System.EventArgs e)
        {
            try
            {                
                // Each selected tag goes to the transaction manager; the first exception ends the
                // loop.
                foreach (ListViewItem it in this.SelectedItems)
                {
                    m_TransactionManager.StopMonitoring(it.Tag);
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Start monitoring device(s).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void StartMonitorDevice(object sender, System.EventArgs e)
        {
            try
            {
                // Each selected tag goes to the transaction manager; the first exception ends the
                // loop.
                foreach (ListViewItem it in this.SelectedItems)
                {
                    m_TransactionManager.StartMonitoring(it.Tag);
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Open Selected device option dialog.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Options(object sender, System.EventArgs e)
        {
            try
            {
                // The editor opens only when exactly one row is selected; with none or several
                // selected, nothing happens.
                if (this.SelectedItems == null || this.SelectedItems.Count != 1)
                {
                    return;
                }
                GXDialogManager mngr = new GXDialogManager(this.Parent);
                mngr.EditItem(this.SelectedItems[0].Tag);                
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Delete selected device(s) from the device list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DeleteDevice(object sender, EventArgs e)
        {
            try
            {
                GXDeviceCollection items = new GXDeviceCollection();
                //Add selected devices to remove list.
                foreach (ListViewItem it in this.SelectedItems)
                {
                    // Only GXDevice tags are collected. The rows are not removed here;
                    // OnDeviceRemoved removes a row when m_List raises OnRemoved for its device.
                    if (it.Tag is GXDevice)
                    {
                        items.Add((GXDevice)it.Tag);
                    }
                }
                //Delete selected devices.
                GXDialogManager mngr = new GXDialogManager(this.Parent);
                mngr.DeleteItem(items);
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }  
                
        /// <summary>
        /// DeviceList object.
        /// </summary>
        [Browsable(false)]
        public GXDeviceList DeviceList
        {
            get
            {
                return m_List;
            }
            // Handlers are detached from the old list before the new one is stored; otherwise the
            // old list would keep updating this control. The rows and m_ObjectSwapNode are then
            // rebuilt from the new list.
            set
            {
                if (m_List != null)
                {                    
                    m_List.OnAdded -= new ItemAddedEventHandler(OnDeviceAddedToDeviceList);
                    m_List.OnRemoved -= new ItemRemovedEventHandler(OnDeviceRemoved);
                    m_List.OnUpdated -= new ItemUpdatedEventHandler(OnUpdated);
                    m_List.OnSelectedItemChanged -= new SelectedItemChangedEventHandler(OnSelectedObjectChanged);
                    m_List.OnError -= new System.IO.ErrorEventHandler(OnError);
                    m_List.OnLocaleIdentifierChanged -= new LocaleIdentifierChangedEventHandler(OnLocaleIdentifierChanged);
                    m_List.OnTransactionProgress -= new TransactionProgressEventHandler(OnTransactionProgress);
                    m_List.OnLoadEnd -= new LoadEndEventHandler(OnLoadEnd);
                    m_List.OnClear -= new ItemClearEventHandler(OnClear);
                }
                this.Items.Clear();
                m_List = value;
                if (m_List != null)
                {
                    m_List.OnAdded += new ItemAddedEventHandler(OnDeviceAddedToDeviceList);
                    m_List.OnRemoved += new ItemRemovedEventHandler(OnDeviceRemoved);
                    m_List.OnUpdated += new ItemUpdatedEventHandler(OnUpdated);
                    m_List.OnSelectedItemChanged += new SelectedItemChangedEventHandler(OnSelectedObjectChanged);
                    m_List.OnError += new System.IO.ErrorEventHandler(OnError);
                    m_List.OnLocaleIdentifierChanged += new LocaleIdentifierChangedEventHandler(OnLocaleIdentifierChanged);
                    m_List.OnTransactionProgress += new TransactionProgressEventHandler(OnTransactionProgress);
                    m_List.OnLoadEnd += new LoadEndEventHandler(OnLoadEnd);
                    m_List.OnClear += new ItemClearEventHandler(OnClear);
                }
                UpdateDevices();
            }
        } 
        
        /// <summary>
        /// Invoked when new device is added to the device list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnDeviceAddedToDeviceList(object sender, GXItemChangedEventArgs e)
        {
            try
            {
                // Only devices get a row; added groups and other items are ignored here.
                GXDevice device = e.Item as GXDevice;
                if (device != null)
                {
                    ArrayList list = new ArrayList();
                    AddDevice(list, device, e.Index);
                    // The single row built by AddDevice is copied out of the temporary list and
                    // appended to the end of Items.
                    ListViewItem[] tmp = new ListViewItem[1];
                    list.CopyTo(tmp, 0);
                    this.Items.AddRange(tmp);
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }
        
        /// <summary>
        /// Invoked when new device is removed from the device list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnDeviceRemoved(object sender, GXItemEventArgs e)
        {
            try
            {
                GXDevice device = e.Item as GXDevice;
                if (device != null)
                {
                    // The row is found through m_ObjectSwapNode. A device without a row is only
                    // dropped from the map.
                    ListViewItem item = (ListViewItem)this.m_ObjectSwapNode[device];
                    if (item != null)
                    {
                        item.Remove();
                    }
                    this.m_ObjectSwapNode.Remove(device);
                }
                // The devices of a removed group are no longer in a device list.
                if (e.Item is GXDeviceGroup)
                {
                    // The keys are first copied into an ArrayList because the recursive call
                    // removes entries from m_ObjectSwapNode, and a Hashtable cannot change while
                    // it is being enumerated. Each device whose DeviceList is now null goes
                    // through the device branch, so the recursion is only one level deep.
                    foreach (GXDevice it in new ArrayList(this.m_ObjectSwapNode.Keys))
                    {
                        if (it.DeviceList == null)
                        {
                            OnDeviceRemoved(sender, new GXItemEventArgs(it));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Selected device has changed.
        /// This event handler is invoked when other component changes
        /// selected object.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnSelectedObjectChanged(object sender, GXSelectedItemEventArgs e)
        {
            try
            {
                // The current selection is cleared first, so a null item, or one that has no row
                // here, leaves nothing selected.
                this.SelectedItems.Clear();
                if (e.NewItem != null)
                {
                    ListViewItem item = (ListViewItem)m_ObjectSwapNode[e.NewItem];
                    // A row that is already selected is left alone; otherwise the row is selected
                    // and scrolled into view.
                    if (item != null && !item.Selected)
                    {
                        item.Selected = true;
                        item.EnsureVisible();
                    }
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        ///  Selected object has changed by mouse double click. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDoubleClick(object sender, System.EventArgs e)
        {
            try
            {
                // The handler is detached while the list's selected item is set, so any
                // OnSelectedItemChanged raised by that assignment is not handled by
                // OnSelectedObjectChanged here. It is attached again right afterwards.
                m_List.OnSelectedItemChanged -= new SelectedItemChangedEventHandler(OnSelectedObjectChanged);
                // Zero or several selected rows clear the list's selected item. One row passes its
                // tag, or null when the tag is not a GXDevice.
                if (this.SelectedItems.Count != 1)
                {
                    m_List.SelectedItem = null;
                }
                else
                {
                    m_List.SelectedItem = this.SelectedItems[0].Tag as GXDevice;
                }
                m_List.OnSelectedItemChanged += new SelectedItemChangedEventHandler(OnSelectedObjectChanged);
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        void AddError(object sender, System.IO.ErrorEventArgs e)        
        {
            // Runs on the UI thread through OnError. The sender is used as the map key, so only an
            // error raised by a device that has a row changes that row's status cell to the error
            // text.
            ListViewItem item = (ListViewItem)m_ObjectSwapNode[sender];
            if (item != null)
            {
                SetSubItemText(item, 3, m_DeviceErrorStatusTxt);
            }
        }

        /// <summary>
        /// Device error is occurred.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnError(object sender, System.IO.ErrorEventArgs e)
        {
            // BeginInvoke needs a window handle, so errors that arrive before the handle exists
            // are dropped. The call returns at once, and AddError runs later on the UI thread.
            if (this.IsHandleCreated)
            {
                //If error process is called from non UI thread.
                this.BeginInvoke(new System.IO.ErrorEventHandler(AddError), new object[] { sender, e });
            }
        }
        
        /// <summary>
        /// Device state has been changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DeviceStateChange(object sender, GXItemEventArgs e)
        {
            // Called on the UI thread from OnUpdated, AddDevice and TransactionProgress. The event
            // must be a GXDeviceEventArgs whose Item is a GXDevice.
            GXDeviceEventArgs deviceEvent = e as GXDeviceEventArgs;
            GXDevice device = deviceEvent.Item as GXDevice;
            // The event tells which states changed (none for a new name); the icon and the text
            // follow the states that the device now has.
            Quarinix.Device.States status = deviceEvent.Status == 0 ? 0 : device.Status;
            // Devices without a row, such as those outside VisibleDeviceGroup, are ignored.
            GXListViewItem2 item = (GXListViewItem2)m_ObjectSwapNode[device];
            if (item != null)
            {
                // A status of 0 rewrites only the Name and Type cells; the icon and status text
                // stay as they are.
                if (status == 0)
                {
                    SetSubItemText(item, 0, device.Name);
                    SetSubItemText(item, 2, device.DeviceType);
                    return;
                }
                // The else-if chain picks one icon by priority, and the first set bit wins, in
                // this order: Restored, Disabled, RequireAuthentication, MonitorStart, MonitorEnd,
                // Monitoring, Reading, WriteStart, Connected, Updated, Connecting. Example:
                // Connected plus Monitoring gives image 7, because Monitoring is tested before
                // Connected. With none of these bits set, the icon is left unchanged.
                if ((status & States.Restored) != 0)
                {
                    item.ImageIndex = 8;
                }
                else if ((status & States.Disabled) != 0)
                {
                    // A disabled device still gets the monitoring image when Monitoring is also
                    // set.
                    item.ImageIndex = (((status & States.Monitoring) != 0) ? 7 : 6);
                }
                else if ((status & States.RequireAuthentication) != 0)
                {
                    item.ImageIndex = 9;
                }
                else if ((status & States.MonitorStart) != 0)
                {
                    item.ImageIndex = 7;
                }
                else if ((status & States.MonitorEnd) != 0)
                {
                    item.ImageIndex = 6;
                }
                else if ((status & States.Monitoring) != 0)
                {
                    item.ImageIndex = 7;
                }
                else if ((status & States.Reading) != 0)
                {
                    item.ImageIndex = 10;
                    // Reading and WriteStart also replace the status text, and the blocks below
                    // may overwrite it again.
                    SetSubItemText(item, 3, m_DeviceReadingStatusTxt);
                }
                else if ((status & States.WriteStart) != 0)
                {
                    item.ImageIndex = 11;
                    SetSubItemText(item, 3, m_DeviceWritingStatusTxt);
                }
                else if ((status & States.Connected) != 0)
                {
                    item.ImageIndex = 6;
                }
                else if ((status & States.Updated) != 0)
                {
                    item.ImageIndex = 24;
                }
                else if ((status & States.Connecting) != 0)
                {
                    item.ImageIndex = 5;
                }
                // Reading is tested again outside the chain so the cell shows the progress number;
                // for example, a Progress() of 0.25 gives "25". Image 10 is set here even when a
                // bit earlier in the chain picked another icon.
                if ((status & States.Reading) != 0)
                {
                    item.ImageIndex = 10;
                    int value = Convert.ToInt32(item.Progress() * 100);
                    SetSubItemText(item, 3, value.ToString());
                }
                else
                {
                    // A finished read sets the OK text unless the device is Restored, in which
                    // case the cell keeps its current text.
                    if (((status & States.ReadingReady) != 0) && ((status & States.Restored) == 0))
                    {
                        SetSubItemText(item, 3, m_DeviceOKStatusTxt);
                    }
                }
                // An active write takes over the image and text in the same way and returns, so
                // the WritingReady check below is skipped.
                if ((status & States.Writing) != 0)
                {
                    item.ImageIndex = 11;
                    int value = Convert.ToInt32(item.Progress() * 100);
                    SetSubItemText(item, 3, value.ToString());
                    return;
                }
                // A finished write sets the OK text, again not for a Restored device.
                if (((status & States.WritingReady) != 0) && ((status & States.Restored) == 0))
                {
                    SetSubItemText(item, 3, m_DeviceOKStatusTxt);
                }
            }
        }

        /// <summary>
        /// Device device object is updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnUpdated(object sender, GXItemEventArgs e)
        {
            // Only device updates are forwarded. As with OnError, a window handle is needed for
            // BeginInvoke, and DeviceStateChange runs later on the UI thread with the same sender
            // and event.
            if (this.IsHandleCreated)
            {
                if (e.Item is GXDevice)
                {
                    //If StateChange process is called from non UI thread.
                    this.BeginInvoke(new ItemUpdatedEventHandler(DeviceStateChange), new object[] { sender, e });
                }
            }
        }

        /// <summary>
        /// Handles list box selected index change event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // A selection change that leaves nothing selected does not reach the base class, so
            // only changes that leave at least one row selected are passed on.
            if (this.SelectedItems.Count == 0)
            {
                return;
            }
            base.OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// Items are not visible.
        /// </summary>
        [Browsable(false)]
        public new ListView.ListViewItemCollection Items
        {
            // Re-declared only to hide it in the designer; it returns the base collection
            // unchanged.
            get
            {
                return base.Items;
            }
        }

        /// <summary>
        /// Columns are not visible.
        /// </summary>
        [Browsable(false)]
        public new ListView.ColumnHeaderCollection Columns
        {
            // Re-declared only to hide it in the designer; it returns the base collection
            // unchanged.
            get
            {
                return base.Columns;
            }
        }

        /// <summary>
        /// Is user allowed to edit item names.
        /// </summary>
        [Browsable(false)]
        public new bool LabelEdit
        {
            // Hidden from the designer; it reads and writes the base property directly.
            get
            {
                return base.LabelEdit;
            }
            set
            {
                base.LabelEdit = value;
            }
        }

        /// <summary>
        /// List view large image list.
        /// </summary>
        [Browsable(false)]
        public new ImageList LargeImageList
        {
            get
            {
                return base.LargeImageList;
            }
            set
            {
                base.LargeImageList = value;
            }
        }

        /// <summary>
        /// Show check boxes.
        /// </summary>
        [Browsable(false)]
        public new bool CheckBoxes
        {
            get
            {
                return base.CheckBoxes;
            }
            set
            {
                base.CheckBoxes = value;
            }
        }       
        
        /// <summary>
        /// Backed directly by OwnerDraw: reading it reports OwnerDraw, and setting it switches
        /// owner drawing. The constructor sets it to true.
        /// </summary>
        [GXLocalizedName("EnableTransactionProgressTxt")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.String, true)]
        [GXLocalizedDescription("EnableTransactionProgressTxt")]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool EnableTransactionProgress
        {
            get
            {
                return OwnerDraw;
            }
            set
            {
                OwnerDraw = value;
            }
        }          
        
        /// <summary>
        /// Invoked when application language is changed.
        /// </summary>
        /// <param name="newLocaleIdentifier"></param>
        void OnLocaleIdentifierChanged(CultureInfo newLocaleIdentifier)
        {
            try
            {
                // Columns are indexed here by the enum values, which are their positions as
                // created in CreateColumns. User reordering changes only the display order, not
                // these collection indexes.
                this.Columns[(int)GXDeviceListColumnIdentifier.Name].Text = Resources.DeviceNameTxt;
                this.Columns[(int)GXDeviceListColumnIdentifier.Group].Text = Resources.DeviceGroupTxt;
                this.Columns[(int)GXDeviceListColumnIdentifier.Type].Text = Resources.TypeTxt;
                this.Columns[(int)GXDeviceListColumnIdentifier.Status].Text = Resources.StatusTxt;
                AddMnu.Text = Resources.AddDeviceTxt;
                // The new status texts apply to cells written after this point. Cells already
                // showing a status keep the old language until DeviceStateChange or AddError
                // writes them again.
                m_DeviceOKStatusTxt = Resources.DeviceOKStatusTxt;
                m_DeviceErrorStatusTxt = Resources.DeviceErrorStatusTxt;
                m_DeviceWritingStatusTxt = Resources.WritingTxt;
                m_DeviceReadingStatusTxt = Resources.ReadingTxt;
                ReadMnu.Text = Resources.ReadTxt;
                WriteMnu.Text = Resources.WriteTxt;
                OptionsMnu.Text = Resources.OptionsTxt;
                DeleteMnu.Text = Resources.DeleteTxt;
                StartMonitorMnu.Text = Resources.StartMonitorTxt;
                StopMonitorMnu.Text = Resources.StopMonitorTxt;
                ResetPropertiesMnu.Text = Resources.ResetPropertiesTxt;
                ResetErrorsMnu.Text = Resources.ResetErrorsTxt;
                ResetDeviceMnu.Text = Resources.ResetDeviceTxt;
                ConnectMnu.Text = Resources.ConnectTxt;
                DisconnectMnu.Text = Resources.DisconnectTxt;                
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        void TransactionProgress(object sender, GXTransactionProgressEventArgs e)
        {
            try
            {
                // Events whose status has no bit of DeviceProgressMask set are ignored.
                if ((e.Status & States.DeviceProgressMask) == 0)
                {
                    return;
                }
                // A property, category or table is mapped to its device, because rows exist only
                // for devices. Other item types, and devices without a row, end the method.
                GXDevice device = null;
                if (e.Item is GXProperty)
                {
                    device = ((GXProperty)e.Item).Device;
                }
                else if (e.Item is GXCategory)
                {
                    device = ((GXCategory)e.Item).Device;
                }
                else if (e.Item is GXTable)
                {
                    device = ((GXTable)e.Item).Device;
                }
                else if (e.Item is GXDevice)
                {
                    device = (GXDevice)e.Item;
                }
                if (device == null)
                {                    
                    return;
                }
                GXListViewItem2 item = (GXListViewItem2)m_ObjectSwapNode[device];
                if (item == null)
                {
                    return;
                }
                // While reading or writing, the row stores Maximum and Position, and the status
                // cell shows the percentage; if Progress() returns 0.4, the text is "40 %".
                if ((e.Status & (States.Reading | States.Writing)) != 0)
                {
                    item.Maximum = e.Maximum;
                    item.Position = e.Current;
                    int value = Convert.ToInt32(item.Progress() * 100);
                    SetSubItemText(item, 3, value.ToString() + " %");
                }
                // When a read or write reports ready with Current equal to Maximum, the stored
                // progress values are reset to 0. DeviceStateChange then sets the icon and text
                // from the device's current status, because the event status passed to it is
                // nonzero.
                if ((e.Status & (States.ReadingReady | States.WritingReady)) != 0 &&
                    e.Current == e.Maximum)
                {
                    item.Position = item.Maximum = 0;
                    DeviceStateChange(device, new GXDeviceEventArgs(device, e.Status));
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        void OnTransactionProgress(object sender, GXTransactionProgressEventArgs e)
        {
            // Same marshalling as OnUpdated: the event is dropped before a handle exists;
            // otherwise TransactionProgress runs later on the UI thread.
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new TransactionProgressEventHandler(TransactionProgress), new object[] { sender, e });
            }
        }

        /// <summary>
        /// Returning CDRF_NOTIFYITEMDRAW at the paint stage asks the control for a notification for
        /// each item.
        /// </summary>
        protected override int OnPrePaint(int idCtrl, ref Quarinix.Win32.NMCUSTOMDRAW nmcd)
        {
            //Notify when item is going to paint.
            return (int)Quarinix.Win32.ListViewAPI.CDRF.CDRF_NOTIFYITEMDRAW;
        }
        /// <summary>
        /// Returns the same flag for every item that is about to be painted.
        /// </summary>
        protected override int OnItemPrePaint(int idCtrl, ref Quarinix.Win32.NMCUSTOMDRAW nmcd)
        {
            //Notify when item is going to paint.
            return (int)Quarinix.Win32.ListViewAPI.CDRF.CDRF_NOTIFYITEMDRAW;
        }
        /// <summary>
        /// Draw Progress bar to the list view.
        /// </summary>
        /// <param name="idCtrl">Subitem index.</param>
        /// <param name="nmlvcd"></param>
        /// <returns></returns>
        protected override int OnDrawSubItem(int idCtrl, ref Quarinix.Win32.NMLVCUSTOMDRAW nmlvcd)
        {
            // Only the Status cell is painted here; every other cell keeps default drawing.
            int subItem = nmlvcd.iSubItem;
            //Draw Progressbar to the Status column. 
            if (subItem != FindColumnIndex((int)GXDeviceListColumnIdentifier.Status))
            {
                return (int)Quarinix.Win32.ListViewAPI.CDRF.CDRF_DODEFAULT;
            }
            int nItem = nmlvcd.nmcd.dwItemSpec;    
            using (Graphics gr = Graphics.FromHdc(nmlvcd.nmcd.hdc))
            {
                // The row bounds give the vertical extent, and the sub-item rectangle from the
                // notification gives the left edge and the width.
                Rectangle rc = GetItemRect(nItem, ItemBoundsPortion.Entire);
                rc.X = nmlvcd.nmcd.rc.left;
                rc.Width = nmlvcd.nmcd.rc.right - nmlvcd.nmcd.rc.left;
                Rectangle rcProgress = rc;
                GXListViewItem2 item = (GXListViewItem2)Items[nItem];
                string txt = item.SubItems[subItem].Text;
                StringFormat format = new StringFormat();
                // The text alignment follows the column, which is centred for Status as set in
                // CreateColumns.
                switch (Columns[subItem].TextAlign)
                {
                    case HorizontalAlignment.Center:
                        format.Alignment = StringAlignment.Center;
                        break;
                    case HorizontalAlignment.Right:
                        format.Alignment = StringAlignment.Far;
                        break;
                    case HorizontalAlignment.Left:
                        format.Alignment = StringAlignment.Near;
                        break;
                }                
                bool selected = item.Selected;
                // The whole cell is first filled with the highlight colour or the window colour,
                // depending on whether the row is selected.
                gr.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Window, rc);
                // The bar width is the cell width times Progress(); a 120-pixel cell at 0.5 gives
                // a 60-pixel bar. A zero width draws no bar and no border.
                rcProgress.Width = Convert.ToInt32(rc.Width * item.Progress());
                if (rcProgress.Width > 0)
                {
                    gr.FillRectangle(SystemBrushes.ActiveCaption, rcProgress);
                    ControlPaint.DrawBorder3D(gr, rc);
                }
                // The text is drawn last so it shows on top of the bar.
                gr.DrawString(txt, Font, selected ? SystemBrushes.HighlightText : SystemBrushes.WindowText, rc, format);
                format.Dispose();
            }
            //Do not paint anything.
            return (int)Quarinix.Win32.ListViewAPI.CDRF.CDRF_SKIPDEFAULT;
        }

        void OnLoadEnd(GXDeviceList deviceList)
        {
            try
            {
                // This BeginUpdate is paired with the EndUpdate in finally, around UpdateDevices,
                // which pairs its own calls.
                BeginUpdate();
                UpdateDevices();
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
            finally
            {
                EndUpdate();
            }
        }

        void OnClear(object sender, GXItemEventArgs e)
        {
            try
            {
                // All rows and the device map are cleared first, whatever kind of item was
                // cleared.
                this.Items.Clear();
                this.m_ObjectSwapNode.Clear();
                if (e.Item is GXDeviceCollection)
                {
                    GXDeviceCollection list = e.Item as GXDeviceCollection;
                    foreach (GXDevice it in list)
                    {
                        OnDeviceRemoved(sender, e);
                    }
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }
    }
}
