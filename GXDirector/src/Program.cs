using System;
using System.IO;
using System.Windows.Forms;
using Quarinix.Device;

namespace GXDirector
{
    static class Program
    {
        /// <summary>
        /// Designs the user interface of a device list. The file named on the command line holds
        /// the designed interface: it is read at the start (none: a new interface) and the
        /// interface that Update gave is written back to it when the designer closes.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            GXDeviceList list = new GXDeviceList();
            string path = args.Length == 0 ? null : args[0];
            if (path != null && File.Exists(path))
            {
                list.CustomUI = File.ReadAllBytes(path);
            }
            Application.Run(new GXUIDesigner(list));
            if (path != null && list.CustomUI != null)
            {
                File.WriteAllBytes(path, list.CustomUI);
            }
        }
    }
}
