using System;
using System.Windows.Forms;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Combo box whose items are the values of an enumeration.
    /// </summary>
    public class GXEnumComboBox : ComboBox
    {
        /// <summary>
        /// Shows the values of the enumeration type; the selected item is the value itself.
        /// </summary>
        public void ShowEnum(Type enumType)
        {
            Items.Clear();
            foreach (object it in Enum.GetValues(enumType))
            {
                Items.Add(it);
            }
        }
    }
}
