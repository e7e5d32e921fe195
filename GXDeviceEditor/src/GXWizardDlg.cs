/*
 * Shows a category, table or property of a device in a property grid and, on OK, checks its name
 * against its siblings and adds a new item to its parent's collection. The constructor marks the
 * item as new when no name is passed and gives it a default name from the design panel.
 * GetCollection picks the parent's list by the item's and the parent's types, and OKBtn_Click uses
 * that list both for the duplicate check and for the add.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quarinix.Device;
using Quarinix.DeviceUICtrls;

namespace GXDeviceEditor
{
    /// <summary>
    /// Edits a category, a table or a property. A new one (no name yet) is added to its parent
    /// when the user accepts it.
    /// </summary>
    internal class GXWizardDlg : Form
    {
        GXDesignPanel m_Panel;
        GXObject m_Target;
        object m_Parent;
        bool m_New;

        public GXWizardDlg(GXDesignPanel panel, GXProtocolAddIn addIn, string name, object target, object parent)
        {
            m_Panel = panel;
            m_Target = (GXObject)target;
            m_Parent = parent;
            // Only whether name is null is used here; a new target gets its name from the panel,
            // based on "Category", "Table" or "Property" by its type.
            m_New = name == null;
            if (m_New)
            {
                m_Target.Name = panel.GetNewObjectName(target, target is GXCategory ? "Category" : target is GXTable ? "Table" : "Property");
            }
            PropertyGrid grid = new PropertyGrid();
            Button ok = new Button(), cancel = new Button();
            Text = GXDeviceEditor.Properties.Resources.ShowWizardTxt;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 360);
            grid.SetBounds(12, 12, 316, 306);
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The grid edits the target object itself, so its values change as the user edits
            // them.
            grid.SelectedObject = target;
            ok.SetBounds(172, 327, 75, 23);
            ok.Anchor = cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ok.Text = GXDeviceEditor.Properties.Resources.OKTxt;
            ok.Click += new EventHandler(OKBtn_Click);
            cancel.SetBounds(253, 327, 75, 23);
            cancel.Text = GXDeviceEditor.Properties.Resources.CancelTxt;
            cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { grid, ok, cancel });
        }

        /// <summary>
        /// The collection of the parent that the item belongs to.
        /// </summary>
        System.Collections.IList GetCollection()
        {
            // A parent that is neither of the expected types makes a cast fail; OKBtn_Click
            // catches that and shows the error.
            if (m_Target is GXProperty)
            {
                return m_Parent is GXTable ? (System.Collections.IList)((GXTable)m_Parent).Columns : ((GXCategory)m_Parent).Properties;
            }
            if (m_Target is GXCategory)
            {
                return m_Parent is GXEvents ? ((GXEvents)m_Parent).Categories : ((GXDevice)m_Parent).Categories;
            }
            return m_Parent is GXEvents ? ((GXEvents)m_Parent).Tables : ((GXDevice)m_Parent).Tables;
        }

        private void OKBtn_Click(object sender, EventArgs e)
        {
            try
            {
                System.Collections.IList items = GetCollection();
                foreach (object it in items)
                {
                    // The target itself is skipped, so an edited item may keep its own name; e.g.
                    // renaming a table to "Table1" when a sibling's ToString gives "Table1"
                    // throws, the error is shown and the dialog stays open.
                    if (it != m_Target && it.ToString() == m_Target.Name)
                    {
                        throw new Exception(GXDeviceEditor.Properties.Resources.CollectionAlreadyContainsSameNameTxt);
                    }
                }
                m_Target.Name = m_Panel.GetNewObjectName(m_Target, m_Target.Name);
                if (m_New)
                {
                    // Only a new item is added here, after the name checks have passed.
                    items.Add(m_Target);
                }
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }
    }
}
