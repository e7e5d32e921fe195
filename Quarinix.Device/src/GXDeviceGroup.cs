using System;

namespace Quarinix.Device
{
    /// <summary>
    /// A named group of devices. Groups nest.
    /// </summary>
    public class GXDeviceGroup : GXObject
    {
        GXDeviceCollection m_Devices;
        GXDeviceGroupCollection m_DeviceGroups;

        public GXDeviceGroup()
        {
            m_Devices = new GXDeviceCollection(this);
            m_DeviceGroups = new GXDeviceGroupCollection(this);
        }

        public GXDeviceCollection Devices
        {
            get
            {
                return m_Devices;
            }
        }

        public GXDeviceGroupCollection DeviceGroups
        {
            get
            {
                return m_DeviceGroups;
            }
        }

        /// <summary>
        /// The collection that holds the group.
        /// </summary>
        public GXDeviceGroupCollection Parent
        {
            get
            {
                return m_Parent as GXDeviceGroupCollection;
            }
        }

        /// <summary>
        /// Resets the devices of the group and of its sub groups.
        /// </summary>
        public void Reset(ResetTypes type)
        {
            foreach (GXDevice it in m_Devices)
            {
                it.Reset(type);
            }
            foreach (GXDeviceGroup it in m_DeviceGroups)
            {
                it.Reset(type);
            }
        }

        internal override GXItemEventArgs NameChanged()
        {
            return new GXItemEventArgs(this);
        }
    }

    /// <summary>
    /// Device groups of a device list or of a group.
    /// </summary>
    public class GXDeviceGroupCollection : GXCollection<GXDeviceGroup>
    {
        internal GXDeviceGroupCollection(object parent) : base(parent)
        {
        }
    }
}
