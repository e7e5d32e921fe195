/*
 * Builds a small device tree for each test and checks how the model behaves on it. The tree is a
 * list with one group holding the device "Meter", the device's category "General" with the double
 * property "Voltage", and the table "Log". Changes on nested items raise events on the
 * GXDeviceList, and selection is limited to items of the list. Clones get new IDs that keep the
 * same offsets, resets clear errors and local values, and validation reports duplicate names.
 */
using System;
using System.Collections.Generic;
using Quarinix.Device;
using Xunit;

namespace Quarinix.Tests
{
    public class DeviceModelTests
    {
        GXDeviceList m_List = new GXDeviceList();
        GXDevice m_Device = new GXDevice();
        GXCategory m_Category = new GXCategory();
        GXProperty m_Property = new GXProperty();
        GXTable m_Table = new GXTable();

        /// <summary>
        /// Each item is named before it is added, and the property gets its value type, so that
        /// name lookups work and string values convert.
        /// </summary>
        public DeviceModelTests()
        {
            GXDeviceGroup group = new GXDeviceGroup();
            group.Name = "Group";
            m_List.DeviceGroups.Add(group);
            m_Device.Name = "Meter";
            group.Devices.Add(m_Device);
            m_Category.Name = "General";
            m_Device.Categories.Add(m_Category);
            m_Property.Name = "Voltage";
            m_Property.ValueType = typeof(double);
            m_Category.Properties.Add(m_Property);
            m_Table.Name = "Log";
            m_Device.Tables.Add(m_Table);
        }

        [Fact]
        public void ChangesReachTheListWithTheArgumentsTheViewsCast()
        {
            List<GXItemEventArgs> updated = new List<GXItemEventArgs>();
            List<object> added = new List<object>(), removed = new List<object>(), cleared = new List<object>();
            m_List.OnUpdated += (s, e) => updated.Add(e);
            m_List.OnAdded += (s, e) => added.Add(e.Item);
            m_List.OnRemoved += (s, e) => removed.Add(e.Item);
            m_List.OnClear += (s, e) => cleared.Add(e.Item);
            GXItemEventArgs fromDevice = null;
            m_Device.OnUpdated += (s, e) => fromDevice = e;

            // These four changes land in the updated list in this order, each carrying the
            // event-argument type of its kind of item.
            m_Device.Name = "Meter 2";
            m_Category.Name = "Main";
            m_Table.Name = "History";
            // The string converts to the double 230.5 through the property's ValueType.
            m_Property.SetValue("230.5", true, PropertyStates.None);
            Assert.Equal(States.None, ((GXDeviceEventArgs)updated[0]).Status);
            Assert.Equal(CategoryStates.None, ((GXCategoryEventArgs)updated[1]).Status);
            Assert.Equal(TableStates.Name, ((GXTableEventArgs)updated[2]).Status);
            GXPropertyEventArgs pe = (GXPropertyEventArgs)updated[3];
            Assert.Same(m_Property, pe.Item);
            // The device's own event receives the same argument object as the list's event.
            Assert.Same(pe, fromDevice);
            Assert.True((pe.Status & PropertyStates.ValueChanged) != 0);
            Assert.Equal(230.5, m_Property.GetValue(false));

            GXProperty column = new GXProperty();
            // Adding a column raises OnAdded on the list and ties the column to the table, with no
            // category.
            m_Table.Columns.Add(column);
            Assert.Same(column, added[0]);
            Assert.Same(m_Table, column.Table);
            Assert.Null(column.Category);
            int count = -1;
            // This handler still counts one property, so OnClear is raised before the items are
            // removed; afterwards the property has no device.
            m_List.OnClear += (s, e) => count = m_Category.Properties.Count;
            m_Category.Properties.Clear();
            Assert.Same(m_Category.Properties, cleared[0]);
            Assert.Equal(1, count);
            Assert.Null(m_Property.Device);
            // Removing the device from its group raises OnRemoved and detaches the device from the
            // list.
            m_Device.Parent.Remove(m_Device);
            Assert.Same(m_Device, removed[0]);
            Assert.Null(m_Device.DeviceList);
        }

        [Fact]
        public void SelectionFollowsTheListAndRefusesForeignItems()
        {
            object selected = null;
            m_List.OnSelectedItemChanged += (s, e) => selected = e.NewItem;
            m_List.SelectedItem = m_Property;
            Assert.Same(m_Property, selected);
            // The device's Events belong to the list and may be selected; a new device outside the
            // list may not.
            Assert.True(m_List.CanChangeSelectedItem(m_Device.Events));
            Assert.False(m_List.CanChangeSelectedItem(new GXDevice()));
        }

        [Fact]
        public void CloneCopiesTheDeviceAndKeepsItemNumbers()
        {
            m_Property.SetValue(1.5, false, PropertyStates.None);
            GXDevice clone = m_Device.Clone();
            Assert.Null(clone.Parent);
            Assert.NotEqual(m_Device.ID, clone.ID);
            // A clone keeps each item's ID offset from its device. With the device at 100, the
            // property at 103 and the clone at 200, the copy is found at 200 + 103 - 100 = 203.
            GXProperty copy = (GXProperty)clone.FindItemByID(clone.ID + m_Property.ID - m_Device.ID);
            Assert.NotSame(m_Property, copy);
            Assert.Equal("Voltage", copy.Name);
            Assert.Same(clone, copy.Device);
            // The value 1.5 set above is not carried into the clone.
            Assert.Null(copy.GetValue(false));
            Assert.Same(m_Table, m_Device.FindItemByID(m_Table.ID));
            Assert.Null(m_Device.FindItemByID(-1));
            clone.Categories.Clear();
            // Clearing the clone's categories leaves the original's one category, so the
            // collections are not shared.
            Assert.Equal(1, m_Device.Categories.Count);
        }

        [Fact]
        public void ResetClearsErrorsValuesAndLocalChanges()
        {
            m_Device.NotifyError(m_Device, new Exception("No reply"));
            Assert.True(m_Device.IsErrorOccurred);
            Assert.True((m_Device.Status & States.Error) != 0);
            // Reset on the list reaches the device and clears both the error flag and the Error
            // status.
            m_List.Reset(ResetTypes.Errors);
            Assert.False(m_Device.IsErrorOccurred);
            Assert.Equal(States.None, m_Device.Status);

            m_Property.DefaultValue = "1";
            m_Property.SetValue(2.0, true, PropertyStates.None);
            // A local reset gives back the default "1" as 1.0 and drops the ValueChanged flag.
            m_Device.Reset(ResetTypes.Local);
            Assert.Equal(1.0, m_Property.GetValue(true));
            Assert.Equal(PropertyStates.None, m_Property.Status & PropertyStates.ValueChanged);
        }

        [Fact]
        public void FindAndValidateReportDuplicateNames()
        {
            Assert.Null(m_Device.Categories.Find("Missing"));
            Assert.Same(m_Category, m_Device.Categories.Find("General"));
            // Removing a category that isn't in the collection does nothing and throws no
            // exception.
            m_Device.Categories.Remove(new GXCategory());
            GXProperty twin = new GXProperty();
            twin.Name = "Voltage";
            m_Category.Properties.Add(twin);
            // The second argument is passed over, so the search returns the twin that has the same
            // name.
            Assert.Same(twin, m_Category.Properties.Find("Voltage", m_Property));
            GXTaskCollection tasks = new GXTaskCollection();
            m_Device.Validate(tasks);
            // The duplicate name yields two tasks. After the rename, Validate leaves none, so it
            // empties the collection before filling it instead of adding to it.
            Assert.Equal(2, tasks.Count);
            twin.Name = "Current";
            m_Device.Validate(tasks);
            Assert.Equal(0, tasks.Count);
        }
    }
}
