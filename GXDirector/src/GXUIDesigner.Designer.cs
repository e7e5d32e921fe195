namespace GXDirector
{
    public class GXUIDesigner : System.Windows.Forms.Form
    {
        private Quarinix.DeviceUICtrls.WindowsView m_WindowList = new Quarinix.DeviceUICtrls.WindowsView();
        private Quarinix.DeviceUICtrls.GXDesignForm m_DesignForm = new Quarinix.DeviceUICtrls.GXDesignForm();
        private Quarinix.DeviceUICtrls.GXPropertyWnd m_Properties = new Quarinix.DeviceUICtrls.GXPropertyWnd();
        private Quarinix.DeviceUICtrls.GXToolboxForm m_Toolbox = new Quarinix.DeviceUICtrls.GXToolboxForm();
        private Quarinix.DeviceUICtrls.TaskList m_TaskList = new Quarinix.DeviceUICtrls.TaskList();

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem FileMnu;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem ImportMnu;
        private System.Windows.Forms.MenuItem ExportMnu;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem CloseMnu;
        private System.Windows.Forms.MenuItem EditMnu;
        private System.Windows.Forms.MenuItem CutMnu;
        private System.Windows.Forms.MenuItem CopyMnu;
        private System.Windows.Forms.MenuItem PasteMnu;
        private System.Windows.Forms.MenuItem DeleteMnu;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem SelectAllMnu;
        private System.Windows.Forms.MenuItem menuItemView;
        private System.Windows.Forms.MenuItem ViewPropertyMnu;
        private System.Windows.Forms.MenuItem ViewToolboxMnu;
        private System.Windows.Forms.MenuItem DialogListMnu;
        private System.Windows.Forms.MenuItem TaskListMnu;
        private System.Windows.Forms.MenuItem menuItem14;
        private System.Windows.Forms.MenuItem DefaultLayoutMnu;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem ViewUserModeMnu;
        private System.Windows.Forms.MenuItem UserModeNormalMnu;
        private System.Windows.Forms.MenuItem UserModeExperiencedMnu;
        private System.Windows.Forms.MenuItem UpdateMnu;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem BringToFrontPopUpMnu;
        private System.Windows.Forms.MenuItem SendToBackPopUpMnu;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem LockPopUpMnu;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem CutPopUpMnu;
        private System.Windows.Forms.MenuItem CopyPopUpMnu;
        private System.Windows.Forms.MenuItem PastePopUpMnu;
        private System.Windows.Forms.MenuItem DeletePopUpMnu;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem PropertiesPopUpMnu;
        private Quarinix.Device.GXDeviceList List;

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            WeifenLuo.WinFormsUI.Docking.DockPanelSkin dockPanelSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPanelSkin();
            WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin autoHideStripSkin1 = new WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient1 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin dockPaneStripSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient dockPaneStripGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient2 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient2 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient3 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient4 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient5 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient3 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient6 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient7 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.FileMnu = new System.Windows.Forms.MenuItem();
            this.UpdateMnu = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.ImportMnu = new System.Windows.Forms.MenuItem();
            this.ExportMnu = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.CloseMnu = new System.Windows.Forms.MenuItem();
            this.EditMnu = new System.Windows.Forms.MenuItem();
            this.CutMnu = new System.Windows.Forms.MenuItem();
            this.CopyMnu = new System.Windows.Forms.MenuItem();
            this.PasteMnu = new System.Windows.Forms.MenuItem();
            this.DeleteMnu = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.SelectAllMnu = new System.Windows.Forms.MenuItem();
            this.menuItemView = new System.Windows.Forms.MenuItem();
            this.ViewPropertyMnu = new System.Windows.Forms.MenuItem();
            this.ViewToolboxMnu = new System.Windows.Forms.MenuItem();
            this.DialogListMnu = new System.Windows.Forms.MenuItem();
            this.TaskListMnu = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.DefaultLayoutMnu = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.ViewUserModeMnu = new System.Windows.Forms.MenuItem();
            this.UserModeNormalMnu = new System.Windows.Forms.MenuItem();
            this.UserModeExperiencedMnu = new System.Windows.Forms.MenuItem();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.BringToFrontPopUpMnu = new System.Windows.Forms.MenuItem();
            this.SendToBackPopUpMnu = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.LockPopUpMnu = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.CutPopUpMnu = new System.Windows.Forms.MenuItem();
            this.CopyPopUpMnu = new System.Windows.Forms.MenuItem();
            this.PastePopUpMnu = new System.Windows.Forms.MenuItem();
            this.DeletePopUpMnu = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.PropertiesPopUpMnu = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            //
            // dockPanel
            //
            this.dockPanel.ActiveAutoHideContent = null;
            this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel.DockBackColor = System.Drawing.SystemColors.AppWorkspace;
            this.dockPanel.DockBottomPortion = 150;
            this.dockPanel.DockLeftPortion = 200;
            this.dockPanel.DockRightPortion = 200;
            this.dockPanel.DockTopPortion = 150;
            this.dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingSdi;
            this.dockPanel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.World, ((byte)(0)));
            this.dockPanel.Location = new System.Drawing.Point(0, 0);
            this.dockPanel.Name = "dockPanel";
            this.dockPanel.RightToLeftLayout = true;
            this.dockPanel.Size = new System.Drawing.Size(684, 441);
            dockPanelGradient1.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient1.StartColor = System.Drawing.SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
            tabGradient1.EndColor = System.Drawing.SystemColors.Control;
            tabGradient1.StartColor = System.Drawing.SystemColors.Control;
            tabGradient1.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient1;
            autoHideStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient2.EndColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.StartColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
            dockPanelGradient2.EndColor = System.Drawing.SystemColors.Control;
            dockPanelGradient2.StartColor = System.Drawing.SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient2;
            tabGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            dockPaneStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            tabGradient4.EndColor = System.Drawing.SystemColors.ActiveCaption;
            tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient4.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
            tabGradient4.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
            tabGradient5.EndColor = System.Drawing.SystemColors.Control;
            tabGradient5.StartColor = System.Drawing.SystemColors.Control;
            tabGradient5.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
            dockPanelGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient3;
            tabGradient6.EndColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient6.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
            tabGradient7.EndColor = System.Drawing.Color.Transparent;
            tabGradient7.StartColor = System.Drawing.Color.Transparent;
            tabGradient7.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            this.dockPanel.TabIndex = 6;
            //
            // mainMenu
            //
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.FileMnu,
            this.EditMnu,
            this.menuItemView});
            //
            // FileMnu
            //
            this.FileMnu.Index = 0;
            this.FileMnu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.UpdateMnu,
            this.menuItem4,
            this.ImportMnu,
            this.ExportMnu,
            this.menuItem8,
            this.CloseMnu});
            this.FileMnu.Text = "&File";
            //
            // UpdateMnu
            //
            this.UpdateMnu.Index = 0;
            this.UpdateMnu.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.UpdateMnu.Text = "Update";
            this.UpdateMnu.Click += new System.EventHandler(this.UpdateMnu_Click);
            //
            // menuItem4
            //
            this.menuItem4.Index = 1;
            this.menuItem4.Text = "-";
            //
            // ImportMnu
            //
            this.ImportMnu.Index = 2;
            this.ImportMnu.Text = "&Import...";
            //
            // ExportMnu
            //
            this.ExportMnu.Index = 3;
            this.ExportMnu.Text = "Export...";
            //
            // menuItem8
            //
            this.menuItem8.Index = 4;
            this.menuItem8.Text = "-";
            //
            // CloseMnu
            //
            this.CloseMnu.Index = 5;
            this.CloseMnu.Text = "&Close";
            this.CloseMnu.Click += new System.EventHandler(this.CloseMnu_Click);
            //
            // EditMnu
            //
            this.EditMnu.Index = 1;
            this.EditMnu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.CutMnu,
            this.CopyMnu,
            this.PasteMnu,
            this.DeleteMnu,
            this.menuItem3,
            this.SelectAllMnu});
            this.EditMnu.Text = "&Edit";
            //
            // CutMnu
            //
            this.CutMnu.Index = 0;
            this.CutMnu.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.CutMnu.Text = "Cu&t";
            this.CutMnu.Click += new System.EventHandler(this.CutMnu_Click);
            //
            // CopyMnu
            //
            this.CopyMnu.Index = 1;
            this.CopyMnu.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.CopyMnu.Text = "&Copy";
            this.CopyMnu.Click += new System.EventHandler(this.CopyMnu_Click);
            //
            // PasteMnu
            //
            this.PasteMnu.Index = 2;
            this.PasteMnu.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.PasteMnu.Text = "&Paste";
            this.PasteMnu.Click += new System.EventHandler(this.PasteMnu_Click);
            //
            // DeleteMnu
            //
            this.DeleteMnu.Index = 3;
            this.DeleteMnu.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.DeleteMnu.Text = "&Delete";
            this.DeleteMnu.Click += new System.EventHandler(this.DeleteMnu_Click);
            //
            // menuItem3
            //
            this.menuItem3.Index = 4;
            this.menuItem3.Text = "-";
            //
            // SelectAllMnu
            //
            this.SelectAllMnu.Index = 5;
            this.SelectAllMnu.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
            this.SelectAllMnu.Text = "Select &All";
            this.SelectAllMnu.Click += new System.EventHandler(this.SelectAllMnu_Click);
            //
            // menuItemView
            //
            this.menuItemView.Index = 2;
            this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ViewPropertyMnu,
            this.ViewToolboxMnu,
            this.DialogListMnu,
            this.TaskListMnu,
            this.menuItem14,
            this.DefaultLayoutMnu,
            this.menuItem1,
            this.ViewUserModeMnu});
            this.menuItemView.MergeOrder = 1;
            this.menuItemView.Text = "&View";
            //
            // ViewPropertyMnu
            //
            this.ViewPropertyMnu.Index = 0;
            this.ViewPropertyMnu.Shortcut = System.Windows.Forms.Shortcut.F4;
            this.ViewPropertyMnu.Text = "&Property Window";
            this.ViewPropertyMnu.Click += new System.EventHandler(this.ViewPropertyMnu_Click);
            //
            // ViewToolboxMnu
            //
            this.ViewToolboxMnu.Index = 1;
            this.ViewToolboxMnu.Text = "&Toolbox";
            this.ViewToolboxMnu.Click += new System.EventHandler(this.ViewToolboxMnu_Click);
            //
            // DialogListMnu
            //
            this.DialogListMnu.Index = 2;
            this.DialogListMnu.Text = "Window list";
            this.DialogListMnu.Click += new System.EventHandler(this.DialogListMnu_Click);
            //
            // TaskListMnu
            //
            this.TaskListMnu.Index = 3;
            this.TaskListMnu.Text = "Task List";
            this.TaskListMnu.Click += new System.EventHandler(this.TaskListMnu_Click);
            //
            // menuItem14
            //
            this.menuItem14.Index = 4;
            this.menuItem14.Text = "-";
            //
            // DefaultLayoutMnu
            //
            this.DefaultLayoutMnu.Index = 5;
            this.DefaultLayoutMnu.Text = "Reset Default Layout";
            this.DefaultLayoutMnu.Click += new System.EventHandler(this.DefaultLayoutMnu_Click);
            //
            // menuItem1
            //
            this.menuItem1.Index = 6;
            this.menuItem1.Text = "-";
            //
            // ViewUserModeMnu
            //
            this.ViewUserModeMnu.Index = 7;
            this.ViewUserModeMnu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.UserModeNormalMnu,
            this.UserModeExperiencedMnu});
            this.ViewUserModeMnu.Text = "User Mode";
            //
            // UserModeNormalMnu
            //
            this.UserModeNormalMnu.Checked = true;
            this.UserModeNormalMnu.Index = 0;
            this.UserModeNormalMnu.RadioCheck = true;
            this.UserModeNormalMnu.Text = "Normal";
            //
            // UserModeExperiencedMnu
            //
            this.UserModeExperiencedMnu.Index = 1;
            this.UserModeExperiencedMnu.RadioCheck = true;
            this.UserModeExperiencedMnu.Text = "Experienced";
            //
            // contextMenu1
            //
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.BringToFrontPopUpMnu,
            this.SendToBackPopUpMnu,
            this.menuItem5,
            this.LockPopUpMnu,
            this.menuItem6,
            this.CutPopUpMnu,
            this.CopyPopUpMnu,
            this.PastePopUpMnu,
            this.DeletePopUpMnu,
            this.menuItem10,
            this.PropertiesPopUpMnu});
            //
            // BringToFrontPopUpMnu
            //
            this.BringToFrontPopUpMnu.Index = 0;
            this.BringToFrontPopUpMnu.Text = "Bring to Front";
            this.BringToFrontPopUpMnu.Click += new System.EventHandler(this.BringToFrontPopUpMnu_Click);
            //
            // SendToBackPopUpMnu
            //
            this.SendToBackPopUpMnu.Index = 1;
            this.SendToBackPopUpMnu.Text = "Send to Back";
            this.SendToBackPopUpMnu.Click += new System.EventHandler(this.SendToBackPopUpMnu_Click);
            //
            // menuItem5
            //
            this.menuItem5.Index = 2;
            this.menuItem5.Text = "-";
            //
            // LockPopUpMnu
            //
            this.LockPopUpMnu.Index = 3;
            this.LockPopUpMnu.Text = "&Lock Controls";
            this.LockPopUpMnu.Click += new System.EventHandler(this.LockPopUpMnu_Click);
            //
            // menuItem6
            //
            this.menuItem6.Index = 4;
            this.menuItem6.Text = "-";
            //
            // CutPopUpMnu
            //
            this.CutPopUpMnu.Index = 5;
            this.CutPopUpMnu.Text = "Cut";
            this.CutPopUpMnu.Click += new System.EventHandler(this.CutMnu_Click);
            //
            // CopyPopUpMnu
            //
            this.CopyPopUpMnu.Index = 6;
            this.CopyPopUpMnu.Text = "Copy";
            this.CopyPopUpMnu.Click += new System.EventHandler(this.CopyMnu_Click);
            //
            // PastePopUpMnu
            //
            this.PastePopUpMnu.Index = 7;
            this.PastePopUpMnu.Text = "Paste";
            this.PastePopUpMnu.Click += new System.EventHandler(this.PasteMnu_Click);
            //
            // DeletePopUpMnu
            //
            this.DeletePopUpMnu.Index = 8;
            this.DeletePopUpMnu.Text = "Delete";
            this.DeletePopUpMnu.Click += new System.EventHandler(this.DeleteMnu_Click);
            //
            // menuItem10
            //
            this.menuItem10.Index = 9;
            this.menuItem10.Text = "-";
            //
            // PropertiesPopUpMnu
            //
            this.PropertiesPopUpMnu.Index = 10;
            this.PropertiesPopUpMnu.Text = "Properties";
            this.PropertiesPopUpMnu.Click += new System.EventHandler(this.PropertiesPopUpMnu_Click);
            //
            // GXUIDesigner
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 441);
            this.Controls.Add(this.dockPanel);
            this.Menu = this.mainMenu;
            this.Name = "GXUIDesigner";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "GXUIDesigner";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GXUIDesigner_FormClosing);
            this.ResumeLayout(false);
        }
        #endregion        

        public GXUIDesigner(Quarinix.Device.GXDeviceList list)
        {
            List = list;
            byte[] ui = null;
            InitializeComponent();
            this.dockPanel.Theme = new WeifenLuo.WinFormsUI.Docking.DockTheme();
            ui = List.CustomUI;
            if (m_DesignForm.DesignPanel.MainContainer.GetService(typeof(Quarinix.Device.GXDeviceList)) == null)
            {
                m_DesignForm.DesignPanel.MainContainer.AddService(typeof(Quarinix.Device.GXDeviceList), List);
            }
            m_WindowList.DesignPanel = m_Properties.DesignPanel = m_DesignForm.DesignPanel;
            m_DesignForm.DesignPanel.OnRefreshItems += new Quarinix.DeviceUICtrls.RefreshItems(DesignFormDesignPanel_OnRefreshItems);
            m_DesignForm.DesignPanel.OnItemsSelected += new Quarinix.DeviceUICtrls.ItemsSelected(DesignFormDesignPanel_OnItemsSelected);
            m_DesignForm.DesignPanel.OnItemRemoved += new Quarinix.DeviceUICtrls.ItemRemoved(DesignFormDesignPanel_OnItemRemoved);
            m_DesignForm.DesignPanel.OnItemAdded += new Quarinix.DeviceUICtrls.ItemAdded(DesignFormDesignPanel_OnItemAdded);
            m_DesignForm.DesignPanel.OnItemContentChange += new Quarinix.DeviceUICtrls.ItemContentChange(DesignFormDesignPanel_OnItemContentChange);
            m_DesignForm.DesignPanel.OnShowPopUp += new Quarinix.DeviceUICtrls.ShowPopUp(DesignFormDesignPanel_OnPopUp);
            DefaultLayoutMnu_Click(null, null);
            //Load Toolbox.
            m_DesignForm.DesignPanel.ToolboxService = m_Toolbox.gxToolsBox1;
            //Initialize Task list.            
            m_TaskList.Tasks = m_DesignForm.DesignPanel.Tasks;
            //Load UI from a file.
            if (ui != null)
            {
                try
                {
                    //Load UI to design form.
                    m_DesignForm.DesignPanel.LoadFile(ui, List);
                }
                catch (System.Exception ex)
                {
                    // The user is told that the stored design is replaced by a new one.
                    Quarinix.Device.GXCommon.ShowError(ex);
                    ui = null;
                }
            }
            if (ui == null)
            {
                //Create default form.
                Quarinix.DeviceUICtrls.GXForm frm;
                frm = (Quarinix.DeviceUICtrls.GXForm)m_DesignForm.DesignPanel.CreateForm(typeof(Quarinix.DeviceUICtrls.GXForm));
                frm.Site.Name = frm.Text = "MainForm";
                m_DesignForm.DesignPanel.RefreshItems();
                frm.DataIOSource.Target = List;
                m_DesignForm.DesignPanel.Dirty = false;
            }
        }

        void DesignFormDesignPanel_OnItemAdded(object sender)
        {
            m_Properties.Add(sender);
        }

        void DesignFormDesignPanel_OnItemContentChange(object sender)
        {
            m_Properties.Update(sender);
            m_WindowList.Update(sender);
        }

        void DesignFormDesignPanel_OnRefreshItems(System.Collections.ICollection Dlgs)
        {
            m_WindowList.ShowItems(Dlgs);
        }

        void DesignFormDesignPanel_OnItemRemoved(object sender)
        {
            m_Properties.Remove(sender);
        }

        void DesignFormDesignPanel_OnPopUp(object sender, System.Drawing.Point pt)
        {
            pt = ((System.Windows.Forms.Control)sender).PointToScreen(pt);
            pt = this.PointToClient(pt);
            BringToFrontPopUpMnu.Enabled = SendToBackPopUpMnu.Enabled = CutPopUpMnu.Enabled =
                CopyPopUpMnu.Enabled = DeletePopUpMnu.Enabled = (m_DesignForm.DesignPanel.SelectionCount > 0);
            System.Windows.Forms.IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();
            PastePopUpMnu.Enabled = data != null && data.GetDataPresent("GXDeviceEditor");
            LockPopUpMnu.Checked = m_DesignForm.DesignPanel.IsLocked;
            contextMenu1.Show(this, pt);
        }

        void DesignFormDesignPanel_OnItemsSelected(object[] sender)
        {
            m_Properties.Select(sender, true);
        }

        private void UpdateMnu_Click(object sender, System.EventArgs e)
        {
            Quarinix.DeviceUICtrls.DesignerHost host = (Quarinix.DeviceUICtrls.DesignerHost)m_DesignForm.DesignPanel.MainContainer.GetService(typeof(System.ComponentModel.Design.IDesignerHost));
            List.CustomUI = m_DesignForm.DesignPanel.SaveUI(host.Components);
        }

        private void CloseMnu_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void CutMnu_Click(object sender, System.EventArgs e)
        {
            m_DesignForm.DesignPanel.Cut();
        }

        private void CopyMnu_Click(object sender, System.EventArgs e)
        {
            m_DesignForm.DesignPanel.Copy();
        }

        private void PasteMnu_Click(object sender, System.EventArgs e)
        {
            m_DesignForm.DesignPanel.Paste();
        }

        private void DeleteMnu_Click(object sender, System.EventArgs e)
        {
            m_DesignForm.DesignPanel.Delete();
        }

        private void SelectAllMnu_Click(object sender, System.EventArgs e)
        {
            m_DesignForm.DesignPanel.SelectAll();
        }

        private void BringToFrontPopUpMnu_Click(object sender, System.EventArgs e)
        {
            m_DesignForm.DesignPanel.BringToFront();
        }

        private void SendToBackPopUpMnu_Click(object sender, System.EventArgs e)
        {
            m_DesignForm.DesignPanel.SendToBack();
        }

        private void LockPopUpMnu_Click(object sender, System.EventArgs e)
        {
            m_DesignForm.DesignPanel.LockControls();
        }

        private void PropertiesPopUpMnu_Click(object sender, System.EventArgs e)
        {
            m_Properties.Show(dockPanel);
            m_Properties.propertyGrid.Focus();
        }

        private void GXUIDesigner_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            //Show update chenges message.
            if (m_DesignForm.DesignPanel.Dirty)
            {
                System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(GXDirector.Properties.Resources.UpdateConfirmTxt, GXDirector.Properties.Resources.UpdateConfirmCaptionTxt, System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                if (res == System.Windows.Forms.DialogResult.Yes)
                {
                    UpdateMnu_Click(null, null);
                }
                else if (res == System.Windows.Forms.DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

        private void ViewPropertyMnu_Click(object sender, System.EventArgs e)
        {
            m_Properties.Show(dockPanel);
        }

        private void ViewToolboxMnu_Click(object sender, System.EventArgs e)
        {
            m_Toolbox.Show(dockPanel);
        }

        private void DialogListMnu_Click(object sender, System.EventArgs e)
        {
            m_WindowList.Show(dockPanel);
        }

        private void TaskListMnu_Click(object sender, System.EventArgs e)
        {
            m_TaskList.Show(dockPanel);
        }

        private void DefaultLayoutMnu_Click(object sender, System.EventArgs e)
        {
            try
            {
                m_DesignForm.Pane = null;
                m_Toolbox.Pane = null;
                m_Properties.Pane = null;
                m_TaskList.Pane = null;
                m_WindowList.Pane = null;
                //Show windows.
                m_DesignForm.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);
                m_Toolbox.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockLeft);
                m_Properties.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockRight);
                m_TaskList.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockBottom);
                m_WindowList.Show(m_TaskList.Pane, WeifenLuo.WinFormsUI.Docking.DockAlignment.Right, 0.5);
            }
            catch (System.Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(this, ex);
            }
        }
    }
}
