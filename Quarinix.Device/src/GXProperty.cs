using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Quarinix.Device
{
    /// <summary>
    /// A value of a device: a property of a category or a column of a table.
    /// </summary>
    [Serializable]
    public partial class GXProperty : GXObject
    {
        int m_ID;
        string m_Unit;
        Type m_ValueType = typeof(string);
        AccessMode m_AccessMode = AccessMode.ReadWrite;
        bool m_BitMask;
        object m_Minimum, m_Maximum, m_DefaultValue;
        GXValueItemCollection m_Values = new GXValueItemCollection();
        [NonSerialized]
        object m_Value, m_ReadValue;
        [NonSerialized]
        DateTime m_ReadTime;
        [NonSerialized]
        PropertyStates m_Status;
        [NonSerialized]
        GXStatistics m_Statistics = new GXStatistics();

        [field: NonSerialized]
        public event ItemUpdatedEventHandler OnUpdated;
        [field: NonSerialized]
        public event DisplayTypeChangedEventHandler OnDisplayTypeChanged;

        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_Statistics = new GXStatistics();
        }

        [Browsable(false)]
        public int ID
        {
            get
            {
                return GXDevice.ItemID(Device, ref m_ID);
            }
        }

        [Browsable(false)]
        public string DisplayName
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// The collection that holds the property; its parent is a category or a table.
        /// </summary>
        [Browsable(false)]
        public GXPropertyCollection Parent
        {
            get
            {
                return m_Parent as GXPropertyCollection;
            }
        }

        /// <summary>
        /// The category of the property, or null for a table column.
        /// </summary>
        [Browsable(false)]
        public GXCategory Category
        {
            get
            {
                return Parent == null ? null : Parent.Parent as GXCategory;
            }
        }

        /// <summary>
        /// The table of a column, or null for a category property.
        /// </summary>
        [Browsable(false)]
        public GXTable Table
        {
            get
            {
                return Parent == null ? null : Parent.Parent as GXTable;
            }
        }

        [Browsable(false)]
        public GXDevice Device
        {
            get
            {
                return FindParent<GXDevice>(this);
            }
        }

        public string Unit
        {
            get
            {
                return m_Unit;
            }
            set
            {
                m_Unit = value;
                Notify(GXEventType.Updated, this, new GXPropertyEventArgs(this, PropertyStates.Name));
            }
        }

        /// <summary>
        /// Type of the value as the user sees it.
        /// </summary>
        public Type ValueType
        {
            get
            {
                return m_ValueType;
            }
            set
            {
                m_ValueType = value;
                Notify(GXEventType.Updated, this, new GXPropertyEventArgs(this, PropertyStates.Name));
            }
        }

        public AccessMode AccessMode
        {
            get
            {
                return m_AccessMode;
            }
            set
            {
                m_AccessMode = value;
            }
        }

        /// <summary>
        /// Is the value a set of bits.
        /// </summary>
        public bool BitMask
        {
            get
            {
                return m_BitMask;
            }
            set
            {
                m_BitMask = value;
            }
        }

        [Browsable(false)]
        public GXValueItemCollection Values
        {
            get
            {
                return m_Values;
            }
        }

        public object Minimum
        {
            get
            {
                return m_Minimum;
            }
            set
            {
                m_Minimum = value;
            }
        }

        public object Maximum
        {
            get
            {
                return m_Maximum;
            }
            set
            {
                m_Maximum = value;
            }
        }

        /// <summary>
        /// Value of the property before anything is read.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                return m_DefaultValue;
            }
            set
            {
                m_DefaultValue = value;
            }
        }

        /// <summary>
        /// When the value was last read from the device.
        /// </summary>
        [Browsable(false)]
        public DateTime ReadTime
        {
            get
            {
                return m_ReadTime;
            }
        }

        [Browsable(false)]
        public PropertyStates Status
        {
            get
            {
                return m_Status;
            }
        }

        [Browsable(false)]
        public GXStatistics Statistics
        {
            get
            {
                return m_Statistics;
            }
        }

        /// <summary>
        /// Returns the value as the device gives it, or, with useUIValue, converted to
        /// ValueType.
        /// </summary>
        public object GetValue(bool useUIValue)
        {
            object value = m_Value != null ? m_Value : m_DefaultValue;
            if (useUIValue && value != null && m_ValueType != null)
            {
                return Convert.ChangeType(value, m_ValueType, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// Sets the value that is written to the device next. A UI value is converted to
        /// ValueType first. The views are told with the given states added.
        /// </summary>
        public void SetValue(object value, bool useUIValue, PropertyStates state)
        {
            if (useUIValue && value != null && m_ValueType != null)
            {
                value = Convert.ChangeType(value, m_ValueType, CultureInfo.InvariantCulture);
            }
            m_Value = value;
            m_Status |= PropertyStates.ValueChanged;
            Notify(GXEventType.Updated, this, new GXPropertyEventArgs(this,
                PropertyStates.Value | PropertyStates.ValueChanged | PropertyStates.Set | PropertyStates.OutOfSync | state));
        }

        /// <summary>
        /// Reads the value from the device.
        /// </summary>
        public void Read()
        {
            new GXTransactionManager().Read(this);
        }

        /// <summary>
        /// Writes the value to the device.
        /// </summary>
        public void Write()
        {
            new GXTransactionManager().Write(this);
        }

        /// <summary>
        /// Keeps a value read from the device and tells the views.
        /// </summary>
        internal void SetReadValue(object value, double time)
        {
            PropertyStates changed = object.Equals(value, m_Value) ? PropertyStates.None : PropertyStates.ValueChanged;
            m_Value = m_ReadValue = value;
            m_ReadTime = DateTime.Now;
            m_Status = (m_Status & ~(PropertyStates.Error | PropertyStates.ValueChanged)) | PropertyStates.Updated;
            m_Statistics.Add(true, true, time);
            Notify(GXEventType.Updated, this, new GXPropertyEventArgs(this, changed | PropertyStates.Value | PropertyStates.Updated |
                PropertyStates.Set | PropertyStates.ReadTime | PropertyStates.ReadCount | PropertyStates.ExecutionTime));
        }

        /// <summary>
        /// The value was written to the device.
        /// </summary>
        internal void SetWritten(double time)
        {
            m_ReadValue = m_Value;
            m_Status &= ~(PropertyStates.Error | PropertyStates.ValueChanged);
            m_Statistics.Add(false, true, time);
            Notify(GXEventType.Updated, this, new GXPropertyEventArgs(this, PropertyStates.Updated | PropertyStates.WriteCount | PropertyStates.ExecutionTime));
        }

        internal void SetFailed(bool read)
        {
            m_Status |= PropertyStates.Error;
            m_Statistics.Add(read, false, 0);
            Notify(GXEventType.Updated, this, new GXPropertyEventArgs(this, PropertyStates.Error | (read ? PropertyStates.ReadFailCount : PropertyStates.WriteFailCount)));
        }

        /// <summary>
        /// Resets the errors, the read value, or a value set since the last read.
        /// </summary>
        public void Reset(ResetTypes type)
        {
            PropertyStates changed = PropertyStates.None;
            if ((type & ResetTypes.Errors) != 0 && (m_Status & PropertyStates.Error) != 0)
            {
                m_Status &= ~PropertyStates.Error;
                changed |= PropertyStates.Error;
            }
            if ((type & ResetTypes.Properties) != 0)
            {
                m_Value = m_ReadValue = null;
                m_ReadTime = DateTime.MinValue;
                m_Status &= ~(PropertyStates.ValueChanged | PropertyStates.Updated);
                changed |= PropertyStates.Value | PropertyStates.ValueChanged | PropertyStates.Set | PropertyStates.ReadTime;
            }
            if ((type & ResetTypes.Local) != 0)
            {
                m_Value = m_ReadValue;
                m_Status &= ~PropertyStates.ValueChanged;
                changed |= PropertyStates.Value | PropertyStates.ValueChanged | PropertyStates.Set;
            }
            if (changed != PropertyStates.None)
            {
                Notify(GXEventType.Updated, this, new GXPropertyEventArgs(this, changed));
            }
        }

        /// <summary>
        /// Adds a task for each problem of the property.
        /// </summary>
        public void Validate(GXTaskCollection tasks)
        {
            if (string.IsNullOrEmpty(Name))
            {
                tasks.Add(new GXTask(this, "Name", "Name is not set."));
            }
            else if (Parent != null && Parent.Find(Name, this) != null)
            {
                tasks.Add(new GXTask(this, "Name", "Name is already used."));
            }
            if (m_Minimum != null && m_Maximum != null && Convert.ToDouble(m_Maximum) < Convert.ToDouble(m_Minimum))
            {
                tasks.Add(new GXTask(this, "Maximum", "Maximum is smaller than minimum."));
            }
        }

        internal override GXItemEventArgs NameChanged()
        {
            return new GXPropertyEventArgs(this, PropertyStates.Name);
        }

        internal override void Raise(GXEventType type, object sender, EventArgs e)
        {
            if (type == GXEventType.Updated && OnUpdated != null)
            {
                OnUpdated(sender, (GXItemEventArgs)e);
            }
        }
    }

    /// <summary>
    /// Properties of a category or columns of a table.
    /// </summary>
    [Serializable]
    public class GXPropertyCollection : GXCollection<GXProperty>
    {
        [field: NonSerialized]
        public event ItemAddedEventHandler OnAdded;
        [field: NonSerialized]
        public event ItemRemovedEventHandler OnRemoved;
        [field: NonSerialized]
        public event ItemUpdatedEventHandler OnUpdated;
        [field: NonSerialized]
        public event ItemClearEventHandler OnClear;
        [field: NonSerialized]
        public event DisplayTypeChangedEventHandler OnDisplayTypeChanged;

        internal GXPropertyCollection(object parent) : base(parent)
        {
        }

        /// <summary>
        /// Finds a property by name, other than the given one. Returns null if there is none.
        /// </summary>
        public GXProperty Find(string name, GXProperty ignore)
        {
            foreach (GXProperty it in List)
            {
                if (it != ignore && it.Name == name)
                {
                    return it;
                }
            }
            return null;
        }

        public void Reset(ResetTypes type)
        {
            foreach (GXProperty it in List)
            {
                it.Reset(type);
            }
        }

        internal override void Raise(GXEventType type, object sender, EventArgs e)
        {
            if (type == GXEventType.Added && OnAdded != null)
            {
                OnAdded(sender, (GXItemChangedEventArgs)e);
            }
            else if (type == GXEventType.Removed && OnRemoved != null)
            {
                OnRemoved(sender, (GXItemEventArgs)e);
            }
            else if (type == GXEventType.Updated && OnUpdated != null)
            {
                OnUpdated(sender, (GXItemEventArgs)e);
            }
            else if (type == GXEventType.Clear && OnClear != null)
            {
                OnClear(sender, (GXItemEventArgs)e);
            }
        }
    }

    /// <summary>
    /// Named values of a property.
    /// </summary>
    [Serializable]
    public class GXValueItemCollection : CollectionBase
    {
    }
}
