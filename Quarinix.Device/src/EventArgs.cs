/*
 * Defines the event handlers and argument types that devices, their items and device lists use to
 * report changes. Each argument class takes its values in the constructor and only exposes them
 * for reading, so one handler cannot change what later handlers of the same event see.
 * GXItemEventArgs carries the item, and the derived classes add an index or a set of state flags
 * of the enum that fits the item's kind.
 */
using System;
using System.Globalization;
using Quarinix.Device.Editor;

namespace Quarinix.Device
{
    /// <summary>
    /// Added items get the index they were inserted at; removal, update and clear only name the
    /// item.
    /// </summary>
    public delegate void ItemAddedEventHandler(object sender, GXItemChangedEventArgs e);
    public delegate void ItemRemovedEventHandler(object sender, GXItemEventArgs e);
    public delegate void ItemUpdatedEventHandler(object sender, GXItemEventArgs e);
    public delegate void ItemClearEventHandler(object sender, GXItemEventArgs e);
    public delegate void SelectedItemChangedEventHandler(object sender, GXSelectedItemEventArgs e);
    /// <summary>
    /// These three handlers take no sender, only the new value or the loaded list.
    /// </summary>
    public delegate void LocaleIdentifierChangedEventHandler(CultureInfo newLocaleIdentifier);
    public delegate void LoadEndEventHandler(GXDeviceList deviceList);
    public delegate void TransactionProgressEventHandler(object sender, GXTransactionProgressEventArgs e);
    public delegate void DisplayTypeChangedEventHandler(DisplayTypes displayType);

    /// <summary>
    /// The item that an event is about.
    /// </summary>
    public class GXItemEventArgs : EventArgs
    {
        object m_Item;

        public GXItemEventArgs(object item)
        {
            m_Item = item;
        }

        public object Item
        {
            get
            {
                return m_Item;
            }
        }
    }

    /// <summary>
    /// An added item and its index in its collection.
    /// </summary>
    public class GXItemChangedEventArgs : GXItemEventArgs
    {
        int m_Index;

        public GXItemChangedEventArgs(object item, int index) : base(item)
        {
            m_Index = index;
        }

        public int Index
        {
            get
            {
                return m_Index;
            }
        }
    }

    /// <summary>
    /// A device and the states that changed.
    /// </summary>
    public class GXDeviceEventArgs : GXItemEventArgs
    {
        States m_Status;

        /// <summary>
        /// Status holds the flags that changed, not the whole state. GXDevice.SetStatus passes set
        /// | clear, so SetStatus(Connected, Connecting) gives Connected | Connecting (0x3), and a
        /// rename gives None.
        /// </summary>
        public GXDeviceEventArgs(GXDevice device, States status) : base(device)
        {
            m_Status = status;
        }

        public States Status
        {
            get
            {
                return m_Status;
            }
        }
    }

    /// <summary>
    /// A property and what changed in it.
    /// </summary>
    public class GXPropertyEventArgs : GXItemEventArgs
    {
        PropertyStates m_Status;

        public GXPropertyEventArgs(GXProperty property, PropertyStates status) : base(property)
        {
            m_Status = status;
        }

        /// <summary>
        /// Hides the base Item with a typed one. The cast holds because the only constructor stores
        /// a GXProperty, but code that holds these arguments as GXItemEventArgs gets the untyped
        /// base property.
        /// </summary>
        public new GXProperty Item
        {
            get
            {
                return (GXProperty)base.Item;
            }
        }

        public PropertyStates Status
        {
            get
            {
                return m_Status;
            }
        }
    }

    /// <summary>
    /// A category and what changed in it.
    /// </summary>
    public class GXCategoryEventArgs : GXItemEventArgs
    {
        CategoryStates m_Status;

        public GXCategoryEventArgs(GXCategory category, CategoryStates status) : base(category)
        {
            m_Status = status;
        }

        public CategoryStates Status
        {
            get
            {
                return m_Status;
            }
        }
    }

    /// <summary>
    /// A table and what changed in it.
    /// </summary>
    public class GXTableEventArgs : GXItemEventArgs
    {
        TableStates m_Status;

        public GXTableEventArgs(GXTable table, TableStates status) : base(table)
        {
            m_Status = status;
        }

        public TableStates Status
        {
            get
            {
                return m_Status;
            }
        }
    }

    /// <summary>
    /// The item that became the selected item of a device list.
    /// </summary>
    public class GXSelectedItemEventArgs : EventArgs
    {
        object m_NewItem;

        public GXSelectedItemEventArgs(object newItem)
        {
            m_NewItem = newItem;
        }

        public object NewItem
        {
            get
            {
                return m_NewItem;
            }
        }
    }

    /// <summary>
    /// Progress of a read or a write: Current items of Maximum are done.
    /// </summary>
    public class GXTransactionProgressEventArgs : EventArgs
    {
        object m_Item;
        States m_Status;
        int m_Current, m_Maximum;

        /// <summary>
        /// GXDevice.Transaction raises one of these after each property, with that property, the
        /// busy state and the count done so far. It then raises a last one with the device, the
        /// ready state and Current equal to Maximum. Three reads give 1/3, 2/3 and 3/3, then the
        /// device at 3/3 with ReadingReady; an empty list gives only the device at 0/0.
        /// </summary>
        public GXTransactionProgressEventArgs(object item, States status, int current, int maximum)
        {
            m_Item = item;
            m_Status = status;
            // The last event is raised in a finally block, so it also follows a failed property,
            // still with Current equal to Maximum.
            m_Current = current;
            m_Maximum = maximum;
        }

        public object Item
        {
            get
            {
                return m_Item;
            }
        }

        public States Status
        {
            get
            {
                return m_Status;
            }
        }

        public int Current
        {
            get
            {
                return m_Current;
            }
        }

        public int Maximum
        {
            get
            {
                return m_Maximum;
            }
        }
    }
}
