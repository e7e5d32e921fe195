using System;
using System.Collections.Generic;
using System.Threading;

namespace Quarinix.Device
{
    /// <summary>
    /// States that a schedule reports.
    /// </summary>
    public enum ScheduleState
    {
        None,
        Start,
        End,
        Activated,
        Deactivated
    }

    /// <summary>
    /// What a schedule does to its target when it runs.
    /// </summary>
    public enum ScheduleAction
    {
        Read,
        Write,
        Connect,
        Disconnect
    }

    /// <summary>
    /// A schedule of a device list: from its start time on, every Interval seconds (once when
    /// the interval is zero), it runs its action on its target (the list, a group or a device)
    /// through a transaction manager. Read and Write connect the devices first. Only an enabled
    /// schedule of a list runs.
    /// </summary>
    public class GXSchedule : GXObject
    {
        DateTime m_StartTime = DateTime.Now;
        int m_Interval;
        ScheduleAction m_Action;
        object m_Target;
        bool m_Enabled;
        int m_RunCount, m_RunFailCount;
        Timer m_Timer;
        DateTime m_LastRun = DateTime.MinValue, m_Next;

        public DateTime StartTime
        {
            get
            {
                return m_StartTime;
            }
            set
            {
                m_StartTime = value;
                Update();
            }
        }

        /// <summary>
        /// Seconds between the runs; zero runs once.
        /// </summary>
        public int Interval
        {
            get
            {
                return m_Interval;
            }
            set
            {
                m_Interval = value;
                Update();
            }
        }

        public ScheduleAction Action
        {
            get
            {
                return m_Action;
            }
            set
            {
                m_Action = value;
            }
        }

        /// <summary>
        /// The device list, the group or the device that the action is run on.
        /// </summary>
        public object Target
        {
            get
            {
                return m_Target;
            }
            set
            {
                m_Target = value;
            }
        }

        /// <summary>
        /// Does the schedule run. A change is told as Activated or Deactivated.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return m_Enabled;
            }
            set
            {
                m_Enabled = value;
                Update();
                Notify(GXEventType.Updated, this, new GXScheduleEventArgs(this, value ? ScheduleState.Activated : ScheduleState.Deactivated));
            }
        }

        public int RunCount
        {
            get
            {
                return m_RunCount;
            }
        }

        /// <summary>
        /// How many runs failed.
        /// </summary>
        public int RunFailCount
        {
            get
            {
                return m_RunFailCount;
            }
        }

        /// <summary>
        /// The next run times after the time, at most count of them.
        /// </summary>
        public DateTime[] GetScheduledDates(DateTime after, int count)
        {
            List<DateTime> dates = new List<DateTime>();
            DateTime it = m_StartTime;
            if (it <= after && m_Interval > 0)
            {
                it = it.AddSeconds((Math.Floor((after - it).TotalSeconds / m_Interval) + 1) * m_Interval);
            }
            while (it > after && dates.Count != count)
            {
                dates.Add(it);
                if (m_Interval <= 0)
                {
                    break;
                }
                it = it.AddSeconds(m_Interval);
            }
            return dates.ToArray();
        }

        /// <summary>
        /// Sets the timer to the next run, or stops it when the schedule does not run.
        /// </summary>
        internal void Update()
        {
            lock (this)
            {
                DateTime now = DateTime.Now;
                DateTime[] next = m_Enabled && m_Parent != null ? GetScheduledDates(now > m_LastRun ? now : m_LastRun, 1) : new DateTime[0];
                if (next.Length == 0)
                {
                    if (m_Timer != null)
                    {
                        m_Timer.Dispose();
                        m_Timer = null;
                    }
                    return;
                }
                if (m_Timer == null)
                {
                    m_Timer = new Timer(OnTime);
                }
                m_Next = next[0];
                m_Timer.Change(next[0] > now ? next[0] - now : TimeSpan.Zero, Timeout.InfiniteTimeSpan);
            }
        }

        void OnTime(object state)
        {
            lock (this)
            {
                m_LastRun = m_Next;
            }
            if (m_Enabled && m_Parent != null)
            {
                Run();
            }
            Update();
        }

        /// <summary>
        /// Runs the action on the target, telling Start and End. A failure is counted; the
        /// devices report their own errors.
        /// </summary>
        void Run()
        {
            Notify(GXEventType.Updated, this, new GXScheduleEventArgs(this, ScheduleState.Start));
            GXTransactionManager manager = new GXTransactionManager();
            try
            {
                if (m_Action == ScheduleAction.Connect || m_Action == ScheduleAction.Read || m_Action == ScheduleAction.Write)
                {
                    manager.Connect(m_Target);
                }
                if (m_Action == ScheduleAction.Read)
                {
                    manager.Read(m_Target);
                }
                else if (m_Action == ScheduleAction.Write)
                {
                    manager.Write(m_Target);
                }
                else if (m_Action == ScheduleAction.Disconnect)
                {
                    manager.Disconnect(m_Target);
                }
            }
            catch (Exception)
            {
                Interlocked.Increment(ref m_RunFailCount);
            }
            Interlocked.Increment(ref m_RunCount);
            Notify(GXEventType.Updated, this, new GXScheduleEventArgs(this, ScheduleState.End));
        }

        public override void Dispose()
        {
            m_Enabled = false;
            Update();
            base.Dispose();
        }

        internal override GXItemEventArgs NameChanged()
        {
            return new GXScheduleEventArgs(this, ScheduleState.None);
        }
    }

    /// <summary>
    /// A schedule and the state it reported.
    /// </summary>
    public class GXScheduleEventArgs : GXItemEventArgs
    {
        ScheduleState m_Status;

        public GXScheduleEventArgs(GXSchedule schedule, ScheduleState status) : base(schedule)
        {
            m_Status = status;
        }

        public new GXSchedule Item
        {
            get
            {
                return (GXSchedule)base.Item;
            }
        }

        public ScheduleState Status
        {
            get
            {
                return m_Status;
            }
        }
    }

    /// <summary>
    /// Schedules of a device list. OnUpdated tells the state changes of its schedules. The
    /// schedules of the collection run; removed ones stop.
    /// </summary>
    public class GXScheduleCollection : GXCollection<GXSchedule>
    {
        public event ItemUpdatedEventHandler OnUpdated;

        internal GXScheduleCollection(object parent) : base(parent)
        {
        }

        /// <summary>
        /// Runs of all the schedules.
        /// </summary>
        public int RunCount
        {
            get
            {
                int count = 0;
                foreach (GXSchedule it in List)
                {
                    count += it.RunCount;
                }
                return count;
            }
        }

        /// <summary>
        /// Failed runs of all the schedules.
        /// </summary>
        public int RunFailCount
        {
            get
            {
                int count = 0;
                foreach (GXSchedule it in List)
                {
                    count += it.RunFailCount;
                }
                return count;
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            ((GXSchedule)value).Update();
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            ((GXSchedule)value).Update();
        }

        protected override void OnClear()
        {
            base.OnClear();
            foreach (GXSchedule it in InnerList)
            {
                it.Update();
            }
        }

        internal override void Raise(GXEventType type, object sender, EventArgs e)
        {
            if (type == GXEventType.Updated && OnUpdated != null)
            {
                OnUpdated(sender, (GXItemEventArgs)e);
            }
        }
    }
}
