using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using Quarinix.Device;

namespace GXDeviceEditor
{
    /// <summary>
    /// Runs the import of the import wizard on a thread of its own and tells the wizard, on
    /// the wizard's thread, when it ends.
    /// </summary>
    internal class GXThread
    {
        ImportDlg m_Parent;
        public ArrayList FileNames;
        public GXProtocolAddIn GXAddIn;
        public TextBox Trace;
        public GXDevice Device;
        public ProgressBar ProgressBar;

        delegate void SearchFinishedEventHandler(bool ret);

        public GXThread(ImportDlg parent)
        {
            m_Parent = parent;
        }

        public void SearchThread()
        {
            bool ret = false;
            try
            {
                if (m_Parent.DeviceRB.Checked)
                {
                    ret = GXAddIn.ImportFromDevice(m_Parent.m_ProtocolCustomPages.ToArray(), Device, ref Trace, m_Parent.SelectedMedia, ref ProgressBar);
                }
                else
                {
                    ret = GXAddIn.ImportFromFile(Device, ref Trace, FileNames, ref ProgressBar);
                }
            }
            catch (ThreadAbortException)
            {
                //Cancel has already finished the search.
                return;
            }
            catch (Exception ex)
            {
                if (!m_Parent.m_IsClosing)
                {
                    m_Parent.BeginInvoke(new MethodInvoker(delegate { GXCommon.ShowError(m_Parent, ex); }));
                }
            }
            m_Parent.BeginInvoke(new SearchFinishedEventHandler(m_Parent.SearchFinished), ret);
        }
    }
}
