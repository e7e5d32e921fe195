/*
 * Lists every assembly loaded in the application domain when the dialog is built, with its name,
 * version and folder, sorted by name.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace GXDeviceEditor
{
    /// <summary>
    /// Lists the loaded libraries with their versions.
    /// </summary>
    internal class LibraryVersionsDlg : Form
    {
        public LibraryVersionsDlg()
        {
            ListView list = new ListView();
            Button ok = new Button();
            Text = GXDeviceEditor.Properties.Resources.LibraryVersionsTxt;
            ClientSize = new Size(500, 300);
            StartPosition = FormStartPosition.CenterParent;
            list.SetBounds(12, 12, 476, 242);
            list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            list.View = View.Details;
            list.Sorting = SortOrder.Ascending;
            list.Columns.Add(GXDeviceEditor.Properties.Resources.NameTxt, 220);
            list.Columns.Add("Version", 100);
            list.Columns.Add(GXDeviceEditor.Properties.Resources.FolderTxt, 150);
            // The list is a snapshot: assemblies loaded after construction are not shown.
            foreach (Assembly it in AppDomain.CurrentDomain.GetAssemblies())
            {
                AssemblyName name = it.GetName();
                // A dynamic assembly has no file, so its folder column is left empty.
                string location = it.IsDynamic ? string.Empty : System.IO.Path.GetDirectoryName(it.Location);
                list.Items.Add(new ListViewItem(new string[] { name.Name, name.Version.ToString(), location }));
            }
            ok.SetBounds(413, 265, 75, 23);
            ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ok.Text = GXDeviceEditor.Properties.Resources.OKTxt;
            ok.DialogResult = DialogResult.OK;
            // The single button is both accept and cancel, so Enter and Esc both close the dialog.
            AcceptButton = CancelButton = ok;
            Controls.AddRange(new Control[] { list, ok });
        }
    }
}
