using System.Collections;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace Quarinix.Device.Editor
{
    /// <summary>
    /// What the user of the designer sees of the properties of the controls.
    /// </summary>
    public enum UserLevelType
    {
        Normal,
        Custom,
        Experienced
    }

    /// <summary>
    /// Designer of the controls of designed dialogs. A normal user is not shown the properties
    /// that the framework marks as advanced; the hidden ones (Bounds, that the designer sizes the
    /// controls with) stay, and while a design is saved every property is seen.
    /// </summary>
    public class GXDesigner : ControlDesigner
    {
        static UserLevelType m_Visibility = UserLevelType.Normal;
        static bool m_Serializing;

        public static UserLevelType Visibility
        {
            get
            {
                return m_Visibility;
            }
            set
            {
                m_Visibility = value;
            }
        }

        /// <summary>
        /// True while a design is saved.
        /// </summary>
        public static bool Serializing
        {
            get
            {
                return m_Serializing;
            }
            set
            {
                m_Serializing = value;
            }
        }

        /// <summary>
        /// Removes the properties that the user level does not show.
        /// </summary>
        public static void RemoveDesignTimeProperties(IDictionary properties)
        {
            if (m_Serializing || m_Visibility != UserLevelType.Normal)
            {
                return;
            }
            ArrayList names = new ArrayList();
            foreach (DictionaryEntry it in properties)
            {
                PropertyDescriptor p = it.Value as PropertyDescriptor;
                EditorBrowsableAttribute att = p == null ? null : (EditorBrowsableAttribute)p.Attributes[typeof(EditorBrowsableAttribute)];
                if (att != null && att.State == EditorBrowsableState.Advanced && p.IsBrowsable)
                {
                    names.Add(it.Key);
                }
            }
            foreach (object it in names)
            {
                properties.Remove(it);
            }
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            RemoveDesignTimeProperties(properties);
            base.PreFilterProperties(properties);
        }
    }
}
