/*
 * Exercises the device views (tree, list, event log and property list), the find dialog and the
 * dialog manager on a shown form. They run against a list named Plant whose one group holds a
 * device imported from a running Meter. Views follow list and device events, and some of their
 * updates are posted with BeginInvoke, so tests call Pump before they check texts. Each modal
 * dialog a command opens is answered by an OnDialog timer armed just before the click. The
 * watchdog started in the constructor closes any other dialog after 10 s and records it, and
 * Dispose fails the test if it recorded one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Quarinix.Communication.Internal;
using Quarinix.Device;
using Quarinix.DeviceUICtrls;
using Quarinix.Stubs;
using Xunit;
using static Quarinix.Tests.UI;

namespace Quarinix.Tests
{
    public class ViewsTests : IDisposable
    {
        Meter m_Meter = new Meter(null);
        GXDeviceList m_List = new GXDeviceList();
        GXDeviceGroup m_Group = new GXDeviceGroup();
        GXDevice m_Device;
        GXTransactionManager m_Manager = new GXTransactionManager();
        Form m_Form = new Form();
        System.Windows.Forms.Timer m_Watchdog;
        /// <summary>
        /// Description of a dialog the watchdog had to close; null means none was closed.
        /// </summary>
        string m_Unexpected;

        public ViewsTests()
        {
            // A dialog that no test answers (an error box) is closed and fails the test.
            m_Watchdog = Watchdog(it => m_Unexpected = it);
            m_Meter.Start(0);
            m_List.Name = "Plant";
            m_Group.Name = "Group 1";
            m_List.DeviceGroups.Add(m_Group);
            m_Device = NewDevice("Meter 1");
            m_Group.Devices.Add(m_Device);
            // The form is shown before any view is hosted, so views added to it get window
            // handles, which BeginInvoke needs.
            m_Form.Show();
        }

        public void Dispose()
        {
            m_Watchdog.Dispose();
            m_Device.Dispose();
            m_Form.Dispose();
            m_Meter.Stop();
            // Checked after cleanup, so an unexpected dialog fails the test without leaving the
            // meter running.
            Assert.Null(m_Unexpected);
        }

        /// <summary>
        /// A device of the meter add-in's type "Views", imported from the meter stand-in.
        /// </summary>
        GXDevice NewDevice(string name)
        {
            return MeterDevice("Views", name, m_Meter.Port);
        }

        /// <summary>
        /// Each hosted view fills the form; views hosted in one test share the form with the same
        /// dock.
        /// </summary>
        T Host<T>(T view) where T : Control
        {
            view.Dock = DockStyle.Fill;
            m_Form.Controls.Add(view);
            return view;
        }

        /// <summary>
        /// Runs a context-menu command by its text; First throws if the menu has no such item.
        /// </summary>
        static void Click(Control view, string text)
        {
            view.ContextMenu.MenuItems.Cast<MenuItem>().First(it => it.Text == text).PerformClick();
        }

        static string[] Texts(ListViewItem row)
        {
            return row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(it => it.Text).ToArray();
        }

        GXProperty Property(string category, string name)
        {
            return m_Device.Categories.Find(category).Properties.Find(name, null);
        }

        [Fact]
        public void TreeShowsTheListAndFollowsItsChanges()
        {
            // A tree that is given the list without being hosted still builds its root node, named
            // after the list.
            Assert.Equal("Plant", new GXDevicesTreeView() { DeviceList = m_List }.Nodes[0].Text);
            GXDevicesTreeView tree = Host(new GXDevicesTreeView());
            tree.ShowProperties = tree.ShowPropertyValue = true;
            tree.DeviceList = m_List;
            // Nodes follow the list's shape: the root is the list, with groups, devices and
            // categories below it in turn.
            TreeNode group = tree.Nodes[0].Nodes[0], device = group.Nodes[0];
            Assert.Equal(new string[] { "General", "Settings", "Log" }, device.Nodes.Cast<TreeNode>().Select(it => it.Text));

            // The device is renamed after it is added, so the tree must follow both the addition
            // and the rename.
            GXDevice second = NewDevice("Meter 2");
            m_Group.Devices.Add(second);
            second.Name = "Meter B";
            m_Manager.Connect(m_Device);
            m_Manager.Read(m_Device.Categories.Find("General"));
            Pump();
            Assert.Equal("Meter B", group.Nodes[1].Text);
            Assert.Equal("Voltage 230", device.Nodes[0].Nodes[1].Text);
            Assert.Equal(6, device.ImageIndex);

            // Selection runs both ways: choosing a node sets the list's SelectedItem, and setting
            // SelectedItem selects the node whose Tag is that item.
            tree.SelectedNode = device.Nodes[1];
            Assert.Same(m_Device.Categories[1], m_List.SelectedItem);
            m_List.SelectedItem = second;
            Assert.Same(second, tree.SelectedNode.Tag);
            // Removing the device from the group removes its node as well.
            m_Group.Devices.Remove(second);
            Assert.Single(group.Nodes);
        }

        [Fact]
        public void TreeMenuAddsGroupsResetsAndDeletes()
        {
            GXDevicesTreeView tree = Host(new GXDevicesTreeView());
            tree.DeviceList = m_List;
            tree.SelectedNode = tree.Nodes[0];
            // The timer is armed before the click because the dialog is modal: the click returns
            // only after the timer's action has closed it. The new group's name goes into the
            // dialog's first control.
            OnDialog(dlg => { dlg.Controls[0].Text = "Line 2"; dlg.AcceptButton.PerformClick(); });
            Click(tree, "Add device group");
            Assert.Equal("Line 2", m_List.DeviceGroups[1].Name);
            Assert.Equal("Line 2", tree.SelectedNode.Text);
            // Answering Yes to the confirmation deletes the selected new group, which leaves only
            // the original one.
            OnDialog(dlg => dlg.DialogResult = DialogResult.Yes);
            Click(tree, "Delete");
            Assert.Single(m_List.DeviceGroups);
            Assert.Single(tree.Nodes[0].Nodes);

            // NotifyError with a null sender marks the device as failed; Reset errors on the
            // device node clears the mark.
            m_Device.NotifyError(null, new Exception("Lost"));
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
            Click(tree, "Reset errors");
            Assert.False(m_Device.IsErrorOccurred);
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            Click(tree, "Expand all");
            Assert.True(tree.SelectedNode.IsExpanded);
            tree.SelectedNode = tree.Nodes[0];
            // The Options dialog's name box is found by its control name; Pump lets the root text
            // take the new name.
            OnDialog(dlg => { dlg.Controls.Find("txtDeviceListName", true)[0].Text = "Plant 2"; dlg.AcceptButton.PerformClick(); });
            Click(tree, "Options");
            Pump();
            Assert.Equal("Plant 2", tree.Nodes[0].Text);
        }

        [Fact]
        public void DevicesAreAddedAndClonedThroughTheDevicePropertiesDialog()
        {
            // The device is saved to its template path before the Add and Clone commands run, and
            // that file is deleted at the end.
            m_Device.Save(m_Device.DeviceTemplatePath, GXDeviceList.Protocols["Meter"]);
            GXDevicesListView list = Host(new GXDevicesListView());
            list.DeviceList = m_List;
            list.Items[0].Selected = true;
            // The new device's name is set in the properties dialog, and it appears both in the
            // group and as a second row.
            OnDialog(dlg => { dlg.Controls.Find("DeviceNameTb", true)[0].Text = "Meter 3"; dlg.AcceptButton.PerformClick(); });
            Click(list, "Add device");
            Assert.Equal("Meter 3", m_Group.Devices[1].Name);
            Assert.Equal("Meter 3", list.Items[1].Text);

            GXDevicesTreeView tree = Host(new GXDevicesTreeView());
            tree.DeviceList = m_List;
            tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
            // Accepting the properties dialog unchanged clones Meter 1 as a third device under the
            // same name.
            OnDialog(dlg => dlg.AcceptButton.PerformClick());
            Click(tree, "Clone");
            Assert.Equal(3, m_Group.Devices.Count);
            Assert.Equal("Meter 1", tree.Nodes[0].Nodes[0].Nodes[2].Text);
            File.Delete(m_Device.DeviceTemplatePath);
        }

        [Fact]
        public void ListShowsDeviceRowsAndTransactionProgress()
        {
            GXDevicesListView list = Host(new GXDevicesListView());
            list.DeviceList = m_List;
            // Columns are name, group, type and status.
            Assert.Equal(new string[] { "Meter 1", "Group 1", "Views", "OK" }, Texts(list.Items[0]));
            List<string> status = new List<string>();
            // DoEvents inside the handler lets posted updates run, so the status text is captured
            // at each progress step; the first capture is 33 % and the read ends at OK.
            m_List.OnTransactionProgress += (s, e) => { Application.DoEvents(); status.Add(list.Items[0].SubItems[3].Text); };
            m_Manager.Connect(m_Device);
            m_Manager.Read(m_Device.Categories.Find("General"));
            Pump();
            Assert.Equal("33 %", status[0]);
            Assert.Equal("OK", list.Items[0].SubItems[3].Text);
            Assert.Equal(6, list.Items[0].ImageIndex);

            // The menu of a connected device offers Disconnect; that of several devices both.
            MenuItem connect = list.ContextMenu.MenuItems.Cast<MenuItem>().First(it => it.Text == "Connect");
            list.Items[0].Selected = true;
            // The popup handler is called directly to refresh which items are visible. With only
            // the connected device selected, Connect is hidden; with an unconnected second device
            // also selected, Connect shows again.
            list.OnContextMenuPopup(list, EventArgs.Empty);
            Assert.False(connect.Visible);
            m_Group.Devices.Add(NewDevice("Meter 2"));
            list.Items[1].Selected = true;
            list.OnContextMenuPopup(list, EventArgs.Empty);
            Assert.True(connect.Visible);
            // Removing the group removes its device rows.
            m_List.DeviceGroups.Remove(m_Group);
            Assert.Empty(list.Items);
        }

        [Fact]
        public void EventLogWritesDeviceErrorsToItsFileReadsAndClearsThem()
        {
            // A fresh file name keeps rows left by another run out of this log.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            GXEventLog log = Host(new GXEventLog());
            log.LogPath = path;
            log.DeviceList = m_List;
            // With the meter stopped, Connect fails; the log shows the failure as a row for Meter
            // 1 and writes it to its file.
            m_Meter.Stop();
            Assert.ThrowsAny<Exception>(() => m_Manager.Connect(m_Device));
            Pump();
            string[] row = Texts(log.Items[0]);
            Assert.Equal(new string[] { "Meter 1", "Information" }, row.Skip(1).Take(2));
            Assert.Contains("LogItem", File.ReadAllText(path));

            // A second log on the same path loads the saved row with identical texts.
            GXEventLog reloaded = Host(new GXEventLog());
            reloaded.LogPath = path;
            reloaded.DeviceList = m_List;
            Assert.Equal(row, Texts(reloaded.Items[0]));
            // After the popup has run twice, the pause item is not in the menu; Clear then empties
            // both the rows and the file.
            reloaded.OnContextMenuPopup(reloaded, EventArgs.Empty);
            reloaded.OnContextMenuPopup(reloaded, EventArgs.Empty);
            Assert.DoesNotContain(reloaded.PauseMenuItem, reloaded.ContextMenu.MenuItems.Cast<MenuItem>());
            reloaded.ClearMenuItem.PerformClick();
            Assert.Empty(reloaded.Items);
            Assert.Equal(0, new FileInfo(path).Length);

            // With MaximumRowCount at 1, the first log keeps only the newest row, Lost, once the
            // next error arrives.
            log.MaximumRowCount = 1;
            GXEventLog bound = Host(new GXEventLog());
            // This log has an empty path and follows the device alone, through DataIOSource and
            // SetDevice, rather than the list.
            bound.LogPath = string.Empty;
            bound.DataIOSource.Target = m_Device;
            bound.SetDevice(m_Device);
            m_Device.NotifyError(null, new Exception("Lost"));
            Pump();
            Assert.Equal(new string[] { "Information", "Lost" }, Texts(bound.Items[0]).Skip(1));
            Assert.Equal("Lost", Texts(Assert.Single(log.Items.Cast<ListViewItem>()))[3]);
            File.Delete(path);
        }

        [Fact]
        public void PropertyListShowsACategoryReadsResetsAndEditsValues()
        {
            // Showing a category lists only that category's properties, by name.
            GXPropertyList props = Host(new GXPropertyList());
            props.VisibleCategory = m_Device.Categories.Find("Settings");
            Assert.Equal(new string[] { "Interval", "Relay" }, props.Items.Cast<ListViewItem>().Select(it => it.Text));
            m_Manager.Connect(m_Device);
            m_Manager.Read(props.VisibleCategory);
            Pump();
            // After the read, the first columns of the Interval row are name, value, type and
            // unit.
            Assert.Equal(new string[] { "Interval", "60", "Int32", "s" }, Texts(props.Items[0]).Take(4));
            Assert.Equal("1/0", props.Items[0].SubItems[5].Text);
            // OnColumnClick is protected, so it is invoked by reflection. After two clicks on
            // column 0 Relay is on top, and a third click brings Interval back to the first row,
            // which the steps below rely on.
            MethodInfo columnClick = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic);
            columnClick.Invoke(props, new object[] { new ColumnClickEventArgs(0) });
            columnClick.Invoke(props, new object[] { new ColumnClickEventArgs(0) });
            Assert.Equal("Relay", props.Items[0].Text);
            columnClick.Invoke(props, new object[] { new ColumnClickEventArgs(0) });

            props.Items[0].Selected = true;
            // Reset on the selected row shows the read value, 60, again in place of the local 45.
            Property("Settings", "Interval").SetValue("45", true, PropertyStates.None);
            Click(props, "Reset");
            Pump();
            Assert.Equal("60", props.Items[0].SubItems[1].Text);
            // The edit dialog's second control takes the new value; accepting it writes 30 both to
            // the meter and to the row.
            OnDialog(dlg => { dlg.Controls[1].Text = "30"; dlg.AcceptButton.PerformClick(); });
            props.OnEditProperty(props, EventArgs.Empty);
            Pump();
            Assert.Equal("30", m_Meter.Answer("READ Settings.Interval"));
            Assert.Equal("30", props.Items[0].SubItems[1].Text);
        }

        [Fact]
        public void PropertyListOfTheDeviceListFollowsItsDevices()
        {
            GXPropertyList props = Host(new GXPropertyList());
            props.DeviceList = m_List;
            // Bound to the whole list, the view shows every property of every device: 5 rows for
            // one device and 10 once a second device is added.
            Assert.Equal(5, props.Items.Count);
            m_List.DeviceGroups.Add(new GXDeviceGroup());
            GXDevice second = NewDevice("Meter 2");
            m_List.DeviceGroups[1].Devices.Add(second);
            Assert.Equal(10, props.Items.Count);
            m_Manager.Connect(m_Device);
            m_Manager.Read(Property("General", "Voltage"));
            Pump();
            Assert.Equal("230", props.Items[1].SubItems[1].Text);
            // Removing the second group drops the rows of its device.
            m_List.DeviceGroups.RemoveAt(1);
            Assert.Equal(5, props.Items.Count);
            // The second device is disposed here, because Dispose releases only m_Device.
            second.Dispose();
        }

        [Fact]
        public void FindFindsByNameAndValueAndFindNextMovesOn()
        {
            m_Group.Devices.Add(NewDevice("Meter 2"));
            GXDevicesTreeView tree = Host(new GXDevicesTreeView());
            tree.ShowProperties = true;
            tree.DeviceList = m_List;
            tree.SelectedNode = tree.Nodes[0];
            // FindDlg searches the control it is given, starting from the selected node; names
            // match case-insensitively, so "meter" finds Meter 1 and then Meter 2.
            using (FindDlg dlg = new FindDlg(tree))
            {
                dlg.Show();
                Button next = (Button)dlg.Controls["FindNextBtn"];
                dlg.Controls["FindTB"].Text = "meter";
                next.PerformClick();
                Assert.Equal("Meter 1", tree.SelectedNode.Text);
                next.PerformClick();
                Assert.Equal("Meter 2", tree.SelectedNode.Text);
                // With the target set to Value, 2.2 finds the value 2.25 that contains it; with
                // PropertyType, Boolean finds Relay.
                Property("General", "Current").SetValue("2.25", true, PropertyStates.None);
                ((ComboBox)dlg.Controls["SearchCB"]).SelectedItem = FindTargetType.Value;
                dlg.Controls["FindTB"].Text = "2.2";
                next.PerformClick();
                Assert.Same(Property("General", "Current"), tree.SelectedNode.Tag);
                ((ComboBox)dlg.Controls["SearchCB"]).SelectedItem = FindTargetType.PropertyType;
                dlg.Controls["FindTB"].Text = "Boolean";
                next.PerformClick();
                Assert.Same(Property("Settings", "Relay"), tree.SelectedNode.Tag);
            }
            GXDevicesListView list = Host(new GXDevicesListView());
            list.DeviceList = m_List;
            using (FindDlg dlg = new FindDlg(list))
            {
                dlg.Show();
                dlg.Controls["FindTB"].Text = "meter";
                // In the list, Find Next goes to rows 0 and 1, then back to 0 after the last
                // match.
                foreach (int row in new int[] { 0, 1, 0 })
                {
                    ((Button)dlg.Controls["FindNextBtn"]).PerformClick();
                    Assert.Equal(row, list.SelectedItems[0].Index);
                }
            }
        }

        [Fact]
        public void DialogManagerResetsCountersAndKeepsWhatTheUserRefuses()
        {
            // NewDeviceGroup throws when the parent is a device and returns null when the dialog
            // is cancelled; answering No to the delete prompt keeps the group.
            GXDialogManager manager = new GXDialogManager(m_Form);
            Assert.Throws<Exception>(() => manager.NewDeviceGroup(null, m_Device));
            OnDialog(dlg => dlg.CancelButton.PerformClick());
            Assert.Null(manager.NewDeviceGroup(null, m_List));
            OnDialog(dlg => dlg.DialogResult = DialogResult.No);
            manager.DeleteItem(m_Group);
            Assert.Single(m_List.DeviceGroups);

            m_Manager.Connect(m_Device);
            m_Manager.Read(m_Device);
            // After a read, ResetValueCounters on the list sets the read counts of the device and
            // of its properties back to zero.
            manager.ResetValueCounters(m_List);
            Assert.Equal(0, m_Device.Statistics.ReadCount + Property("General", "Voltage").Statistics.ReadCount);
        }
    }
}
