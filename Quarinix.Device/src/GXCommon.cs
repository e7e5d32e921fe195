using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace Quarinix.Device
{
    /// <summary>
    /// Common paths and message boxes.
    /// </summary>
    public static class GXCommon
    {
        static IWin32Window m_Owner;

        /// <summary>
        /// A path setting of the application configuration, or the default.
        /// </summary>
        static string GetPath(string name, string defaultPath)
        {
            string path = ConfigurationManager.AppSettings[name];
            return string.IsNullOrEmpty(path) ? defaultPath : path;
        }

        /// <summary>
        /// Data of the user, as the window layout.
        /// </summary>
        public static string UserDataPath
        {
            get
            {
                return GetPath("UserDataPath", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }
        }

        /// <summary>
        /// Data of the application, as the device templates and the event log.
        /// </summary>
        public static string ApplicationDataPath
        {
            get
            {
                return GetPath("ApplicationDataPath", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            }
        }

        /// <summary>
        /// Folder of the protocol add-ins.
        /// </summary>
        public static string ProtocolAddInsPath
        {
            get
            {
                return GetPath("ProtocolAddInsPath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddIns"));
            }
        }

        /// <summary>
        /// Owner of the message boxes that are shown without one.
        /// </summary>
        public static IWin32Window Owner
        {
            set
            {
                m_Owner = value;
            }
        }

        public static void ShowError(Exception ex)
        {
            ShowError(m_Owner, ex);
        }

        public static void ShowError(IWin32Window owner, Exception ex)
        {
            MessageBox.Show(owner, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Asks a question that can be answered Yes, No or Cancel.
        /// </summary>
        public static DialogResult ShowQuestion(string text)
        {
            return MessageBox.Show(m_Owner, text, Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        }

        /// <summary>
        /// Asks for a confirmation with a warning: Yes or No.
        /// </summary>
        public static DialogResult ShowExclamation(string text)
        {
            return ShowExclamation(m_Owner, text);
        }

        public static DialogResult ShowExclamation(IWin32Window owner, string text)
        {
            return MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Widens the last column of a list view to fill the rest of its width.
        /// </summary>
        public static void AutosizeListView(ListView list)
        {
            if (list.Columns.Count == 0)
            {
                return;
            }
            int width = list.ClientSize.Width;
            for (int pos = 0; pos != list.Columns.Count - 1; ++pos)
            {
                width -= list.Columns[pos].Width;
            }
            if (width > 20)
            {
                list.Columns[list.Columns.Count - 1].Width = width;
            }
        }

        /// <summary>
        /// Gives every user access to the file. Files have no access lists on this platform.
        /// </summary>
        public static void UpdateFileSecurity(string path)
        {
        }

        /// <summary>
        /// Gives every user access to the folder. Folders have no access lists on this platform.
        /// </summary>
        public static void UpdateDirectorySecurity(string path)
        {
        }
    }
}
