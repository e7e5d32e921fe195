/*
 * Shows the shared open or save dialog on its own single-threaded-apartment thread and returns the
 * dialog's result. Meanwhile the calling thread keeps pumping its message queue until that thread
 * ends. Each Show method builds a ThreadClass holding both public dialog instances and ParentForm,
 * runs one of its methods on the new thread, then reads the DialogResult that method stored.
 */
using System.Threading;
using System.Windows.Forms;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Summary description for GXFileDialog.
    /// </summary>
    public class GXFileDialog
    {
        /// <summary>
        /// Owner passed to ShowDialog. Set it before calling a Show method, because ThreadClass
        /// copies the reference when it is built.
        /// </summary>
        public Form ParentForm;

        public DialogResult ShowOpenFileDialog()
        {
            ThreadClass tc = new ThreadClass(this.OpenFileDlg, this.SaveFileDlg, this.ParentForm);
            Thread t = new Thread(new ThreadStart(tc.STAOpenDlg));
            // Common file dialogs need an STA thread, and the apartment state must be set before
            // Start.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Polls until the dialog thread finishes, calling DoEvents so the caller's windows
            // keep repainting and answering input; the Join after the loop then returns at once.
            while (t.IsAlive == true)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            t.Join();
            return tc.DR;
        }
        public DialogResult ShowSaveFileDialog()
        {
            ThreadClass tc = new ThreadClass(this.OpenFileDlg, this.SaveFileDlg, this.ParentForm);
            Thread t = new Thread(new ThreadStart(tc.STASaveDlg));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            while (t.IsAlive == true)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            t.Join();
            return tc.DR;
        }
        private class ThreadClass
        {
            private OpenFileDialog m_OpenFileDlg;
            private SaveFileDialog m_SaveFileDlg;
            private Form m_ParentForm;

            /// <summary>
            /// Written by the dialog thread and read by the caller only after Join.
            /// </summary>
            public DialogResult DR;

            public ThreadClass(OpenFileDialog openFileDlg, SaveFileDialog saveFileDlg,
                Form parentForm)
            {
                m_OpenFileDlg = openFileDlg;
                m_SaveFileDlg = saveFileDlg;
                m_ParentForm = parentForm;
            }

            public void STAOpenDlg()
            {
                //Dialog is removed from the task bar now by setting parent.
                DR = m_OpenFileDlg.ShowDialog(m_ParentForm);
            }

            public void STASaveDlg()
            {
                //Dialog is removed from the task bar now by setting parent.
                DR = m_SaveFileDlg.ShowDialog(m_ParentForm);
            }
        }

        public OpenFileDialog OpenFileDlg = new OpenFileDialog();
        public SaveFileDialog SaveFileDlg = new SaveFileDialog();
    }

}
