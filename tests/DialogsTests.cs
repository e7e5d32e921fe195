/*
 * Opens the director's dialogs on top of a shown form and works them from timers. Each test checks
 * what a dialog changes in a device list holding one device of a Meter server started for that
 * test. OnDialog must be called before the call that shows a dialog, because that call blocks in a
 * modal loop. Its timer then finds the new modal form and acts inside that loop, and nested calls
 * handle dialogs opened from within. Message box captions are kept in m_Boxes for counting, and
 * Dispose fails the test if the watchdog reported a dialog left open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Quarinix.Communication.Internal;
using Quarinix.Device;
using Quarinix.DeviceUICtrls;
using Quarinix.Stubs;
using Xunit;
using static Quarinix.Tests.UI;

namespace Quarinix.Tests
{
    public class DialogsTests : IDisposable
    {
        Meter m_Meter = new Meter(null);
        GXDeviceList m_List = new GXDeviceList();
        GXDeviceGroup m_Group = new GXDeviceGroup();
        GXDevice m_Device;
        Form m_Form = new Form();
        GXDialogManager m_Manager;
        List<string> m_Boxes = new List<string>();
        System.Windows.Forms.Timer m_Watchdog;
        string m_Unexpected;

        /// <summary>
        /// The device is created on the server's port and placed in its group before the dialog
        /// manager is built over the shown form.
        /// </summary>
        public DialogsTests()
        {
            // Dialogs that a test leaves open are closed, and the test fails.
            m_Watchdog = Watchdog(it => m_Unexpected = it);
            m_Meter.Start(0);
            m_List.Name = "Plant";
            m_Group.Name = "Group 1";
            m_List.DeviceGroups.Add(m_Group);
            m_Device = MeterDevice("Dialogs", "Meter 1", m_Meter.Port);
            m_Group.Devices.Add(m_Device);
            m_Form.Show();
            m_Manager = new GXDialogManager(m_Form);
        }

        public void Dispose()
        {
            m_Watchdog.Dispose();
            m_Device.Dispose();
            m_Form.Dispose();
            m_Meter.Stop();
            // This assert comes last, after the cleanup above has run.
            Assert.Null(m_Unexpected);
        }

        /// <summary>
        /// Acts on the next modal dialog (or message box) when it is shown on top.
        /// </summary>
        static void OnDialog(Action<Form> act)
        {
            // Records the forms open now, so a dialog already showing, such as the one whose
            // handler makes a nested call, is not taken as the next one.
            Form[] shown = Application.OpenForms.Cast<Form>().ToArray();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                // Takes the last open modal form as the newest. The timer is disposed before act
                // runs, so it fires only once even when act opens more dialogs.
                Form dlg = Application.OpenForms.Cast<Form>().LastOrDefault(it => it.Modal);
                if (dlg != null && !shown.Contains(dlg))
                {
                    timer.Dispose();
                    act(dlg);
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Clicks the button of the dialog while the next message box is answered and its
        /// caption kept.
        /// </summary>
        void ClickAndAnswer(Button button)
        {
            // The handler must be registered before the click, because PerformClick returns only
            // after the message box closes.
            OnDialog(box => { m_Boxes.Add(box.Text); box.DialogResult = DialogResult.OK; });
            button.PerformClick();
        }

        static T Find<T>(Form dlg, string name) where T : Control
        {
            // Searches all descendants; a name that matches nothing throws instead of returning
            // null.
            return (T)dlg.Controls.Find(name, true)[0];
        }

        static IEnumerable<Control> All(Control parent)
        {
            // Yields in depth-first preorder: each control, then all of its descendants.
            foreach (Control it in parent.Controls)
            {
                yield return it;
                foreach (Control child in All(it))
                {
                    yield return child;
                }
            }
        }

        static void Pump(Func<bool> until)
        {
            // Waits at most 500 rounds of 10 ms, about five seconds plus event time. It returns
            // quietly on timeout, leaving the failure to the next assert.
            for (int pos = 0; pos != 500 && !until(); ++pos)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void DeviceListDialogChecksTheNameAndSetsDisabledActions()
        {
            List<string> kept = new List<string>();
            OnDialog(dlg =>
            {
                // Each of these three names is refused with a message box. The dialog stays open
                // with DialogResult None and the list keeps "Plant", giving "PlantNone" three
                // times.
                foreach (string name in new string[] { " ", "Line.1", "42" })
                {
                    Find<TextBox>(dlg, "txtDeviceListName").Text = name;
                    ClickAndAnswer((Button)dlg.AcceptButton);
                    kept.Add(m_List.Name + dlg.DialogResult);
                }
                Find<TextBox>(dlg, "txtDeviceListName").Text = "Line 1";
                // Checking Read sets DisabledActions.Read on OK.
                All(dlg).OfType<CheckBox>().First(it => it.Text == "Read").Checked = true;
                dlg.AcceptButton.PerformClick();
            });
            m_Manager.EditItem(m_List);
            Assert.Equal(3, m_Boxes.Count);
            Assert.All(kept, it => Assert.Equal("PlantNone", it));
            Assert.Equal("Line 1", m_List.Name);
            Assert.Equal(DisabledActions.Read, m_List.DisabledActions);

            // Cancel drops the typed name.
            OnDialog(dlg => { Find<TextBox>(dlg, "txtDeviceListName").Text = "Line 2"; dlg.CancelButton.PerformClick(); });
            m_Manager.EditItem(m_List);
            Assert.Equal("Line 1", m_List.Name);
        }

        [Fact]
        public void DevicePropertiesDialogEditsTheDeviceAndItsMedia()
        {
            string dir = Path.GetDirectoryName(m_Device.DeviceTemplatePath);
            // Saving the device as Alpha.gxt beside its own template adds a second type, Alpha, to
            // the type combo box used below.
            m_Device.Save(Path.Combine(dir, "Alpha.gxt"), GXDeviceList.Protocols["Meter"]);
            m_Device.Save(m_Device.DeviceTemplatePath, GXDeviceList.Protocols["Meter"]);
            GXDeviceGroup group = new GXDeviceGroup();
            m_List.DeviceGroups.Add(group);
            List<object> seen = new List<object>();
            OnDialog(dlg =>
            {
                Find<TextBox>(dlg, "DeviceNameTb").Text = "Meter X";
                // An unreadable resend count is refused with one message box and nothing is
                // applied, so the name is still "Meter 1".
                Find<TextBox>(dlg, "ResendCountTb").Text = "x";
                ClickAndAnswer((Button)dlg.AcceptButton);
                seen.Add(m_Device.Name);
                Find<TextBox>(dlg, "ResendCountTb").Text = "5";
                DeviceGroupView groups = Find<DeviceGroupView>(dlg, "DeviceGroupCb");
                seen.Add(groups.Enabled);
                groups.SelectedObject = group;
                // The media dialog is answered from inside the device dialog, and its second
                // control takes the port 4100.
                OnDialog(media => { media.Controls[1].Text = "4100"; media.AcceptButton.PerformClick(); });
                Find<Button>(dlg, "MediaSettingsBtn").PerformClick();
                // Stores the template path and the protocol, joined by a semicolon, as the default
                // device type in the user's registry.
                Find<Button>(dlg, "DefaultDeviceTypeBtn").PerformClick();
                All(dlg).OfType<CheckBox>().First(it => it.Text == "Write").Checked = true;
                seen.Add(Find<PropertyGrid>(dlg, "ShowParamPg").SelectedObject);
                dlg.AcceptButton.PerformClick();
            });
            // Editing a category opens the dialog of its device, and that device is the object the
            // parameter grid shows.
            m_Manager.EditItem(m_Device.Categories[0]);
            Assert.Equal(new object[] { "Meter 1", true, m_Device }, seen);
            Assert.Single(m_Boxes);
            // On OK the device moves from its old group to the group picked in the group view.
            Assert.Same(m_Device, group.Devices[0]);
            Assert.Empty(m_Group.Devices);
            Assert.Equal("Meter X", m_Device.Name);
            Assert.Equal(5, m_Device.ResendCount);
            Assert.Equal(DisabledActions.Write, m_Device.DisabledActions);
            Assert.Contains("<Port>4100</Port>", ((IGXMedia2)m_Device.GXClient.Media).GetSettings());
            Assert.Equal(m_Device.DeviceTemplatePath + ";Meter",
                Registry.CurrentUser.OpenSubKey("Software\\Quarinix\\GXDirector").GetValue("DefaultDeviceType"));

            // A new type replaces the device on OK only.
            OnDialog(dlg =>
            {
                ComboBox types = Find<ComboBox>(dlg, "DeviceTypeCb");
                types.SelectedItem = types.Items.Cast<GXDeviceType>().First(it => it.Name == "Alpha");
                // Setting SelectedItem from code does not raise SelectionChangeCommitted, so the
                // handler is invoked through reflection as a user's pick would invoke it.
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(types, new object[] { EventArgs.Empty });
                dlg.CancelButton.PerformClick();
            });
            m_Manager.EditItem(m_Device);
            Assert.Same(m_Device, Assert.Single(group.Devices));

            // A target without a group is refused before the dialog is shown.
            OnDialog(box => { m_Boxes.Add(box.Text); box.DialogResult = DialogResult.OK; });
            // With no group, NewDevice refuses with a message box and returns Cancel before any
            // dialog is shown.
            Assert.Equal(DialogResult.Cancel, m_Manager.NewDevice(null, m_List, m_List));
            Assert.Equal(2, m_Boxes.Count);
            File.Delete(m_Device.DeviceTemplatePath);
            File.Delete(Path.Combine(dir, "Alpha.gxt"));
        }

        [Fact]
        public void SchedulesAreAddedRunCountedEditedAndDeleted()
        {
            GXEventLog log = new GXEventLog();
            // An empty LogPath, with information messages shown, makes the schedule events appear
            // in the log's list.
            log.LogPath = string.Empty;
            log.ShowInformationMessages = true;
            log.DeviceList = m_List;
            m_Form.Controls.Add(log);
            GXSchedule schedule = null;
            List<string> rows = new List<string>();
            OnDialog(dlg =>
            {
                // This nested registration, made before the AddBtn click, handles the editor that
                // the click opens.
                OnDialog(editor =>
                {
                    editor.Controls.OfType<ComboBox>().First().SelectedItem = m_Device;
                    editor.Controls.OfType<NumericUpDown>().First().Value = 1;
                    editor.AcceptButton.PerformClick();
                });
                Find<Button>(dlg, "AddBtn").PerformClick();
                schedule = m_List.Schedules[0];
                // Waits for two runs. Disabling reads then makes a later run fail.
                Pump(() => schedule.RunCount >= 2);
                m_List.DisabledActions = DisabledActions.Read;
                Pump(() => schedule.RunFailCount >= 1);
                m_List.DisabledActions = DisabledActions.None;
                ListView list = Find<ListView>(dlg, "ScheduleList1");
                // Waits until the sixth column of the row leaves "0", then records columns 1 and
                // 2, which read "Meter 1|Read".
                Pump(() => list.Items[0].SubItems[5].Text != "0");
                rows.Add(string.Join("|", list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Take(2).Select(it => it.Text)));
                list.Items[0].Selected = true;
                // The dates button opens a message box whose caption, "Scheduled dates", is kept.
                ClickAndAnswer(Find<Button>(dlg, "ShowDatesBtn"));
                OnDialog(editor => { editor.Controls.OfType<CheckBox>().First().Checked = false; editor.AcceptButton.PerformClick(); });
                Find<Button>(dlg, "EditBtn").PerformClick();
                // Answers Yes to the delete question.
                OnDialog(box => box.DialogResult = DialogResult.Yes);
                Find<Button>(dlg, "DeleteBtn").PerformClick();
                dlg.AcceptButton.PerformClick();
            });
            // The schedule list dialog is shown directly rather than through the manager, and it
            // blocks until the handler above clicks OK.
            using (ScheduleListDlg dlg = new ScheduleListDlg(m_List))
            {
                dlg.ShowDialog(m_Form);
            }
            Assert.Equal(new string[] { "Meter 1|Read" }, rows);
            Assert.Equal(new string[] { "Scheduled dates" }, m_Boxes);
            Assert.Empty(m_List.Schedules);
            int runs = schedule.RunCount;
            // Two good runs and one failed run before the deletion add up to at least three.
            Assert.True(runs >= 3 && schedule.RunFailCount >= 1);
            // The schedule's reads left the server's voltage, 230, in the property.
            Assert.Equal("230", m_Device.Categories.Find("General").Properties.Find("Voltage", null).GetValue(true).ToString());
            Func<string[]> logged = () => log.Items.Cast<ListViewItem>().Select(it => it.SubItems[1].Text + "|" + it.SubItems[3].Text).ToArray();
            Pump(() => logged().Contains("Schedule 1|Schedule deactivated"));
            // The log starts with the started and ended entries of the first run; the deactivated
            // entry comes after the deletion.
            Assert.Equal(new string[] { "Schedule 1|Schedule started", "Schedule 1|Schedule ended" }, logged().Take(2));
            Assert.Contains("Schedule 1|Schedule deactivated", logged());
            Thread.Sleep(1500);
            // No run happens in the 1.5 seconds after the deletion.
            Assert.Equal(runs, schedule.RunCount);
        }

        [Fact]
        public void ProtocolSearchFindsTheMeterAndAddsIt()
        {
            // MeterSearch is loaded from the assembly of the Meter protocol add-in.
            GXProtocolSearchAddIn search = (GXProtocolSearchAddIn)Activator.CreateInstance(
                GXDeviceList.Protocols["Meter"].GetType().Assembly.GetType("Quarinix.Stubs.MeterSearch"));
            // The group is selected so that the search adds what it finds to it.
            m_List.SelectedItem = m_Group;
            List<string> found = new List<string>();
            OnDialog(dlg =>
            {
                Button next = Find<Button>(dlg, "btnNext");
                next.PerformClick();
                // The port range brackets the server's port by one on either side.
                Find<TextBox>(dlg, "First port").Text = (m_Meter.Port - 1).ToString();
                Find<TextBox>(dlg, "Last port").Text = (m_Meter.Port + 1).ToString();
                next.PerformClick();
                // Next is disabled while the search runs and becomes enabled again when it ends.
                Pump(() => next.Enabled);
                found.AddRange(Find<ListView>(dlg, "DeviceList").Items.Cast<ListViewItem>().Select(it => it.Text));
                next.PerformClick();
            });
            using (ProtocolSearchDlg dlg = new ProtocolSearchDlg(m_List, new Hashtable() { { "Meter", search } }))
            {
                Assert.Equal(DialogResult.OK, dlg.ShowDialog(m_Form));
            }
            Assert.Equal(new string[] { "localhost:" + m_Meter.Port }, found);
            // The found device comes after m_Device, which holds index 0.
            GXDevice device = m_Group.Devices[1];
            Assert.Equal(found[0], device.Name);
            GXTransactionManager manager = new GXTransactionManager();
            GXProperty voltage = device.Categories.Find("General").Properties.Find("Voltage", null);
            // Connecting and reading through a transaction manager shows that the added device
            // talks to the server.
            manager.Connect(device);
            manager.Read(voltage);
            Assert.Equal("230", voltage.GetValue(true).ToString());
            device.Dispose();
        }

        static GridItem FindItem(GridItem item, string label)
        {
            // Searches depth first by label and returns the first match, or null.
            if (item.Label == label)
            {
                return item;
            }
            foreach (GridItem it in item.GridItems)
            {
                GridItem found = FindItem(it, label);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the row of the property in the grid.
        /// </summary>
        static void Select(PropertyGrid grid, string label)
        {
            // Climbs from the selected row to the root, so the whole grid is searched.
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            grid.SelectedGridItem = FindItem(root, label);
        }

        [Fact]
        public void SettingsPageShowsTheTreeSettingsAndThePropertyGridResetsThem()
        {
            GXDevicesTreeView tree = new GXDevicesTreeView();
            GXSettingItem settings = new GXSettingItem("GeneralTxt", "DeviceTreeTxt", tree);
            Panel page = new Panel();
            m_Form.Controls.Add(page);
            settings.ShowProperties(page);
            PropertyGrid shown = (PropertyGrid)page.Controls[0];
            Select(shown, "Show context menu");
            // The row's category holds eight rows.
            Assert.Equal(8, shown.SelectedGridItem.Parent.GridItems.Count);
            // Setting the value through the grid's descriptor passes it on to the tree.
            shown.SelectedGridItem.PropertyDescriptor.SetValue(settings, false);
            Assert.False(tree.ShowContextMenu);

            GXPropertyGrid grid = new GXPropertyGrid();
            m_Form.Controls.Add(grid);
            grid.SelectedObject = settings;
            Select(grid, "Show context menu");
            // The popup handler runs before the reset click, as it would when the menu opens.
            grid.OnContextMenuPopup(grid, EventArgs.Empty);
            grid.ResetMnu.PerformClick();
            Assert.True(tree.ShowContextMenu);
            Assert.Equal(8, grid.SelectedGridItem.Parent.GridItems.Count);
            bool help = grid.HelpVisible;
            // The description item toggles the grid's help pane.
            grid.DescriptionMnu.PerformClick();
            Assert.NotEqual(help, grid.HelpVisible);

            GXDevicesTreeView other = new GXDevicesTreeView();
            other.ShowDevices = tree.ShowDevices = false;
            // With two trees selected, a reset acts on both.
            grid.SelectedObjects = new object[] { other, tree };
            Select(grid, "ShowDevices");
            grid.ResetMnu.PerformClick();
            Assert.True(other.ShowDevices && tree.ShowDevices);
            // A tree starts without its properties, which a reset gives back.
            Assert.False(other.ShowProperties);
            other.ShowProperties = tree.ShowProperties = true;
            Select(grid, "ShowProperties");
            grid.ResetMnu.PerformClick();
            // The reset returns both trees to false, their default.
            Assert.False(other.ShowProperties || tree.ShowProperties);
        }
    }
}
