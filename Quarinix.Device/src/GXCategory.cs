/*
 * Models a named group of device properties that owns its property collection and passes on
 * resets, renames and update events. Its ID is numbered lazily through GXDevice.ItemID, and Raise
 * forwards only Updated events to the OnUpdated subscribers.
 */
using System;
using System.ComponentModel;

namespace Quarinix.Device
{
    /// <summary>
    /// A named group of properties of a device.
    /// </summary>
    [Serializable]
    public class GXCategory : GXObject
    {
        int m_ID;
        GXPropertyCollection m_Properties;

        /// <summary>
        /// The event's backing field is not serialized, so a cloned or loaded category starts with
        /// no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event ItemUpdatedEventHandler OnUpdated;

        public GXCategory()
        {
            m_Properties = new GXPropertyCollection(this);
        }

        [Browsable(false)]
        public int ID
        {
            get
            {
                // Numbered on first read inside a device: with device ID 0x20000 and last item 4,
                // the category gets 5 and reports 0x20005. Without a device it reports its stored
                // number (0 if it was never given one) and no number is assigned.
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

        [Browsable(false)]
        public GXPropertyCollection Properties
        {
            get
            {
                return m_Properties;
            }
        }

        [Browsable(false)]
        public GXCategoryCollection Parent
        {
            get
            {
                return m_Parent as GXCategoryCollection;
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

        public void Reset(ResetTypes type)
        {
            // Reset only passes the type to the properties; the category keeps no state of its own
            // to clear.
            m_Properties.Reset(type);
        }

        internal override GXItemEventArgs NameChanged()
        {
            return new GXCategoryEventArgs(this, CategoryStates.None);
        }

        internal override void Raise(GXEventType type, object sender, EventArgs e)
        {
            // Any other event type is dropped here.
            if (type == GXEventType.Updated && OnUpdated != null)
            {
                OnUpdated(sender, (GXItemEventArgs)e);
            }
        }
    }

    /// <summary>
    /// Categories of a device or of its notifies.
    /// </summary>
    [Serializable]
    public class GXCategoryCollection : GXCollection<GXCategory>
    {
        internal GXCategoryCollection(object parent) : base(parent)
        {
        }
    }
}
