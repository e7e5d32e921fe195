/*
 * Searches either a GXDevicesTreeView or a GXDevicesListView for text, depending on which
 * constructor built the dialog. The other view field stays null, and FindNextBtn_Click uses
 * whichever one is set. In tree mode the user picks a FindTargetType, and SelectCorrectDepth moves
 * the start node up the tree. Hits are collected in a skip list so that each press can move to a
 * node not yet found. In list mode the search starts after the selected row, and both modes select
 * the hit and report a miss through GXCommon.ShowError.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Quarinix.Device;
using System.Collections;
using Quarinix.DeviceUICtrls.Properties;

#endregion

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Find dialog is used to find different kind of items from the Navigator window.
    /// </summary>
    public class FindDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Label to what text user is trying to search.
        /// </summary>
        private System.Windows.Forms.Label FindWhatLbl;
        /// <summary>
        /// Text that user want to search.
        /// </summary>
        private System.Windows.Forms.TextBox FindTB;
        /// <summary>
        /// Close dialog button.
        /// </summary>
        private System.Windows.Forms.Button CloseBtn;
        /// <summary>
        /// Find Next button is used to search next item.
        /// </summary>
        private System.Windows.Forms.Button FindNextBtn;
        /// <summary>
        /// Selected node.
        /// </summary>
        private TreeNode m_SelectedNode;
        private GXDevicesTreeView m_View;
        private GXDevicesListView m_List;
        /// <summary>
        /// Holds the nodes already returned in tree mode and is passed to every Find call. It is
        /// emptied after a miss, so the next press can return the same nodes again.
        /// </summary>
        private System.Collections.ArrayList m_SkipList = new System.Collections.ArrayList();
        private System.Windows.Forms.CheckBox MatchCaseCB;
        private System.Windows.Forms.CheckBox MatchWholeWordCB;
        private System.Windows.Forms.Label SearchLbl;
        private GXEnumComboBox SearchCB;
        private System.Windows.Forms.CheckBox NameOnlyCb;
        private System.ComponentModel.Container m_Components;

        public FindDlg(GXDevicesTreeView view)
        {
            InitializeComponent();
            // The start node is captured once here and never updated. Progress between presses
            // relies on m_SkipList.
            m_SelectedNode = view.SelectedNode;
            m_View = view;
            UpdateResources();
            // NameOnlyCb is used only in list mode, where its value goes to
            // GXDevicesListView.Find.
            NameOnlyCb.Visible = false;
            SearchCB.ShowEnum(typeof(FindTargetType));
            // None is removed after ShowEnum because SelectCorrectDepth returns no start node for
            // it. All is the default.
            SearchCB.Items.Remove(FindTargetType.None);
            SearchCB.SelectedItem = FindTargetType.All;
        }

        public FindDlg(GXDevicesListView list)
        {
            InitializeComponent();
            m_List = list;
            UpdateResources();
            // List mode has no target type, so the search-kind combo box and its label are hidden
            // and SearchCB.SelectedItem is never read.
            SearchCB.Visible = false;
            SearchLbl.Visible = false;
        }

        /// <summary>
        /// Update string from resources.
        /// </summary>
        private void UpdateResources()
        {
            CloseBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.CloseTxt;
            FindNextBtn.Text = Quarinix.DeviceUICtrls.Properties.Resources.FindNextTxt;
            FindWhatLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.FindWhatTxt;
            MatchCaseCB.Text = Quarinix.DeviceUICtrls.Properties.Resources.MatchCaseTxt;
            MatchWholeWordCB.Text = Quarinix.DeviceUICtrls.Properties.Resources.MatchWholeWordTxt;
            SearchLbl.Text = Quarinix.DeviceUICtrls.Properties.Resources.SearchTxt;
            NameOnlyCb.Text = Quarinix.DeviceUICtrls.Properties.Resources.SearchNameOnlyTxt;
            this.Text = Quarinix.DeviceUICtrls.Properties.Resources.FindTxt;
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
            this.FindWhatLbl = new System.Windows.Forms.Label();
            this.FindTB = new System.Windows.Forms.TextBox();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.FindNextBtn = new System.Windows.Forms.Button();
            this.MatchCaseCB = new System.Windows.Forms.CheckBox();
            this.MatchWholeWordCB = new System.Windows.Forms.CheckBox();
            this.SearchLbl = new System.Windows.Forms.Label();
            this.SearchCB = new Quarinix.DeviceUICtrls.GXEnumComboBox();
            this.NameOnlyCb = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // FindWhatLbl
            // 
            this.FindWhatLbl.Location = new System.Drawing.Point(16, 16);
            this.FindWhatLbl.Name = "FindWhatLbl";
            this.FindWhatLbl.Size = new System.Drawing.Size(96, 16);
            this.FindWhatLbl.TabIndex = 0;
            this.FindWhatLbl.Text = "Find what:";
            // 
            // FindTB
            // 
            this.FindTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FindTB.Location = new System.Drawing.Point(120, 16);
            this.FindTB.Name = "FindTB";
            this.FindTB.Size = new System.Drawing.Size(232, 20);
            this.FindTB.TabIndex = 0;
            // 
            // CloseBtn
            // 
            this.CloseBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseBtn.Location = new System.Drawing.Point(360, 48);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(96, 24);
            this.CloseBtn.TabIndex = 5;
            this.CloseBtn.Text = "Close";
            // 
            // FindNextBtn
            // 
            this.FindNextBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.FindNextBtn.Location = new System.Drawing.Point(360, 16);
            this.FindNextBtn.Name = "FindNextBtn";
            this.FindNextBtn.Size = new System.Drawing.Size(96, 24);
            this.FindNextBtn.TabIndex = 4;
            this.FindNextBtn.Text = "Find Next";
            this.FindNextBtn.Click += new System.EventHandler(this.FindNextBtn_Click);
            // 
            // MatchCaseCB
            // 
            this.MatchCaseCB.Location = new System.Drawing.Point(16, 80);
            this.MatchCaseCB.Name = "MatchCaseCB";
            this.MatchCaseCB.Size = new System.Drawing.Size(176, 16);
            this.MatchCaseCB.TabIndex = 2;
            this.MatchCaseCB.Text = "Match Case";
            // 
            // MatchWholeWordCB
            // 
            this.MatchWholeWordCB.Location = new System.Drawing.Point(16, 104);
            this.MatchWholeWordCB.Name = "MatchWholeWordCB";
            this.MatchWholeWordCB.Size = new System.Drawing.Size(176, 16);
            this.MatchWholeWordCB.TabIndex = 3;
            this.MatchWholeWordCB.Text = "Match whole word";
            // 
            // SearchLbl
            // 
            this.SearchLbl.Location = new System.Drawing.Point(16, 48);
            this.SearchLbl.Name = "SearchLbl";
            this.SearchLbl.Size = new System.Drawing.Size(96, 16);
            this.SearchLbl.TabIndex = 7;
            this.SearchLbl.Text = "Search:";
            // 
            // SearchCB
            // 
            this.SearchCB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SearchCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SearchCB.Location = new System.Drawing.Point(120, 48);
            this.SearchCB.Name = "SearchCB";
            this.SearchCB.Size = new System.Drawing.Size(232, 21);
            this.SearchCB.Sorted = true;
            this.SearchCB.TabIndex = 1;
            // 
            // NameOnlyCb
            // 
            this.NameOnlyCb.Location = new System.Drawing.Point(16, 56);
            this.NameOnlyCb.Name = "NameOnlyCb";
            this.NameOnlyCb.Size = new System.Drawing.Size(176, 16);
            this.NameOnlyCb.TabIndex = 8;
            this.NameOnlyCb.Text = "NameOnlyCb";
            // 
            // FindDlg
            // 
            this.AcceptButton = this.FindNextBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.CloseBtn;
            this.ClientSize = new System.Drawing.Size(464, 134);
            this.Controls.Add(this.NameOnlyCb);
            this.Controls.Add(this.SearchCB);
            this.Controls.Add(this.SearchLbl);
            this.Controls.Add(this.MatchWholeWordCB);
            this.Controls.Add(this.MatchCaseCB);
            this.Controls.Add(this.FindNextBtn);
            this.Controls.Add(this.CloseBtn);
            this.Controls.Add(this.FindTB);
            this.Controls.Add(this.FindWhatLbl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FindDlg";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Find next device component.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void FindNextBtn_Click(object sender, System.EventArgs e)
        {
            // Only one of m_View and m_List is set, so exactly one search runs.
            if (m_View != null)
            {
                FindNextTreeItem();
            }
            else if (m_List != null)
            {
                FindNextListItem();
            }
        }

        /// <summary>
        /// Find next navigator component.
        /// </summary>
        private void FindNextTreeItem()
        {
            try
            {
                // SelectCorrectDepth returns null when no node was selected as the dialog opened,
                // and that null is passed to Find as the start.
                TreeNode node = SelectCorrectDepth(m_SelectedNode, (FindTargetType)SearchCB.SelectedItem);
                TreeNode resultNode = m_View.Find(node, FindTB.Text, (FindTargetType)SearchCB.SelectedItem, MatchCaseCB.Checked, MatchWholeWordCB.Checked, this.m_SkipList);
                if (resultNode != null)
                {
                    // Do not let to find same node.
                    m_SkipList.Add(resultNode);
                    // Only the view's selection moves. m_SelectedNode is unchanged, so the next
                    // press starts from the same node again.
                    m_View.SelectedNode = resultNode;
                }
                else
                {
                    // Clear list.
                    m_SkipList = new System.Collections.ArrayList();
                    // The miss is reported by the catch block below, after the skip list has been
                    // emptied.
                    throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.NoSearchHitsTxt);
                }
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(this, ex);
            }
        }

        /// <summary>
        /// Chooses the node the tree search starts from by climbing parents from node, according to
        /// the target type. With All, Name or Value, a leaf climbs one level and a node with
        /// children stays. For device targets, a GXDevice node climbs 1, a table or category 2 and
        /// a property 3. For table or category targets, a table or category climbs 1 and a property
        /// 2. For property targets, a property climbs 1. Any other node stays put.
        /// </summary>
        private TreeNode SelectCorrectDepth(TreeNode node, FindTargetType targetType)
        {
            if (node == null || targetType == FindTargetType.None)
            {
                return null;
            }
            try
            {
                int depth = 0;
                switch(targetType)
                {
                    case FindTargetType.All:
                    case FindTargetType.Name:
                    case FindTargetType.Value:
                        if (node.Nodes.Count == 0)
                        {
                            depth = 1;
                        }
                        break;
                    // Group search starts at a node with a GXDeviceGroup child, else at its group
                    // parent. Failing both, it starts at the first root node when the device list
                    // is shown, or gets null when it is not.
                    case FindTargetType.DeviceGroupName:
                        foreach (TreeNode it in node.Nodes)
                        {
                            if (it.Tag is GXDeviceGroup)
                            {
                                return node;
                            }
                        }
                        if (node.Parent != null && node.Parent.Tag is GXDeviceGroup)
                        {
                            return node.Parent;
                        }
                        return m_View.ShowDeviceList ? m_View.Nodes[0] : null; 
                    case FindTargetType.DeviceName:
                    case FindTargetType.DeviceType:
                        if (node.Tag is GXDevice)
                        {
                            depth = 1;
                        }
                        else if (node.Tag is GXTable || node.Tag is GXCategory)
                        {
                            depth = 2;
                        }
                        else if (node.Tag is GXProperty)
                        {
                            depth = 3;
                        }
                        break;
                    case FindTargetType.TableName:
                    case FindTargetType.CategoryName:
                        if (node.Tag is GXTable || node.Tag is GXCategory)
                        {
                            depth = 1;
                        }
                        else if (node.Tag is GXProperty)
                        {
                            depth = 2;
                        }
                        break;
                    case FindTargetType.PropertyName:
                    case FindTargetType.PropertyValue:
                    case FindTargetType.PropertyType:
                        if (node.Tag is GXProperty)
                        {
                            depth = 1;
                        }
                        break;
                    default:
                        depth = 0;
                        break;
                }
                TreeNode nextNode = node;
                // Example: a GXProperty node with target DeviceName climbs three Parent links. If
                // the chain runs out on the last step, nextNode becomes null and null is returned.
                // If it runs out sooner, the next step throws and the catch returns the original
                // node.
                for (int pos = 0; pos != depth; ++pos)
                {
                    nextNode = nextNode.Parent;
                }
                return nextNode; 
            }
            catch(Exception)
            {
            }
            // Reached only when the parent walk throws.
            return node;
        }

        /// <summary>
        /// Find next navigator component.
        /// </summary>
        private void FindNextListItem()
        {
            try
            {
                // The search starts after the selected row, or from index 0 with nothing
                // selected.
                int index = 0;
                if (m_List.SelectedItems.Count > 0)
                {
                    // With the last row selected, the start index equals the item count.
                    index = m_List.SelectedItems[0].Index + 1;
                }
                ListViewItem resultItem = m_List.Find(index, FindTB.Text, MatchCaseCB.Checked, MatchWholeWordCB.Checked, NameOnlyCb.Checked);
                if (resultItem != null)
                {
                    // Clearing first leaves only the hit selected, so the next press starts
                    // after it.
                    m_List.SelectedItems.Clear();
                    resultItem.Selected = true;
                }
                else
                {
                    // A miss leaves the selection unchanged, so pressing again repeats the same
                    // search.
                    throw new Exception(Quarinix.DeviceUICtrls.Properties.Resources.NoSearchHitsTxt);
                }
            }
            catch (Exception ex)
            {
                // Nothing here closes the dialog, so it stays open after the message.
                Quarinix.Device.GXCommon.ShowError(this, ex);
            }
        }
    }
}
