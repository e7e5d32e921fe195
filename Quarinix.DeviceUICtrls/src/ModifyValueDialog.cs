/*
 * Shows one property's value as text in a small fixed-size dialog. On OK the typed text is stored
 * back into the property and, if the caller said the device is connected, written to the device.
 * Cancel closes without changing anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Edits the value of a property. The new value is written to the device when it is
    /// connected.
    /// </summary>
    public class ModifyValueDialog : Form
    {
        GXProperty m_Property;
        bool m_DeviceConnected, m_UseUIValue;
        TextBox m_Value;

        /// <param name="useUIValue">Is the value edited as the user sees it.</param>
        public ModifyValueDialog(GXProperty prop, bool deviceConnected, bool useUIValue)
        {
            m_Property = prop;
            m_DeviceConnected = deviceConnected;
            m_UseUIValue = useUIValue;
            Label name = new Label();
            name.Text = prop.DisplayName;
            name.SetBounds(8, 12, 96, 20);
            m_Value = new TextBox();
            // The value is read with the same useUIValue flag that OnOK later passes to SetValue,
            // so the text is read and written in the same form.
            m_Value.Text = Convert.ToString(prop.GetValue(useUIValue));
            m_Value.SetBounds(104, 8, 176, 20);
            Button ok = new Button();
            ok.Text = Properties.Resources.OKTxt;
            ok.SetBounds(124, 40, 75, 23);
            // OK has no DialogResult of its own, so the modal dialog stays open until OnOK sets
            // one.
            ok.Click += new EventHandler(OnOK);
            Button cancel = new Button();
            cancel.Text = Properties.Resources.CancelTxt;
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(205, 40, 75, 23);
            Controls.AddRange(new Control[] { name, m_Value, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            Text = Properties.Resources.EditValueTxt;
            ClientSize = new Size(288, 72);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        void OnOK(object sender, EventArgs e)
        {
            try
            {
                m_Property.SetValue(m_Value.Text, m_UseUIValue, PropertyStates.None);
                if (m_DeviceConnected)
                {
                    m_Property.Write();
                }
                // Set only after SetValue and, when connected, Write both return without throwing.
                // Setting it closes the modal dialog.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // The dialog stays open so the text can be corrected. If Write threw after
                // SetValue succeeded, the value already set on the property is not undone here.
                GXCommon.ShowError(this, ex);
            }
        }
    }
}
