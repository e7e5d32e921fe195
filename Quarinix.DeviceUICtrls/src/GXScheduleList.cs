using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;
using Quarinix.DeviceUICtrls.Properties;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Lists the schedules of a device list with their next run and run counts, and adds, edits
    /// and deletes them. The rows follow the runs of the schedules.
    /// </summary>
    public class GXScheduleList : GXBaseListView
    {
        /// <summary>
        /// Null until DeviceList is set; GetSchedules and the add, edit and delete methods need it
        /// set.
        /// </summary>
        GXDeviceList m_List;

        public GXScheduleList()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            ShowPopUpMenu = false;
            Columns.AddRange(new ColumnHeader[]
            {
                new GXColumnHeader(0, Resources.NameTxt, 120),
                new GXColumnHeader(1, Resources.TargetTxt, 100),
                new GXColumnHeader(2, Resources.ActionTxt, 70),
                new GXColumnHeader(3, Resources.NextRunTxt, 130, typeof(DateTime)),
                new GXColumnHeader(4, Resources.RunCountTxt, 60, typeof(int)),
                new GXColumnHeader(5, Resources.RunFailCountTxt, 60, typeof(int))
            });
        }

        /// <summary>
        /// The device list whose schedules are shown, or null.
        /// </summary>
        public GXDeviceList DeviceList
        {
            get
            {
                return m_List;
            }
            set
            {
                if (m_List != null)
                {
                    // The handler comes off the old list first, so its updates no longer refresh
                    // this view after the switch.
                    m_List.Schedules.OnUpdated -= OnScheduleUpdated;
                }
                m_List = value;
                if (m_List != null)
                {
                    m_List.Schedules.OnUpdated += OnScheduleUpdated;
                }
                // Rows are rebuilt at once; setting null removes every row.
                UpdateRows();
            }
        }

        /// <summary>
        /// The schedules of the device list.
        /// </summary>
        public GXScheduleCollection GetSchedules()
        {
            // Throws NullReferenceException while no device list is set.
            return m_List.Schedules;
        }

        /// <summary>
        /// Schedules run on threads of their own: the rows are updated on the thread of the view.
        /// </summary>
        void OnScheduleUpdated(object sender, GXItemEventArgs e)
        {
            // BeginInvoke needs a window handle, so updates that come before the handle exists are
            // dropped; the setter has already filled the rows.
            if (IsHandleCreated)
            {
                // BeginInvoke returns at once, so the schedule thread never waits for the view.
                BeginInvoke(new MethodInvoker(UpdateRows));
            }
        }

        /// <summary>
        /// Removes the rows of removed schedules, adds rows for new ones and shows every schedule
        /// again.
        /// </summary>
        void UpdateRows()
        {
            // Rows that stay are reused, keeping their selection and place.
            Hashtable rows = new Hashtable();
            // A copy is walked because rows are removed inside the loop.
            foreach (ListViewItem it in new ArrayList(Items))
            {
                if (m_List == null || !m_List.Schedules.Contains((GXSchedule)it.Tag))
                {
                    it.Remove();
                }
                else
                {
                    rows[it.Tag] = it;
                }
            }
            // With no list an empty array stands in, so no rows are added.
            foreach (GXSchedule it in m_List == null ? new GXSchedule[0] : (IEnumerable)m_List.Schedules)
            {
                ListViewItem row = (ListViewItem)rows[it];
                if (row == null)
                {
                    row = InsertRow(Items, -1);
                    row.Tag = it;
                }
                // Disabled schedules, and enabled ones with no run left, show an empty next run.
                DateTime[] next = it.Enabled ? it.GetScheduledDates(DateTime.Now, 1) : new DateTime[0];
                SetSubItemText(row, 0, it.Name);
                // Convert.ToString gives an empty string for a null target instead of throwing.
                SetSubItemText(row, 1, Convert.ToString(it.Target));
                SetSubItemText(row, 2, it.Action.ToString());
                SetSubItemText(row, 3, next.Length == 0 ? string.Empty : next[0].ToString());
                SetSubItemText(row, 4, it.RunCount.ToString());
                SetSubItemText(row, 5, it.RunFailCount.ToString());
            }
        }

        GXSchedule SelectedSchedule
        {
            get
            {
                // Only the first selected row counts; null when nothing is selected.
                return SelectedItems.Count == 0 ? null : (GXSchedule)SelectedItems[0].Tag;
            }
        }

        /// <summary>
        /// Adds a schedule that the user makes in the schedule dialog. By default it runs and
        /// reads the whole list.
        /// </summary>
        public void CreateNewSchedule()
        {
            GXSchedule schedule = new GXSchedule();
            // Numbered from the count: with 3 schedules the new name ends in " 4". Names can
            // repeat after a delete.
            schedule.Name = Resources.ScheduleTxt + " " + (m_List.Schedules.Count + 1);
            schedule.Target = m_List;
            schedule.Enabled = true;
            using (GXScheduleDlg dlg = new GXScheduleDlg(schedule, m_List))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Added only on OK; on cancel the new schedule is dropped.
                    m_List.Schedules.Add(schedule);
                    UpdateRows();
                }
            }
        }

        public void EditSelectedSchedule()
        {
            // A row must be selected: the dialog reads the schedule's fields in its constructor.
            using (GXScheduleDlg dlg = new GXScheduleDlg(SelectedSchedule, m_List))
            {
                dlg.ShowDialog(this);
            }
            UpdateRows();
        }

        /// <summary>
        /// Deletes the selected schedules when the user accepts it. They stop running.
        /// </summary>
        public void DeleteSelectedItems()
        {
            if (SelectedItems.Count == 0 || GXCommon.ShowExclamation(this, Resources.RemoveDlgTxt) != DialogResult.Yes)
            {
                return;
            }
            // Rows stay until UpdateRows below, so SelectedItems does not change while it is
            // walked.
            foreach (ListViewItem it in SelectedItems)
            {
                m_List.Schedules.Remove(it.Tag);
                ((GXSchedule)it.Tag).Dispose();
            }
            UpdateRows();
        }

        /// <summary>
        /// Shows the next ten run times of the selected schedule.
        /// </summary>
        public void ShowScheduledDatesFromSelected()
        {
            // Needs a selected row, like EditSelectedSchedule.
            DateTime[] dates = SelectedSchedule.GetScheduledDates(DateTime.Now, 10);
            MessageBox.Show(this, string.Join(Environment.NewLine, Array.ConvertAll(dates, it => it.ToString())),
                Resources.ScheduledDatesTxt, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// Edits a schedule: its name, target, action, start time, interval and whether it runs.
    /// The schedule is changed only on OK.
    /// </summary>
    internal class GXScheduleDlg : Form
    {
        GXSchedule m_Schedule;
        TextBox m_Name = new TextBox();
        ComboBox m_Target = new ComboBox();
        GXEnumComboBox m_Action = new GXEnumComboBox();
        DateTimePicker m_Start = new DateTimePicker();
        NumericUpDown m_Interval = new NumericUpDown();
        CheckBox m_Enabled = new CheckBox();

        public GXScheduleDlg(GXSchedule schedule, GXDeviceList list)
        {
            m_Schedule = schedule;
            m_Name.Text = schedule.Name;
            m_Target.DropDownStyle = m_Action.DropDownStyle = ComboBoxStyle.DropDownList;
            AddTargets(list, list.DeviceGroups);
            // If the target is not among the items, nothing is selected and OK reports an unknown
            // node.
            m_Target.SelectedItem = schedule.Target;
            m_Action.ShowEnum(typeof(ScheduleAction));
            m_Action.SelectedItem = schedule.Action;
            m_Start.Format = DateTimePickerFormat.Custom;
            m_Start.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            // Throws if the start time lies outside the picker's MinDate and MaxDate.
            m_Start.Value = schedule.StartTime;
            // The default maximum is 100; raising it lets any int interval show. The minimum stays
            // 0, so a negative interval throws on the next line.
            m_Interval.Maximum = int.MaxValue;
            m_Interval.Value = schedule.Interval;
            m_Enabled.Text = Resources.EnabledTxt;
            m_Enabled.Checked = schedule.Enabled;
            Control[] fields = new Control[] { m_Name, m_Target, m_Action, m_Start, m_Interval, m_Enabled };
            // Five labels for six fields: the check box carries its own text.
            string[] names = new string[] { Resources.NameTxt, Resources.TargetTxt, Resources.ActionTxt, Resources.StartTimeTxt, Resources.IntervalTxt };
            for (int pos = 0; pos != fields.Length; ++pos)
            {
                if (pos < names.Length)
                {
                    Label label = new Label();
                    label.Text = names[pos];
                    // Rows are 26 pixels apart and labels sit 4 pixels below their field; row 2
                    // puts the label at 64 and the field at 60.
                    label.SetBounds(8, 12 + 26 * pos, 112, 20);
                    Controls.Add(label);
                }
                fields[pos].SetBounds(120, 8 + 26 * pos, 200, 20);
                Controls.Add(fields[pos]);
            }
            Button ok = new Button(), cancel = new Button();
            ok.Text = Resources.OKTxt;
            // The sixth field ends at 158, so the buttons at 168 sit below it.
            ok.SetBounds(164, 168, 75, 23);
            // OK has no DialogResult of its own; OnOK sets it only after the checks pass, so bad
            // input keeps the dialog open.
            ok.Click += new EventHandler(OnOK);
            cancel.Text = Resources.CancelTxt;
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(245, 168, 75, 23);
            Controls.AddRange(new Control[] { ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            Text = Resources.ScheduleTxt;
            ClientSize = new Size(328, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// The targets are the list, its groups and their devices.
        /// </summary>
        void AddTargets(object parent, GXDeviceGroupCollection groups)
        {
            // Each parent is added before what lies under it: the list, a group, its subgroups
            // with their devices, then the group's devices.
            m_Target.Items.Add(parent);
            foreach (GXDeviceGroup it in groups)
            {
                AddTargets(it, it.DeviceGroups);
                foreach (GXDevice dev in it.Devices)
                {
                    m_Target.Items.Add(dev);
                }
            }
        }

        void OnOK(object sender, EventArgs e)
        {
            try
            {
                // A name of only blanks is refused, but the name is stored untrimmed.
                if (m_Name.Text.Trim().Length == 0)
                {
                    // Thrown errors are shown by the catch below and the dialog stays open.
                    throw new Exception(Resources.ErrNameEmptyTxt);
                }
                if (m_Target.SelectedItem == null)
                {
                    throw new Exception(Resources.ErrUnknownNodeTxt);
                }
                m_Schedule.Name = m_Name.Text;
                m_Schedule.Target = m_Target.SelectedItem;
                m_Schedule.Action = (ScheduleAction)m_Action.SelectedItem;
                m_Schedule.StartTime = m_Start.Value;
                // The cast cannot overflow: the control allows 0 to int.MaxValue.
                m_Schedule.Interval = (int)m_Interval.Value;
                // Enabled is set only on a real change.
                if (m_Schedule.Enabled != m_Enabled.Checked)
                {
                    m_Schedule.Enabled = m_Enabled.Checked;
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }
    }
}
