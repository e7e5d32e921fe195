using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Quarinix.Device;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Designer DeserializationBinder.
    /// </summary>
    internal sealed class VersionDeserializationBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves a serialized type name first in the current context, then in an assembly
        /// already loaded into the AppDomain whose simple name matches the first comma-separated
        /// part of assemblyName, and only then by loading assemblyName.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type typeToDeserialize = Type.GetType(typeName);
            if (typeToDeserialize == null)
            {
                string[] parts = assemblyName.Split(',');
                Assembly ass = null;
                foreach (Assembly it in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (it.GetName().Name.Equals(parts[0]))
                    {
                        ass = it;
                        break;
                    }
                }
                if (ass == null)
                {
                    ass = Assembly.Load(assemblyName);
                }
                if (ass != null)
                {
                    typeToDeserialize = ass.GetType(typeName);
                }
            }

            // The type found is returned as it is: a lookup by its qualified name finds nothing
            // when its assembly was loaded from a path or by the designer. Only the types that a
            // design holds are made, as making any other type that a file names can run code.
            if (typeToDeserialize != null && !IsDesignType(typeToDeserialize))
            {
                throw new SerializationException("Type " + typeName + " is not a part of a design.");
            }
            return typeToDeserialize;
        }

        /// <summary>
        /// A design holds its own types, the collections that keep them, and the drawing types,
        /// enums and structures of the controls' properties.
        /// </summary>
        static bool IsDesignType(Type type)
        {
            return !typeof(Delegate).IsAssignableFrom(type) &&
                (type.IsEnum || type.IsPrimitive || type == typeof(System.Collections.ArrayList) ||
                type == typeof(System.Collections.Hashtable) || type.Namespace == "System.Drawing" ||
                type.FullName.StartsWith("Quarinix.") || (type.Assembly == typeof(Control).Assembly &&
                (type.IsValueType || type == typeof(ImageListStreamer))));
        }
    }

    /// <summary>
    /// Implements an use interface data picker for a device UI row interface.
    /// </summary>
    internal class UIDeviceTypeEditor : UITypeEditor
    {
        /// <summary>
        /// The editor service and list are kept in fields so that OnSelectedValueChanged can close
        /// the drop-down the list lives in.
        /// </summary>
        IWindowsFormsEditorService m_EdSvc = null;
        System.Windows.Forms.ListBox m_List = null;

        /// <summary>
        /// Edit value styles.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Edit dtat picker.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context instance or a service provider there is no host to query, so the
            // base editor behaviour is used.
            if ((context == null) || (context.Instance == null) || (provider == null))
            {
                return base.EditValue(context, provider, value);
            }
            // The current device comes from the designer host's services; context.Container must
            // be a DesignerHost or the cast throws.
            GXDevice device = (GXDevice)((DesignerHost)context.Container).GetService(typeof(GXDevice));
            if ((m_EdSvc = ((IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService)))) == null)
            {
                return value;
            }

            m_List = new System.Windows.Forms.ListBox();
            m_List.BorderStyle = BorderStyle.None;
            if (device != null)
            {
                // The list only ever offers the device type of the host's device, so it holds at
                // most one entry.
                m_List.Items.Add(device.DeviceType);
            }
            if (value != null)
            {
                // IndexOf returns -1 when the current value's type is not listed, which leaves
                // nothing selected.
                m_List.SelectedIndex = m_List.Items.IndexOf(((GXDevice)value).DeviceType);
            }
            m_List.SelectedValueChanged += new EventHandler(OnSelectedValueChanged);
            // DropDownControl blocks until the drop-down closes, so the selection is read only
            // after the user picks or dismisses.
            m_EdSvc.DropDownControl(m_List);
            object selected = m_List.SelectedItem;
            m_List.Dispose();
            // Nothing selected keeps the value; a selection returns the host's device.
            if (selected == null)
            {
                return value;
            }
            else
            {
                if (device != null)
                {
                    return device;
                }
            }
            return value;
        }

        /// <summary>
        /// Value ichanged.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectedValueChanged(object sender, EventArgs e)
        {
            // Picking an item closes the drop-down at once so that EditValue can return.
            if (m_EdSvc != null)
            {
                m_EdSvc.CloseDropDown();
            }
        }
    }
}
