using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// The commands of a designed dialog. A command added again for the same id is ignored, so
    /// that the panel's own Cut, Copy and Paste stay. The order and lock commands, which the
    /// designers of this platform do not have, are its own.
    /// </summary>
    public class MenuCommandService : IMenuCommandService, IMessageFilter
    {
        GXDesignPanel m_Panel;
        Hashtable m_Commands = new Hashtable();
        DesignerVerbCollection m_Verbs = new DesignerVerbCollection();

        public MenuCommandService(GXDesignPanel panel)
        {
            m_Panel = panel;
            AddCommand(new MenuCommand(new EventHandler(OnOrder), StandardCommands.BringToFront));
            AddCommand(new MenuCommand(new EventHandler(OnOrder), StandardCommands.SendToBack));
            AddCommand(new MenuCommand(new EventHandler(OnOrder), StandardCommands.BringForward));
            AddCommand(new MenuCommand(new EventHandler(OnOrder), StandardCommands.SendBackward));
            AddCommand(new MenuCommand(new EventHandler(OnSizeToGrid), StandardCommands.SizeToGrid));
            AddCommand(new MenuCommand(new EventHandler(OnLockControls), StandardCommands.LockControls));
            Application.AddMessageFilter(this);
        }

        /// <summary>
        /// The designers of this platform show no menu on a right click: a right click on the
        /// designed dialog of this service shows it.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            const int WM_RBUTTONUP = 0x205;
            Control target = m.Msg == WM_RBUTTONUP ? Control.FromHandle(m.HWnd) : null;
            Form form = m_Panel.SelectedDlg;
            if (target != null && form != null && (target == form || form.Contains(target)) &&
                m_Panel.GetSelectedContainer().GetService(typeof(IMenuCommandService)) == this)
            {
                ShowContextMenu(System.Windows.Forms.Design.MenuCommands.SelectionMenu, Control.MousePosition.X, Control.MousePosition.Y);
            }
            return false;
        }

        public DesignerVerbCollection Verbs
        {
            get
            {
                return m_Verbs;
            }
        }

        public void AddCommand(MenuCommand command)
        {
            if (!m_Commands.ContainsKey(command.CommandID))
            {
                m_Commands.Add(command.CommandID, command);
            }
        }

        public void RemoveCommand(MenuCommand command)
        {
            if (m_Commands[command.CommandID] == command)
            {
                m_Commands.Remove(command.CommandID);
            }
        }

        public void AddVerb(DesignerVerb verb)
        {
            m_Verbs.Add(verb);
        }

        public void RemoveVerb(DesignerVerb verb)
        {
            m_Verbs.Remove(verb);
        }

        public MenuCommand FindCommand(CommandID commandID)
        {
            return (MenuCommand)m_Commands[commandID];
        }

        public bool GlobalInvoke(CommandID commandID)
        {
            MenuCommand command = FindCommand(commandID);
            if (command == null)
            {
                return false;
            }
            command.Invoke();
            return true;
        }

        /// <summary>
        /// Shows the designer's pop-up menu at the screen point.
        /// </summary>
        public void ShowContextMenu(CommandID menuID, int x, int y)
        {
            m_Panel.ShowPopUpMnu(m_Panel.PointToClient(new Point(x, y)));
        }

        DesignerHost Host
        {
            get
            {
                ServiceContainer container = m_Panel.GetSelectedContainer();
                return container == null ? null : (DesignerHost)container.GetService(typeof(IDesignerHost));
            }
        }

        /// <summary>
        /// The selected controls of the dialog, the dialog itself left out.
        /// </summary>
        ArrayList GetSelectedControls()
        {
            ArrayList list = new ArrayList();
            DesignerHost host = Host;
            if (host != null)
            {
                foreach (object it in ((ISelectionService)host.GetService(typeof(ISelectionService))).GetSelectedComponents())
                {
                    if (it is Control && it != host.RootComponent)
                    {
                        list.Add(it);
                    }
                }
            }
            return list;
        }

        void OnOrder(object sender, EventArgs e)
        {
            CommandID id = ((MenuCommand)sender).CommandID;
            foreach (Control it in GetSelectedControls())
            {
                if (id.Equals(StandardCommands.BringToFront))
                {
                    it.BringToFront();
                }
                else if (id.Equals(StandardCommands.SendToBack))
                {
                    it.SendToBack();
                }
                else if (it.Parent != null)
                {
                    // The first control of the parent is drawn on top of the others.
                    int index = it.Parent.Controls.GetChildIndex(it) + (id.Equals(StandardCommands.BringForward) ? -1 : 1);
                    it.Parent.Controls.SetChildIndex(it, Math.Max(0, Math.Min(index, it.Parent.Controls.Count - 1)));
                }
                Host.OnComponentChanged(it, null, null, null);
            }
        }

        /// <summary>
        /// Moves the selected controls and sizes them to the 8 pixel grid of the designer.
        /// </summary>
        void OnSizeToGrid(object sender, EventArgs e)
        {
            const int grid = 8;
            foreach (Control it in GetSelectedControls())
            {
                it.Bounds = new Rectangle((it.Left + grid / 2) / grid * grid, (it.Top + grid / 2) / grid * grid,
                    Math.Max(grid, (it.Width + grid / 2) / grid * grid), Math.Max(grid, (it.Height + grid / 2) / grid * grid));
                Host.OnComponentChanged(it, null, null, null);
            }
        }

        /// <summary>
        /// Locks the controls of the dialog so that they cannot be moved or sized, or frees them.
        /// </summary>
        void OnLockControls(object sender, EventArgs e)
        {
            MenuCommand command = (MenuCommand)sender;
            command.Checked = !command.Checked;
            DesignerHost host = Host;
            if (host == null)
            {
                return;
            }
            foreach (IComponent it in host.Components)
            {
                PropertyDescriptor locked = TypeDescriptor.GetProperties(it)["Locked"];
                if (locked != null && locked.PropertyType == typeof(bool))
                {
                    locked.SetValue(it, command.Checked);
                }
            }
        }
    }
}
