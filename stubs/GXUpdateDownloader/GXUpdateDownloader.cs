// Stand-in for the update downloader program (an installed program this machine lacks).
// GXUpdateDownloader.exe /check tells which applications the update source offers newer
// versions of; the applications are looked for two folders above it (it is installed in
// quarinix/gxcom beside them). It downloads nothing.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Quarinix.Common;

class GXUpdateDownloader
{
    static void Main(string[] args)
    {
        if (Array.IndexOf(args, "/check") == -1)
        {
            return;
        }
        string text = string.Empty;
        GXUpdate[] updates;
        try
        {
            updates = GXUpdate.GetUpdates();
        }
        catch (System.Net.WebException ex)
        {
            MessageBox.Show(ex.Message, "GXUpdateDownloader");
            return;
        }
        foreach (GXUpdate it in updates)
        {
            string app = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile.Replace('\\', Path.DirectorySeparatorChar)), "..", "..", it.Name + ".exe");
            if (it.Kind == "Application" && File.Exists(app) && AssemblyName.GetAssemblyName(app).Version < it.Version)
            {
                text += it.Name + " " + it.Version + " is available." + Environment.NewLine;
            }
        }
        MessageBox.Show(text.Length == 0 ? "No updates found." : text, "GXUpdateDownloader");
    }
}
