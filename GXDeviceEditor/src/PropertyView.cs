/*
 * Shows one device as a tree of tables, categories, properties and notifies, and lets the user
 * edit that tree. ShowProperties rebuilds every node from the device, with each node's Tag holding
 * the model object it stands for, so the selection, context-menu, removal and drag-and-drop
 * handlers all work on that Tag. New items come from the device's protocol add-in and a wizard
 * dialog, and the tree is rebuilt afterwards. Removals and moves change the model collections
 * directly, then the node, and mark the device dirty. ShowProperties must run before the menu
 * handlers, since they read m_device.
 */
namespace GXDeviceEditor
{
    using Quarinix.DeviceUICtrls;
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Drawing;
    using Quarinix.Device;
using Quarinix.Device.Editor;
    using WeifenLuo.WinFormsUI.Docking;
using Quarinix.Win32;
using System.Collections.Generic;

    /// <summary>
    /// Summary description for PropertyView.
    /// </summary>
    internal class PropertyView : DockContent
    {
        /// <summary>
        /// Answers whether a model object is used on a form, removes design objects, and gives
        /// ShowWizardMnu_Click its device.
        /// </summary>
        public GXDesignPanel DesignPanel;
        /// <summary>
        /// When set, it is told of each selection and focus change, with the selected node's Tag in
        /// a one-element array.
        /// </summary>
        public GXPropertyWnd m_PropertyDlg = null;
        public TreeView PropertyList;
        private ImageList PropertiesImages;
        private ContextMenu contextMenu1;
        private MenuItem NewMnu;
        private MenuItem RemoveMnu;
        private System.ComponentModel.IContainer m_Components = null;
        private MenuItem ExpandMnu;
        private MenuItem ShowWizardMnu;
        private MenuItem WizSplitterMnu;
        private MenuItem ExpandSplitterMnu;
        private MenuItem CollapseMnu;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Device last given to ShowProperties; NewMnu_Click, RemoveMnu_Click and
        /// PropertyList_MouseDown read its protocol name and set its Dirty flag.
        /// </summary>
        private GXDevice m_device;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyView()
        {
            // Runs first because every control the later lines touch is created here; DragOver is
            // hooked here rather than in the designer code.
            InitializeComponent();
            PropertyList.DragOver += new DragEventHandler(this.DragScroll);
            UpdateResources();
        }

        /// <summary>
        /// While a node is dragged, the cursor is turned into tree coordinates, and a message goes
        /// to the tree when it is near an edge: wParam 1 when it is less than 20 pixels above the
        /// bottom, 0 when near the top.
        /// </summary>
        private void DragScroll(object sender, DragEventArgs e)
        {

            Point pt = PropertyList.PointToClient(Cursor.Position);
            if (pt.Y + 20 > PropertyList.Height)
            {
                User32.SendMessage(PropertyList.Handle, 0x115, 0x1, 0);
            }
            else if (pt.Y < PropertyList.Top + 20)
            {
                User32.SendMessage(PropertyList.Handle, 0x115, 0x0, 0);
            }
        }

        /// <summary>
        /// Update language.
        /// </summary>
        public void UpdateLanguage(object sender, EventArgs e)
        {
            // Has the EventHandler signature, so it can be subscribed to an event; it only
            // reapplies the resource texts.
            UpdateResources();
        }

        /// <summary>
        /// Update resource strings.
        /// </summary>
        private void UpdateResources()
        {
            // The two separator items keep their "-" text and are not localised.
            NewMnu.Text = GXDeviceEditor.Properties.Resources.NewTxt;
            RemoveMnu.Text = GXDeviceEditor.Properties.Resources.RemoveTxt;
            ExpandMnu.Text = GXDeviceEditor.Properties.Resources.ExpandTxt;
            CollapseMnu.Text = GXDeviceEditor.Properties.Resources.CollapseTxt;
            ShowWizardMnu.Text = GXDeviceEditor.Properties.Resources.ShowWizardTxt;
        }

        /// <summary>
        /// ProcessCommandKey.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Delete runs the same removal as the Remove menu item on the selected node. It then
            // returns false instead of passing the key to the base class.
            if ((keyData == Keys.Delete))
            {
                this.RemoveMnu_Click(null, null);
                return false;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Clear property list.
        /// </summary>
        public void Clear()
        {
            PropertyList.Nodes.Clear();
        }

        /// <summary>
        /// Show Property wizard.
        /// </summary>
        public void ShowWizard()
        {
            try
            {
                // Only the device node and property nodes qualify; any other selection, or none,
                // becomes an exception that the catch below shows as an error dialog.
                if (PropertyList.SelectedNode != null &&
                    (PropertyList.SelectedNode.Tag is GXDevice ||
                     PropertyList.SelectedNode.Tag is GXProperty))
                {
                    this.ShowWizardMnu_Click(null, null);
                }
                else
                {
                    throw new Exception(GXDeviceEditor.Properties.Resources.ShowWizardErrorTxt);
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }

        /// <summary>
        /// Show device categories, properties and notifys on this list.
        /// </summary>
        /// <param name="device">device to show.</param>
        public void ShowProperties(GXDevice device)
        {
            // The device is stored and the old nodes are cleared before the add-in lookup, so if
            // the lookup fails the tree is left empty and the exception reaches the caller.
            m_device = device;
            PropertyList.Nodes.Clear();
            string name = device.ProtocolName;
            GXProtocolAddIn addIn = GXDeviceList.Protocols[name];
            if (addIn == null)
            {
                throw new Exception(string.Format("Failed to locate protocol Add-In {0}.", name));
            }
            // Bit flags choosing which branches are built. For example, Category and Notify
            // without Table gives root→Categories and root→Notifies→Categories, with no Tables
            // node anywhere.
            GXProtocolAddIn.VisibilityItems items = addIn.ItemVisibility;            
            // Image indexes used below: 0 device, 1 tables group, 2 table, 3 categories group, 4
            // category, 5 notifies, -1 (no image) property. The group nodes' Tags are the
            // collections themselves, which NewMnu_Click and RemoveMnu_Click test for.
            TreeNode root = PropertyList.Nodes.Add(device.DeviceType);
            root.SelectedImageIndex = root.ImageIndex = 0;
            root.Tag = device;
            // Add tables.
            if ((items & GXProtocolAddIn.VisibilityItems.Table) != 0)
            {
                TreeNode tnTables = root.Nodes.Add(GXDeviceEditor.Properties.Resources.TablesTxt);
                tnTables.Tag = device.Tables;
                tnTables.SelectedImageIndex = tnTables.ImageIndex = 1;
                foreach (GXTable it in device.Tables)
                {
                    TreeNode tn = tnTables.Nodes.Add(it.Name);
                    tn.SelectedImageIndex = tn.ImageIndex = 2;
                    tn.Tag = it;
                }
            }
            //Add categories.
            if ((items & GXProtocolAddIn.VisibilityItems.Category) != 0)
            {
                TreeNode tnCategories = root.Nodes.Add(GXDeviceEditor.Properties.Resources.CategoriesTxt);
                tnCategories.Tag = device.Categories;
                tnCategories.SelectedImageIndex = tnCategories.ImageIndex = 3;
                foreach (GXCategory cat in device.Categories)
                {
                    TreeNode tnCat = tnCategories.Nodes.Add(cat.Name);
                    tnCat.SelectedImageIndex = tnCat.ImageIndex = 4;
                    tnCat.Tag = cat;
                    foreach (GXProperty prop in cat.Properties)
                    {
                        TreeNode tnProp = tnCat.Nodes.Add(prop.Name);
                        // Tables are shown without their properties; only categories get property
                        // children.
                        tnProp.SelectedImageIndex = tnProp.ImageIndex = -1;
                        tnProp.Tag = prop;
                    }
                }
            }
            //Add notifies
            if ((items & GXProtocolAddIn.VisibilityItems.Notify) != 0)
            {
                TreeNode tnNotifies = root.Nodes.Add(GXDeviceEditor.Properties.Resources.NotifiesTxt);
                tnNotifies.SelectedImageIndex = tnNotifies.ImageIndex = 5;
                // The notifies node repeats the device layout from the event side, under the same
                // Table and Category flags.
                tnNotifies.Tag = device.Events;
                if ((items & GXProtocolAddIn.VisibilityItems.Table) != 0)
                {
                    TreeNode tnTables = tnNotifies.Nodes.Add(GXDeviceEditor.Properties.Resources.TablesTxt);
                    tnTables.Tag = device.Events.Tables;
                    tnTables.SelectedImageIndex = tnTables.ImageIndex = 1;
                    foreach (GXTable it in device.Events.Tables)
                    {
                        TreeNode tn = tnTables.Nodes.Add(it.Name);
                        tn.SelectedImageIndex = tn.ImageIndex = 2;
                        tn.Tag = it;
                    }
                }

                if ((items & GXProtocolAddIn.VisibilityItems.Category) != 0)
                {
                    TreeNode tnCategories = tnNotifies.Nodes.Add(GXDeviceEditor.Properties.Resources.CategoriesTxt);
                    tnCategories.Tag = device.Events.Categories;
                    tnCategories.SelectedImageIndex = tnCategories.ImageIndex = 3;
                    foreach (GXCategory cat in device.Events.Categories)
                    {
                        TreeNode tnCat = tnCategories.Nodes.Add(cat.Name);
                        tnCat.SelectedImageIndex = tnCat.ImageIndex = 4;
                        tnCat.Tag = cat;
                        foreach (GXProperty prop in cat.Properties)
                        {
                            TreeNode tnProp = tnCat.Nodes.Add(prop.Name);
                            tnProp.SelectedImageIndex = tnProp.ImageIndex = -1;
                            tnProp.Tag = prop;
                        }
                    }
                }
            }
            // Expands the root node and every node under it, so a freshly loaded device is shown
            // fully open.
            if (PropertyList.Nodes.Count > 0)
            {
                this.PropertyList.Nodes[0].ExpandAll();
            }
        }


        /// <summary>
        /// Builds the tree, its image list and the seven-item context menu. The menu is not
        /// attached to the tree; PropertyList_MouseDown shows it by hand after setting up its
        /// items.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyView));
            this.PropertyList = new System.Windows.Forms.TreeView();
            this.PropertiesImages = new System.Windows.Forms.ImageList(this.components);
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.NewMnu = new System.Windows.Forms.MenuItem();
            this.RemoveMnu = new System.Windows.Forms.MenuItem();
            this.ExpandSplitterMnu = new System.Windows.Forms.MenuItem();
            this.ExpandMnu = new System.Windows.Forms.MenuItem();
            this.CollapseMnu = new System.Windows.Forms.MenuItem();
            this.WizSplitterMnu = new System.Windows.Forms.MenuItem();
            this.ShowWizardMnu = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // PropertyList
            // 
            this.PropertyList.AllowDrop = true;
            this.PropertyList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PropertyList.HideSelection = false;
            this.PropertyList.ImageIndex = 0;
            this.PropertyList.ImageList = this.PropertiesImages;
            this.PropertyList.Location = new System.Drawing.Point(0, 0);
            this.PropertyList.Name = "PropertyList";
            this.PropertyList.SelectedImageIndex = 0;
            this.PropertyList.Size = new System.Drawing.Size(292, 272);
            this.PropertyList.TabIndex = 0;
            this.PropertyList.Enter += new System.EventHandler(this.PropertyList_Enter);
            this.PropertyList.DragDrop += new System.Windows.Forms.DragEventHandler(this.PropertyList_DragDrop);
            this.PropertyList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.PropertyList_AfterSelect);
            this.PropertyList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PropertyList_MouseDown);
            this.PropertyList.DragEnter += new System.Windows.Forms.DragEventHandler(this.PropertyList_DragEnter);
            this.PropertyList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.PropertyList_ItemDrag);
            // 
            // PropertiesImages
            // 
            this.PropertiesImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("PropertiesImages.ImageStream")));
            this.PropertiesImages.TransparentColor = System.Drawing.Color.Transparent;
            this.PropertiesImages.Images.SetKeyName(0, "Pointer.bmp");
            this.PropertiesImages.Images.SetKeyName(1, "");
            this.PropertiesImages.Images.SetKeyName(2, "");
            this.PropertiesImages.Images.SetKeyName(3, "");
            this.PropertiesImages.Images.SetKeyName(4, "");
            this.PropertiesImages.Images.SetKeyName(5, "");
            this.PropertiesImages.Images.SetKeyName(6, "");
            this.PropertiesImages.Images.SetKeyName(7, "");
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.NewMnu,
            this.RemoveMnu,
            this.ExpandSplitterMnu,
            this.ExpandMnu,
            this.CollapseMnu,
            this.WizSplitterMnu,
            this.ShowWizardMnu});
            // 
            // NewMnu
            // 
            this.NewMnu.Index = 0;
            this.NewMnu.Text = "&New";
            this.NewMnu.Click += new System.EventHandler(this.NewMnu_Click);
            // 
            // RemoveMnu
            // 
            this.RemoveMnu.Index = 1;
            this.RemoveMnu.Text = "&Remove";
            this.RemoveMnu.Click += new System.EventHandler(this.RemoveMnu_Click);
            // 
            // ExpandSplitterMnu
            // 
            this.ExpandSplitterMnu.Index = 2;
            this.ExpandSplitterMnu.Text = "-";
            // 
            // ExpandMnu
            // 
            this.ExpandMnu.Index = 3;
            this.ExpandMnu.Text = "Expand";
            this.ExpandMnu.Click += new System.EventHandler(this.ExpandMnu_Click);
            // 
            // CollapseMnu
            // 
            this.CollapseMnu.Index = 4;
            this.CollapseMnu.Text = "Collapse";
            this.CollapseMnu.Click += new System.EventHandler(this.CollapseMnu_Click);
            // 
            // WizSplitterMnu
            // 
            this.WizSplitterMnu.Index = 5;
            this.WizSplitterMnu.Text = "-";
            // 
            // ShowWizardMnu
            // 
            this.ShowWizardMnu.Index = 6;
            this.ShowWizardMnu.Text = "Show Wizard";
            this.ShowWizardMnu.Click += new System.EventHandler(this.ShowWizardMnu_Click);
            // 
            // PropertyView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 272);
            this.Controls.Add(this.PropertyList);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HideOnClose = true;
            this.Name = "PropertyView";
            this.Text = "PropertyView";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The changed selection goes to the property window; any error is shown in a plain message
        /// box rather than GXCommon.ShowError.
        /// </summary>
        private void PropertyList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (m_PropertyDlg != null && e.Node.Tag != null)
                {
                    m_PropertyDlg.Select(new object[] { e.Node.Tag }, false);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// On focus the property window gets the selected node's Tag, which may be null, or null
        /// itself when nothing is selected.
        /// </summary>
        private void PropertyList_Enter(object sender, EventArgs e)
        {
            if (m_PropertyDlg != null && PropertyList.SelectedNode != null)
            {
                m_PropertyDlg.Select(new object[] { PropertyList.SelectedNode.Tag }, false);
            }
            else if (m_PropertyDlg != null)
            {
                m_PropertyDlg.Select(null, false);
            }
        }

        /// <summary>
        /// Every branch follows the same order: ask the user to confirm, check that the item is not
        /// used on a form, and remove it from its model collection. Then the design object and the
        /// tree node are removed after the if chain. Answering anything but Yes returns before
        /// anything changes. An in-use item becomes an exception shown by the catch, with nothing
        /// removed.
        /// </summary>
        public void RemoveMnu_Click(object sender, EventArgs e)
        {
            try
            {
                if (PropertyList.SelectedNode == null ||
                  PropertyList.SelectedNode.Tag == null)
                {
                    return;
                }                
                // IsInUse fills form and comp by reference; their names go into the error message.
                Form form = null;
                IComponent comp = null;
                object target = PropertyList.SelectedNode.Tag;
                if (target is GXCategory)
                {
                    GXCategory cat = target as GXCategory;
                    string str = string.Format(GXDeviceEditor.Properties.Resources.RemoveItemTxt, target.ToString());
                    DialogResult ret = GXCommon.ShowExclamation(this, str);
                    if (ret != DialogResult.Yes)
                    {
                        return;
                    }
                    //Check if category is in use.
                    if (DesignPanel.IsInUse(target, ref form, ref comp))
                    {
                        throw new Exception(
                            string.Format(GXDeviceEditor.Properties.Resources.FailedToRemoveItemTxt,
                            target.ToString(), form.Name, comp.Site.Name));
                    }
                    //Check if category's properties are in use.
                    foreach (GXProperty it in cat.Properties)
                    {
                        if (DesignPanel.IsInUse(it, ref form, ref comp))
                        {
                            throw new Exception(
                                string.Format(GXDeviceEditor.Properties.Resources.FailedToRemoveItemTxt,
                                target.ToString(), form.Name, comp.Site.Name));
                        }
                    }
                    cat.Parent.Remove(cat);
                    m_device.Dirty = true;
                }
                else if (target is GXTable)
                {
                    GXTable table = target as GXTable;
                    string str = string.Format(GXDeviceEditor.Properties.Resources.RemoveItemTxt, table.Name);
                    DialogResult ret = GXCommon.ShowExclamation(this, str);
                    if (ret != DialogResult.Yes)
                    {
                        return;
                    }
                    //Check if table is in use.
                    if (DesignPanel.IsInUse(target, ref form, ref comp))
                    {
                        throw new Exception(
                            string.Format(GXDeviceEditor.Properties.Resources.FailedToRemoveItemTxt,
                            target.ToString(), form.Name, comp.Site.Name));
                    }
                    table.Parent.Remove(table);
                    m_device.Dirty = true;
                }
                else if (target is GXProperty)
                {
                    string str = string.Format(GXDeviceEditor.Properties.Resources.RemoveItemTxt, target.ToString());
                    DialogResult ret = GXCommon.ShowExclamation(this, str);
                    if (ret != DialogResult.Yes)
                    {
                        return;
                    }
                    //Check if property is in use.
                    if (DesignPanel.IsInUse(target, ref form, ref comp))
                    {
                        throw new Exception(
                            string.Format(GXDeviceEditor.Properties.Resources.FailedToRemoveItemTxt,
                            target.ToString(), form.Name, comp.Site.Name));
                    }
                    GXProperty property = (GXProperty)target;
                    // A property with no category is left in its collection, but the node and
                    // design object are still removed below.
                    if (property.Category != null)
                    {
                        property.Category.Properties.Remove(property);
                    }
                    m_device.Dirty = true;
                }
                else
                {
                    // Group nodes: every child is removed in turn. The device and the notifies
                    // nodes, and any other Tag type, fall through to the return and nothing
                    // happens.
                    if (PropertyList.SelectedNode.Nodes.Count > 0)
                    {
                        // Stays None for any Tag other than the two collection types, so the check
                        // below returns without asking.
                        DialogResult ret = DialogResult.None;
                        GXCategoryCollection categories = null;
                        GXTableCollection tables = null;
                        if (target is GXCategoryCollection)
                        {
                            ret = GXCommon.ShowExclamation(this, GXDeviceEditor.Properties.Resources.RemoveAllCategoriesTxt);
                            categories = target as GXCategoryCollection;
                        }
                        else if (target is GXTableCollection)
                        {
                            ret = GXCommon.ShowExclamation(this, GXDeviceEditor.Properties.Resources.RemoveAllTablesTxt);
                            tables = target as GXTableCollection;
                        }
                        if (ret != DialogResult.Yes)
                        {
                            return;
                        }
                        // Always takes the first child and removes it, until none remain. If a
                        // child turns out to be in use, the exception ends the loop; children
                        // handled before it are already gone from both the collection and the
                        // tree.
                        while (this.PropertyList.SelectedNode.Nodes.Count != 0)
                        {
                            TreeNode node = this.PropertyList.SelectedNode.Nodes[0];
                            object val = node.Tag;
                            //Check if item is in use.
                            if (DesignPanel.IsInUse(val, ref form, ref comp))
                            {
                                throw new Exception(
                                    string.Format(GXDeviceEditor.Properties.Resources.FailedToRemoveItemTxt,
                                    val.ToString(), form.Name, comp.Site.Name));
                            }
                            //Check if category's properties are in use.
                            if (val is GXCategory)
                            {
                                foreach (GXProperty prop in ((GXCategory)val).Properties)
                                {
                                    if (DesignPanel.IsInUse(prop, ref form, ref comp))
                                    {
                                        throw new Exception(
                                            string.Format(GXDeviceEditor.Properties.Resources.FailedToRemoveItemTxt,
                                            val.ToString(), form.Name, comp.Site.Name));
                                    }
                                }
                            }
                            if (tables != null)
                            {
                                tables.Remove(val);
                            }
                            else if (categories != null)
                            {
                                categories.Remove(val);
                            }
                            DesignPanel.RemoveGXObject(val);
                            node.Remove();
                        }
                        m_device.Dirty = true;
                    }
                    // Group removal has already removed each child node, so it returns here and
                    // does not reach the single-item steps below.
                    return;
                }
                DesignPanel.RemoveGXObject(target);
                PropertyList.SelectedNode.Remove();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }


        //Searches nodes presence of tag.
        private TreeNode FindNodeByTag(TreeNodeCollection nodes, object tag)
        {
            foreach (TreeNode it in nodes)
            {
                if (it.Tag == tag)
                {
                    return it;
                }
                TreeNode n = FindNodeByTag(it.Nodes, tag);
                if (n != null)
                {
                    return n;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a new item of the first type the protocol add-in offers for the selection, through
        /// a wizard. A collection node gets a new category or table. A property, category or table
        /// node gets a new property. If the wizard is not cancelled, the whole tree is rebuilt and
        /// the device is marked dirty.
        /// </summary>
        private void NewMnu_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (PropertyList.SelectedNode == null ||
                  PropertyList.SelectedNode.Tag == null)
                {
                    return;
                }
                string name = m_device.ProtocolName;
                GXProtocolAddIn addIn = GXDeviceList.Protocols[name];
                TreeNode node = null;
                object target = PropertyList.SelectedNode.Tag;
                if (target is GXCategoryCollection)
                {
                    GXCategoryCollection cats = target as GXCategoryCollection;
                    // The add-in lists the category types allowed in this collection; only the
                    // first entry is used, and an empty list becomes an error.
                    GXCategory[] cat = addIn.GetCategories(cats);
                    if (cat.Length == 0)
                    {
                        throw new Exception("No category types found.");
                    }
                    GXCategory newCategory = cat[0];
                    node = PropertyList.SelectedNode;
                    //Show category wizard.
                    GXWizardDlg dlg = new GXWizardDlg(DesignPanel, addIn, null, newCategory, cats.Parent);
                    if (dlg.ShowDialog() == DialogResult.Cancel)
                    {
                        return;
                    }
                    ShowProperties(m_device);
                    m_device.Dirty = true;
                }
                else if (target is GXTableCollection)
                {
                    GXTableCollection tables = target as GXTableCollection;
                    GXTable[] types = addIn.GetTables(tables);
                    if (types.Length == 0)
                    {
                        throw new Exception("No table types found.");
                    }
                    GXTable newTable = types[0];
                    node = PropertyList.SelectedNode;
                    //Show table wizard.
                    GXWizardDlg dlg = new GXWizardDlg(DesignPanel, addIn, null, newTable, tables.Parent);
                    if (dlg.ShowDialog() == DialogResult.Cancel)
                    {
                        return;
                    }
                    ShowProperties(m_device);
                    m_device.Dirty = true;
                }
                else if (target is GXProperty || target is GXCategory || target is GXTable)
                {
                    GXCategory category = null;
                    GXTable table = null;
                    object parentObject = null;
                    if (target is GXProperty)
                    {
                        table = ((GXProperty)target).Table;
                        category = ((GXProperty)target).Category;
                        // A property's new sibling goes into its table when it has one, otherwise
                        // into its category.
                        if (table != null)
                        {
                            parentObject = table;
                            node = FindNodeByTag(PropertyList.Nodes, table);
                        }
                        else if (category != null)
                        {
                            parentObject = category;
                            node = FindNodeByTag(PropertyList.Nodes, category);
                        }
                    }
                    else if (target is GXCategory)
                    {
                        parentObject = category = (GXCategory)target;
                        node = FindNodeByTag(PropertyList.Nodes, category);
                    }
                    else if (target is GXTable)
                    {
                        parentObject = table = (GXTable)target;
                        node = FindNodeByTag(PropertyList.Nodes, table);
                    }
                    else
                    {
                        throw new Exception("Unknown error while adding property.");
                    }
                    // The types are asked for with the selected object, not with the parent chosen
                    // above.
                    GXProperty[] prop = addIn.GetProperties(target);
                    if (prop.Length == 0)
                    {
                        throw new Exception("No property types found.");
                    }
                    GXProperty newProperty = prop[0];
                    //Show property wizard.
                    GXWizardDlg dlg = new GXWizardDlg(DesignPanel, addIn, null, newProperty, parentObject);
                    if (dlg.ShowDialog() == DialogResult.Cancel)
                    {
                        return;
                    }
                    ShowProperties(m_device);
                    m_device.Dirty = true;
                }
                else
                {
                    throw new Exception("Unknown type to add.");
                }
                node.Expand();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }

        /// <summary>
        /// Only right-clicks are handled. The node under the cursor becomes the selection first, so
        /// the menu items and their handlers act on the clicked node. Clicking empty space or a
        /// node without a Tag shows no menu.
        /// </summary>
        private void PropertyList_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            PropertyList.SelectedNode = PropertyList.GetNodeAt(e.X, e.Y);
            if (PropertyList.SelectedNode == null ||
                PropertyList.SelectedNode.Tag == null)
            {
                return;
            }   
            object target = PropertyList.SelectedNode.Tag;
            string name = m_device.ProtocolName;
            GXProtocolAddIn addIn = GXDeviceList.Protocols[name];
            // The separator is shown or hidden together with the wizard item, and New, Remove and
            // their separator together, so no separator is left on its own.
            WizSplitterMnu.Visible = ShowWizardMnu.Visible = addIn.IsWizardAvailable(target);
            NewMnu.Visible = RemoveMnu.Visible = ExpandSplitterMnu.Visible = !(target is GXDevice);
            // The add-in's flag bits set which items are enabled: Add enables New, Remove enables
            // Remove, and Properties enables Show Wizard.
            GXProtocolAddIn.Functionalities f = addIn.GetFunctionalities(target);
            RemoveMnu.Enabled = (f & GXProtocolAddIn.Functionalities.Remove) != 0;
            ShowWizardMnu.Enabled = (f & GXProtocolAddIn.Functionalities.Properties) != 0;
            NewMnu.Enabled = (f & GXProtocolAddIn.Functionalities.Add) != 0;
            // The add-in's Remove flag holds only for an item: the groups, the device and the
            // notifies are not removed from the menu.
            this.RemoveMnu.Enabled = RemoveMnu.Enabled &&
                                     !(target is GXTableCollection) && 
                                     !(target is GXCategoryCollection) && 
                                     !(target is GXDevice) &&
                                     !(target is GXEvents);
            // Collapse needs an expanded node; Expand needs a collapsed node with children. For
            // example, a collapsed category with three properties enables only Expand, and a
            // property leaf enables neither.
            CollapseMnu.Enabled = PropertyList.SelectedNode.IsExpanded;
            ExpandMnu.Enabled = !CollapseMnu.Enabled && PropertyList.SelectedNode.Nodes.Count > 0;
            contextMenu1.Show(PropertyList, new Point(e.X, e.Y));
        }

        /// <summary>
        /// Refreshes the node whose Tag is this same object, after it was edited elsewhere: its
        /// text is taken again from ToString, and property nodes keep no image. Objects with no
        /// node are ignored.
        /// </summary>
        public void Update(object source)
        {
            TreeNode tn = FindNodeByTag(PropertyList.Nodes, source);
            if (tn != null)
            {
                tn.Text = source.ToString();
                if (source is GXProperty)
                {
                    tn.SelectedImageIndex = tn.ImageIndex = -1;
                }
            }
        }

        //Expand selected node
        private void ExpandMnu_Click(object sender, System.EventArgs e)
        {
            // SelectedNode is set before the menu is shown, and the menu is only shown when a node
            // is found under the cursor.
            PropertyList.SelectedNode.Expand();
        }

        //Collapse selected node
        private void CollapseMnu_Click(object sender, System.EventArgs e)
        {
            PropertyList.SelectedNode.Collapse();
        }

        /// <summary>
        /// The dragged node is selected whatever its type, but only property nodes start a drag,
        /// carrying the TreeNode itself as data.
        /// </summary>
        private void PropertyList_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode node = (TreeNode)e.Item;
            PropertyList.SelectedNode = node;
            if (node.Tag is GXProperty)
            {
                DoDragDrop(e.Item, DragDropEffects.Move);
            }
        }

        private void PropertyList_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Only a TreeNode taken from the data can be moved; any other drop is ignored.
                if (!e.Data.GetDataPresent(typeof(TreeNode)))
                {
                    return;
                }
                TreeNode tn = (TreeNode)e.Data.GetData(typeof(TreeNode));
                if (tn.Tag == null)
                {
                    return;
                }
                GXProperty source = (GXProperty)tn.Tag;
                if (source == null)
                {
                    return;
                }
                Point pt = PropertyList.PointToClient(new Point(e.X, e.Y));
                TreeNode dest = PropertyList.GetNodeAt(pt);
                if (dest == null)
                {
                    return;
                }
                // Dropping onto a property counts as dropping onto its parent node, so a property
                // dropped on a sibling lands in that sibling's category.
                if (dest.Tag is GXProperty)
                {
                    dest = dest.Parent;
                }
                if (dest.Equals(tn))
                {
                    return;
                }                
                // The clone is taken before the original node is removed, because the clone is
                // what ends up in the new place.
                TreeNode newNode = (TreeNode)tn.Clone();
                if (dest.Tag is GXCategory)
                {
                    GXCategory cat = dest.Tag as GXCategory;
                    // The model changes only when the category differs. A move into the same
                    // category still moves the node to the end of that category's children.
                    if (source.Parent != cat.Properties)
                    {
                        // A property whose name is already in the target category is refused
                        // before anything is changed.
                        if (cat.Properties.Find(source.Name, null) != null)
                        {
                            throw new Exception(GXDeviceEditor.Properties.Resources.CollectionAlreadyContainsSameNameTxt);
                        }
                        source.Parent.Remove(source);
                        cat.Properties.Add(source);
                    }
                }
                else
                {
                    // Drops on tables, group nodes and the device are ignored.
                    return;
                }
                dest.Nodes.Add(newNode);
                tn.Remove();
                dest.Expand();
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }

        private void PropertyList_DragEnter(object sender, DragEventArgs e)
        {
            // Only TreeNode data is offered as a move; otherwise the effect is left as it was.
            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Opens the wizard on the existing selected item, named by its ToString. The dialog's
        /// result is not checked here, and the tree is not rebuilt afterwards.
        /// </summary>
        private void ShowWizardMnu_Click(object sender, EventArgs e)
        {
            if (PropertyList.SelectedNode == null || PropertyList.SelectedNode.Tag == null)
            {
                return;
            }
            // Here the protocol comes from the design panel's device, while the other handlers use
            // m_device.
            string name = DesignPanel.Device.ProtocolName;
            GXProtocolAddIn addIn = GXDeviceList.Protocols[name];
            object target = PropertyList.SelectedNode.Tag;
            object parent = null;
            // For a property, category or table, the parent passed on is the owner of the
            // collection holding the item, two Parent steps up. For the device or a group node it
            // stays null.
            if (target is GXProperty)
            {
                parent = ((GXProperty)target).Parent.Parent;
            }
            else if (target is GXCategory)
            {
                parent = ((GXCategory)target).Parent.Parent;
            }
            else if (target is GXTable)
            {
                parent = ((GXTable)target).Parent.Parent;
            }
            GXWizardDlg dlg = new GXWizardDlg(DesignPanel, addIn, target.ToString(), target, parent);
            dlg.ShowDialog();
        }

    }
}
