/*
 * Runs the device editor's main form against a Meter server started for each test. The tests work
 * the form through its menu handlers, through reflection on private members, and through timers
 * that answer the dialogs those handlers open. They create device types, import items from the
 * server, a file or a published type, edit the design and property tree, save, open, export and
 * install packages, and take a protocol add-in update through the next program start. The registry
 * defaults written in the constructor point the meter add-in's media at the server.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GXDeviceEditor;
using Microsoft.Win32;
using Quarinix.Device;
using Quarinix.DeviceUICtrls;
using Quarinix.Stubs;
using Xunit;
using static Quarinix.Tests.UI;

namespace Quarinix.Tests
{
    public class EditorTests : IDisposable
    {
        Meter m_Meter = new Meter(null);
        MainForm m_Main;
        System.Windows.Forms.Timer m_Watchdog;
        string m_Unexpected;

        public EditorTests()
        {
            m_Meter.Start(0);
            // The media settings saved as the default of the meter add-in: the port of the meter.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\Quarinix\\GXDeviceEditor\\Meter\\Net"))
            {
                key.SetValue("Host", "localhost");
                key.SetValue("Port", m_Meter.Port);
            }
            // A dialog left open is recorded in m_Unexpected, which fails the test in Dispose.
            m_Watchdog = Watchdog(it => m_Unexpected = it);
            m_Main = new MainForm();
            m_Main.Show();
        }

        public void Dispose()
        {
            // Clears the dirty flag first, because a dirty design makes the editor ask about
            // saving, as the last test shows.
            Panel.Dirty = false;
            m_Main.Dispose();
            m_Watchdog.Dispose();
            m_Meter.Stop();
            Assert.Null(m_Unexpected);
        }

        GXDesignPanel Panel
        {
            get
            {
                // Reads the main form's private design-form field on every access.
                return ((GXDesignForm)Field(m_Main, "m_DesignForm")).DesignPanel;
            }
        }

        static object Field(object target, string name)
        {
            // Finds only a non-public instance field declared on the runtime type. A wrong name
            // makes GetField return null and throws NullReferenceException here.
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        static void Call(object target, string name)
        {
            // Calls an event handler with a null sender and null arguments, so the method must
            // take exactly two parameters.
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, new object[] { null, null });
        }

        static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control it in parent.Controls)
            {
                // A matching control is returned without searching its children; a control that
                // doesn't match has its own subtree searched, depth first.
                T found = it is T && match((T)it) ? (T)it : Find(it, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        void NewDevice(string name)
        {
            OnDialog(dlg =>
            {
                // The new-device dialog's first text box takes the type name.
                Find<TextBox>(dlg, it => true).Text = name;
                dlg.AcceptButton.PerformClick();
            });
            // NewMnu_Click blocks until the handler above accepts the dialog.
            m_Main.NewMnu_Click(null, null);
        }

        GXButton AddButton()
        {
            Form form = Panel.SelectedDlg;
            // Creates the button through the selected form's designer host, so it is sited like a
            // control the designer made.
            GXButton button = (GXButton)((IDesignerHost)form.Site.GetService(typeof(IDesignerHost))).CreateComponent(typeof(GXButton));
            button.Parent = form;
            return button;
        }

        /// <summary>
        /// Goes through the import wizard from the device, leaving out the tables.
        /// </summary>
        void ImportFromMeter()
        {
            Import(null);
        }

        /// <summary>
        /// Goes through the import wizard, from the device or from the file of the option,
        /// leaving out the tables.
        /// </summary>
        void Import(string file, string option = "Meter File")
        {
            OnDialog(dlg =>
            {
                // The same Next button is clicked on every page of the wizard.
                Button next = Find<Button>(dlg, it => it.Text == "Next >");
                if (file != null)
                {
                    // To the media page of the device import and back first.
                    next.PerformClick();
                    Find<Button>(dlg, it => it.Text == "< Back").PerformClick();
                    Find<RadioButton>(dlg, it => it.Text == option).Checked = true;
                    next.PerformClick();
                    // The file as Add file... lists it: its name and its folder.
                    ListView files = (ListView)Field(dlg, "MIBList");
                    files.Items.Add(Path.GetFileName(file)).SubItems.Add(Path.GetDirectoryName(file) + Path.DirectorySeparatorChar);
                    // Next is enabled by hand, because the list was filled without the Add file
                    // handler.
                    next.Enabled = true;
                }
                // Timer is the Windows Forms timer here, so it ticks on the UI thread inside the
                // wizard's modal loop.
                Timer timer = new Timer();
                timer.Interval = 100;
                timer.Tick += (s, e) =>
                {
                    // Stops once the wizard closes. While a page is busy Next stays disabled, and
                    // the tick just waits.
                    if (!dlg.Visible)
                    {
                        timer.Stop();
                    }
                    else if (next.Enabled)
                    {
                        if (next.Text == "Finish")
                        {
                            // On the Finish page, every item whose text starts with "Tables" is
                            // unchecked, so no tables are imported.
                            foreach (ListViewItem it in Find<ListView>(dlg, it => it.CheckBoxes).Items.Cast<ListViewItem>().Where(it => it.Text.StartsWith("Tables")))
                            {
                                it.Checked = false;
                            }
                        }
                        next.PerformClick();
                    }
                };
                timer.Start();
            });
            // Blocks until the wizard closes.
            m_Main.ImportMnu_Click(null, null);
        }

        [Fact]
        public void NewImportSaveCloseAndOpenADeviceType()
        {
            NewDevice("EditorMeter");
            GXDevice device = Panel.Device;
            // The name typed in the dialog becomes the device type, and the new design is dirty.
            Assert.Equal("EditorMeter", device.DeviceType);
            Assert.True(Panel.Dirty);
            ImportFromMeter();
            Assert.Equal(new string[] { "General", "Settings" }, device.Categories.Cast<GXCategory>().Select(it => it.Name));
            Assert.Equal(0, device.Tables.Count);
            TreeView tree = ((PropertyView)Field(m_Main, "m_PropertyView")).PropertyList;
            // The General node shows its three imported properties in the property view tree.
            Assert.Equal(3, tree.Nodes[0].Nodes[1].Nodes[0].Nodes.Count);

            Panel.SelectItems(new object[] { AddButton() });
            // Cut and paste go through the main form's private menu handlers.
            Call(m_Main, "CutMnu_Click");
            Assert.Equal(0, Panel.SelectedDlg.Controls.Count);
            Call(m_Main, "PasteMnu_Click");
            Assert.IsType<GXButton>(Panel.SelectedDlg.Controls[0]);

            // The first device type of the protocol: its folder is not there yet.
            string folder = Path.GetDirectoryName(device.DeviceTemplatePath);
            // Deleting the folder means that saving must create it.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            m_Main.SaveMnu_Click(null, null);
            Assert.True(File.Exists(device.DeviceTemplatePath));
            Assert.True(File.Exists(device.DeviceUIPath));
            Assert.False(Panel.Dirty);
            // Closing empties the tree, and the idle handler then sets the title to the bare
            // program name.
            Call(m_Main, "CloseMnu_Click");
            Assert.Equal(0, tree.Nodes.Count);
            m_Main.OnIdle(null, null);
            Assert.Equal("GXDeviceEditor ", m_Main.Text);

            OnDialog(dlg =>
            {
                // The open dialog lists the saved types by name in its first list view.
                Find<ListView>(dlg, it => true).Items.Cast<ListViewItem>().First(it => it.Text == "EditorMeter").Selected = true;
                dlg.AcceptButton.PerformClick();
            });
            m_Main.OpenMnu_Click(null, null);
            // Opening loads a new device object that carries the imported property and the saved
            // button.
            Assert.NotSame(device, Panel.Device);
            Assert.NotNull(Panel.Device.Categories.Find("Settings").Properties.Find("Relay", null));
            Assert.Equal("EditorMeter", tree.Nodes[0].Text);
            Assert.IsType<GXButton>(Panel.SelectedDlg.Controls[0]);
        }

        [Fact]
        public void PropertyViewAddsAndRemovesItemsThroughTheAddIn()
        {
            NewDevice("Wizard");
            ImportFromMeter();
            PropertyView view = (PropertyView)Field(m_Main, "m_PropertyView");
            GXCategory general = Panel.Device.Categories.Find("General");
            // Selects the General node, so that New adds to that category.
            view.PropertyList.SelectedNode = view.PropertyList.Nodes[0].Nodes[1].Nodes[0];
            OnDialog(dlg => dlg.AcceptButton.PerformClick());
            // The add-in's dialog is accepted with its defaults. This gives a MeterProperty named
            // "Property" after the three imported ones.
            Call(view, "NewMnu_Click");
            GXProperty added = general.Properties[3];
            Assert.Equal("Property", added.Name);
            Assert.Equal("MeterProperty", added.GetType().Name);

            view.PropertyList.SelectedNode = view.PropertyList.Nodes[0].Nodes[1].Nodes[0].Nodes[3];
            OnDialog(dlg => dlg.DialogResult = DialogResult.Yes);
            // Answering Yes removes the new property from both the category and the tree.
            view.RemoveMnu_Click(null, null);
            Assert.Equal(3, general.Properties.Count);
            Assert.Equal(3, view.PropertyList.Nodes[0].Nodes[1].Nodes[0].Nodes.Count);

            // A button reads Voltage, picked by its name as the property grid sets it: Voltage
            // cannot be removed.
            GXButton button = AddButton();
            // A read command with no target puts a task on the panel.
            button.Command.Action = GXButtonCommand.GXAction.Read;
            Assert.Equal("Command target is unknown.", Panel.Tasks[0].Description);
            // Setting Target through the descriptor with a string resolves it by name, as the grid
            // does, and removes the task.
            TypeDescriptor.GetProperties(button.Command)["Target"].SetValue(button.Command, "Voltage");
            Assert.Same(general.Properties.Find("Voltage", null), button.Command.Target);
            // The task leaves the list as soon as the target is picked.
            Assert.Equal(0, Panel.Tasks.Count);
            view.PropertyList.SelectedNode = view.PropertyList.Nodes[0].Nodes[1].Nodes[0].Nodes[1];
            // Voltage is in use by the button, so after Yes the editor shows a second box,
            // answered OK, and keeps the property.
            OnDialog(dlg =>
            {
                OnDialog(box => box.DialogResult = DialogResult.OK);
                dlg.DialogResult = DialogResult.Yes;
            });
            view.RemoveMnu_Click(null, null);
            Assert.Equal(3, general.Properties.Count);
            // Nor can the categories all be removed; Delete on the device asks nothing.
            view.PropertyList.SelectedNode = view.PropertyList.Nodes[0].Nodes[1];
            OnDialog(dlg =>
            {
                OnDialog(box => box.DialogResult = DialogResult.OK);
                dlg.DialogResult = DialogResult.Yes;
            });
            view.RemoveMnu_Click(null, null);
            Assert.Same(general, Panel.Device.Categories.Find("General"));
            view.PropertyList.SelectedNode = view.PropertyList.Nodes[0];
            // The device node is removed without a question, after which the root node has two
            // children.
            view.RemoveMnu_Click(null, null);
            Assert.Equal(2, view.PropertyList.Nodes[0].Nodes.Count);
        }

        [Fact]
        public void ImportFromAFileAndExportAndInstallThePackage()
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new string[] { "C;Main;Energy;System.Double;kWh;R", "T;Profile;Power;System.Double;W;R" });
            NewDevice("Exported");
            // A file import opens no media, so it needs no meter.
            m_Meter.Stop();
            Import(file);
            GXDevice device = Panel.Device;
            Assert.Equal("Energy", device.Categories.Find("Main").Properties[0].Name);
            Assert.Equal(0, device.Tables.Count);
            // Saves the type, so its template can serve as the published device below.
            m_Main.SaveMnu_Click(null, null);
            // The saved type, imported as a published device, gives its items to a new type.
            NewDevice("Importer");
            // The saved template is imported through the "From Published Device" option.
            Import(device.DeviceTemplatePath, "From Published Device");
            Assert.Equal("Energy", Panel.Device.Categories.Find("Main").Properties[0].Name);

            string package = Path.Combine(Path.GetTempPath(), "Exported.gxz");
            // Exports a package and then deletes the template, so the import must restore it.
            GXZip.Export(device, package);
            File.Delete(device.DeviceTemplatePath);
            // Installing the package returns the installed type, and the file at its path loads
            // with the Main category.
            GXDeviceType type = GXZip.Import(m_Main, package);
            Assert.Equal("Exported", type.Name);
            Assert.Equal("Meter", type.Protocol);
            Assert.NotNull(GXDevice.Load(type.Path, GXDeviceList.Protocols["Meter"]).Categories.Find("Main"));
            // An installed type is kept unless the user overwrites it.
            File.WriteAllText(type.Path, "kept");
            // Answering No to the overwrite question leaves the installed file as it was.
            OnDialog(dlg => dlg.DialogResult = DialogResult.No);
            GXZip.Import(m_Main, package);
            Assert.Equal("kept", File.ReadAllText(type.Path));
        }

        [Fact]
        public void ProtocolsMenuInstallsAnOfferedUpdateForTheNextStart()
        {
            // The update source of the tests' configuration offers a newer Meter add-in.
            string source = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateSource")).FullName;
            // The add-in itself is copied under a new name to be offered as the update.
            File.Copy(Path.Combine(GXCommon.ProtocolAddInsPath, "MeterAddIn.dll"), Path.Combine(source, "MeterUpdate.dll"), true);
            File.WriteAllText(Path.Combine(source, "updates.txt"), "AddIn;Meter;9.9.9.9;MeterUpdate.dll\n");
            bool offered = false;
            // The callback runs when an update is found.
            GXProtocolUpdater.CheckUpdates(new GXProtocolUpdater.CheckUpdatesEventHandler(() => offered = true));
            Assert.True(offered);
            string cached = Path.Combine(GXCommon.ProtocolAddInsPath, "cached");
            try
            {
                string restart = null;
                OnDialog(dlg =>
                {
                    // The second row of the add-in list shows Update.
                    Assert.Equal("Update", Find<ListView>(dlg, it => true).Items[1].SubItems[2].Text);
                    // Accepting shows a message box, and its form type name is recorded.
                    OnDialog(box => { restart = ((Form)box).GetType().Name; box.DialogResult = DialogResult.OK; });
                    dlg.AcceptButton.PerformClick();
                });
                Call(m_Main, "ProtocolsMnu_Click");
                Assert.Equal("MessageBoxForm", restart);
                // The update goes into the cached folder, not yet into the add-in folder.
                Assert.True(File.Exists(Path.Combine(cached, "MeterUpdate.dll")));

                // The program moves the cached add-in into the add-in folder when it starts.
                Timer close = new Timer();
                close.Interval = 500;
                close.Tick += (s, e) =>
                {
                    // Closes the MainForm that Main opens, once it is visible, so the Main call
                    // below can return.
                    Form main = Application.OpenForms.Cast<Form>().FirstOrDefault(it => it is MainForm && it != m_Main && it.Visible);
                    if (main != null)
                    {
                        close.Dispose();
                        main.Close();
                    }
                };
                close.Start();
                // Runs the program's static Main through reflection, and the cached add-in is
                // moved into place.
                typeof(MainForm).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                Assert.False(Directory.Exists(cached));
                Assert.True(File.Exists(Path.Combine(GXCommon.ProtocolAddInsPath, "MeterUpdate.dll")));
            }
            finally
            {
                // Removes the offer and the installed copy whatever the outcome, so later tests
                // see no update.
                File.Delete(Path.Combine(source, "updates.txt"));
                File.Delete(Path.Combine(GXCommon.ProtocolAddInsPath, "MeterUpdate.dll"));
                if (Directory.Exists(cached))
                {
                    Directory.Delete(cached, true);
                }
            }
            OnDialog(dlg => dlg.AcceptButton.PerformClick());
            // With nothing offered, accepting the add-in list returns None.
            Assert.Equal(GXProtocolUpdater.ProtocolUpdateStatus.None, GXProtocolUpdater.ShowAddins(m_Main, true));
        }

        [Fact]
        public void CancelOnSaveQuestionKeepsTheDevice()
        {
            NewDevice("Unsaved");
            GXDevice device = Panel.Device;
            // Cancel on the save question that NewMnu_Click asks for the dirty design keeps the
            // current device and its tree.
            OnDialog(dlg => dlg.DialogResult = DialogResult.Cancel);
            m_Main.NewMnu_Click(null, null);
            Assert.Same(device, Panel.Device);
            Assert.Equal("Unsaved", ((PropertyView)Field(m_Main, "m_PropertyView")).PropertyList.Nodes[0].Text);
        }
    }
}
