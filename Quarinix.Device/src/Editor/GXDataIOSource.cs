using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Quarinix.Device.Editor
{
    /// <summary>
    /// Kinds of targets and actions that a control names in its GXDataIOSourceAttribute.
    /// </summary>
    [Flags]
    public enum GXDataIOSourceType
    {
        Property = 0x1,
        IO = 0x2,
        Method = 0x4,
        Static = 0x8,
        ViewCommand = 0x10,
        Activity = 0x20,
        GetOnly = 0x40,
        SetOnly = 0x80,
        Text = 0x100,
        GXRead = 0x200,
        GXWrite = 0x400,
        GXValue = 0x800,
        GXMaximum = 0x1000,
        GXMinimum = 0x2000,
        GXStep = 0x4000,
        Manual = 0x8000,
        Database = 0x10000,
        UITable = 0x20000,
        SystemTable = 0x40000,
        Initialize = 0x80000,
        Dialog = 0x100000,
        String = 0x200000,
        Double = 0x400000,
        Target = 0x800000,
        Value = 0x1000000,
        RuntimeVisible = 0x2000000,
        TargetPath = 0x4000000,
        Device = 0x8000000,
        Event = 0x10000000,
        All = 0x1FFFFFFF
    }

    /// <summary>
    /// The binding that a control class offers. A new data source of the control starts with the
    /// default action given here (a GXProperty.AvailableTargets value, or null for the first).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GXDataIOSourceAttribute : Attribute
    {
        object m_DefaultAction;

        public GXDataIOSourceAttribute(bool flag, GXDataIOSourceType type, object defaultAction, GXDataIOSourceType types, int count)
        {
            m_DefaultAction = defaultAction;
        }

        public int DefaultAction
        {
            get
            {
                return m_DefaultAction == null ? 0 : Convert.ToInt32(m_DefaultAction);
            }
        }
    }

    /// <summary>
    /// The binding of a control to a device item. It is saved with the designed dialog, so it
    /// keeps the number of the item relative to its device and finds the item again in any
    /// device of the same type.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GXDataIOSource
    {
        [NonSerialized]
        IComponent m_Parent;
        [NonSerialized]
        object m_Target;
        bool m_HasTarget;
        int m_TargetID;
        int m_Action;
        bool m_UseUIValue = true;

        public GXDataIOSource(IComponent owner)
        {
            m_Parent = owner;
            if (owner != null)
            {
                GXDataIOSourceAttribute att = (GXDataIOSourceAttribute)TypeDescriptor.GetAttributes(owner.GetType())[typeof(GXDataIOSourceAttribute)];
                if (att != null)
                {
                    m_Action = att.DefaultAction;
                }
            }
        }

        /// <summary>
        /// The control that owns the binding.
        /// </summary>
        [Browsable(false)]
        public IComponent Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }

        /// <summary>
        /// The bound item: a device, a category, a table, a property or a device list.
        /// </summary>
        [ReadOnly(true)]
        public object Target
        {
            get
            {
                return m_Target;
            }
            set
            {
                m_Target = value;
                m_HasTarget = value != null;
                GXDevice device = value as GXDevice;
                if (device == null)
                {
                    device = GXObject.FindParent<GXDevice>(value);
                }
                m_TargetID = GetID(value) - (device == null ? 0 : device.ID);
            }
        }

        static int GetID(object item)
        {
            if (item is GXProperty)
            {
                return ((GXProperty)item).ID;
            }
            if (item is GXCategory)
            {
                return ((GXCategory)item).ID;
            }
            if (item is GXTable)
            {
                return ((GXTable)item).ID;
            }
            return item is GXDevice ? ((GXDevice)item).ID : 0;
        }

        /// <summary>
        /// Number of the target relative to its device; 0 is the device itself.
        /// </summary>
        [Browsable(false)]
        public int TargetID
        {
            get
            {
                return m_TargetID;
            }
        }

        /// <summary>
        /// What the control shows of the target or does with it (GXProperty.AvailableTargets).
        /// </summary>
        [TypeConverter(typeof(GXNumberEnumeratorConverter))]
        [GXNumberEnumeratorConverter(typeof(GXProperty.AvailableTargets))]
        public int Action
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
        /// Is the value used as the user sees it (converted to the value type of the property)
        /// or as the device gives it.
        /// </summary>
        public bool UseUIValue
        {
            get
            {
                return m_UseUIValue;
            }
            set
            {
                m_UseUIValue = value;
            }
        }

        /// <summary>
        /// The text that the control shows for its target and action. Without a target the text
        /// of the control is kept.
        /// </summary>
        /// <param name="status">The PropertyStates of an update, or -1.</param>
        public string GetDefaultText(int status)
        {
            GXProperty prop = m_Target as GXProperty;
            if (prop == null)
            {
                if (m_Target != null)
                {
                    return m_Target.ToString();
                }
                return m_Parent is Control ? ((Control)m_Parent).Text : null;
            }
            object value;
            switch ((GXProperty.AvailableTargets)m_Action)
            {
                case GXProperty.AvailableTargets.Value:
                case GXProperty.AvailableTargets.Read:
                case GXProperty.AvailableTargets.Write:
                case GXProperty.AvailableTargets.Actions:
                case GXProperty.AvailableTargets.All:
                    value = prop.GetValue(m_UseUIValue);
                    break;
                case GXProperty.AvailableTargets.Minimum:
                    value = prop.Minimum;
                    break;
                case GXProperty.AvailableTargets.Maximum:
                    value = prop.Maximum;
                    break;
                default:
                    return prop.DisplayName;
            }
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Finds the target again after a load or a paste: the item with the stored number in the
        /// given device, or the given device list.
        /// </summary>
        public void UpdateDataIOSource(object target)
        {
            if (!m_HasTarget)
            {
                return;
            }
            GXDevice device = target as GXDevice;
            if (device != null)
            {
                m_Target = device.FindItemByID(device.ID + m_TargetID);
            }
            else
            {
                m_Target = m_TargetID == 0 ? target : null;
            }
        }

        /// <summary>
        /// Adds a task when the bound item is not found.
        /// </summary>
        public void Validate(GXTaskCollection tasks)
        {
            if (m_HasTarget && m_Target == null)
            {
                tasks.Add(new GXTask(m_Parent, "DataIOSource", "Target is unknown."));
            }
        }

        /// <summary>
        /// Is the item the target of this binding.
        /// </summary>
        public bool IsInUse(object item)
        {
            return item != null && item == m_Target;
        }

        public override string ToString()
        {
            return m_Target == null ? string.Empty : m_Target.ToString();
        }
    }
}
