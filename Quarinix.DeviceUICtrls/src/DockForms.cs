/*
 * Defines three dock panes for a WeifenLuo DockPanel: one holds the design panel, one holds the
 * toolbox, and one lists validation tasks. Each pane sets HideOnClose, so closing it only hides it
 * and keeps the same instance. TaskList keeps its rows in step with a GXTaskCollection by
 * subscribing to its OnChanged event and rebuilding every row. A double click on a row sends the
 * task's component and property to the property window set in PropertyWnd.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Quarinix.Device;
using WeifenLuo.WinFormsUI.Docking;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Document pane that holds the design panel.
    /// </summary>
    public class GXDesignForm : DockContent
    {
        /// <summary>
        /// The panel is made together with the form and lives as long as the form does; DesignPanel
        /// gives out this same instance.
        /// </summary>
        GXDesignPanel m_DesignPanel = new GXDesignPanel();

        public GXDesignForm()
        {
            m_DesignPanel.Dock = DockStyle.Fill;
            Controls.Add(m_DesignPanel);
            // Hiding instead of disposing lets the pane and its contents be shown again as they
            // were.
            HideOnClose = true;
            Name = "GXDesignForm";
            Text = "Design";
        }

        public GXDesignPanel DesignPanel
        {
            get
            {
                return m_DesignPanel;
            }
        }
    }

    /// <summary>
    /// Pane of the toolbox of the designer.
    /// </summary>
    public class GXToolboxForm : DockContent
    {
        /// <summary>
        /// The toolbox is a public field so the host can fill it with its tools.
        /// </summary>
        public Silver.UI.ToolBox gxToolsBox1 = new Silver.UI.ToolBox();

        public GXToolboxForm()
        {
            gxToolsBox1.Dock = DockStyle.Fill;
            Controls.Add(gxToolsBox1);
            HideOnClose = true;
            Name = "GXToolboxForm";
            Text = "Toolbox";
        }
    }

    /// <summary>
    /// Pane that lists the tasks found by the validation. A double click shows the property of
    /// the task in the property window.
    /// </summary>
    public class TaskList : DockContent
    {
        ListView m_List = new ListView();
        GXTaskCollection m_Tasks;

        public TaskList()
        {
            m_List.Dock = DockStyle.Fill;
            m_List.View = View.Details;
            m_List.FullRowSelect = true;
            m_List.HideSelection = false;
            // The three columns get empty headers here and their texts from UpdateResources;
            // OnTasksChanged fills them in this order: description, component, property.
            m_List.Columns.Add(string.Empty, 300);
            m_List.Columns.Add(string.Empty, 120);
            m_List.Columns.Add(string.Empty, 120);
            m_List.DoubleClick += new EventHandler(OnDoubleClick);
            Controls.Add(m_List);
            HideOnClose = true;
            Name = "TaskList";
            Text = "Task List";
            // This must come after the columns are added, because UpdateResources sets Columns[0]
            // to Columns[2] by index.
            UpdateResources();
        }

        /// <summary>
        /// The property window that shows the property of a task.
        /// </summary>
        public GXPropertyWnd PropertyWnd
        {
            // This may be left null, in which case a double click does nothing.
            get;
            set;
        }

        /// <summary>
        /// The tasks shown; the list follows their changes.
        /// </summary>
        public GXTaskCollection Tasks
        {
            get
            {
                return m_Tasks;
            }
            set
            {
                // The handler is removed from the old collection first, so its changes no longer
                // rebuild this list.
                if (m_Tasks != null)
                {
                    m_Tasks.OnChanged -= new EventHandler(OnTasksChanged);
                }
                m_Tasks = value;
                if (m_Tasks != null)
                {
                    m_Tasks.OnChanged += new EventHandler(OnTasksChanged);
                }
                // The list is filled at once for the new collection; a null collection just clears
                // it.
                OnTasksChanged(null, null);
            }
        }

        /// <summary>
        /// The signature matches EventHandler, so this can be hooked to a language change event to
        /// reload the column headers.
        /// </summary>
        public void UpdateLanguage(object sender, EventArgs e)
        {
            UpdateResources();
        }

        void UpdateResources()
        {
            m_List.Columns[0].Text = Quarinix.DeviceUICtrls.Properties.Resources.DescriptionTxt;
            m_List.Columns[1].Text = Quarinix.DeviceUICtrls.Properties.Resources.ComponentTxt;
            m_List.Columns[2].Text = Quarinix.DeviceUICtrls.Properties.Resources.PropertyTxt;
        }

        void OnTasksChanged(object sender, EventArgs e)
        {
            // Drawing is stopped while every row is removed and added again, and it resumes at
            // EndUpdate.
            m_List.BeginUpdate();
            m_List.Items.Clear();
            if (m_Tasks != null)
            {
                foreach (GXTask it in m_Tasks)
                {
                    IComponent comp = it.Component as IComponent;
                    // A sited component shows its site name; otherwise the component's text is
                    // shown, and Convert.ToString gives an empty string for null.
                    string name = comp != null && comp.Site != null ? comp.Site.Name : Convert.ToString(it.Component);
                    ListViewItem item = m_List.Items.Add(it.Description);
                    item.SubItems.Add(name);
                    item.SubItems.Add(it.PropertyName);
                    // The task is kept in the Tag so OnDoubleClick can read its component and
                    // property.
                    item.Tag = it;
                }
            }
            m_List.EndUpdate();
        }

        void OnDoubleClick(object sender, EventArgs e)
        {
            // With no property window, or with zero or several rows selected, a double click is
            // ignored.
            if (PropertyWnd != null && m_List.SelectedItems.Count == 1)
            {
                GXTask task = (GXTask)m_List.SelectedItems[0].Tag;
                // The window is shown before the selection is made, so a hidden pane becomes
                // visible with the property in view.
                PropertyWnd.Show();
                PropertyWnd.Select(task.Component, task.PropertyName);
            }
        }
    }
}
