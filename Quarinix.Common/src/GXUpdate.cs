using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;

namespace Quarinix.Common
{
    /// <summary>
    /// An update that the update source offers: an application or a protocol add-in of a
    /// version. The update source is a folder or a URL on this machine, given by the setting
    /// UpdateSource; it lists its updates in updates.txt, a line "kind;name;version;file" an
    /// update, kind being Application or AddIn and file relative to the source.
    /// </summary>
    public class GXUpdate
    {
        string m_Kind, m_Name;
        Version m_Version;
        Uri m_File;

        GXUpdate(string kind, string name, Version version, Uri file)
        {
            m_Kind = kind;
            m_Name = name;
            m_Version = version;
            m_File = file;
        }

        public string Kind
        {
            get
            {
                return m_Kind;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public Version Version
        {
            get
            {
                return m_Version;
            }
        }

        /// <summary>
        /// The file of the update.
        /// </summary>
        public Uri File
        {
            get
            {
                return m_File;
            }
        }

        /// <summary>
        /// Copies the file of the update to the path.
        /// </summary>
        public void Download(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(m_File, path);
            }
        }

        /// <summary>
        /// The updates of the update source; none when no source is set.
        /// </summary>
        public static GXUpdate[] GetUpdates()
        {
            List<GXUpdate> list = new List<GXUpdate>();
            string source = ConfigurationManager.AppSettings["UpdateSource"];
            if (string.IsNullOrEmpty(source))
            {
                return list.ToArray();
            }
            // A relative folder is relative to the configuration file that names it. A program
            // started by a path with backslashes gets them in the path of its file.
            Uri root;
            if (!Uri.TryCreate(source, UriKind.Absolute, out root))
            {
                string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile.Replace('\\', Path.DirectorySeparatorChar);
                root = new Uri(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(config), source)));
            }
            root = new Uri(root.AbsoluteUri.TrimEnd('/') + "/");
            using (WebClient client = new WebClient())
            {
                foreach (string line in client.DownloadString(new Uri(root, "updates.txt")).Split('\n'))
                {
                    string[] parts = line.Trim().Split(';');
                    if (parts.Length == 4)
                    {
                        list.Add(new GXUpdate(parts[0], parts[1], new Version(parts[2]), new Uri(root, parts[3])));
                    }
                }
            }
            return list.ToArray();
        }
    }
}
