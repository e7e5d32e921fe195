// Stand-in for Silver.UI.ToolBox, a toolbox control that is not served. It lists, under their
// groups, the controls of the design panel's assembly that carry a GXToolboxItemAttribute, and it
// is the IToolboxService of the designer: the selected item is made by a click on the designed
// dialog, or where it is dropped after it is dragged out of the toolbox. It names GXDesignPanel,
// so it is compiled into Quarinix.DeviceUICtrls.
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Quarinix.Device.Editor;
using Quarinix.DeviceUICtrls;

namespace Silver.UI
{
    /// <summary>
    /// A TreeView that also serves as the designer's IToolboxService. Fill adds one top node per
    /// group and, under it, a ToolboxItem for each exported type in the design panel's assembly
    /// that carries a GXToolboxItemAttribute. Item and group names come from that assembly's
    /// Properties.Resources; when a key gives null, the type name or the key itself is used. Each
    /// item node keeps its ToolboxItem in Tag, which the lookup, selection and listing methods read
    /// back. A mouse-up outside the tree drops the selected item through the non-public
    /// ParentControlDesigner.CreateTool, found by reflection, into the innermost control under the
    /// point whose designer is a ParentControlDesigner.
    /// </summary>
    public class ToolBox : TreeView, IToolboxService
    {
        GXDesignPanel m_DesignPanel;
        ImageList m_Images = new ImageList();

        public ToolBox()
        {
            ImageList = m_Images;
            HideSelection = false;
        }

        /// <summary>
        /// The design panel whose controls are listed and where the items are made.
        /// </summary>
        public GXDesignPanel DesignPanel
        {
            get
            {
                return m_DesignPanel;
            }
            set
            {
                m_DesignPanel = value;
                Fill();
            }
        }

        void Fill()
        {
            Nodes.Clear();
            m_Images.Images.Clear();
            if (m_DesignPanel == null)
            {
                return;
            }
            Assembly asm = m_DesignPanel.GetType().Assembly;
            ResourceManager res = new ResourceManager(asm.GetName().Name + ".Properties.Resources", asm);
            foreach (Type type in asm.GetExportedTypes())
            {
                GXToolboxItemAttribute att = (GXToolboxItemAttribute)Attribute.GetCustomAttribute(type, typeof(GXToolboxItemAttribute));
                if (att != null)
                {
                    ToolboxItem item = new ToolboxItem(att.Type);
                    item.DisplayName = res.GetString(att.NameKey) ?? att.Type.Name;
                    AddToolboxItem(item, res.GetString(att.GroupKey) ?? att.GroupKey);
                }
            }
            ExpandAll();
        }

        TreeNode FindNode(ToolboxItem item)
        {
            foreach (TreeNode category in Nodes)
            {
                foreach (TreeNode it in category.Nodes)
                {
                    if (it.Tag == item)
                    {
                        return it;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The item under the mouse is selected when the button goes down, so that it can be
        /// dragged out.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            SelectedNode = GetNodeAt(e.Location);
            base.OnMouseDown(e);
        }

        /// <summary>
        /// A drag that ends outside the toolbox drops the selected item there.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!ClientRectangle.Contains(e.Location) && GetSelectedToolboxItem() != null && m_DesignPanel != null)
            {
                Drop(PointToScreen(e.Location));
            }
        }

        /// <summary>
        /// Makes the selected item in the container of the designed dialog under the screen point.
        /// </summary>
        void Drop(Point pt)
        {
            Form form = m_DesignPanel.SelectedDlg;
            IDesignerHost host = form == null || form.Site == null ? null : (IDesignerHost)form.Site.GetService(typeof(IDesignerHost));
            if (host == null || !form.ClientRectangle.Contains(form.PointToClient(pt)))
            {
                return;
            }
            Control parent = form;
            Control child;
            while ((child = parent.GetChildAtPoint(parent.PointToClient(pt))) != null && host.GetDesigner(child) is ParentControlDesigner)
            {
                parent = child;
            }
            MethodInfo create = typeof(ParentControlDesigner).GetMethod("CreateTool", BindingFlags.Instance | BindingFlags.NonPublic,
                null, new Type[] { typeof(ToolboxItem), typeof(Point) }, null);
            create.Invoke(host.GetDesigner(parent), new object[] { GetSelectedToolboxItem(), parent.PointToClient(pt) });
            SelectedToolboxItemUsed();
        }

        public CategoryNameCollection CategoryNames
        {
            get
            {
                string[] names = new string[Nodes.Count];
                for (int pos = 0; pos != names.Length; ++pos)
                {
                    names[pos] = Nodes[pos].Text;
                }
                return new CategoryNameCollection(names);
            }
        }

        public string SelectedCategory
        {
            get
            {
                TreeNode node = SelectedNode;
                while (node != null && node.Parent != null)
                {
                    node = node.Parent;
                }
                return node == null ? null : node.Text;
            }
            set
            {
                foreach (TreeNode it in Nodes)
                {
                    if (it.Text == value)
                    {
                        SelectedNode = it;
                    }
                }
            }
        }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format)
        {
            throw new NotSupportedException();
        }

        public void AddCreator(ToolboxItemCreatorCallback creator, string format, IDesignerHost host)
        {
            throw new NotSupportedException();
        }

        public void RemoveCreator(string format)
        {
            throw new NotSupportedException();
        }

        public void RemoveCreator(string format, IDesignerHost host)
        {
            throw new NotSupportedException();
        }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, IDesignerHost host)
        {
            AddToolboxItem(toolboxItem);
        }

        public void AddLinkedToolboxItem(ToolboxItem toolboxItem, string category, IDesignerHost host)
        {
            AddToolboxItem(toolboxItem, category);
        }

        public void AddToolboxItem(ToolboxItem toolboxItem)
        {
            AddToolboxItem(toolboxItem, SelectedCategory ?? string.Empty);
        }

        public void AddToolboxItem(ToolboxItem toolboxItem, string category)
        {
            TreeNode parent = null;
            foreach (TreeNode it in Nodes)
            {
                if (it.Text == category)
                {
                    parent = it;
                }
            }
            if (parent == null)
            {
                parent = Nodes.Add(category);
                parent.ImageIndex = parent.SelectedImageIndex = -1;
            }
            TreeNode node = parent.Nodes.Add(toolboxItem.DisplayName);
            node.Tag = toolboxItem;
            if (toolboxItem.Bitmap != null)
            {
                m_Images.Images.Add(toolboxItem.Bitmap);
                node.ImageIndex = node.SelectedImageIndex = m_Images.Images.Count - 1;
            }
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem)
        {
            TreeNode node = FindNode(toolboxItem);
            if (node != null)
            {
                node.Remove();
            }
        }

        public void RemoveToolboxItem(ToolboxItem toolboxItem, string category)
        {
            RemoveToolboxItem(toolboxItem);
        }

        public ToolboxItem GetSelectedToolboxItem()
        {
            return SelectedNode == null ? null : SelectedNode.Tag as ToolboxItem;
        }

        public ToolboxItem GetSelectedToolboxItem(IDesignerHost host)
        {
            return GetSelectedToolboxItem();
        }

        public void SetSelectedToolboxItem(ToolboxItem toolboxItem)
        {
            SelectedNode = toolboxItem == null ? null : FindNode(toolboxItem);
        }

        /// <summary>
        /// The item was made: the toolbox points again.
        /// </summary>
        public void SelectedToolboxItemUsed()
        {
            SelectedNode = null;
        }

        public ToolboxItemCollection GetToolboxItems()
        {
            return GetToolboxItems((string)null);
        }

        public ToolboxItemCollection GetToolboxItems(IDesignerHost host)
        {
            return GetToolboxItems((string)null);
        }

        public ToolboxItemCollection GetToolboxItems(string category)
        {
            ArrayList list = new ArrayList();
            foreach (TreeNode parent in Nodes)
            {
                if (category == null || parent.Text == category)
                {
                    foreach (TreeNode it in parent.Nodes)
                    {
                        list.Add(it.Tag);
                    }
                }
            }
            return new ToolboxItemCollection((ToolboxItem[])list.ToArray(typeof(ToolboxItem)));
        }

        public ToolboxItemCollection GetToolboxItems(string category, IDesignerHost host)
        {
            return GetToolboxItems(category);
        }

        public object SerializeToolboxItem(ToolboxItem toolboxItem)
        {
            return new DataObject(toolboxItem);
        }

        public ToolboxItem DeserializeToolboxItem(object serializedObject)
        {
            IDataObject data = serializedObject as IDataObject;
            return data == null ? null : data.GetData(typeof(ToolboxItem)) as ToolboxItem;
        }

        public ToolboxItem DeserializeToolboxItem(object serializedObject, IDesignerHost host)
        {
            return DeserializeToolboxItem(serializedObject);
        }

        public bool IsToolboxItem(object serializedObject)
        {
            return DeserializeToolboxItem(serializedObject) != null;
        }

        public bool IsToolboxItem(object serializedObject, IDesignerHost host)
        {
            return IsToolboxItem(serializedObject);
        }

        public bool IsSupported(object serializedObject, IDesignerHost host)
        {
            return IsToolboxItem(serializedObject);
        }

        public bool IsSupported(object serializedObject, ICollection filterAttributes)
        {
            return IsToolboxItem(serializedObject);
        }

        void IToolboxService.Refresh()
        {
            Fill();
        }

        /// <summary>
        /// A cross over the dialog while an item is selected.
        /// </summary>
        public bool SetCursor()
        {
            if (GetSelectedToolboxItem() == null)
            {
                return false;
            }
            Cursor.Current = Cursors.Cross;
            return true;
        }
    }
}
