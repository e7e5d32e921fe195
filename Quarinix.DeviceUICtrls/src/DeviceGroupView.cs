/*
 * Picks a device group through a text box and a drop-down tree. The button opens a drop-down that
 * holds a GXDevicesTreeView just below the control, and the Show and check box properties pass
 * straight to that tree. When the user picks a group node, SelectedObject is set, which keeps the
 * text, the tree and the field in step, and the drop-down closes. UpdateTree must be called with a
 * device list before the tree has anything to pick from.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Picks a device group: the name of the selected group and a button that drops down a device
    /// tree, which shows the items as its Show options tell.
    /// </summary>
    public class DeviceGroupView : UserControl
    {
        TextBox m_Text;
        Button m_Button;
        GXDevicesTreeView m_Tree;
        ToolStripDropDown m_DropDown;
        object m_SelectedObject;

        public DeviceGroupView()
        {
            // The tree is made once and reused each time the drop-down opens, so its expanded
            // nodes and options stay between openings.
            m_Tree = new GXDevicesTreeView();
            m_Tree.AfterSelect += new TreeViewEventHandler(OnTreeSelect);
            ToolStripControlHost host = new ToolStripControlHost(m_Tree);
            // With AutoSize off, the host keeps the fixed 224 by 200 size instead of sizing to the
            // tree.
            host.AutoSize = false;
            host.Size = new Size(224, 200);
            m_DropDown = new ToolStripDropDown();
            m_DropDown.Items.Add(host);
            m_Button = new Button();
            m_Button.Text = "...";
            m_Button.Dock = DockStyle.Right;
            m_Button.Width = 24;
            m_Button.Click += new EventHandler(OnDropDown);
            m_Text = new TextBox();
            m_Text.Dock = DockStyle.Fill;
            // The text box is added before the button because docking lays out the later-added
            // control first: the button takes 24 pixels on the right and the Fill text box gets
            // the rest.
            Controls.Add(m_Text);
            Controls.Add(m_Button);
            // The width matches the 224 pixel width of the drop-down, so the tree opens as wide as
            // the control.
            Size = new Size(224, 20);
        }

        public bool CheckBoxes
        {
            get
            {
                return m_Tree.CheckBoxes;
            }
            set
            {
                m_Tree.CheckBoxes = value;
            }
        }

        public bool ShowContextMenu
        {
            get
            {
                return m_Tree.ShowContextMenu;
            }
            set
            {
                m_Tree.ShowContextMenu = value;
            }
        }

        public bool ShowDeviceGroups
        {
            get
            {
                return m_Tree.ShowDeviceGroups;
            }
            set
            {
                m_Tree.ShowDeviceGroups = value;
            }
        }

        public bool ShowDeviceList
        {
            get
            {
                return m_Tree.ShowDeviceList;
            }
            set
            {
                m_Tree.ShowDeviceList = value;
            }
        }

        public bool ShowDevices
        {
            get
            {
                return m_Tree.ShowDevices;
            }
            set
            {
                m_Tree.ShowDevices = value;
            }
        }

        public bool ShowNotifies
        {
            get
            {
                return m_Tree.ShowNotifies;
            }
            set
            {
                m_Tree.ShowNotifies = value;
            }
        }

        public bool ShowProperties
        {
            get
            {
                return m_Tree.ShowProperties;
            }
            set
            {
                m_Tree.ShowProperties = value;
            }
        }

        /// <summary>
        /// Typing in the text box does not change SelectedObject; only the setter and a pick in the
        /// tree do.
        /// </summary>
        public bool TextReadOnly
        {
            get
            {
                return m_Text.ReadOnly;
            }
            set
            {
                m_Text.ReadOnly = value;
            }
        }

        /// <summary>
        /// Shows the groups of the device list in the drop down tree.
        /// </summary>
        public void UpdateTree(GXDeviceList list)
        {
            m_Tree.ShowDeviceListItems(list);
        }

        /// <summary>
        /// The selected device group, or null.
        /// </summary>
        public object SelectedObject
        {
            get
            {
                return m_SelectedObject;
            }
            set
            {
                m_SelectedObject = value;
                // A null selection shows an empty text box instead of throwing on ToString.
                m_Text.Text = value == null ? string.Empty : value.ToString();
                m_Tree.SelectedObject = value;
            }
        }

        void OnDropDown(object sender, EventArgs e)
        {
            // The point (0, Height) is in this control's coordinates, so the drop-down opens right
            // under its bottom edge.
            m_DropDown.Show(this, 0, Height);
        }

        /// <summary>
        /// A group that the user selects in the tree becomes the selected object.
        /// </summary>
        void OnTreeSelect(object sender, TreeViewEventArgs e)
        {
            // Selections made in code, such as the one from the SelectedObject setter, come with
            // TreeViewAction.Unknown and are skipped, so setting the tree's selection does not
            // loop back here; picking a node that is not a GXDeviceGroup leaves the drop-down
            // open.
            if (e.Action != TreeViewAction.Unknown && e.Node.Tag is GXDeviceGroup)
            {
                SelectedObject = e.Node.Tag;
                m_DropDown.Close();
            }
        }
    }
}
