using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quarinix.Communication.Internal;

namespace Quarinix.Communication
{
    /// <summary>
    /// The connection of a device: the media it uses. Media are the loaded classes that
    /// implement IGXMedia2, found by their media type name.
    /// </summary>
    [Serializable]
    public class GXClient
    {
        [NonSerialized]
        IGXMedia2 m_Media;
        string m_MediaType, m_MediaSettings;

        /// <summary>
        /// The media of the device, or null before one is assigned.
        /// </summary>
        public object Media
        {
            get
            {
                return m_Media;
            }
        }

        /// <summary>
        /// Names of the media types that can be selected.
        /// </summary>
        public static string[] GetAvailableMedias()
        {
            List<string> names = new List<string>();
            foreach (Type it in GetMediaClasses())
            {
                names.Add(((IGXMedia2)Activator.CreateInstance(it)).MediaTypeAsString);
            }
            return names.ToArray();
        }

        static IEnumerable<Type> GetMediaClasses()
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException)
                {
                    continue;
                }
                foreach (Type it in types)
                {
                    if (it.IsClass && !it.IsAbstract && it.IsPublic && typeof(IGXMedia2).IsAssignableFrom(it) &&
                        it.GetConstructor(Type.EmptyTypes) != null)
                    {
                        yield return it;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new media of the type.
        /// </summary>
        public object SelectMedia(string mediaType)
        {
            foreach (Type it in GetMediaClasses())
            {
                IGXMedia2 media = (IGXMedia2)Activator.CreateInstance(it);
                if (media.MediaTypeAsString == mediaType)
                {
                    return media;
                }
            }
            throw new Exception("Unknown media type: " + mediaType);
        }

        /// <summary>
        /// Makes the media the media of the device. The previous one is closed.
        /// </summary>
        public void AssignMedia(IGXMedia2 media)
        {
            if (m_Media != null && m_Media != media && m_Media.IsOpen)
            {
                m_Media.Close();
            }
            m_Media = media;
        }

        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            m_MediaType = m_Media == null ? null : m_Media.MediaTypeAsString;
            m_MediaSettings = m_Media == null ? null : m_Media.GetSettings();
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            if (m_MediaType != null)
            {
                m_Media = (IGXMedia2)SelectMedia(m_MediaType);
                m_Media.SetSettings(m_MediaSettings);
            }
        }
    }
}
