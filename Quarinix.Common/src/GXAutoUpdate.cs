using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Quarinix.Common
{
    /// <summary>
    /// Tells the user when the update source offers a newer version of the application.
    /// </summary>
    public class GXAutoUpdate
    {
        System.Threading.Timer m_Timer;

        /// <summary>
        /// Checks the update source now; an offered newer version of the application of the
        /// window is told in a message box that the window owns.
        /// </summary>
        public void CheckUpdates(IntPtr owner)
        {
            // The application is the one of the window.
            AssemblyName app = Control.FromHandle(owner).GetType().Assembly.GetName();
            GXUpdate[] updates;
            try
            {
                updates = GXUpdate.GetUpdates();
            }
            catch (System.Net.WebException)
            {
                //The update source is not reachable now.
                return;
            }
            foreach (GXUpdate it in updates)
            {
                if (it.Kind == "Application" && it.Name == app.Name && it.Version > app.Version)
                {
                    MessageBox.Show(Control.FromHandle(owner), "Version " + it.Version + " of " + app.Name +
                        " is available.", app.Name,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
        }

        /// <summary>
        /// Checks the update source every interval milliseconds from the first time, on the
        /// thread of the window.
        /// </summary>
        public void Start(IntPtr owner, int interval, DateTime first)
        {
            Control window = Control.FromHandle(owner);
            TimeSpan due = first.AddMilliseconds(interval) - DateTime.Now;
            m_Timer = new System.Threading.Timer(delegate
            {
                window.BeginInvoke(new MethodInvoker(delegate { CheckUpdates(owner); }));
            }, null, due < TimeSpan.Zero ? TimeSpan.Zero : due, TimeSpan.FromMilliseconds(interval));
        }
    }
}
