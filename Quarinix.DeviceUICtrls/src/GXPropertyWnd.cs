#region Using Directives

using System;
using System.ComponentModel; 
using System.Drawing;
using System.Windows.Forms;

using Quarinix.Device;
using System.Collections;
using System.Collections.Generic;
using Quarinix.DeviceUICtrls.Properties;

#endregion


namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// PropertyWnd is a dockwindow for items (devices and components) properties.
    /// </summary>
    public class GXPropertyWnd : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        /// <summary>
        /// Owner of this window.
        /// </summary>
        public GXDesignPanel DesignPanel;
        /// <summary>
        /// ComboBox that is used to show items.
        /// </summary>
        public System.Windows.Forms.ComboBox PropertiesCB;
        /// <summary>
        /// Grid where properties are shown for the item.
        /// </summary>
        public GXPropertyGrid propertyGrid;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container m_Components;

        /// <summary>
        /// Dockable panel with a combo of known items and a grid for the selected item(s).
        /// HideOnClose makes closing hide it rather than dispose it.
        /// </summary>
        public GXPropertyWnd()
        {
            InitializeComponent();
            PropertiesCB.SelectedIndex = -1;
            propertyGrid.SelectedObject = null;
            // Owner draw lets PropertiesCB_DrawItem show each item's site name in bold followed by
            // its type.
            PropertiesCB.DrawMode = DrawMode.OwnerDrawFixed;
            UpdateResources();
        }

        /// <summary>
        /// Update rosource strings.
        /// </summary>
        private void UpdateResources()
        {
            propertyGrid.ResetMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.ResetTxt;
            propertyGrid.DescriptionMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.DescriptionTxt;
        }

        /// <summary>
        /// Add sender to property window.
        /// </summary>
        /// <param name="sender">New item.</param>
        public void Add(object sender)
        {
            // The sort key is the site name for sited components, otherwise ToString(). A null key
            // means the item is not added.
            string key = null;
            if (sender is System.ComponentModel.Component && ((System.ComponentModel.Component)sender).Site != null)
            {
                key = ((System.ComponentModel.Component)sender).Site.Name;
            }
            else
            {
                key = sender.ToString();
            }
            if (key == null)
            {
                return;
            }
            //Sort combo box.
            string itemKey;
            // Inserts before the first item whose key sorts after the new key. For example, with "A" and
            // "C" present, "B" goes to index 1.
            foreach (object it in PropertiesCB.Items)
            {
                itemKey = null;
                if (it is System.ComponentModel.Component && ((System.ComponentModel.Component)it).Site != null)
                {
                    itemKey = ((System.ComponentModel.Component)it).Site.Name;
                }
                else
                {
                    itemKey = it.ToString();
                }
                if (key.CompareTo(itemKey) < 0)
                {
                    int index = PropertiesCB.Items.IndexOf(it);
                    // Items is changed during the foreach. Only the immediate return below keeps
                    // the enumeration from continuing.
                    PropertiesCB.Items.Insert(index, sender);
                    // While the design panel is loading, new items are not selected.
                    if (!DesignPanel.Loading)
                    {
                        PropertiesCB.SelectedIndex = index;
                    }
                    return;
                }
            }
            // No larger key was found, so the item is appended. Appended items are never
            // auto-selected.
            PropertiesCB.Items.Add(sender);
        }

        public void Clear()
        {
            PropertiesCB.Items.Clear();
            PropertiesCB.SelectedIndex = -1;
            propertyGrid.SelectedObject = null;
        }

        /// <summary>
        /// Remove sender from property window.
        /// </summary>
        /// <param name="sender">Item to remove.</param>
        public void Remove(object sender)
        {
            // On this platform removing an item above the selected one selects the removed item
            // for a moment: the handler is detached so that the designer does not select it.
            PropertiesCB.SelectedIndexChanged -= new System.EventHandler(this.PropertiesCB_SelectedIndexChanged);
            PropertiesCB.Items.Remove(sender);
            PropertiesCB.SelectedIndexChanged += new System.EventHandler(this.PropertiesCB_SelectedIndexChanged);
            propertyGrid.SelectedObject = null;
        }

        /// <summary>
        /// Select one or more items.
        /// </summary>
        /// <param name="sender">Selected object(s).</param>
        /// <param name="component">Is object(s) component. User can select devices for the list also.</param>
        public void Select(object[] sender, bool component)
        {
            // A null selection clears the panel, but only when something is shown.
            if (sender == null)
            {
                if (propertyGrid.SelectedObject != null)
                {
                    PropertiesCB.SelectedIndex = -1;
                    propertyGrid.SelectedObject = null;
                }
                return;
            }
            // Descriptors are refreshed for the first object only, before the grid reads them.
            System.ComponentModel.TypeDescriptor.Refresh(sender[0]);            
            propertyGrid.SelectedObjects = sender;
            if (component && sender.Length == 1)
            {
                // The handler is detached so that setting the index does not call
                // DesignPanel.SelectItems back from a selection that came from it.
                PropertiesCB.SelectedIndexChanged -= new System.EventHandler(this.PropertiesCB_SelectedIndexChanged);
                PropertiesCB.SelectedIndex = PropertiesCB.Items.IndexOf(sender[0]);
                PropertiesCB.SelectedIndexChanged += new System.EventHandler(this.PropertiesCB_SelectedIndexChanged);
            }
            else
            {
                // Multiple objects or non-components have no single combo entry, so the combo is
                // cleared. The handler ignores the resulting null item.
                PropertiesCB.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Walks up from the selected grid item to the top entry. Returns null when no grid item is
        /// selected.
        /// </summary>
        private GridItem FindRootGridItem()
        {
            GridItem item = propertyGrid.SelectedGridItem;
            while (item != null)
            {
                if (item.Parent == null)
                {
                    return item;
                }
                item = item.Parent;
            }
            return null;
        }

        /// <summary>
        /// Find grid item
        /// </summary>
        /// <param name="node">item</param>
        /// <param name="label">item name</param>
        /// <returns></returns>
        private GridItem FindGridItem(GridItem node, string label)
        {
            // Labels match case-insensitively. The search is depth-first and the first match wins.
            if (string.Compare(node.Label, label, true) == 0)
            {
                return node;
            }
            foreach (GridItem it in node.GridItems)
            {
                if ((node = FindGridItem(it, label)) != null)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Select item and expand property grid with selected label if enough space.
        /// </summary>
        /// <param name="item">Selected item.</param>
        /// <param name="label">Selected label.</param>
        public void Select(object item, string label)
        {
            if (item == null)
            {
                PropertiesCB.SelectedIndex = -1;
                propertyGrid.SelectedObject = null;
                return;
            }
            //Select Parent.
            propertyGrid.SelectedObject = item;
            GridItem gridItem = FindRootGridItem();
            //Find Item. The grid has no items while it has no window.
            if (gridItem != null && (gridItem = FindGridItem(gridItem, label)) != null)
            {
                propertyGrid.SelectedGridItem = gridItem;
                // Only expandable items are opened, so a plain value is just selected.
                if (gridItem.Expandable)
                {
                    gridItem.Expanded = true;
                }
            }
            //Select Item from the combo box.
            PropertiesCB.SelectedIndexChanged -= new System.EventHandler(this.PropertiesCB_SelectedIndexChanged);
            PropertiesCB.SelectedIndex = PropertiesCB.Items.IndexOf(item);
            PropertiesCB.SelectedIndexChanged += new System.EventHandler(this.PropertiesCB_SelectedIndexChanged);
            // Moves focus to the grid so the chosen label can be edited at once.
            propertyGrid.Select();
        }

        /// <summary>
        /// Update property window content.
        /// </summary>
        /// <param name="sender">Item that is updated.</param>
        public void Update(object sender)
        {
            //Do not re-add if property is updated.
            //It causes lost of selection.
            if (sender is Quarinix.Device.GXProperty)
            {
                propertyGrid.SelectedObject = sender;
                return;
            }
            if (sender == null)
            {
                PropertiesCB.SelectedIndex = -1;
                propertyGrid.SelectedObject = null;
                return;
            }
            // Removing and re-adding places the item by its current key, in case its name changed.
            // Add may also select it again.
            propertyGrid.SelectedObject = sender;
            PropertiesCB.Items.Remove(sender);
            Add(sender);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_Components != null)
                {
                    m_Components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.PropertiesCB = new System.Windows.Forms.ComboBox();
            this.propertyGrid = new Quarinix.DeviceUICtrls.GXPropertyGrid();
            this.SuspendLayout();
            // 
            // PropertiesCB
            // 
            this.PropertiesCB.Dock = System.Windows.Forms.DockStyle.Top;
            this.PropertiesCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PropertiesCB.Location = new System.Drawing.Point(0,3);
            this.PropertiesCB.Name = "PropertiesCB";
            this.PropertiesCB.Size = new System.Drawing.Size(280, 21);
            this.PropertiesCB.Sorted = true;
            this.PropertiesCB.TabIndex = 1;
            this.PropertiesCB.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.PropertiesCB_DrawItem);
            this.PropertiesCB.SelectedIndexChanged += new System.EventHandler(this.PropertiesCB_SelectedIndexChanged);

            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGrid.Location = new System.Drawing.Point(0, 24);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(280, 367);
            this.propertyGrid.TabIndex = 2;
            this.propertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid_PropertyValueChanged);
            // 
            // GXPropertyWnd
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(280, 394);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.PropertiesCB);
            this.Font =new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.HideOnClose = true;
            this.Name = "GXPropertyWnd";
            this.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Properties";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// User selects a new item from the combobox.
        /// </summary>
        private void PropertiesCB_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                object item = PropertiesCB.SelectedItem;
                if (item != null)
                {
                    ArrayList list = new ArrayList(1);
                    list.Add(item);
                    DesignPanel.SelectItems(list);
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(this, ex);
            }
        }

        /// <summary>
        /// Set combo box items color and font.
        /// </summary>
        private void PropertiesCB_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index -1 is drawn for an empty or unselected combo, and an index past the end can
            // arrive while items are changing.
            if (e.Index == -1 || e.Index >= PropertiesCB.Items.Count)
            {
                return;
            }
            e.DrawBackground();
            if ((e.State & DrawItemState.Focus) != 0)
            {
                e.DrawFocusRectangle();
            }
            // Every combo item must implement IComponent here or the cast throws. Items without a
            // site get only a background.
            System.ComponentModel.IComponent comp = (System.ComponentModel.IComponent)PropertiesCB.Items[e.Index];
            System.ComponentModel.ISite site = comp.Site;
            if (site == null)
            {
                return;
            }
            Font boldFont = new Font(e.Font, FontStyle.Bold);
            Brush foreBrush = new SolidBrush(e.ForeColor);
            // The type name starts right after the bold name plus two spaces. For example, if the
            // name measures 60 px, the type starts at Bounds.X + 60.
            SizeF nameSize = e.Graphics.MeasureString(site.Name + "  ", boldFont);
            e.Graphics.DrawString(site.Name + "  ", boldFont, foreBrush, e.Bounds);
            Rectangle rec = e.Bounds;
            rec.X += (int)nameSize.Width;
            e.Graphics.DrawString(comp.GetType().ToString(), e.Font, foreBrush, rec);
            boldFont.Dispose();
            foreBrush.Dispose();
        }

        private void ResetMnu_Click(object sender, System.EventArgs e)
        {
            try
            {
                GridItem item = propertyGrid.SelectedGridItem;
                // Resets the selected grid row's property on the selected object. With no row
                // selected, the exception is shown as an error.
                item.PropertyDescriptor.ResetValue(propertyGrid.SelectedObject);
                propertyGrid.Refresh();
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(this, ex);
            }
        }

        private void DescriptionMnu_Click(object sender, System.EventArgs e)
        {
            propertyGrid.HelpVisible = !propertyGrid.HelpVisible;
        }

        /// <summary>
        /// PropertyGrid property is changed.
        /// </summary>
        private void propertyGrid_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            try
            {
                // Every edit made in the grid is passed to the design panel for validation, and
                // any failure is reported to the user.
                DesignPanel.Validate(propertyGrid.SelectedObject);
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(this, ex);
            }
        }
    }
}
