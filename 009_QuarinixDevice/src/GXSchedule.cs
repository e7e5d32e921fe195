using System;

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
    /// A schedule of a device list.
    /// </summary>
    public class GXSchedule : GXObject
    {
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
    /// Schedules of a device list. OnUpdated tells the state changes of its schedules.
    /// </summary>
    public class GXScheduleCollection : GXCollection<GXSchedule>
    {
        public event ItemUpdatedEventHandler OnUpdated;

        internal GXScheduleCollection(object parent) : base(parent)
        {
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
