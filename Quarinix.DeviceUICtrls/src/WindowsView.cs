/*
 * Dockable panel that lists the forms and dialogs of a GXDesignPanel, one ListView row per window,
 * with the window itself in the row's Tag. Selecting a row makes that window the panel's
 * SelectedDlg. The right-click menu adds, removes or reorders windows by calling the panel and
 * updating the list to match. Forms are kept ahead of dialogs: new forms are inserted before the
 * first dialog, and a form cannot move down onto a dialog. Icons come from an image list built at
 * Load in a fixed order, and Update switches a row between the two icons of its pair.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Quarinix.DeviceUICtrls.Properties;
using Quarinix.Device;
using Quarinix.Device.Editor;

namespace Quarinix.DeviceUICtrls
{
	public class WindowsView : WeifenLuo.WinFormsUI.Docking.DockContent
	{
        private ContextMenu contextMenu1;
        /// <summary>
        /// Public so the owner can fill and read it; every handler treats each row's Tag as a Form.
        /// </summary>
        public ListView List;
        /// <summary>
        /// Assigned by the owner; List_MouseDown is the only member that checks it for null before
        /// use.
        /// </summary>
        public GXDesignPanel DesignPanel;
        private MenuItem RemoveMnu;
        private ColumnHeader columnHeader1;
		private MenuItem NewDialogMnu;
        private MenuItem MoveUpMnu;
        private MenuItem MoveDownMnu;
        private MenuItem NewFormMnu;
        private MenuItem Splitter1Mnu;
		private System.ComponentModel.Container m_Components = null;
        
        public WindowsView()
		{
			InitializeComponent();
			// Replaces the English texts set in InitializeComponent with resource strings, so it
			// must run after it.
			UpdateResources();
        }

        /// <summary>
        /// Update objects for selected language.
        /// </summary>
        public void UpdateLanguage(object sender, EventArgs e)
        {
            // Has an event-handler signature so it can be hooked straight to a language-change
            // event.
            UpdateResources();
        }

        /// <summary>
        /// Update objects for selected language.
        /// </summary>
        private void UpdateResources()
        {
            this.columnHeader1.Text = Quarinix.DeviceUICtrls.Properties.Resources.NameTxt;
            this.MoveUpMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.MoveUpTxt;
            this.MoveDownMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.MoveDownTxt;
            this.NewFormMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.NewFormTxt;
            this.NewDialogMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.NewDialogTxt;
            this.RemoveMnu.Text = Quarinix.DeviceUICtrls.Properties.Resources.RemoveTxt;            
        }

        public void CtrlTab()
        {
            try
            {
                // With fewer than two rows there is nothing to cycle to.
                if (List.Items.Count < 2)
                {
                    return;
                }
                // Selection wraps around: with 3 rows, row 1 moves to 2 and row 2 goes back to 0,
                // and when nothing is selected, selection starts at row 0.
                if (List.SelectedItems.Count == 0 || List.SelectedItems[0].Index == List.Items.Count - 1)
                {
                    List.SelectedItems.Clear();
                    List.Items[0].Selected = true;
                }
                else
                {
                    int index = List.SelectedItems[0].Index;
                    List.SelectedItems.Clear();
                    List.Items[index + 1].Selected = true;
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(this, ex);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            //Delete key press is handled in designer.
            if (keyData == Keys.Delete)
            {
                // Returning false reports the key as not handled here, so it continues through
                // normal key processing after the removal.
                RemoveMnu_Click(null, null);
                return false;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

		#region Windows Form code
        /// <summary>
        /// Each menu item's Index matches its order in contextMenu1. HideOnClose keeps the view
        /// alive when the user closes it, so it can be shown again.
        /// </summary>
        private void InitializeComponent()
		{
            this.List = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.MoveUpMnu = new System.Windows.Forms.MenuItem();
            this.MoveDownMnu = new System.Windows.Forms.MenuItem();
            this.Splitter1Mnu = new System.Windows.Forms.MenuItem();
            this.NewFormMnu = new System.Windows.Forms.MenuItem();
            this.NewDialogMnu = new System.Windows.Forms.MenuItem();
            this.RemoveMnu = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // List
            // 
            this.List.AutoArrange = false;
            this.List.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.List.Dock = System.Windows.Forms.DockStyle.Fill;
            this.List.FullRowSelect = true;
            this.List.HideSelection = false;
            this.List.Location = new System.Drawing.Point(0, 0);
            this.List.MultiSelect = false;
            this.List.Name = "List";
            this.List.Size = new System.Drawing.Size(292, 272);
            this.List.TabIndex = 0;
            this.List.UseCompatibleStateImageBehavior = false;
            this.List.View = System.Windows.Forms.View.Details;
            this.List.Resize += new System.EventHandler(this.List_Resize);
            this.List.SelectedIndexChanged += new System.EventHandler(this.List_SelectedIndexChanged);
            this.List.MouseDown += new System.Windows.Forms.MouseEventHandler(this.List_MouseDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 282;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MoveUpMnu,
            this.MoveDownMnu,
            this.Splitter1Mnu,
            this.NewFormMnu,
            this.NewDialogMnu,
            this.RemoveMnu});
            // 
            // MoveUpMnu
            // 
            this.MoveUpMnu.Index = 0;
            this.MoveUpMnu.Text = "Move &Up";
            this.MoveUpMnu.Click += new System.EventHandler(this.MoveUpMnu_Click);
            // 
            // MoveDownMnu
            // 
            this.MoveDownMnu.Index = 1;
            this.MoveDownMnu.Text = "Move &Down";
            this.MoveDownMnu.Click += new System.EventHandler(this.MoveDownMnu_Click);
            // 
            // Splitter1Mnu
            // 
            this.Splitter1Mnu.Index = 2;
            this.Splitter1Mnu.Text = "-";
            // 
            // NewFormMnu
            // 
            this.NewFormMnu.Index = 3;
            this.NewFormMnu.Text = "New &Form";
            this.NewFormMnu.Click += new System.EventHandler(this.NewFormMnu_Click);
            // 
            // NewDialogMnu
            // 
            this.NewDialogMnu.Index = 4;
            this.NewDialogMnu.Text = "New &Dialog";
            this.NewDialogMnu.Click += new System.EventHandler(this.NewMnu_Click);
            // 
            // RemoveMnu
            // 
            this.RemoveMnu.Index = 5;
            this.RemoveMnu.Text = "&Remove";
            this.RemoveMnu.Click += new System.EventHandler(this.RemoveMnu_Click);
            // 
            // WindowsView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 272);
            this.Controls.Add(this.List);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HideOnClose = true;
            this.Name = "WindowsView";
            this.Text = "WindowsView";
            this.Load += new System.EventHandler(this.WindowsView_Load);
            this.ResumeLayout(false);

        }
		#endregion

        private void NewMnu_Click(object sender, System.EventArgs e)
        {
            // Clearing first leaves the new row as the only selection. Selecting it then makes
            // List_SelectedIndexChanged pass the dialog to DesignPanel.
            List.SelectedItems.Clear();
            Form dlg = DesignPanel.AddDialog();
            ListViewItem item = List.Items.Add(dlg.Text);
            // Icon 2 is the dialog image in the list built by WindowsView_Load.
            item.ImageIndex = item.StateImageIndex = 2;
            item.Tag = dlg;
            item.Selected = true;
        }

        private void NewFormMnu_Click(object sender, System.EventArgs e)
        {
            // With no dialog the form goes at the end; otherwise it goes just before the first
            // dialog. For rows [F, F, D], the first dialog is at 2, so index becomes 1 and the
            // form is inserted at 2, giving [F, F, new, D].
            int index = List.Items.Count - 1;
            //Find first dialog.
            foreach (ListViewItem it in List.Items)
            {
                // This is an exact type check, so subclasses of GXDialog are not treated as
                // dialogs here.
                if (it.Tag.GetType() == typeof(GXDialog))
                {
                    index = it.Index - 1;
                    break;
                }
            }
            List.SelectedItems.Clear();
            Form frm = DesignPanel.AddForm();
            ListViewItem item = List.Items.Insert(index + 1, frm.Text);
            item.ImageIndex = item.StateImageIndex = 0;
            item.Tag = frm;
            item.Selected = true;
        }

        private void RemoveMnu_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (List.SelectedItems.Count == 0)
                {
                    return;
                }
                // Nothing is removed unless the user answers Yes.
                if (GXCommon.ShowExclamation(Quarinix.DeviceUICtrls.Properties.Resources.RemoveDlgTxt) != DialogResult.Yes)
				{
					return;
				}
                int index = 0;
                Form parent = null;
				System.ComponentModel.IComponent component = null;

                //Check that there are forms left when form is removed.
                int remainingForms = 0;
                foreach (ListViewItem it in List.Items)
                {
                    if (it.Tag is GXForm)
                    {
                        ++remainingForms; 
                    }                    
                }
                //Find how many forms are seleceted to remove.
                foreach (ListViewItem sel in this.List.SelectedItems)
                {
                    if (sel.Tag is GXForm)
                    {
                        --remainingForms;
                    }
                }
                // At least one form must remain. Selecting the only form leaves 0, and the removal
                // is refused with a message through the catch below.
                if (remainingForms < 1)
                {
                    throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.CannotRemoveAllFormsTxt);
                }
                
                foreach (ListViewItem sel in this.List.SelectedItems)
				{
					// A window still in use stops the removal with an error naming the form and
					// the component that use it.
					if (DesignPanel.IsInUse(sel.Tag, ref parent, ref component))
					{
						throw new Exception(string.Format(Quarinix.DeviceUICtrls.Properties.Resources.FailedToRemoveItemTxt, sel.Tag.ToString(), 
							parent.Name, component.Site.Name));
					}
					index = List.Items.IndexOf(sel);
					// Forms and dialogs alike are removed from the panel through RemoveDialog.
					DesignPanel.RemoveDialog((Form)sel.Tag);
					List.Items.Remove(sel);
				}
				// Selects the row that took the removed row's place, or the new last row when the
				// last one was removed: removing row 3 of 4 selects row 2. The form check above
				// ensures the list is not empty here.
				List.Items[Math.Min(index, List.Items.Count - 1)].Selected = true;
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }

		public void Update(object sender)
		{
			// Only Form senders are handled; anything else is ignored.
			if (sender == null || !(sender is Form))
			{
				return;
			}
			foreach (ListViewItem it in List.Items)
			{
				// Rows are matched by reference to the window held in their Tag.
				if (it.Tag == sender)
				{
					// A sited component shows its designer name; an unsited one falls back to
					// ToString.
					if (((System.ComponentModel.IComponent)sender).Site != null)
					{
                        it.Text = ((System.ComponentModel.IComponent)sender).Site.Name;
					}
					else
					{
						it.Text = sender.ToString();
					}
					// A visible dialog switches to the second icon of its pair (0 to 1, 2 to 3),
					// and the break skips the reset below.
					if (sender is GXDialog && ((GXDialog)sender).Visible)
					{
						if (it.StateImageIndex == 0)
						{
							it.StateImageIndex = 1;
						}
						else if (it.StateImageIndex == 2)
						{
							it.StateImageIndex = 3;
						}
						break;
					}
					// Any other window returns to the first icon of its pair (1 to 0, 3 to 2).
					if (it.StateImageIndex == 1)
					{
						it.StateImageIndex = 0;
					}
					else if (it.StateImageIndex == 3)
					{
						it.StateImageIndex = 2;
					}
					break;
				}
			}
		}

        public void ShowItems(System.Collections.ICollection dialogs)
        {
            // The list is rebuilt from scratch, so previous rows and the previous selection are
            // discarded.
            List.Items.Clear();
            System.Windows.Forms.Form frm;
            ListViewItem item;
            foreach (object dlg in dialogs)
            {
                // IsSubclassOf excludes the Form type itself, so only derived windows are listed.
                // Each listed window must be sited, because its Site.Name becomes the row text.
                if (dlg.GetType().IsSubclassOf(typeof(System.Windows.Forms.Form)))
                {
                    frm = (Form)dlg;
                    item = null;
                    if (frm is GXForm)
                    {
                        int pos = ((GXForm)frm).Index;
                        // An Index of -1 marks a form with no saved position. It is appended, and
                        // the row index it receives is stored back as its position.
                        if (pos == -1)
                        {
                            item = List.Items.Add(frm.Site.Name);
                            ((GXForm)frm).Index = item.Index;
                        }
                        else
                        {
                            // A form is put at its saved position, so forms appear in their saved
                            // order whatever order the collection has; a position beyond the forms
                            // listed so far puts it at the end.
                            item = List.Items.Insert(Math.Min(((GXForm)frm).Index, List.Items.Count), frm.Site.Name);
                        }
                    }
                    else
                    {
                        item = List.Items.Add(frm.Site.Name);
                    }
                    // Icon 0 goes only to the exact GXForm type; every other window, including
                    // GXForm subclasses, gets dialog icon 2.
                    item.ImageIndex = item.StateImageIndex = (dlg.GetType() == typeof(GXForm)) ? 0 : 2;
                    item.Tag = frm;
                }
            }
            if (List.Items.Count > 0)
            {
                // Selecting the first row also makes it DesignPanel.SelectedDlg through
                // List_SelectedIndexChanged.
                List.Items[0].Selected = true;
            }
        }

		public void Clear()
		{
			List.Items.Clear();
		}

		public void Remove(object sender)
		{
			if (sender == null)
			{
				return;
			}
			foreach (ListViewItem it in List.Items)
			{
				// Only the first row holding the sender is removed.
				if (it.Tag == sender)
				{
					List.Items.Remove(it);
					break;
				}
			}
		}

		private void List_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Ignores the zero-selection state that occurs while selection is cleared before a new
			// row is selected, as in NewMnu_Click.
			if (List.SelectedItems.Count != 1)
			{
				return;
			}
            DesignPanel.SelectedDlg = (Form)List.SelectedItems[0].Tag;          
		}

		private void List_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
			{
				return;
			}
			Point pnt = new Point(e.X, e.Y);
			// The add items, and the whole menu, are available only when a panel with a selected
			// window exists; otherwise a right-click does nothing.
			this.NewFormMnu.Enabled = NewDialogMnu.Enabled = DesignPanel != null && DesignPanel.SelectedDlg != null;
            if (NewDialogMnu.Enabled)
            {
                // The row under the cursor becomes the selection. Clicking empty space keeps the
                // current selection but disables Remove and both Move items.
                ListViewItem item = List.GetItemAt(pnt.X, pnt.Y);
                if (item != null)
                {
                    List.SelectedItems.Clear();
                    item.Selected = true;
                }
                RemoveMnu.Enabled = item != null;
                // Moving is allowed only for rows whose window is exactly a GXForm, so dialogs are
                // never reordered. Short-circuiting keeps item.Tag from being read when item is
                // null.
                MoveDownMnu.Enabled = MoveUpMnu.Enabled = RemoveMnu.Enabled &&
                    item.Tag.GetType() == typeof(GXForm) && List.SelectedItems.Count == 1;
                if (item != null)
                {
                    if (List.SelectedItems[0].Index < 1)
                    {
                        MoveUpMnu.Enabled = false;
                    }
                    int index = List.SelectedItems[0].Index;
                    // Move Down is disabled on the last row and when the next row is a dialog, so
                    // forms never pass the first dialog.
                    if (List.Items.Count <= index + 1 ||
                        List.Items[index + 1].Tag.GetType() == typeof(GXDialog))
                    {
                        MoveDownMnu.Enabled = false;
                    }
                }
                contextMenu1.Show(this, pnt);
            }
		}

        private void WindowsView_Load(object sender, EventArgs e)
        {
            try
            {
                // The images are added in a fixed order that the rest of the class relies on: 0 is
                // the form, 1 the form variant, 2 the dialog and 3 the dialog variant.
                List.SmallImageList = new ImageList();
                ToolboxBitmapAttribute attribute = new ToolboxBitmapAttribute(typeof(GXForm));
                Bitmap image = (Bitmap)attribute.GetImage(null);
                image.MakeTransparent();
                List.SmallImageList.Images.Add(image);
                // Each variant is produced by drawing ControlPaint.DrawImageDisabled onto a copy
                // of the icon.
                Bitmap disabledImage = (Bitmap)image.Clone();
                using (Graphics g = Graphics.FromImage(disabledImage))
                {
                    ControlPaint.DrawImageDisabled(g, image, 0, 0, Color.Transparent);
                }
                List.SmallImageList.Images.Add(disabledImage);

                attribute = new ToolboxBitmapAttribute(typeof(GXDialog));
                image = (Bitmap)attribute.GetImage(null);
                image.MakeTransparent();
                List.SmallImageList.Images.Add(image);
                disabledImage = (Bitmap)image.Clone();
                using (Graphics g = Graphics.FromImage(disabledImage))
                {
                    ControlPaint.DrawImageDisabled(g, image, 0, 0, Color.Transparent);
                }
                List.SmallImageList.Images.Add(disabledImage);
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(this, ex);
            }
        }

        private void List_Resize(object sender, EventArgs e)
        {
            Quarinix.Device.GXCommon.AutosizeListView(this.List);
        }

        private void MoveUpMnu_Click(object sender, EventArgs e)
        {
            // List_MouseDown disables this item on row 0, so a row above always exists here.
            MoveItem(-1);
        }

        private void MoveDownMnu_Click(object sender, EventArgs e)
        {
            MoveItem(1);
        }

        private void MoveItem(int offset)
        {
            // Requires exactly one selected row, a neighbour at index + offset, and GXForm Tags on
            // both rows; List_MouseDown enforces these before enabling the move items.
            int index = List.SelectedItems[0].Index;
            ListViewItem from = List.Items[index].Clone() as ListViewItem;
            ListViewItem to = List.Items[index + offset].Clone() as ListViewItem;
            ((GXForm)(from.Tag)).Index = index + offset;
            ((GXForm)(to.Tag)).Index = index;
            // Removing the neighbour, inserting a copy and then overwriting that slot leaves the
            // two rows swapped. For example, moving row 2 up puts the selected form on row 1 and
            // the former row 1 on row 2, matching the Index values set above.
            List.Items.RemoveAt(index + offset);
            List.Items.Insert(index, from);
            List.Items[index] = to;
            // Marks the panel dirty, because the order of the forms is part of the design.
            DesignPanel.PanelDirty = true;
        }
    }
}
