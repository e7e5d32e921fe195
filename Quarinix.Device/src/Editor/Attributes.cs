using System;

namespace Quarinix.Device.Editor
{
    public enum GXToolBoxCategory
    {
        GXContainers
    }

    public enum GXToolboxType
    {
        Control
    }

    /// <summary>
    /// Puts a control into the toolbox of the dialog designer: its name and its group are keys of
    /// the resources of the control's assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GXToolboxItemAttribute : Attribute
    {
        public enum Level
        {
            View
        }

        Type m_Type;
        string m_NameKey, m_GroupKey;

        /// <param name="kind">A number or a kind of item (GXToolBoxCategory, GXToolboxType, Level).</param>
        public GXToolboxItemAttribute(object kind, Type baseType, Type type, string nameKey, string groupKey, int count)
        {
            m_Type = type;
            m_NameKey = nameKey;
            m_GroupKey = groupKey;
        }

        public GXToolboxItemAttribute(object kind, Type baseType, Type type, string nameKey, string groupKey)
            : this(kind, baseType, type, nameKey, groupKey, 0)
        {
        }

        public Type Type
        {
            get
            {
                return m_Type;
            }
        }

        public string NameKey
        {
            get
            {
                return m_NameKey;
            }
        }

        public string GroupKey
        {
            get
            {
                return m_GroupKey;
            }
        }
    }

    /// <summary>
    /// Resource key of the name that the settings page shows for a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GXLocalizedNameAttribute : Attribute
    {
        string m_ResourceStr;

        public GXLocalizedNameAttribute(string resourceStr)
        {
            m_ResourceStr = resourceStr;
        }

        public string ResourceStr
        {
            get
            {
                return m_ResourceStr;
            }
        }
    }

    /// <summary>
    /// Resource key of the description that the settings page shows for a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GXLocalizedDescriptionAttribute : Attribute
    {
        string m_ResourceStr;

        public GXLocalizedDescriptionAttribute(string resourceStr)
        {
            m_ResourceStr = resourceStr;
        }

        public string ResourceStr
        {
            get
            {
                return m_ResourceStr;
            }
        }
    }

    /// <summary>
    /// Shows a property on the settings page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GXSettingItemAttribute : Attribute
    {
        public enum VisibleType
        {
            None,
            General,
            String
        }

        VisibleType m_Visible;

        public GXSettingItemAttribute(VisibleType visible, bool flag)
        {
            m_Visible = visible;
        }

        public VisibleType Visible
        {
            get
            {
                return m_Visible;
            }
        }

        /// <summary>
        /// The settings category of the property; properties are in the default one.
        /// </summary>
        public string Category
        {
            get
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Pages of the settings.
    /// </summary>
    public enum ViewTypes
    {
        General
    }

    /// <summary>
    /// A form that edits the settings of an object in place of a property grid.
    /// </summary>
    public interface IGXPropertyEditor
    {
        void SetSelectedObject(object target, System.ComponentModel.AttributeCollection attributes);

        void ApplyChanges(object target, System.ComponentModel.AttributeCollection attributes);
    }
}
