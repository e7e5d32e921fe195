using System;

namespace Quarinix.Device
{
    /// <summary>
    /// A media type by name, with the settings that a device type uses by default.
    /// </summary>
    [Serializable]
    public class GXMediaType
    {
        string m_Name, m_DefaultMediaSettings;

        public GXMediaType(string name, string defaultMediaSettings)
        {
            m_Name = name;
            m_DefaultMediaSettings = defaultMediaSettings;
        }

        /// <summary>
        /// Name of the media, as the media itself gives it (MediaTypeAsString).
        /// </summary>
        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// Settings of the media in the form of its SetSettings.
        /// </summary>
        public string DefaultMediaSettings
        {
            get
            {
                return m_DefaultMediaSettings;
            }
        }

        public override string ToString()
        {
            return m_Name;
        }
    }

    /// <summary>
    /// Media types.
    /// </summary>
    [Serializable]
    public class GXMediaTypeCollection : GXCollection<GXMediaType>
    {
        /// <summary>
        /// The media type of the name, or null.
        /// </summary>
        public GXMediaType this[string name]
        {
            get
            {
                return Find(name);
            }
        }
    }
}
