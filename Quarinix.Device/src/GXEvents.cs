/*
 * Holds a device's notify categories and tables in two collections created with this object as
 * their owner. As a node, it reports the device as its parent, so notifications from the
 * collections climb past it toward the device.
 */
using System;

namespace Quarinix.Device
{
    /// <summary>
    /// The notify (event) categories and tables of a device.
    /// </summary>
    [Serializable]
    public class GXEvents : IGXNode
    {
        GXDevice m_Device;
        GXCategoryCollection m_Categories;
        GXTableCollection m_Tables;

        internal GXEvents(GXDevice device)
        {
            m_Device = device;
            m_Categories = new GXCategoryCollection(this);
            m_Tables = new GXTableCollection(this);
        }

        public GXCategoryCollection Categories
        {
            get
            {
                return m_Categories;
            }
        }

        public GXTableCollection Tables
        {
            get
            {
                return m_Tables;
            }
        }

        object IGXNode.ParentNode
        {
            get
            {
                return m_Device;
            }
            set
            {
                // A non-null value that is not a GXDevice throws InvalidCastException; null clears
                // the link.
                m_Device = (GXDevice)value;
            }
        }

        /// <summary>
        /// Raises nothing itself; Notify still moves on to the device through ParentNode.
        /// </summary>
        void IGXNode.Raise(GXEventType type, object sender, EventArgs e)
        {
        }
    }
}
