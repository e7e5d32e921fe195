using System;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// A tab page with a check box for each action that can be disabled. The checked actions are
    /// read from DisabledActions when the caller accepts them.
    /// </summary>
    internal class DisabledAction
    {
        TabPage m_Page;

        /// <param name="device">The device whose actions are edited, or null for a device list.</param>
        public DisabledAction(GXDevice device, DisabledActions actions)
        {
            m_Page = new TabPage(Properties.Resources.DisabledActionsTxt);
            int y = 16;
            foreach (DisabledActions it in Enum.GetValues(typeof(DisabledActions)))
            {
                if (it != DisabledActions.None)
                {
                    CheckBox cb = new CheckBox();
                    cb.Text = it.ToString();
                    cb.Tag = it;
                    cb.Checked = (actions & it) != 0;
                    cb.Location = new Point(16, y);
                    cb.Size = new Size(200, 20);
                    m_Page.Controls.Add(cb);
                    y += 24;
                }
            }
        }

        public TabPage DisabledActionsTB
        {
            get
            {
                return m_Page;
            }
        }

        public DisabledActions DisabledActions
        {
            get
            {
                DisabledActions actions = DisabledActions.None;
                foreach (CheckBox it in m_Page.Controls)
                {
                    if (it.Checked)
                    {
                        actions |= (DisabledActions)it.Tag;
                    }
                }
                return actions;
            }
        }
    }
}
