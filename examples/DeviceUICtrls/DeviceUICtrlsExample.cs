using System;
using System.Windows.Forms;
using Quarinix.Communication.Internal;
using Quarinix.Device;
using Quarinix.DeviceUICtrls;
using Quarinix.Stubs;

// Makes a device list with a device of the stub add-in (protocol "Meter"), whose registers are
// imported from the meter stand-in through the TCP media, reads it and shows it in the device
// tree and the property list: DeviceUICtrlsExample.exe [seconds the window stays open]
class DeviceUICtrlsExample
{
    /// <summary>
    /// Depth first: each node is printed before its children, and each level adds two spaces of
    /// indent.
    /// </summary>
    static void Print(TreeNodeCollection nodes, string indent)
    {
        foreach (TreeNode it in nodes)
        {
            Console.WriteLine(indent + it.Text);
            Print(it.Nodes, indent + "  ");
        }
    }

    [STAThread]
    static void Main(string[] args)
    {
        Meter meter = new Meter(null);
        meter.Start(0);
        GXDevice device = GXDevice.Create("Meter", "Example", "Meter 1");
        TextBox trace = new TextBox();
        ProgressBar progress = new ProgressBar();
        trace.CreateControl();
        progress.CreateControl();
        IGXMedia2 media = (IGXMedia2)device.GXClient.SelectMedia("Net");
        media.SetSettings("<Port>" + meter.Port + "</Port>");
        // The protocol is looked up under the same name that was given to GXDevice.Create.
        GXDeviceList.Protocols["Meter"].ImportFromDevice(new Form[0], device, ref trace, media, ref progress);
        // The media used for the import is kept on the device, so the later read goes through it.
        device.GXClient.AssignMedia(media);
        GXDeviceList list = new GXDeviceList();
        list.Name = "Plant";
        GXDeviceGroup group = new GXDeviceGroup();
        group.Name = "Group 1";
        list.DeviceGroups.Add(group);
        group.Devices.Add(device);

        Form form = new Form();
        form.Text = "Device list " + list.Name;
        form.Width = 640;
        GXPropertyList props = new GXPropertyList();
        props.Dock = DockStyle.Fill;
        GXDevicesTreeView tree = new GXDevicesTreeView();
        tree.Dock = DockStyle.Left;
        tree.Width = 200;
        tree.ShowProperties = tree.ShowPropertyValue = true;
        form.Controls.Add(props);
        form.Controls.Add(tree);
        tree.DeviceList = list;
        props.DeviceList = list;
        Timer timer = new Timer();
        // Milliseconds. Example: the argument "5" gives 5000; with no argument the form closes
        // after 3000.
        timer.Interval = 1000 * (args.Length == 0 ? 3 : int.Parse(args[0]));
        timer.Tick += delegate { form.Close(); };
        // Reading starts only once the form is shown, so the bound views exist when the values
        // arrive.
        form.Shown += delegate
        {
            GXTransactionManager manager = new GXTransactionManager();
            manager.Connect(list);
            manager.Read(list);
            manager.Disconnect(list);
            // The views take the new values with BeginInvoke.
            Application.DoEvents();
            tree.ExpandAll();
            Print(tree.Nodes, "");
            foreach (ListViewItem it in props.Items)
            {
                Console.WriteLine(it.Text + " = " + it.SubItems[1].Text + " " + it.SubItems[3].Text);
            }
            // The close timer starts only after the read and the printing are done.
            timer.Start();
        };
        Application.Run(form);
        // Reached when Run returns, that is after the timer has closed the form.
        meter.Stop();
    }
}
