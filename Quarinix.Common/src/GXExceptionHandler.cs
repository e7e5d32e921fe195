using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Quarinix.Common
{
    /// <summary>
    /// What the exception handler saves.
    /// </summary>
    [Flags]
    public enum FlagsType
    {
        None = 0,
        /// <summary>
        /// The whole exception with the version of the application, a file an exception.
        /// </summary>
        SaveDebugFile = 0x1,
        /// <summary>
        /// A line an exception in the log of the application.
        /// </summary>
        SaveLogFile = 0x2
    }

    /// <summary>
    /// Kind of the memory dump of a crash. There are no memory dumps on this platform.
    /// </summary>
    public enum MinidumpType
    {
        ExceptionDataStreamOnly
    }

    /// <summary>
    /// Handles the exceptions that the application does not: they are saved in the folder of the
    /// application under the local application data folder.
    /// </summary>
    public static class GXExceptionHandler
    {
        static string m_Application;
        static FileVersionInfo m_Version;
        static FlagsType m_Flags;

        public static void Install(string application, FileVersionInfo version, FlagsType flags, MinidumpType dump)
        {
            m_Application = application;
            m_Version = version;
            m_Flags = flags;
            Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
        }

        static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Save(e.Exception);
            MessageBox.Show(e.Exception.Message, m_Application, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Save(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Saves the exception as the flags tell.
        /// </summary>
        static void Save(Exception ex)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), m_Application);
            Directory.CreateDirectory(dir);
            DateTime now = DateTime.Now;
            if ((m_Flags & FlagsType.SaveLogFile) != 0)
            {
                File.AppendAllText(Path.Combine(dir, m_Application + ".log"), now.ToString("s") + " " + ex.GetType().FullName + ": " + ex.Message + Environment.NewLine);
            }
            if ((m_Flags & FlagsType.SaveDebugFile) != 0)
            {
                File.WriteAllText(Path.Combine(dir, m_Application + now.ToString("yyyyMMddHHmmss") + ".txt"),
                    m_Application + " " + m_Version.FileVersion + Environment.NewLine + ex);
            }
        }
    }
}
