/*
 * Shows device errors and schedule state changes as rows of a details list view, and keeps them in
 * an append-only log file of XML elements. Error and schedule notifications from the assigned
 * device list or device are posted to the control's UI thread with BeginInvoke. There, AddError
 * and ScheduleItemStateChange each add a row, drop the oldest row when MaximumRowCount is reached,
 * and pass the row's column texts to WriteLogEntry. Assigning DeviceList moves the event
 * subscriptions from the old list to the new one and then rebuilds the rows from the file with
 * ReadLog. The column header texts are the XML attribute names both when writing and when reading,
 * so entries are matched by the headers current at read time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using Quarinix.Device;
using Quarinix.Device.Editor;
using System.Windows.Forms;
using Quarinix.DeviceUICtrls.Properties;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Drawing;
using System.Xml;
using System.Text;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Shows device errors and schedule events and saves them to a log file.
    /// </summary>
    [ToolboxItem(false)]
    [GXDataIOSource(false, GXDataIOSourceType.Device, null, GXDataIOSourceType.Event, 1)]
    [ToolboxBitmap(typeof(GXEventLog))]
    [GXToolboxItem(GXToolboxItemAttribute.Level.View, typeof(GXEventLog),
        typeof(GXEventLog), "WarningLogTxt", "GeneralTxt")]
    [Serializable]
    public class GXEventLog : GXBaseListView, IGXComponent
    {
        /// <summary>
        /// Schedules of the assigned device list, cached so the DeviceList setter can tell whether
        /// a schedule subscription exists to remove.
        /// </summary>
        GXScheduleCollection m_Schedules;
        /// <summary>
        /// Device passed to SetDevice; its error and update events are subscribed only when the
        /// data source target resolves to the device itself.
        /// </summary>
        GXDevice m_Device;
        /// <summary>
        /// Device list whose events feed the log; while it is null, new rows get no Name cell text.
        /// </summary>
        GXDeviceList m_List;

        /// <summary>
        /// Gate for schedule rows: while this is false, OnScheduleItemStateChanged posts nothing,
        /// so schedule state changes are neither shown nor written to the file.
        /// </summary>
        bool m_ShowInformationMessages;
        /// <summary>
        /// Localized row texts, reloaded from resources by OnLocaleIdentifierChanged so that rows
        /// added after a culture change use the new language.
        /// </summary>
        string m_SystemTxt;
        string m_DeviceOKStatusTxt;
        string m_ScheduleStartTxt;
        string m_ScheduleEndTxt;
        string m_ScheduleActivatedTxt;
        string m_ScheduleDeactivatedTxt;
        string m_InformationTxt;

        //name of log file
        string m_LogPath;

        /// <summary>
        /// Constructor. Creates the log columns and sets the default log file path.
        /// </summary>
        public GXEventLog()
        {
            DataIOSource = new GXDataIOSource(this);
            View = View.Details;
            FullRowSelect = true;
            AllowColumnReorder = true;
            // Each header carries its GXEventLogColumnIdentifier as an int id, and the same ids
            // are passed to SetSubItemText below to address cells.
            Columns.AddRange(
            new GXColumnHeader[] { 
                    new GXColumnHeader((int) GXEventLogColumnIdentifier.Time,
                                        Resources.TimeTxt, -2, typeof(DateTime)),
                    new GXColumnHeader((int) GXEventLogColumnIdentifier.Name,
                                        Resources.NameTxt, -2),
                    new GXColumnHeader((int) GXEventLogColumnIdentifier.Severity,
                                        Resources.SeverityTxt, -2),
                    new GXColumnHeader((int) GXEventLogColumnIdentifier.Description,
                                        Resources.DescriptionTxt, -2)
            });

            // Clear empties both the shown rows and the file through ClearLog.
            ClearMenuItem.Click += new EventHandler(ClearMenuItem_Click);
            // The folder must exist before WriteLogEntry calls File.Create on the default path,
            // because File.Create does not create missing folders.
            if (!Directory.Exists(GXCommon.ApplicationDataPath + "\\Quarinix\\"))
            {
                Directory.CreateDirectory(GXCommon.ApplicationDataPath + "\\Quarinix\\");
            }
            // Default path; a null or empty LogPath turns off both writing and reading of the
            // file.
            LogPath = GXCommon.ApplicationDataPath + "\\Quarinix\\EventLog.txt";
            CopyMenuItem.Visible = true;
            // The texts of the rows are loaded here for the device list too.
            OnLocaleIdentifierChanged(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Does the log contain also information messages.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [GXLocalizedName("ShowInformationMessagesTxt")]
        [GXLocalizedDescription("ShowInformationMessagesTxt")]
        [Browsable(true), Description("Defines are information messages shown.")]
        public bool ShowInformationMessages
        {
            get
            {
                return m_ShowInformationMessages;
            }
            set
            {
                m_ShowInformationMessages = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GXDeviceList DeviceList
        {
            get
            {
                return m_List;
            }
            set
            {
                // Unsubscribing from the previous list first keeps a replaced list from adding
                // rows to this control.
                if (m_List != null)
                {
                    m_List.OnError -= OnError;
                    m_List.OnUpdated -= OnPropertyChanged;
                    m_List.OnLocaleIdentifierChanged -= OnLocaleIdentifierChanged;
                    if (m_Schedules != null)
                    {
                        m_List.Schedules.OnUpdated -= OnScheduleItemStateChanged;
                        m_Schedules = null;
                    }
                }
                m_List = value;
                if (m_List != null)
                {
                    m_List.OnError += OnError;
                    m_List.OnUpdated += OnPropertyChanged;
                    m_List.OnLocaleIdentifierChanged += OnLocaleIdentifierChanged;
                    // The collection is cached here so the next assignment knows whether it must
                    // unsubscribe OnScheduleItemStateChanged.
                    m_Schedules = m_List.Schedules;
                    if (m_Schedules != null)
                    {
                        m_List.Schedules.OnUpdated += OnScheduleItemStateChanged;
                    }
                }
                // Rows are rebuilt from the file on every assignment, including null, so the view
                // shows the persisted log and not only events seen since.
                ReadLog();
            }
        }

        #region IGXComponent Members

        /// <summary>
        /// This function called when initialize the device.
        /// </summary>
        public void Validate(GXTaskCollection tasks)
        {
        }

        /// <summary>
        /// This function is called before device is loaded to check that valid data exists.
        /// </summary>
        /// <param name="device">Loaded device.</param>
        public void BeforeLoad(object device)
        {
        }

        /// <summary>
        /// This function is called after device is loaded to show new data.
        /// </summary>
        /// <param name="device">Loaded device.</param>
        public void AfterLoad(object device)
        {
            //Nothing to do.
        }

        /// <summary>
        /// Is manual editing done.
        /// </summary>
        public bool IsDirty()
        {
            // No editing state is kept, so the control never reports unsaved changes.
            return false;
        }
        #endregion

        #region IGXComponent Members

        /// <summary>
        /// Source of the data for the component.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Data")]
        [Editor(typeof(UITextTypeEditor), typeof(UITypeEditor))]
        [Browsable(true), Description("The data source of the control.")]
        public GXDataIOSource DataIOSource { get; set; }

        #endregion

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Column widths are recalculated whenever the control is resized.
            GXCommon.AutosizeListView(this);
        }

        #region IGXComponent Members

        /// <summary>
        /// Listening is set up by the DeviceList setter and SetDevice subscriptions; this call
        /// returns at once.
        /// </summary>
        public void StartListenEvents(bool listen)
        {
            return;
        }

        public void ClearComponentData()
        {
        }

        public void SetDevice(object dev)
        {
            try
            {
                // Texts are reloaded for the current culture before any new event can arrive.
                OnLocaleIdentifierChanged(CultureInfo.CurrentCulture);
                //Remove data columns when device is changed.
                RemoveColumn((int)GXEventLogColumnIdentifier.Name);
                // The cast throws for an argument that is not a GXDevice; the catch below then
                // disables the control and rethrows.
                m_Device = (GXDevice)dev;
                // The target is found by the device ID joined with the data source TargetID, and
                // the type of the resolved item decides which events are subscribed.
                object target = m_Device.FindItemByID(m_Device.ID + DataIOSource.TargetID);
                if (target is GXDevice)
                {
                    // Only a whole-device target subscribes to errors; category and property
                    // targets subscribe only to value updates, and a table target subscribes to
                    // nothing.
                    m_Device.OnError += OnError;
                    m_Device.OnUpdated += OnPropertyChanged;
                }
                else if (target is GXCategory)
                {
                    GXCategory cat = target as GXCategory;
                    cat.Properties.OnUpdated += OnPropertyChanged;
                }
                else if (target is GXTable)
                {
                }
                else if (target is GXProperty)
                {
                    GXProperty it = target as GXProperty;
                    it.OnUpdated += OnPropertyChanged;
                }
            }
            catch (Exception e)
            {
                // A failed setup leaves the control disabled before the exception reaches the
                // caller.
                this.Enabled = false;
                throw e;
            }
        }

        #endregion

        /// <summary>
        /// Initially adds the error to the log list.
        /// </summary>
        /// <param name="sender">Sender of the error.</param>
        /// <param name="e">Error.</param>
        private void AddError(object sender, ErrorEventArgs e)
        {
            // Events that arrive while the control is disposed or paused are dropped, not queued.
            if (IsDisposed || PauseMenuItem.Checked)
            {
                return;
            }
            // The sender decides the Name text: the name of a device or schedule, a string as it
            // is, and otherwise a fixed placeholder.
            string deviceName;
            if (sender is GXDevice)
            {
                deviceName = ((GXDevice)sender).Name;
            }
            else if (sender is GXSchedule)
            {
                deviceName = ((GXSchedule)sender).Name;
            }
            else if (sender is string)
            {
                deviceName = (string)sender;
            }
            else
            {
                deviceName = "Unknown type";
            }
            // Newlines are replaced by spaces so the message stays on one row.
            string logMessage = e.GetException().Message.Replace("\n", " ");
            // A positive MaximumRowCount caps the rows: with a limit of 3 and 3 rows, the row at
            // index 0 is removed before the new one is added, leaving 3. Zero or less means no
            // limit.
            if (MaximumRowCount > 0 && Items.Count == MaximumRowCount)
            {
                Items[0].Remove();
            }
            ListViewItem item = InsertRow(Items, -1);
            SetSubItemText(item, (int)GXEventLogColumnIdentifier.Time, DateTime.Now.ToString());
            if (m_List != null)
            {
                SetSubItemText(item, (int)GXEventLogColumnIdentifier.Name, deviceName);
            }
            SetSubItemText(item, (int)GXEventLogColumnIdentifier.Severity, m_InformationTxt);
            SetSubItemText(item, (int)GXEventLogColumnIdentifier.Description, logMessage);
            // Keys are the column header texts, so header texts must be distinct, because
            // Hashtable.Add throws on a repeated key.
            Hashtable pairs = new Hashtable();
            for (int pos = 0; pos != Columns.Count; ++pos)
            {
                if (item.SubItems[pos] != null)
                {
                    pairs.Add(Columns[pos].Text, item.SubItems[pos].Text);
                }
                else
                {
                    pairs.Add(Columns[pos].Text, string.Empty);
                }
            }
            // The entry is written at once, so every shown row also reaches the file unless
            // LogPath is empty.
            WriteLogEntry(pairs);
            // When FollowLast is set, the new row is scrolled into view.
            if (FollowLast)
            {
                EnsureVisible(item.Index);
            }
        }

        /// <summary>
        /// Property value is updated.
        /// </summary>
        /// <param name="sender">The device that value is updated.</param>
        /// <param name="e">Property whose value is updated.</param>
        private void OnPropertyChanged(object sender, GXItemEventArgs e)
        {
            // Property value updates are received here but produce no row and no file entry.
            if (e.Item is GXProperty)
            {
                if (!IsHandleCreated)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the pause item from the context menu.
        /// </summary>
        /// <param name="sender">Context menu strip.</param>
        /// <param name="e">Event arguments.</param>
        public override void OnContextMenuPopup(object sender, EventArgs e)
        {
            // Pause is removed each time the menu opens, so this menu never offers pausing.
            if (ContextMenu.MenuItems.Contains(PauseMenuItem))
                ContextMenu.MenuItems.Remove(PauseMenuItem);
        }

        /// <summary>
        /// Waits device error notification.
        /// </summary>
        /// <param name="sender">Sender who identifies the error.</param>
        /// <param name="e">Error.</param>
        private void OnError(object sender, ErrorEventArgs e)
        {
            // Before the window handle exists BeginInvoke cannot post, so errors raised earlier
            // are not logged.
            if (IsHandleCreated)
            {
                // The row is added on the thread that owns the control; BeginInvoke returns
                // without waiting, so the code raising the event is not held up by the file write.
                this.BeginInvoke(new ErrorEventHandler(AddError), new object[] { sender, e });
            }
        }

        /// <summary>
        /// Locale is Updated.
        /// </summary>
        /// <param name="newLocaleIdentifier">Locale identifier.</param>
        private void OnLocaleIdentifierChanged(CultureInfo newLocaleIdentifier)
        {
            UpdateColumns();
            m_DeviceOKStatusTxt = Resources.DeviceOKStatusTxt;
            m_ScheduleStartTxt = Resources.ScheduleStartTxt;
            m_ScheduleEndTxt = Resources.ScheduleEndTxt;
            m_SystemTxt = Resources.SystemTxt;
            m_ScheduleActivatedTxt = Resources.ScheduleActivatedTxt;
            m_ScheduleDeactivatedTxt = Resources.ScheduleDeactivatedTxt;
            // Error rows and schedule rows both use this as their Severity text.
            m_InformationTxt = Quarinix.DeviceUICtrls.Properties.Resources.InfoTxt;
            UpdateColumns();
        }


        /// <summary>
        /// Some schedule item state is changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Schedule event arguments with the changed schedule and its new state.</param>
        private void ScheduleItemStateChange(object sender, GXItemEventArgs e)
        {
            // Pause is checked when the posted call runs, not when the event was raised.
            if (PauseMenuItem.Checked)
            {
                return;
            }
            // The arguments must be GXScheduleEventArgs: the schedule supplies the Name cell and
            // its Status selects the description.
            GXScheduleEventArgs schE = e as GXScheduleEventArgs;
            // Same row cap as in AddError: at the limit, the oldest row is dropped first.
            if (MaximumRowCount > 0 && Items.Count == MaximumRowCount)
            {
                Items[0].Remove();
            }
            ListViewItem item = InsertRow(Items, -1);
            SetSubItemText(item, (int)GXEventLogColumnIdentifier.Time, System.DateTime.Now.ToString());
            if (m_List != null)
            {
                SetSubItemText(item, (int)GXEventLogColumnIdentifier.Name, schE.Item.Name);
            }
            SetSubItemText(item, (int)GXEventLogColumnIdentifier.Severity, m_InformationTxt);
            // Each of the four states maps to its localized text; any other state leaves the
            // Description cell unset.
            if (schE.Status == ScheduleState.Start)
            {
                SetSubItemText(item, (int)GXEventLogColumnIdentifier.Description, m_ScheduleStartTxt);
            }
            else if (schE.Status == ScheduleState.End)
            {
                SetSubItemText(item, (int)GXEventLogColumnIdentifier.Description, m_ScheduleEndTxt);
            }
            else if (schE.Status == ScheduleState.Activated)
            {
                SetSubItemText(item, (int)GXEventLogColumnIdentifier.Description,
                                                    m_ScheduleActivatedTxt);
            }
            else if (schE.Status == ScheduleState.Deactivated)
            {
                SetSubItemText(item, (int)GXEventLogColumnIdentifier.Description,
                                                    m_ScheduleDeactivatedTxt);
            }
            // This builds the same column-to-text map as AddError, so schedule entries and error
            // entries share one file format.
            Hashtable pairs = new Hashtable();
            for (int pos = 0; pos != Columns.Count; ++pos)
            {
                if (item.SubItems[pos] != null)
                {
                    pairs.Add(Columns[pos].Text, item.SubItems[pos].Text);
                }
                else
                {
                    pairs.Add(Columns[pos].Text, string.Empty);
                }
            }
            WriteLogEntry(pairs); if (FollowLast)
            {
                EnsureVisible(item.Index);
            }

        }
        
        /// <summary>
        /// Schedule state has changed and it is added to the log.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Schedule that caused the notification.</param>
        private void OnScheduleItemStateChanged(object sender, GXItemEventArgs e)
        {
            // Schedule rows are posted only when information messages are on and the control has
            // been created, which also means a handle exists for BeginInvoke.
            if (m_ShowInformationMessages && Created)
            {
                this.BeginInvoke(new ItemUpdatedEventHandler(ScheduleItemStateChange), new object[] { sender, e });
            }
        }        

        /// <summary>
        /// Path to the text file in which the log is saved. 
        /// </summary>
        [DefaultValue("")]
        [Category("Data")]
        [GXSettingItem(GXSettingItemAttribute.VisibleType.General, true)]
        [Browsable(true)]
        [Description("Path to the text file in which the log is saved.")]
        public string LogPath
        {
            get
            {
                return m_LogPath;
            }
            set
            {
                try
                {
                    // Changing the path does not reload rows; ReadLog runs only from the
                    // DeviceList setter.
                    m_LogPath = value;
                }
                catch (Exception ex)
                {
                    GXCommon.ShowError(ex);
                }
            }
        }

        /// <summary>
        /// Appends a new entry to the log file and closes the file.
        /// If no file exists then a new file is created.
        /// </summary>
        /// <param name="nameValuePairs">Column names and values of the entry.</param>
        private void WriteLogEntry(Hashtable nameValuePairs)
        {
            // Declared outside the lock so the finally block can close it on every path, including
            // the early return and a failed write.
            FileStream strm = null;
            try
            {
                // Locking on the control keeps two appends from writing to the file at the same
                // time.
                lock (this)
                {
                    if (string.IsNullOrEmpty(m_LogPath))
                    {
                        return;
                    }
                    // A new file gets the security update from UpdateFileSecurity; an existing
                    // file is opened for appending while other readers stay allowed.
                    if (!File.Exists(m_LogPath))
                    {
                        strm = File.Create(m_LogPath);
                        GXCommon.UpdateFileSecurity(m_LogPath);
                    }
                    else
                    {
                        strm = File.Open(m_LogPath, FileMode.Append, FileAccess.Write,
                                            FileShare.Read);
                    }
                    //Write to XML file.
                    XmlTextWriter sw = new XmlTextWriter(strm, Encoding.ASCII);
                    // Each entry is one LogItem element with one attribute per column, followed by
                    // a newline. The file is therefore a sequence of top-level elements with no
                    // single root.
                    sw.WriteStartElement("LogItem");
                    // Hashtable order is unspecified, so attribute order may differ between lines;
                    // ReadLog looks attributes up by name, so order does not matter.
                    foreach (string key in nameValuePairs.Keys)
                    {
                        sw.WriteAttributeString(key,
                                        nameValuePairs[key].ToString());
                    }
                    sw.WriteEndElement();
                    sw.WriteWhitespace(Environment.NewLine);
                    // Closing the writer flushes the element to the stream; the finally block
                    // closes the stream as well.
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
            finally
            {
                if (strm != null)
                {
                    strm.Close();
                }
            }
        }

        /// <summary>
        /// Reads log file.
        /// </summary>
        private void ReadLog()
        {
            XmlTextReader reader = null;
            try
            {
                // Rows are cleared first, so a missing file or an empty path leaves an empty view.
                Items.Clear();
                if (string.IsNullOrEmpty(m_LogPath) || !File.Exists(m_LogPath))
                {
                    return;
                }
                // The fragment context with XmlNodeType.Element lets the reader accept many
                // top-level LogItem elements without a root.
                XmlParserContext context = new XmlParserContext(new NameTable(), null, null, XmlSpace.Default);
                reader = new XmlTextReader(File.OpenRead(m_LogPath), XmlNodeType.Element, context);
                // DTDs are ignored and no resolver is set, so no external resources are loaded
                // while reading.
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                List<ListViewItem> rows = new List<ListViewItem>();
                while (reader.Read())
                {
                    // Only elements with exactly four attributes, the count written when the view
                    // has four columns, become rows; other elements are skipped.
                    if (reader.NodeType == XmlNodeType.Element
                                    && reader.AttributeCount == 4)
                    {
                        // Cells are looked up by the current header texts at positions 0 to 3; a
                        // header text that matches no attribute gives null for that cell.
                        ListViewItem item = new ListViewItem(reader.GetAttribute(Columns[0].Text.ToString()));
                        item.SubItems.AddRange(new string[]{
                                        reader.GetAttribute(Columns[1].Text.ToString()),
                                        reader.GetAttribute(Columns[2].Text.ToString()),
                                        reader.GetAttribute(Columns[3].Text.ToString())});
                        rows.Add(item);
                    }
                }
                // Rows are kept in file order, oldest first, so trimming from the front keeps the
                // newest: 5 entries with a limit of 3 leave the last 3.
                if (MaximumRowCount > 0)
                {
                    while (rows.Count > MaximumRowCount)
                    {
                        rows.RemoveAt(0);
                    }
                }
                //Add rows to the list view.
                if (rows.Count != 0)
                {
                    // All rows are added with a single AddRange call.
                    Items.AddRange(rows.ToArray());
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
            finally
            {
                // The file is closed also when it holds a broken entry.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Clears the log file.
        /// </summary>
        public void ClearLog()
        {
            try
            {
                // The view is cleared even when there is no file to reset.
                Items.Clear();
                if (string.IsNullOrEmpty(m_LogPath) || !File.Exists(m_LogPath))
                {
                    return;
                }
                // The file is replaced by a new empty file, which then gets the same security
                // update as a file created by WriteLogEntry.
                File.Delete(m_LogPath);
                FileStream file = File.Create(m_LogPath);
                file.Close();
                GXCommon.UpdateFileSecurity(m_LogPath);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Clears all messages.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event argument.</param>
        private void ClearMenuItem_Click(object sender, EventArgs e)
        {
            ClearLog();
        }

        /// <summary>
        /// Column ids 0 to 3 follow the order in which the constructor adds the columns, and
        /// ReadLog reads cells by that same position.
        /// </summary>
        public enum GXEventLogColumnIdentifier
        {
            Time,
            Name,
            Severity,
            Description,
        }
    }
}
