using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;
using Quarinix.Device;

namespace GXDeviceEditor
{
    /// <summary>
    /// Packs a device type into one file: its template, its designed user interface and its
    /// protocol add-in; and installs such a file.
    /// </summary>
    internal static class GXZip
    {
        public static void Export(GXDevice device, string path)
        {
            GXProtocolAddIn addIn = GXDeviceList.Protocols[device.ProtocolName];
            if (addIn == null)
            {
                throw new Exception(string.Format(GXDeviceEditor.Properties.Resources.UnknownProtocolTxt, device.ProtocolName));
            }
            File.Delete(path);
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                string dir = "Devices/" + device.ProtocolName + "/";
                zip.CreateEntryFromFile(device.DeviceTemplatePath, dir + Path.GetFileName(device.DeviceTemplatePath));
                if (File.Exists(device.DeviceUIPath))
                {
                    zip.CreateEntryFromFile(device.DeviceUIPath, dir + Path.GetFileName(device.DeviceUIPath));
                }
                string dll = addIn.GetType().Assembly.Location;
                zip.CreateEntryFromFile(dll, "AddIns/" + Path.GetFileName(dll));
            }
        }

        /// <summary>
        /// Installs the device type of the file. Returns null when an add-in that is loaded
        /// was replaced: the new one is taken into use when the program starts again.
        /// </summary>
        public static GXDeviceType Import(IWin32Window owner, string path)
        {
            GXDeviceType type = null;
            bool restart = false;
            using (ZipArchive zip = ZipFile.OpenRead(path))
            {
                foreach (ZipArchiveEntry it in zip.Entries)
                {
                    string[] parts = it.FullName.Split('/');
                    if (parts.Length == 2 && parts[0] == "AddIns")
                    {
                        restart |= InstallAddIn(it);
                    }
                    else if (parts.Length == 3 && parts[0] == "Devices")
                    {
                        string file = Path.Combine(GXCommon.ApplicationDataPath, "Quarinix", "Devices", parts[1], parts[2]);
                        if (Path.GetExtension(file) == ".gxt")
                        {
                            type = new GXDeviceType(Path.GetFileNameWithoutExtension(file), parts[1], file);
                            // The files of an installed type are kept unless the user overwrites them.
                            if (File.Exists(file) && MessageBox.Show(owner, GXDeviceEditor.Properties.Resources.OverwriteTxt,
                                GXDeviceEditor.Properties.Resources.OverwriteCaptionTxt, MessageBoxButtons.YesNo) != DialogResult.Yes)
                            {
                                continue;
                            }
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        it.ExtractToFile(file, true);
                        GXCommon.UpdateFileSecurity(file);
                    }
                }
            }
            return restart ? null : type;
        }

        /// <summary>
        /// Installs an add-in that is not loaded into the add-in folder, and a newer one of a
        /// loaded add-in into the cached folder. Returns true in the latter case.
        /// </summary>
        static bool InstallAddIn(ZipArchiveEntry entry)
        {
            string cached = Path.Combine(GXCommon.ProtocolAddInsPath, "cached");
            Directory.CreateDirectory(cached);
            string file = Path.Combine(cached, entry.Name);
            entry.ExtractToFile(file, true);
            Version version = AssemblyName.GetAssemblyName(file).Version;
            foreach (GXProtocolAddIn it in GXDeviceList.Protocols.Values)
            {
                if (Path.GetFileName(it.GetType().Assembly.Location) == entry.Name)
                {
                    if (it.GetType().Assembly.GetName().Version < version)
                    {
                        return true;
                    }
                    File.Delete(file);
                    return false;
                }
            }
            File.Copy(file, Path.Combine(GXCommon.ProtocolAddInsPath, entry.Name), true);
            File.Delete(file);
            return false;
        }
    }
}
