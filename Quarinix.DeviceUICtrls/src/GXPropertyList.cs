/*
 * Shows device properties in a details list view, one row per property, with columns for name,
 * value, type, unit, read time, counters and execution time. The object to show (a device list,
 * device, category or single property) is set through DeviceList, VisibleCategory, VisibleProperty
 * or SetDevice, which all end in InitNotify. InitNotify detaches event handlers from the previous
 * object, lists the new object's properties and attaches handlers to it. Model events reach
 * OnPropertyChanged, which filters them against the shown object and marshals them with
 * BeginInvoke to PropertyChanged, which rewrites the row's cells. Column widths are remembered per
 * shown object while the control is hidden and restored when that object is shown again.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Collections.Generic;
using Quarinix.Device;
using Quarinix.Device.Editor;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// This user control can be used show GXPropertyList object.
    /// </summary>
    [Serializable()]
    [GXDataIOSourceAttribute(false, GXDataIOSourceType.Target, null, GXDataIOSourceType.Value | GXDataIOSourceType.RuntimeVisible | GXDataIOSourceType.TargetPath, 2)]
    [GXToolboxItem(18, typeof(DataGrid), typeof(GXPropertyList), "PropertyListTxt", "GeneralTxt", 0)]
    [ToolboxBitmap(typeof(DataGrid))]
    [ToolboxItem(false)]
    public class GXPropertyList : GXBaseListView, IGXComponent
    {
        private GXDevice m_Device = null;
        /// <summary>
        /// Property collection of the shown category; InitNotify attaches the add, remove, clear,
        /// update and display-type handlers to it and detaches them from it again.
        /// </summary>
        private GXPropertyCollection m_Props = null;
        /// <summary>
        /// Device list of the shown category's device; its OnRemoved and OnClear events drop
        /// remembered column widths through OnItemRemoved and OnItemClear.
        /// </summary>
        private GXDeviceList m_List = null;
        public MenuItem SeparatorMnu;
        public MenuItem SeparatorMnu2;
        public MenuItem EditMnu;
        private MenuItem SelectAllMnu;
        private MenuItem ResetMnu;
        private MenuItem ReadMnu;
        private MenuItem WriteMnu;
        private MenuItem ResetLastMnu;
        private ToolTip ToolTip1;
        /// <summary>
        /// Maps each listed GXProperty to its ListViewItem, so PropertyChanged can find the row to
        /// update and GetDeviceRows can find the rows of a device.
        /// </summary>
        private Hashtable m_PropItemHash;
        /// <summary>
        /// Remembered column widths (an ArrayList of ints) keyed by the object that was shown when
        /// they were stored.
        /// </summary>
        private Hashtable m_ColumnWidthArrays = new Hashtable();

        /// <inheritdoc/>
        public GXPropertyList()
        {
            // The data source is created before the menus and columns, since PropertyChanged and
            // EditSelectedProperty read its UseUIValue.
            DataIOSource = new GXDataIOSource(this);
            AllowColumnReorder = true;
            View = View.Details;
            ToolTip1 = new ToolTip();
            m_PropItemHash = new Hashtable();
            View = View.Details;
            base.FullRowSelect = true;
            SeparatorMnu = new MenuItem("-");
            SelectAllMnu = new MenuItem(Properties.Resources.SelectAllTxt);
            SelectAllMnu.Click += new EventHandler(OnSelectAll);
            SelectAllMnu.Shortcut = Shortcut.CtrlA;
            SelectAllMnu.ShowShortcut = true;
            SeparatorMnu2 = new MenuItem("-");
            EditMnu = new MenuItem(Properties.Resources.EditValueTxt);
            EditMnu.Click += new EventHandler(OnEditProperty);
            ResetMnu = new MenuItem(Properties.Resources.ResetTxt);
            ResetMnu.Click += new EventHandler(OnReset);
            ReadMnu = new MenuItem(Properties.Resources.ReadTxt);
            ReadMnu.Click += new EventHandler(OnRead);
            WriteMnu = new MenuItem(Properties.Resources.WriteTxt);
            WriteMnu.Click += new EventHandler(OnWrite);
            ResetLastMnu = new MenuItem(Properties.Resources.ResetToLastTxt);
            ResetLastMnu.Click += new EventHandler(OnResetLast);
            // The menu items must already exist here, because the ShowPopUpMenu setter adds them
            // to the context menu.
            ShowPopUpMenu = true;
            // force skips the "same data source" early exit and updateExist keeps any existing
            // columns; with a null source the device-name column is removed, so the list starts
            // with 8 columns.
            UpdateColumnLabels(null, true, true);
        }

        /// <inheritdoc/>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedItems.Count == 0)
            {
                base.OnSelectedIndexChanged(e);
                return;
            }
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                string ToolTipText = string.Empty;
                // X is fixed at 2 so any pointer position along the row's height hits the row, as
                // with full-row selection.
                object item = GetItemAt(2, e.Y);
                if (item is System.Windows.Forms.ListViewItem &&
                    ((System.Windows.Forms.ListViewItem)item).Tag is GXProperty)
                {
                    GXProperty prop = (GXProperty)((System.Windows.Forms.ListViewItem)item).Tag;
                    GXValueItemCollection list = prop.Values;
                    // The tooltip is turned on only for bit-mask properties that have at least one
                    // value item; every other row, or no row, deactivates it.
                    if (prop.BitMask && list != null && list.Count != 0)
                    {
                        ToolTip1.Active = true;
                        ToolTip1.ShowAlways = true;
                        ToolTip1.InitialDelay = 0;
                        ToolTip1.ReshowDelay = 0;
                        ToolTip1.AutoPopDelay = 0;
                        ToolTip1.AutomaticDelay = 0;
                        ToolTip1.SetToolTip(this, ToolTipText);
                    }
                    else
                    {
                        ToolTip1.Active = false;
                    }
                }
                else
                {
                    ToolTip1.Active = false;
                }
            }
            catch (Exception)
            {
            }
            base.OnMouseMove(e);
        }
        private void UpdateColumnLabels(object dataSource, bool force, bool updateExist)
        {
            // Unless forced, nothing is rebuilt when the requested source is the object already
            // shown.
            if (!force && m_TargetItem == dataSource)
            {
                return;
            }
            BeginUpdate();
            SetColumnHeaderRedraw(false);
            VerticalHeader = false;
            // With updateExist false the old headers are cleared first, so the nine headers below
            // are not appended to them.
            if (!updateExist)
            {
                Columns.Clear();
            }
            // ClearMenuItem is taken off the context menu whenever the columns are rebuilt.
            if (ContextMenu.MenuItems.Contains(ClearMenuItem))
                ContextMenu.MenuItems.Remove(ClearMenuItem);
            // A category counts as an event category when its parent's parent is GXEvents; its
            // column 6 is then labelled as a notify count.
            bool events = dataSource is GXCategory && ((GXCategory)dataSource).Parent.Parent is GXEvents;
            // All nine headers are added, then the ones that don't apply are removed; for example
            // an event category ends with 9 - 1 - 2 = 6 columns.
            Columns.AddRange(new GXColumnHeader[9] {
                new GXColumnHeader(0, Properties.Resources.DeviceNameTxt, -2),
                new GXColumnHeader(1, Properties.Resources.NameTxt, -2),
                new GXColumnHeader(2, Properties.Resources.ValueTxt, -2),
                new GXColumnHeader(3, Properties.Resources.TypeTxt, -2),
                new GXColumnHeader(4, Properties.Resources.UnitTxt, -2),
                new GXColumnHeader(5, Properties.Resources.TimeTxt, -2, typeof(DateTime)),
                new GXColumnHeader(6,  events? Properties.Resources.NotifyCountTxt : Properties.Resources.ReadCountTxt, -2),
                new GXColumnHeader(7, Properties.Resources.WriteCountTxt, -2),
                new GXColumnHeader(8, Properties.Resources.ExecutionTimeTxt, -2)
            });
            // The device-name column is kept only when a whole device list is shown, where rows
            // can come from several devices.
            if (!(dataSource is GXDeviceList))
            {
                Columns.RemoveAt(FindColumnIndex(0));
            }
            // Event categories have no write count or execution time, so those two columns are
            // dropped.
            if (events)
            {
                Columns.RemoveAt(FindColumnIndex(7));
                Columns.RemoveAt(FindColumnIndex(8));
            }
            SetColumnHeaderRedraw(true);
            EndUpdate();
        }
        /// <inheritdoc/>
        public override bool ShowPopUpMenu
        {
            get
            {
                return base.ShowPopUpMenu;
            }
            set
            {
                base.ShowPopUpMenu = value;
                // The menu is rebuilt from scratch each time the property is set, so items are
                // never added twice.
                if (ContextMenu != null)
                {
                    ContextMenu.MenuItems.Clear();
                    ContextMenu.MenuItems.Add(SelectAllMnu);
                    ContextMenu.MenuItems.Add(SeparatorMnu);
                    ContextMenu.MenuItems.Add(EditMnu);
                    ContextMenu.MenuItems.Add(SeparatorMnu2);
                    ContextMenu.MenuItems.Add(ResetMnu);
                    ContextMenu.MenuItems.Add(ResetLastMnu);
                    ContextMenu.MenuItems.Add(ReadMnu);
                    ContextMenu.MenuItems.Add(WriteMnu);
                }
            }
        }
        /// <inheritdoc/>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // Enter opens the value editor, as a double click or the Edit menu item do.
                if (e.KeyCode == Keys.Enter)
                {
                    EditSelectedProperty();
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
            base.OnKeyDown(e);
        }
        /// <inheritdoc/>
        private void OnSelectAll(object sender, EventArgs e)
        {
            try
            {
                foreach (System.Windows.Forms.ListViewItem it in Items)
                {
                    it.Selected = true;
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }
        /// <inheritdoc/>
        private void OnReset(object sender, EventArgs e)
        {
            try
            {
                // Each selected row's Tag is cast to GXProperty, so every selected row must hold a
                // property.
                foreach (System.Windows.Forms.ListViewItem i in SelectedItems)
                {
                    ((Quarinix.Device.GXProperty)i.Tag).Reset(ResetTypes.Local);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <inheritdoc/>
        private void OnRead(object sender, EventArgs e)
        {
            try
            {
                foreach (System.Windows.Forms.ListViewItem i in SelectedItems)
                {
                    ((Quarinix.Device.GXProperty)i.Tag).Read();
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <inheritdoc/>
        private void OnWrite(object sender, EventArgs e)
        {
            try
            {
                foreach (System.Windows.Forms.ListViewItem i in SelectedItems)
                {
                    ((Quarinix.Device.GXProperty)i.Tag).Write();
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <inheritdoc/>
        private void OnResetLast(object sender, EventArgs e)
        {
            try
            {
                // Uses the same ResetTypes.Local reset as OnReset.
                foreach (System.Windows.Forms.ListViewItem i in SelectedItems)
                {
                    ((Quarinix.Device.GXProperty)i.Tag).Reset(ResetTypes.Local);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <inheritdoc/>
        private void InitNotify(object target, bool init)
        {
            try
            {
                // Setting the already shown object again does nothing, not even clearing the rows.
                if (m_TargetItem == target)
                {
                    return;
                }
                else
                {
                    // All rows and the property-to-row map are cleared before handlers are moved,
                    // in both the detach and the attach pass.
                    ClearItems();
                }
                // With init true this branch detaches from the object still held in m_TargetItem;
                // with init false it lists m_TargetItem and attaches to it.
                if (m_TargetItem is GXDeviceList)
                {
                    GXDeviceList list = (GXDeviceList)m_TargetItem;
                    if (!init)
                    {
                        // Lists every device in every group, nested groups included, before
                        // subscribing, so rows exist when the first update event arrives.
                        ShowDeviceGroups(list.DeviceGroups);
                        list.OnAdded += OnDeviceAdded;
                        list.OnRemoved += new ItemRemovedEventHandler(OnDeviceRemoved);
                        list.OnUpdated += new ItemUpdatedEventHandler(OnUpdated);
                        list.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                        list.OnDisplayTypeChanged += OnDisplayTypeChanged;
                        list.OnLocaleIdentifierChanged += OnLocaleIdentifierChanged;
                        list.OnLoadEnd += OnLoadEnd;
                    }
                    else
                    {
                        list.OnAdded -= OnDeviceAdded;
                        list.OnRemoved -= new ItemRemovedEventHandler(OnDeviceRemoved);
                        list.OnUpdated -= new ItemUpdatedEventHandler(OnUpdated);
                        list.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
                        list.OnDisplayTypeChanged -= OnDisplayTypeChanged;
                        list.OnLocaleIdentifierChanged -= OnLocaleIdentifierChanged;
                        list.OnLoadEnd -= OnLoadEnd;
                    }
                }
                else if (m_TargetItem is GXDevice)
                {
                    GXDevice dev = (GXDevice)m_TargetItem;
                    if (!init)
                    {
                        ShowDevice(dev);
                        dev.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                        dev.OnUpdated += new ItemUpdatedEventHandler(OnUpdated);
                        dev.OnDisplayTypeChanged += OnDisplayTypeChanged;
                    }
                    else
                    {
                        dev.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
                        dev.OnUpdated -= new ItemUpdatedEventHandler(OnUpdated);
                        dev.OnDisplayTypeChanged -= OnDisplayTypeChanged;
                    }
                }
                else if (m_TargetItem is GXCategory)
                {
                    GXDeviceList list = null;
                    if (!init)
                    {
                        ((GXCategory)m_TargetItem).OnUpdated += new ItemUpdatedEventHandler(OnUpdated);
                    }
                    else
                    {
                        Items.Clear();
                        m_PropItemHash.Clear();
                        ((GXCategory)m_TargetItem).OnUpdated -= new ItemUpdatedEventHandler(OnUpdated);
                    }
                    // m_Props is taken from the category on both passes, so the detach pass
                    // removes handlers from the collection they were attached to.
                    m_Props = ((GXCategory)m_TargetItem).Properties;
                    if (((GXCategory)m_TargetItem).Device != null)
                    {
                        list = ((GXCategory)m_TargetItem).Device.DeviceList;
                    }
                    // Handlers are moved from the previous device list to this category's device
                    // list, so removals from the current list drop remembered widths.
                    if (m_List != null)
                    {
                        m_List.OnRemoved -= new Quarinix.Device.ItemRemovedEventHandler(OnItemRemoved);
                        m_List.OnClear -= new Quarinix.Device.ItemClearEventHandler(OnItemClear);
                    }
                    m_List = list;
                    if (m_List != null)
                    {
                        m_List.OnRemoved += new Quarinix.Device.ItemRemovedEventHandler(OnItemRemoved);
                        m_List.OnClear += new Quarinix.Device.ItemClearEventHandler(OnItemClear);
                    }
                    if (!init)
                    {
                        ShowProperties(m_Props);
                        m_Props.OnClear += new ItemClearEventHandler(OnPropertiesClear);
                        m_Props.OnAdded += new ItemAddedEventHandler(OnPropertyAdded);
                        m_Props.OnRemoved += new ItemRemovedEventHandler(OnPropertyRemoved);
                        m_Props.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                        m_Props.OnDisplayTypeChanged += OnDisplayTypeChanged;
                        if (list != null)
                        {
                            list.OnLocaleIdentifierChanged += OnLocaleIdentifierChanged;
                        }
                    }
                    else
                    {
                        if (m_List != null)
                        {
                            m_List.OnLocaleIdentifierChanged -= OnLocaleIdentifierChanged;
                        }
                        m_Props.OnClear -= new ItemClearEventHandler(OnPropertiesClear);
                        m_Props.OnAdded -= new ItemAddedEventHandler(OnPropertyAdded);
                        m_Props.OnRemoved -= new ItemRemovedEventHandler(OnPropertyRemoved);
                        m_Props.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
                        m_Props.OnDisplayTypeChanged -= OnDisplayTypeChanged;
                    }
                }
                else if (m_TargetItem is GXProperty)
                {
                    GXProperty p = (GXProperty)m_TargetItem;
                    if (!init)
                    {
                        ShowProperties(p);
                        p.OnDisplayTypeChanged += OnDisplayTypeChanged;
                        p.OnUpdated += new ItemUpdatedEventHandler(OnPropertyChanged);
                    }
                    else
                    {
                        p.OnDisplayTypeChanged -= OnDisplayTypeChanged;
                        p.OnUpdated -= new ItemUpdatedEventHandler(OnPropertyChanged);
                    }
                }
                // On the detach pass the new target is stored and the method calls itself with
                // init false; the null argument differs from m_TargetItem unless the new target is
                // null, in which case the second pass returns at once and nothing is shown.
                if (init)
                {
                    //Notify resources for a new object.
                    m_TargetItem = target;
                    InitNotify(null, false);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <inheritdoc/>
        private void ClearItems()
        {
            m_PropItemHash.Clear();
            Items.Clear();
        }

        /// <inheritdoc/>
        [Browsable(false)]
        public GXDeviceList DeviceList
        {
            get
            {
                // The cast requires the shown object to be a device list or null; any other target
                // makes this getter throw.
                return (GXDeviceList)m_TargetItem;
            }
            set
            {
                InitNotify(value, true);
            }
        }

        /// <inheritdoc/>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Columns are refitted after every resize.
            GXCommon.AutosizeListView(this);
        }

        /// <inheritdoc/>
        public override void OnClear(object sender, System.EventArgs e)
        {
            try
            {
                // Only when a category is shown are the selected properties reset; otherwise the
                // clear request is ignored.
                if (VisibleCategory != null)
                {
                    foreach (System.Windows.Forms.ListViewItem i in SelectedItems)
                    {
                        ((Quarinix.Device.GXProperty)i.Tag).Reset(ResetTypes.Local);
                    }
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <inheritdoc/>
        private void EditSelectedProperty()
        {
            // Editing needs exactly one selected row that holds a property; several rows, or a row
            // with another Tag, are ignored.
            if (SelectedItems != null && SelectedItems.Count == 1 && SelectedItems[0].Tag is GXProperty)
            {
                GXProperty p = (GXProperty)SelectedItems[0].Tag;
                // The dialog is told whether the device is connected by testing the Connected bit
                // of its status.
                bool disconnected = ((p.Device.Status & States.Connected) == 0);
                ModifyValueDialog dlg = new ModifyValueDialog(p, !disconnected, DataIOSource.UseUIValue);
                dlg.ShowDialog();
            }
        }

        public virtual void OnEditProperty(object sender, EventArgs e)
        {
            try
            {
                EditSelectedProperty();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <inheritdoc/>
        protected override void OnDoubleClick(EventArgs e)
        {
            try
            {
                EditSelectedProperty();
                base.OnDoubleClick(e);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <inheritdoc/>
        public override void OnContextMenuPopup(object sender, System.EventArgs e)
        {
            // The base menu's pause, follow-last and separator items do not apply to this list and
            // are removed each time the menu opens.
            if (ContextMenu.MenuItems.Contains(PauseMenuItem))
                ContextMenu.MenuItems.Remove(PauseMenuItem);
            if (ContextMenu.MenuItems.Contains(FollowLastMenuItem))
                ContextMenu.MenuItems.Remove(FollowLastMenuItem);
            if (ContextMenu.MenuItems.Contains(SeparatorMenuItem))
                ContextMenu.MenuItems.Remove(SeparatorMenuItem);
            // Edit works on one row only, while reset works on any non-empty selection.
            EditMnu.Enabled = SelectedItems.Count == 1;
            ResetLastMnu.Enabled = ResetMnu.Enabled = SelectedItems.Count != 0;
            bool enable = true;
            GXDevice dev;
            // One selected property whose device is present but not connected disables both Read
            // and Write; a property with no device does not.
            foreach (System.Windows.Forms.ListViewItem i in SelectedItems)
            {
                if (i.Tag is GXProperty)
                {
                    dev = ((GXProperty)i.Tag).Device;
                    if (dev != null && (dev.Status & States.Connected) == 0)
                    {
                        enable = false;
                        break;
                    }
                }
            }
            // With nothing selected Read and Write are disabled regardless of the loop above.
            if (SelectedItems.Count > 0)
            {
                WriteMnu.Enabled = ReadMnu.Enabled = enable;
            }
            else
            {
                WriteMnu.Enabled = ReadMnu.Enabled = false;
            }
            GXProperty prop;
            foreach (System.Windows.Forms.ListViewItem i in SelectedItems)
            {
                if (i.Tag is GXProperty)
                {
                    //Disable write menu item if property is not writable.
                    prop = (GXProperty)i.Tag;
                    // For example with two rows selected, one ReadWrite and one Read, Write is
                    // disabled and Read stays enabled.
                    if (prop.AccessMode != AccessMode.Write && prop.AccessMode != AccessMode.ReadWrite)
                    {
                        WriteMnu.Enabled = false;
                    }
                    //Disable read menu item if property is not readable.
                    if (prop.AccessMode != AccessMode.Read && prop.AccessMode != AccessMode.ReadWrite)
                    {
                        ReadMnu.Enabled = false;
                    }
                }
            }
        }
        [Browsable(false)]
        public override int MaximumRowCount
        {
            get
            {
                return base.MaximumRowCount;
            }
            set
            {
                base.MaximumRowCount = value;
            }
        }
        //Interface IGXComponent
        public void BeforeLoad(object device)
        {
        }
        //Interface IGXComponent
        public void AfterLoad(object device)
        {
        }
        //Interface IGXComponent
        public bool IsDirty()
        {
            // The list holds no data of its own to save, so it never reports changes.
            return false;
        }
        //Interface IGXComponent
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("The data source of the control.")]
        [Category("Data")]
        [Editor(typeof(UITextTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Browsable(true)]
        public GXDataIOSource DataIOSource
        {
            get;
            set;
        }
        /// <inheritdoc/>
        private void ShowProperties(object items)
        {
            BeginUpdate();
            // Only a property collection or a single property can be listed; any other argument
            // throws.
            if (!(items is GXPropertyCollection) && !(items is GXProperty))
            {
                throw new Exception("GXPropertyList.ShowProperties failed: Unknown property collection.");
            }
            if (items is GXPropertyCollection)
            {
                GXPropertyCollection props = (GXPropertyCollection)items;
                // Collections whose parent is not a category add no rows.
                if (props.Parent is GXCategory)
                {
                    List<System.Windows.Forms.ListViewItem> rows = new List<System.Windows.Forms.ListViewItem>();
                    foreach (GXProperty p in props)
                    {
                        System.Windows.Forms.ListViewItem row = CreateFullRow();
                        row.Tag = p;
                        // Hashtable.Add throws on a key already present, so a property can be
                        // listed only once until the map is cleared.
                        m_PropItemHash.Add(p, row);
                        rows.Add(row);
                        ((GXListViewItem)row).OriginalIndex = m_PropItemHash.Count;
                    }
                    Items.AddRange(rows.ToArray());
                    // The refresh runs over every listed property, not just the rows added now;
                    // the all-bits status (-1) makes PropertyChanged fill every column.
                    foreach (GXProperty p in m_PropItemHash.Keys)
                    {
                        this.PropertyChanged(this, new GXPropertyEventArgs(p, (PropertyStates)(-1)));
                    }
                }
            }
            else if (items is GXProperty)
            {
                GXProperty p = (GXProperty)items;
                System.Windows.Forms.ListViewItem row = CreateFullRow();
                row.Tag = p;
                m_PropItemHash.Add(p, row);
                ((GXListViewItem)row).OriginalIndex = m_PropItemHash.Count;
                Items.Add(row);
                this.PropertyChanged(this, new GXPropertyEventArgs(p, (PropertyStates)(-1)));
            }
            EndUpdate();
        }
        /// <inheritdoc/>
        private void ShowCategories(GXCategoryCollection cats)
        {
            foreach (GXCategory cat in cats)
            {
                this.ShowProperties(cat.Properties);
            }
        }
        /// <inheritdoc/>
        private void ShowDevice(GXDevice dev)
        {
            BeginUpdate();
            ShowCategories(dev.Categories);
            EndUpdate();
        }
        /// <inheritdoc/>
        private void ShowDevices(GXDeviceCollection devs)
        {
            foreach (GXDevice dev in devs)
            {
                this.ShowDevice(dev);
            }
        }
        /// <inheritdoc/>
        private void ShowDeviceGroup(GXDeviceGroup group)
        {
            // Devices of a group are listed before its nested groups, so rows appear depth first.
            ShowDevices(group.Devices);
            ShowDeviceGroups(group.DeviceGroups);
        }

        /// <inheritdoc/>
        private void ShowDeviceGroups(GXDeviceGroupCollection groups)
        {
            foreach (GXDeviceGroup group in groups)
            {
                this.ShowDeviceGroup(group);
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public GXProperty VisibleProperty
        {
            get
            {
                if (m_TargetItem is GXProperty)
                {
                    return (GXProperty)m_TargetItem;
                }
                return null;
            }
            set
            {
                // Hiding the control here, before InitNotify changes the target, lets
                // OnVisibleChanged store the widths under the outgoing object.
                Visible = value != null;
                // Passing the new object while m_TargetItem still holds the old one means the
                // columns are rebuilt only when the shown object changes.
                this.UpdateColumnLabels(value, false, false);
                InitNotify(value, true);
                // Widths remembered for this property, if any, are restored after the columns have
                // been rebuilt.
                if (value != null && m_ColumnWidthArrays[value] is ArrayList)
                {
                    this.UpdateColumnWidths((ArrayList)m_ColumnWidthArrays[value]);
                }
            }
        }
        /// <summary>
        /// When true, PropertyChanged ignores updates that carry only a new read time without a
        /// value change.
        /// </summary>
        private bool m_ShowChangedValuesOnly;
        /// <inheritdoc/>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Determines if only changed values are shown.")]
        public bool ShowChangedValuesOnly
        {
            get
            {
                return m_ShowChangedValuesOnly;
            }
            set
            {
                m_ShowChangedValuesOnly = value;
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GXCategory VisibleCategory
        {
            get
            {
                if (m_TargetItem is GXCategory)
                {
                    return (GXCategory)m_TargetItem;
                }
                return null;
            }
            set
            {
                Visible = value != null;
                // Same order as VisibleProperty: hide (storing widths), rebuild columns, rebind
                // events, then restore remembered widths.
                this.UpdateColumnLabels(value, false, false);
                InitNotify(value, true);
                if (value != null && m_ColumnWidthArrays[value] is ArrayList)
                {
                    this.UpdateColumnWidths((ArrayList)m_ColumnWidthArrays[value]);
                }
            }
        }
        //IGXComponent
        public void StartListenEvents(bool listen)
        {
        }
        //IGXComponent
        public void ClearComponentData()
        {
        }
        public void SetDevice(object target)
        {
            // Rows and bindings follow DataIOSource.Target; the target argument is not read.
            Items.Clear();
            this.UpdateColumnLabels(DataIOSource.Target, false, false);
            InitNotify(DataIOSource.Target, true);
        }

        public void Validate(GXTaskCollection tasks)
        {
        }

        public void OnDisplayTypeChanged(DisplayTypes displayType)
        {
            try
            {
                // PropertyChanged is called directly with the Value flag so each row's value text
                // is rebuilt in the new display type.
                foreach (System.Windows.Forms.ListViewItem item in Items)
                {
                    if (item.Tag is GXProperty)
                    {
                        PropertyChanged(this, new GXPropertyEventArgs((GXProperty)item.Tag, PropertyStates.Value));
                    }
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// The object whose properties are shown: a device list, device, category, property or
        /// null; only InitNotify assigns it.
        /// </summary>
        private object m_TargetItem;

        /// <inheritdoc/>
        private void PropertyChanged(object sender, EventArgs e)
        {
            // Updates that arrive after the target was cleared are dropped.
            if (m_TargetItem == null)
            {
                return;
            }
            GXPropertyEventArgs pe = e as GXPropertyEventArgs;
            System.Windows.Forms.ListViewItem itm = null;
            // Properties that have no row, such as those of another category, end the update here.
            itm = (System.Windows.Forms.ListViewItem)m_PropItemHash[pe.Item];
            if (itm == null)
            {
                return;
            }
            if (pe.Item.Category != null)
            {
                // The counter columns are touched only when the status carries at least one
                // statistics flag.
                if ((pe.Status & (PropertyStates.AttributesCount | PropertyStates.ExecutionTime | PropertyStates.ReadCount | PropertyStates.ReadFailCount | PropertyStates.WriteCount | PropertyStates.WriteFailCount)) != 0)
                {
                    // A copy of the current culture's number format with no decimals, so "N" gives
                    // grouped integers, for example 1234 read and 5 failed as "1,234/5" in an
                    // English culture.
                    NumberFormatInfo fi = (NumberFormatInfo)System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.Clone();
                    fi.NumberDecimalDigits = 0;
                    if ((pe.Status & (PropertyStates.ReadCount | PropertyStates.ReadFailCount)) != 0)
                    {
                        // Event categories show a single notify count; other categories show reads
                        // and failed reads as "count/failures".
                        if (pe.Item.Category.Parent.Parent is GXEvents)
                        {
                            SetSubItemText(itm, 6, pe.Item.Statistics.ReadCount.ToString("N", fi));
                        }
                        else
                        {
                            SetSubItemText(itm, 6, pe.Item.Statistics.ReadCount.ToString("N", fi) + "/" + pe.Item.Statistics.ReadFailCount.ToString("N", fi));
                        }
                    }
                    if ((pe.Status & (PropertyStates.WriteCount | PropertyStates.WriteFailCount)) != 0)
                    {
                        SetSubItemText(itm, 7, pe.Item.Statistics.WriteCount.ToString("N", fi) + "/" + pe.Item.Statistics.WriteFailCount.ToString("N", fi));
                    }
                    // Execution time and its average are rewritten whenever any statistics flag is
                    // set, as "time/average".
                    SetSubItemText(itm, 8, pe.Item.Statistics.ExecutionTime.ToString("N", fi) + "/" + pe.Item.Statistics.ExecutionAverage.ToString("N", fi));
                }
                // A name change also refreshes the type and unit columns; a property without a
                // value type gets an empty type cell.
                if ((pe.Status & PropertyStates.Name) != 0)
                {
                    SetSubItemText(itm, 1, pe.Item.DisplayName);
                    Type type = pe.Item.ValueType;
                    if (type == null)
                    {
                        SetSubItemText(itm, 3, "");
                    }
                    else
                    {
                        SetSubItemText(itm, 3, type.Name);
                    }
                    SetSubItemText(itm, 4, pe.Item.Unit);
                }
            }
            // Only read-time or value changes continue past this point to the time and value
            // columns.
            if ((pe.Status & (PropertyStates.ReadTime | PropertyStates.Value)) == 0)
            {
                return;
            }
            if (ShowChangedValuesOnly && (pe.Status & PropertyStates.Value) == 0)
            {
                return;
            }
            bool useUIValue = DataIOSource.UseUIValue;
            DateTime time = pe.Item.ReadTime;
            // DateTime.MinValue converts to an OA date of 0, so a property never read shows an
            // empty time cell.
            SetSubItemText(itm, 5, time.ToOADate() == 0 ? "" : time.ToString());
            // When the list is sorted by time, a new read time re-sorts it so the row moves to its
            // place.
            if (SortedColumn == FindColumnIndex(5))
            {
                Sort();
            }
            if ((pe.Status & PropertyStates.Value) != 0)
            {
                String str = null;
                // Only properties whose parent's parent is a category get their value text; others
                // get a null value cell.
                if (pe.Item.Parent.Parent is GXCategory)
                {
                    str = System.Convert.ToString(pe.Item.GetValue(useUIValue));
                }
                SetSubItemText(itm, 2, str);
                // The row's colours are reset to the list's own colours each time a new value is
                // written.
                itm.BackColor = BackColor;
                itm.ForeColor = ForeColor;
            }
        }

        /// <inheritdoc/>
        private void OnUpdated(object sender, GXItemEventArgs e)
        {
            // Category updates need no cell changes here; device updates rename the device-name
            // cell.
            if (e.Item is GXCategory)
            {
                return;
            }
            if (e.Item is GXDevice)
            {
                GXDevice device = e.Item as GXDevice;
                // The row is looked up with the device as the key and nothing happens when no row
                // is stored under it.
                System.Windows.Forms.ListViewItem itm = (System.Windows.Forms.ListViewItem)m_PropItemHash[device];
                if (itm != null)
                {
                    SetSubItemText(itm, 0, device.Name);
                }
            }
        }

        private void OnPropertyChanged(object sender, GXItemEventArgs e)
        {
            try
            {
                if (e.Item is GXProperty)
                {
                    // BeginInvoke needs a window handle, so events that arrive before the handle
                    // exists are dropped.
                    if (!this.IsHandleCreated)
                    {
                        return;
                    }
                    GXPropertyEventArgs pe = e as GXPropertyEventArgs;
                    //Check that the device is not deleted.
                    if (m_TargetItem is GXProperty && m_TargetItem != pe.Item)
                    {
                        return;
                    }
                    // Only properties of the shown category or the shown device pass; events for
                    // other objects are ignored.
                    if (m_TargetItem is GXCategory && pe.Item.Category != m_TargetItem)
                    {
                        return;
                    }
                    if (m_TargetItem is GXDevice && pe.Item.Device != m_TargetItem)
                    {
                        return;
                    }
                    // The update is queued to the UI thread with BeginInvoke, so model events may
                    // come from any thread and the cells are changed later.
                    BeginInvoke(new ItemUpdatedEventHandler(PropertyChanged), new object[] { sender, e });
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <inheritdoc/>
        private void OnDeviceAdded(object sender, GXItemEventArgs e)
        {
            // A device that already has rows is not added again, which keeps load-end and add
            // events from listing it twice. Other added items are not devices.
            if (!(e.Item is GXDevice) || GetDeviceRows((GXDevice)e.Item).Count != 0)
            {
                return;
            }
            ShowDevice(e.Item as GXDevice);
        }

        /// <inheritdoc/>
        private void OnDeviceRemoved(object sender, GXItemEventArgs e)
        {
            if (e.Item is GXDevice || e.Item is GXDeviceGroup)
            {
                // The rows of the devices that are no longer in a device list are removed: the
                // device, or the devices of the group. A second remove event has no effect.
                foreach (System.Windows.Forms.ListViewItem itm in GetDeviceRows(null))
                {
                    m_PropItemHash.Remove(itm.Tag);
                    itm.Remove();
                }
            }
        }

        /// <summary>
        /// The rows of the properties of the device, or with null of the devices that are in no
        /// device list; m_PropItemHash is keyed by property.
        /// </summary>
        private List<System.Windows.Forms.ListViewItem> GetDeviceRows(GXDevice device)
        {
            List<System.Windows.Forms.ListViewItem> rows = new List<System.Windows.Forms.ListViewItem>();
            foreach (DictionaryEntry it in m_PropItemHash)
            {
                GXDevice dev = ((GXProperty)it.Key).Device;
                if (device == null ? dev == null || dev.DeviceList == null : dev == device)
                {
                    rows.Add((System.Windows.Forms.ListViewItem)it.Value);
                }
            }
            return rows;
        }

        private void OnLocaleIdentifierChanged(System.Globalization.CultureInfo newLocaleIdentifier)
        {
            // Menu texts are read again from the resources so they follow the new culture; the
            // column headers are redone by UpdateColumns.
            SelectAllMnu.Text = Properties.Resources.SelectAllTxt;
            EditMnu.Text = Properties.Resources.EditValueTxt;
            ResetMnu.Text = Properties.Resources.ResetTxt;
            ReadMnu.Text = Properties.Resources.ReadTxt;
            WriteMnu.Text = Properties.Resources.WriteTxt;
            ResetLastMnu.Text = Properties.Resources.ResetToLastTxt;
            this.UpdateColumns();
        }

        private void RowAdded(object row, int index)
        {
            try
            {
                // A placeholder row tagged with the string "row" is inserted and padded with empty
                // sub-items to match the columns.
                System.Windows.Forms.ListViewItem newItem = Items.Insert(index, "");
                newItem.Tag = "row";
                // SubItems starts at 1 for the item's own text, so with 6 columns this adds 5
                // empty cells.
                while (newItem.SubItems.Count < Columns.Count)
                    newItem.SubItems.Add("");
            }
            catch (Exception ex)
            {
                MessageBox.Show("RowAdded" + ex.Message);
            }
        }
        /// <summary>
        /// This method shows all devices.
        /// </summary>
        /// <param name="groups">Device Groups</param>
        private void ShowAllDevices(GXDeviceGroupCollection groups)
        {
            // A null collection ends the recursion without error.
            if (groups == null)
            {
                return;
            }
            foreach (GXDeviceGroup item in groups)
            {
                //Devices.
                foreach (GXDevice it in item.Devices)
                {
                    // Going through OnDeviceAdded means devices that already have rows are
                    // skipped, so a device is not listed twice.
                    OnDeviceAdded(this, new GXItemEventArgs(it));
                }
                // Nested groups are walked after the group's own devices.
                ShowAllDevices(item.DeviceGroups);
            }
        }
        /// <summary>
        /// This method is called from the parent to tell that load is done.
        /// </summary>
        /// <param name="deviceList">Device list that configuration is read</param>
        void OnLoadEnd(GXDeviceList deviceList)
        {
            try
            {
                // Runs when the device list finishes loading, listing every device found in the
                // loaded groups.
                ShowAllDevices(deviceList.DeviceGroups);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }
        void OnPropertiesClear(object sender, GXItemEventArgs e)
        {
            // The list is cleared only after the control is created and when the cleared
            // collection belongs to the shown category.
            if (Created && e.Item is GXPropertyCollection && m_TargetItem == ((GXPropertyCollection)e.Item).Parent && m_TargetItem is GXCategory)
            {
                Clear();
            }
        }
        void OnPropertyRemoved(object source, GXItemEventArgs e)
        {
            GXProperty p = e.Item as GXProperty;
            // A removal rebuilds the columns from scratch (force true, updateExist false) when the
            // property's Table is the shown object.
            if (p != null && p.Table == m_TargetItem)
            {
                UpdateColumnLabels(p.Table, true, false);
            }
        }

        void OnPropertyAdded(object source, GXItemEventArgs e)
        {
            GXProperty p = e.Item as GXProperty;
            // An added property whose parent's parent is the shown object forces the columns to be
            // rebuilt.
            if (p != null && p.Parent.Parent == m_TargetItem)
            {
                UpdateColumnLabels(p.Parent.Parent, true, false);
            }
        }
        private void UpdateColumnWidths(ArrayList columnWidths)
        {
            // A null or empty width list leaves the current widths as they are.
            if (columnWidths == null || columnWidths.Count == 0)
            {
                return;
            }
            int count = this.Columns.Count;
            // Only as many columns as both lists have are set; for example 6 stored widths and 8
            // columns set the first 6.
            if (columnWidths.Count < this.Columns.Count)
                count = columnWidths.Count;
            for (int index = 0; index != count; ++index)
            {
                this.Columns[index].Width = (int)columnWidths[index];
            }
        }
        private void StoreCurrentColumnWidths()
        {
            // Widths are stored under the shown object, so they return when the same object is
            // shown again.
            this.StoreColumnWidths(this.GetCurrentColumnWidths(), m_TargetItem);
        }

        private void StoreColumnWidths(ArrayList widthArray, object key)
        {
            if (key == null)
            {
                return;
            }
            // The old entry is removed first because Hashtable.Add throws on a key that is already
            // present.
            if (m_ColumnWidthArrays[key] != null)
            {
                m_ColumnWidthArrays.Remove(key);
            }
            m_ColumnWidthArrays.Add(key, widthArray);
        }

        private ArrayList GetCurrentColumnWidths()
        {
            ArrayList widthArray = new ArrayList();
            foreach (ColumnHeader header in Columns)
            {
                widthArray.Add(header.Width);
            }
            return widthArray;
        }

        /// <inheritdoc/>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Widths are stored only when the control is being hidden while something is shown.
            if (!Visible && m_TargetItem != null)
            {
                StoreCurrentColumnWidths();
            }
        }

        /// <inheritdoc/>
        private void OnItemRemoved(object sender, GXItemEventArgs e)
        {
            // Remembered widths for an item removed from the device list are dropped with it.
            m_ColumnWidthArrays.Remove(e.Item);
        }

        /// <inheritdoc/>
        private void OnItemClear(object collection, GXItemEventArgs e)
        {
            // Clearing the device list forgets every remembered column width.
            m_ColumnWidthArrays.Clear();
        }
    }
}
