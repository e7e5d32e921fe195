using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Quarinix.Device;

namespace Quarinix.DeviceUICtrls
{
    public delegate void ShowPopUp(object sender, Point pt);
    public delegate void ItemsSelected(object[] sender);
    public delegate void ItemContentChange(object sender);
    public delegate void ItemAdded(object sender);
    public delegate void ItemRemoved(object sender);
    public delegate void RefreshItems(ICollection items);

    /// <summary>
    /// Shows the messages and dialogs of the designers over the design panel.
    /// </summary>
    public class UIService : IUIService
    {
        GXDesignPanel m_Panel;
        Hashtable m_Styles = new Hashtable();

        public UIService(GXDesignPanel panel)
        {
            m_Panel = panel;
            m_Styles["DialogFont"] = Control.DefaultFont;
            m_Styles["HighlightColor"] = SystemColors.Highlight;
        }

        public IDictionary Styles
        {
            get
            {
                return m_Styles;
            }
        }

        public bool CanShowComponentEditor(object component)
        {
            return false;
        }

        public IWin32Window GetDialogOwnerWindow()
        {
            return m_Panel.FindForm();
        }

        public void SetUIDirty()
        {
        }

        public bool ShowComponentEditor(object component, IWin32Window parent)
        {
            return false;
        }

        public DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog(GetDialogOwnerWindow());
        }

        public void ShowError(string message)
        {
            MessageBox.Show(GetDialogOwnerWindow(), message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowError(Exception ex)
        {
            GXCommon.ShowError(GetDialogOwnerWindow(), ex);
        }

        public void ShowError(Exception ex, string message)
        {
            ShowError(message);
        }

        public void ShowMessage(string message)
        {
            ShowMessage(message, Application.ProductName);
        }

        public void ShowMessage(string message, string caption)
        {
            MessageBox.Show(GetDialogOwnerWindow(), message, caption);
        }

        public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(GetDialogOwnerWindow(), message, caption, buttons);
        }

        public bool ShowToolWindow(Guid toolWindow)
        {
            return false;
        }
    }

    /// <summary>
    /// Data sources of the designed dialogs; one is shared by all the containers of a panel.
    /// </summary>
    public class GXDataSourceService
    {
    }

    /// <summary>
    /// Finds the dialogs of a design, which the host of its main container lists.
    /// </summary>
    public class GXDialogService
    {
        ServiceContainer m_Main;

        public GXDialogService(ServiceContainer mainContainer)
        {
            m_Main = mainContainer;
        }

        public ArrayList GetDialogs()
        {
            ArrayList list = new ArrayList();
            foreach (IComponent it in ((IDesignerHost)m_Main.GetService(typeof(IDesignerHost))).Container.Components)
            {
                if (it is Form)
                {
                    list.Add(it);
                }
            }
            return list;
        }

        public Form FindDialog(string name)
        {
            foreach (Form it in GetDialogs())
            {
                if (it.Name == name)
                {
                    return it;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Tab control of a designed dialog; a paste into it goes into the control itself.
    /// </summary>
    [ToolboxItem(false)]
    public class GXTabControl : TabControl
    {
    }

    /// <summary>
    /// Tab page of a designed dialog; a paste into it goes into the page itself.
    /// </summary>
    [ToolboxItem(false)]
    public class GXTabPage : TabPage
    {
    }
}
