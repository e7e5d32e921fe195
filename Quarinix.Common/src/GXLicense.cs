/*
 * Holds the texts of an About box through write-only properties, and builds, shows and disposes a
 * modal dialog from them each time ShowAbout is called. The properties must be set before
 * ShowAbout; an unset text is null and shows as empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quarinix.Common
{
    /// <summary>
    /// The About box of an application.
    /// </summary>
    public class GXLicense
    {
        string m_Title, m_Application, m_AboutText, m_CopyrightText;
        /// <summary>
        /// A window handle, turned into a control only when the dialog is shown.
        /// </summary>
        IntPtr m_ParentWindow;

        public string Title
        {
            set
            {
                m_Title = value;
            }
        }

        public string Application
        {
            set
            {
                m_Application = value;
            }
        }

        public string AboutText
        {
            set
            {
                m_AboutText = value;
            }
        }

        public string CopyrightText
        {
            set
            {
                m_CopyrightText = value;
            }
        }

        /// <summary>
        /// Window that owns the About box.
        /// </summary>
        public IntPtr ParentWindow
        {
            set
            {
                m_ParentWindow = value;
            }
        }

        /// <summary>
        /// Shows the texts and the version of the application.
        /// </summary>
        public void ShowAbout(string version)
        {
            using (Form dlg = new Form())
            {
                Label text = new Label();
                Button ok = new Button();
                dlg.Text = m_Title;
                dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
                dlg.MinimizeBox = dlg.MaximizeBox = dlg.ShowInTaskbar = false;
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ClientSize = new Size(320, 150);
                text.SetBounds(12, 12, 296, 96);
                text.Text = m_Application + " " + version + Environment.NewLine + Environment.NewLine +
                    m_AboutText + Environment.NewLine + Environment.NewLine + m_CopyrightText;
                ok.SetBounds(233, 115, 75, 23);
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                dlg.AcceptButton = dlg.CancelButton = ok;
                dlg.Controls.AddRange(new Control[] { text, ok });
                // FromHandle gives null when the handle is not that of a control of this process,
                // and the box is then shown without an explicit owner.
                dlg.ShowDialog(Control.FromHandle(m_ParentWindow));
            }
        }
    }
}
