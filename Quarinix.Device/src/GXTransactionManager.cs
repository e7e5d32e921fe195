/*
 * Turns a target into the devices it covers: a device list, a group, a device collection, a
 * device, or an object inside a device. For reads and writes, it also picks the properties of each
 * device to use. It then calls each device's own connect, disconnect, read, write or monitoring
 * method, one device after another. The state queries check the same devices and return true as
 * soon as one of them has the flag. The manager has no fields, so all the state it reports comes
 * from the devices.
 */
using System;
using System.Collections.Generic;

namespace Quarinix.Device
{
    /// <summary>
    /// Starts the transactions of a device list, a group, a device or an item of a device.
    /// The states are read from the devices, so every view can have its own manager.
    /// </summary>
    public class GXTransactionManager
    {
        /// <summary>
        /// The devices that the target holds or belongs to.
        /// </summary>
        static List<GXDevice> GetDevices(object target)
        {
            List<GXDevice> devices = new List<GXDevice>();
            // Lists and groups are walked recursively. A list gives each of its groups, and a
            // group gives its own devices, then those of its subgroups, so a device at any depth
            // is found.
            if (target is GXDeviceList)
            {
                foreach (GXDeviceGroup it in ((GXDeviceList)target).DeviceGroups)
                {
                    devices.AddRange(GetDevices(it));
                }
            }
            else if (target is GXDeviceGroup)
            {
                devices.AddRange(((GXDeviceGroup)target).Devices);
                foreach (GXDeviceGroup it in ((GXDeviceGroup)target).DeviceGroups)
                {
                    devices.AddRange(GetDevices(it));
                }
            }
            else if (target is GXDeviceCollection)
            {
                // A device collection adds its devices as they are, with no nested groups.
                devices.AddRange((GXDeviceCollection)target);
            }
            else if (target is GXDevice)
            {
                devices.Add((GXDevice)target);
            }
            else if (target != null)
            {
                // Any other non-null target is found through its parent chain. If no device owns
                // it, or the target is null, the list stays empty and the callers do nothing.
                GXDevice device = GXObject.FindParent<GXDevice>(target);
                if (device != null)
                {
                    devices.Add(device);
                }
            }
            return devices;
        }

        /// <summary>
        /// The properties of the target that belong to the device: all of them, unless the
        /// target is a part of the device.
        /// </summary>
        static List<GXProperty> GetProperties(object target, GXDevice device)
        {
            List<GXProperty> list = new List<GXProperty>();
            // A single property, a category, a table or the events restrict the work to those
            // properties.
            if (target is GXProperty)
            {
                list.Add((GXProperty)target);
            }
            else if (target is GXCategory)
            {
                list.AddRange(((GXCategory)target).Properties);
            }
            else if (target is GXTable)
            {
                list.AddRange(((GXTable)target).Columns);
            }
            else if (target is GXEvents)
            {
                // For events, the properties of every category come first, then the columns of
                // every table.
                foreach (GXCategory it in ((GXEvents)target).Categories)
                {
                    list.AddRange(it.Properties);
                }
                foreach (GXTable it in ((GXEvents)target).Tables)
                {
                    list.AddRange(it.Columns);
                }
            }
            else
            {
                // Any other target (a list, group, collection or device) means every property that
                // the device returns.
                list.AddRange(device.GetProperties());
            }
            return list;
        }

        public void Connect(object target)
        {
            // Devices are handled in order. If one throws, the exception leaves the loop, and the
            // devices after it are not reached.
            foreach (GXDevice it in GetDevices(target))
            {
                it.Connect();
            }
        }

        public void Disconnect(object target)
        {
            foreach (GXDevice it in GetDevices(target))
            {
                it.Disconnect();
            }
        }

        public void Read(object target)
        {
            foreach (GXDevice it in GetDevices(target))
            {
                // Each device reads only the properties picked for it. For a group, every device
                // reads all of its own properties.
                it.Read(GetProperties(target, it));
            }
        }

        /// <summary>
        /// Writes the properties of the target that were changed; a property target is written
        /// as it is.
        /// </summary>
        public void Write(object target)
        {
            foreach (GXDevice it in GetDevices(target))
            {
                List<GXProperty> list = GetProperties(target, it);
                // Unless the target is a single property, properties whose Status lacks
                // ValueChanged are dropped. For example, for a category of three properties where
                // one was changed, only that one is written. Write is still called when the list
                // ends up empty.
                if (!(target is GXProperty))
                {
                    list.RemoveAll(p => (p.Status & PropertyStates.ValueChanged) == 0);
                }
                it.Write(list);
            }
        }

        public void StartMonitoring(object target)
        {
            foreach (GXDevice it in GetDevices(target))
            {
                it.StartMonitoring();
            }
        }

        public void StopMonitoring(object target)
        {
            foreach (GXDevice it in GetDevices(target))
            {
                it.StopMonitoring();
            }
        }

        /// <summary>
        /// Returns true when any device has any bit of the state set, and false when there are no
        /// devices. For a group of three devices with one connected, IsConnected is true.
        /// </summary>
        static bool HasState(object target, States state)
        {
            foreach (GXDevice it in GetDevices(target))
            {
                if ((it.Status & state) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsConnecting(object target)
        {
            return HasState(target, States.Connecting);
        }

        public bool IsConnected(object target)
        {
            return HasState(target, States.Connected);
        }

        public bool IsMonitoring(object target)
        {
            return HasState(target, States.Monitoring);
        }
    }
}
