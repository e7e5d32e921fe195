using System;

namespace Quarinix.Device
{
    /// <summary>
    /// A device type: a device template of a protocol.
    /// </summary>
    public class GXDeviceType
    {
        string m_Name, m_Protocol, m_Path;

        public GXDeviceType(string name, string protocol, string path)
        {
            m_Name = name;
            m_Protocol = protocol;
            m_Path = path;
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public string Protocol
        {
            get
            {
                return m_Protocol;
            }
        }

        /// <summary>
        /// Path of the template file.
        /// </summary>
        public string Path
        {
            get
            {
                return m_Path;
            }
        }

        public override string ToString()
        {
            return m_Name;
        }
    }
}
