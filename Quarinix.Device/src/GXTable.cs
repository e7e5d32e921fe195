/*
 * A device table whose columns are a property collection owned by the table. Its ID and device are
 * both found through its parent chain, and a reset is passed on to the columns.
 */
using System;
using System.ComponentModel;

namespace Quarinix.Device
{
    /// <summary>
    /// A table of a device. Its columns are properties.
    /// </summary>
    [Serializable]
    public class GXTable : GXObject
    {
        int m_ID;
        GXPropertyCollection m_Columns;

        public GXTable()
        {
            // The table is passed as the parent of its column collection.
            m_Columns = new GXPropertyCollection(this);
        }

        [Browsable(false)]
        public int ID
        {
            get
            {
                // The field is passed by reference, so ItemID can set the stored ID as well as
                // return it.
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
        public GXPropertyCollection Columns
        {
            get
            {
                return m_Columns;
            }
        }

        [Browsable(false)]
        public GXTableCollection Parent
        {
            get
            {
                // The `as` cast gives null when the table's parent is not a GXTableCollection.
                return m_Parent as GXTableCollection;
            }
        }

        [Browsable(false)]
        public GXDevice Device
        {
            get
            {
                // The search for a device starts at this table.
                return FindParent<GXDevice>(this);
            }
        }

        public void Reset(ResetTypes type)
        {
            m_Columns.Reset(type);
        }

        internal override GXItemEventArgs NameChanged()
        {
            // The rename event carries TableStates.Name, so listeners can tell it from other table
            // changes.
            return new GXTableEventArgs(this, TableStates.Name);
        }
    }

    /// <summary>
    /// Tables of a device or of its notifies.
    /// </summary>
    [Serializable]
    public class GXTableCollection : GXCollection<GXTable>
    {
        /// <summary>
        /// The constructor is internal, so only code in this assembly makes table collections.
        /// </summary>
        internal GXTableCollection(object parent) : base(parent)
        {
        }
    }
}
