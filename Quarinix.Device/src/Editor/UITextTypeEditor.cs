/*
 * Lets the designer pick the target of a GXDataIOSource from a drop-down list. The list holds the
 * designed device and its properties, or the device list. EditValue fills a ListBox from the
 * services of the component's site and shows it through the editor service. It then returns a new
 * data source that keeps the old Action and UseUIValue but points at the picked item.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Quarinix.Device.Editor
{
    /// <summary>
    /// Chooses the target of a data source from the device (or device list) that is designed.
    /// </summary>
    public class UITextTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown makes the property grid show an arrow button, which calls EditValue.
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            GXDataIOSource source = value as GXDataIOSource;
            IComponent comp = context == null ? null : context.Instance as IComponent;
            IWindowsFormsEditorService svc = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // Without a data source, a sited component or the drop-down service there is nothing
            // to fill or show, so the value comes back unchanged.
            if (source == null || comp == null || comp.Site == null || svc == null)
            {
                return value;
            }
            ListBox list = new ListBox();
            list.BorderStyle = BorderStyle.None;
            // The empty string is the "no target" entry; it maps back to null when the copy is
            // made.
            list.Items.Add(string.Empty);
            GXDevice device = (GXDevice)comp.Site.GetService(typeof(GXDevice));
            if (device != null)
            {
                list.Items.Add(device);
                foreach (GXProperty it in device.GetProperties())
                {
                    list.Items.Add(it);
                }
            }
            else if (comp.Site.GetService(typeof(GXDeviceList)) != null)
            {
                // The device list is offered only when the site gives no device, as the single
                // entry after the empty one.
                list.Items.Add(comp.Site.GetService(typeof(GXDeviceList)));
            }
            list.SelectedItem = source.Target == null ? string.Empty : source.Target;
            // Clicking an item ends the edit. DropDownControl blocks until the drop-down closes,
            // so SelectedItem is read after the user has chosen.
            list.Click += delegate(object sender, EventArgs e)
            {
                svc.CloseDropDown();
            };
            svc.DropDownControl(list);
            // A new data source, so that the designer sees the change.
            GXDataIOSource copy = new GXDataIOSource(source.Parent);
            copy.Action = source.Action;
            copy.UseUIValue = source.UseUIValue;
            // Both the empty entry and no selection at all (SelectedItem null) give a null target.
            copy.Target = list.SelectedItem is string ? null : list.SelectedItem;
            return copy;
        }
    }
}
