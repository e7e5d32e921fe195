using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Quarinix.Communication.Internal;
using Quarinix.Device;

namespace Quarinix.Tests
{
    /// <summary>
    /// Helpers of the tests that run windows.
    /// </summary>
    static class UI
    {
        /// <summary>
        /// A device of the meter add-in's type, with the registers and the media of the meter
        /// stand-in that answers on the port.
        /// </summary>
        internal static GXDevice MeterDevice(string type, string name, int port)
        {
            GXDevice device = GXDevice.Create("Meter", type, name);
            TextBox trace = new TextBox();
            ProgressBar progress = new ProgressBar();
            trace.CreateControl();
            progress.CreateControl();
            IGXMedia2 media = (IGXMedia2)device.GXClient.SelectMedia("Net");
            media.SetSettings("<Port>" + port + "</Port>");
            GXDeviceList.Protocols["Meter"].ImportFromDevice(new Form[0], device, ref trace, media, ref progress);
            device.GXClient.AssignMedia(media);
            return device;
        }

        /// <summary>
        /// Closes every modal dialog that stays open for 10 s (an error box that no test
        /// answers) and tells its type and texts.
        /// </summary>
        internal static System.Windows.Forms.Timer Watchdog(Action<string> unexpected)
        {
            System.Windows.Forms.Timer watchdog = new System.Windows.Forms.Timer();
            System.Collections.Generic.Dictionary<Form, DateTime> seen = new System.Collections.Generic.Dictionary<Form, DateTime>();
            watchdog.Interval = 1000;
            watchdog.Tick += (s, e) =>
            {
                foreach (Form it in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray())
                {
                    if (!seen.ContainsKey(it))
                    {
                        seen[it] = DateTime.Now;
                    }
                    else if (DateTime.Now - seen[it] > TimeSpan.FromSeconds(10))
                    {
                        unexpected(it.GetType().Name + ": " + string.Join(" | ", it.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(it))));
                        it.DialogResult = DialogResult.Cancel;
                    }
                }
            };
            watchdog.Start();
            return watchdog;
        }

        /// <summary>
        /// Runs what the views have posted with BeginInvoke.
        /// </summary>
        internal static void Pump()
        {
            for (int pos = 0; pos != 10; ++pos)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Acts on the next modal dialog (or message box) when it is shown in the next 10 s.
        /// </summary>
        internal static void OnDialog(Action<Form> act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            DateTime end = DateTime.Now.AddSeconds(10);
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(it => it.Modal && it.Visible);
                if (DateTime.Now > end)
                {
                    timer.Stop();
                }
                else if (dlg != null)
                {
                    timer.Stop();
                    act(dlg);
                }
            };
            timer.Start();
        }
    }
}
