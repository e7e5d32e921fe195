using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Quarinix.Device;
using Quarinix.Device.Editor;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// What a GXButton does when it is pushed, and with what. A dialog target is kept by its
    /// name and a device item by its number in the device, so that both are found again after a
    /// load or a paste.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GXButtonCommand
    {
        public enum GXAction
        {
            ShowDialog,
            Read,
            Write,
            CloseDialog
        }

        GXAction m_Action;
        string m_DialogName;
        GXDataIOSource m_Item;
        [NonSerialized]
        object m_Target;
        [NonSerialized]
        GXButton m_Parent;
        [NonSerialized]
        bool m_Loading;

        public override string ToString()
        {
            return m_Action.ToString();
        }

        public GXAction Action
        {
            get
            {
                return m_Action;
            }
            set
            {
                m_Action = value;
            }
        }

        /// <summary>
        /// The dialog that ShowDialog shows, or the item that Read and Write transfer.
        /// </summary>
        [TypeConverter(typeof(TargetConverter))]
        public object Target
        {
            get
            {
                return m_Target;
            }
            set
            {
                // The property grid of this platform sets the name that is picked from the
                // drop-down list. It compares the item it reads back with the name and raises no
                // PropertyValueChanged, so the change is reported to the designer here.
                if (value is string)
                {
                    value = TargetConverter.Find(this, (string)value);
                }
                GXSite site = new GXSite(this, "Target", m_Parent);
                site.IsChange(m_Target, value);
                m_Target = value;
                m_DialogName = null;
                m_Item = null;
                if (value is Form)
                {
                    m_DialogName = ((Form)value).Name;
                }
                else if (value != null)
                {
                    m_Item = new GXDataIOSource(null);
                    m_Item.Target = value;
                }
                if (site.Changed)
                {
                    site.NotifyChange();
                }
            }
        }

        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            if (m_Target is Form)
            {
                m_DialogName = ((Form)m_Target).Name;
            }
        }

        [Browsable(false)]
        public bool Loading
        {
            set
            {
                m_Loading = value;
            }
        }

        [Browsable(false)]
        public GXButton Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }

        /// <summary>
        /// Finds the target again: the dialog of the design with the stored name, or the item
        /// with the stored number in the given device.
        /// </summary>
        public void UpdateCommand(object target)
        {
            if (m_Loading)
            {
                return;
            }
            if (m_DialogName != null)
            {
                GXDialogService dialogs = m_Parent == null || m_Parent.Site == null ? null :
                    (GXDialogService)m_Parent.Site.GetService(typeof(GXDialogService));
                if (dialogs != null)
                {
                    m_Target = dialogs.FindDialog(m_DialogName);
                }
            }
            else if (m_Item != null)
            {
                m_Item.UpdateDataIOSource(target);
                m_Target = m_Item.Target;
            }
        }

        /// <summary>
        /// Offers the dialogs of the design for ShowDialog and the items of the device for
        /// Read and Write.
        /// </summary>
        class TargetConverter : TypeConverter
        {
            static ArrayList GetTargets(GXButtonCommand cmd)
            {
                ArrayList list = new ArrayList();
                if (cmd == null || cmd.m_Parent == null || cmd.m_Parent.Site == null)
                {
                    return list;
                }
                ISite site = cmd.m_Parent.Site;
                if (cmd.m_Action == GXAction.ShowDialog)
                {
                    GXDialogService dialogs = (GXDialogService)site.GetService(typeof(GXDialogService));
                    if (dialogs != null)
                    {
                        list.AddRange(dialogs.GetDialogs());
                    }
                }
                else if (site.GetService(typeof(GXDevice)) != null)
                {
                    GXDevice device = (GXDevice)site.GetService(typeof(GXDevice));
                    list.Add(device);
                    foreach (GXCategory cat in device.Categories)
                    {
                        list.Add(cat);
                        list.AddRange(cat.Properties);
                    }
                    foreach (GXTable table in device.Tables)
                    {
                        list.Add(table);
                        list.AddRange(table.Columns);
                    }
                }
                return list;
            }

            /// <summary>
            /// The target of the command with the name.
            /// </summary>
            internal static object Find(GXButtonCommand cmd, string name)
            {
                foreach (object it in GetTargets(cmd))
                {
                    if (GetName(it) == name)
                    {
                        return it;
                    }
                }
                return null;
            }

            static string GetName(object value)
            {
                if (value == null)
                {
                    return string.Empty;
                }
                return value is Form ? ((Form)value).Name : value.ToString();
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }

            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(GetTargets(context == null ? null : context.Instance as GXButtonCommand));
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
            }

            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (value is string)
                {
                    return Find(context == null ? null : context.Instance as GXButtonCommand, (string)value);
                }
                return base.ConvertFrom(context, culture, value);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return GetName(value);
                }
                return base.ConvertTo(context, culture, value, destinationType);
            }
        }
    }
}
