/*
 * Hosts the device editor's main window. It builds the menus and toolbar, creates one instance of
 * each docking window and points all of them at the single DesignPanel owned by the design form,
 * so that selection and content events raised there reach the property, window list and device
 * property views. Main registers assembly and type resolvers, moves cached protocol add-in DLLs
 * into place, and then constructs the form, which restores the language, the user mode and the
 * saved dock layout before the message loop runs. File commands go through ClearUI, which asks
 * about unsaved changes and can cancel, before LoadDevice or the new-device dialog replaces the
 * current device. Idle processing keeps menu and toolbar states in step with the panel's dirty
 * flag, its selection and the clipboard, and closing writes the language to the registry and the
 * dock layout to state.xml.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using Quarinix.DeviceUICtrls;
using Quarinix.Common;
using Quarinix.Device;
using Quarinix.Device.Editor;

namespace GXDeviceEditor
{
    /// <summary>
    /// Holds exactly one instance of each docking view for the life of the form. These instances
    /// are shown and re-docked, never recreated, which lets GetContentFromPersistString hand the
    /// same objects back to the dock panel when a saved layout is loaded.
    /// </summary>
    class MainForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem menuItemView;
        private System.Windows.Forms.MenuItem menuItemHelp;
        private System.Windows.Forms.MenuItem menuItemAbout;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolBarButton toolBarButtonNew;
        private System.Windows.Forms.ToolBarButton toolBarButtonSeparator;
        private System.Windows.Forms.ToolBarButton toolBarButtonPropertyWindow;
        private System.Windows.Forms.ToolBarButton toolBarButtonToolbox;
        private System.Windows.Forms.MenuItem menuItem1;
    	private System.Windows.Forms.ToolBar toolBar;
    	private System.Windows.Forms.MenuItem FileMnu;
    	private System.Windows.Forms.MenuItem NewMnu;
    	private System.Windows.Forms.MenuItem CloseMnu;
    	private System.Windows.Forms.MenuItem ExitMnu;
    	private System.Windows.Forms.MenuItem ViewPropertyMnu;
    	private System.Windows.Forms.MenuItem ViewToolboxMnu;
    	private System.Windows.Forms.MenuItem ViewToolbarMnu;
    	private System.Windows.Forms.MenuItem ViewStatusbarMnu;
    	private System.Windows.Forms.MenuItem SaveMnu;
    	private System.Windows.Forms.MenuItem menuItem2;
        private System.ComponentModel.IContainer m_components;
    	/// <summary>
    	/// Created by the field initializer, before the constructor body runs, so its DesignPanel
    	/// already exists when the other views are bound to it and its events are hooked.
    	/// </summary>
    	GXDesignForm m_DesignForm = new GXDesignForm();
    	/// <summary>
    	/// Property grid window. It receives the add, remove, select and update notifications that
    	/// the handlers below forward from the design panel.
    	/// </summary>
    	GXPropertyWnd m_Properties = new GXPropertyWnd();
    	/// <summary>
    	/// Created in the constructor. The design panel uses its toolbox control as its toolbox
    	/// service, so it must be built before that assignment.
    	/// </summary>
    	GXToolboxForm m_Toolbox;
        private ContextMenu contextMenu1;
        private MenuItem BringToFrontPopUpMnu;
        private MenuItem SendToBackPopUpMnu;
        private MenuItem menuItem5;
        private MenuItem CutPopUpMnu;
        private MenuItem CopyPopUpMnu;
        private MenuItem PastePopUpMnu;
        private MenuItem DeletePopUpMnu;
        private MenuItem menuItem10;
        private MenuItem PropertiesPopUpMnu;
    	private MenuItem menuItem6;
    	private MenuItem CutMnu;
    	private MenuItem CopyMnu;
    	private MenuItem PasteMnu;
    	private MenuItem DeleteMnu;
    	private MenuItem PropertyListMnu;
    	private ToolBarButton toolBarButtonSave;
        private ToolBarButton toolBarButtonProperties;
    	private MenuItem LockPopUpMnu;
        private MenuItem menuItem3;
        private MenuItem SelectAllMnu;
        /// <summary>
        /// Device property tree view. It is created in the constructor and linked to m_Properties
        /// only after the dock layout has been restored.
        /// </summary>
        PropertyView m_PropertyView;
        private MenuItem DialogListMnu;
    	private MenuItem ImportMnu;
    	private MenuItem menuItem4;
    	private MenuItem menuItem8;
        private WindowsView m_WindowList;
        private TaskList m_TaskList;
    	private MenuItem OpenMnu;
    	private ToolBarButton toolBarButtonOpen;
        private MenuItem TaskListMnu;
        private ToolBarButton toolBarButtonTasks;
        private ToolBarButton toolBarButtonCut;
        private ToolBarButton toolBarButtonCopy;
        private ToolBarButton toolBarButtonPaste;
        private ToolBarButton toolBarButton1;
        private MenuItem ExportMnu;
        private ToolBarButton toolBarButtonDialogs;
        private MenuItem LibraryVersionsMnu;
        private MenuItem ConvertToWebMnu;
        private MenuItem menuItem9;
        private MenuItem EditMnu;
        private MenuItem LanguageMnu;
        private MenuItem menuItem7;
        private MenuItem ContentsMnu;
        private MenuItem UpdatesMnu;
        private MenuItem menuItem11;
        private MenuItem menuItem12;
        private MenuItem ShowWizardMnu;
        private MenuItem DefaultLayoutMnu;
        private MenuItem menuItem14;
        private MenuItem OpenExportedMnu;
        private MenuItem ViewUserModeMnu;
        private MenuItem menuItem15;
        private MenuItem UserModeNormalMnu;
        private MenuItem UserModeExperiencedMnu;
        private System.ComponentModel.IContainer components;
        private MenuItem UpdateProtocolsMnu;
        private MenuItem ProtocolsMnu;
        /// <summary>
        /// Hosts every docking window. Its layout is read from state.xml in the user data folder at
        /// start-up and written back there on closing.
        /// </summary>
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
        /// <summary>
        /// Callback given to LoadFromXml to map each saved window entry to one of the existing view
        /// instances.
        /// </summary>
        private WeifenLuo.WinFormsUI.Docking.DeserializeDockContent m_deserializeDockContent;
        /// <summary>
        /// Two-letter language code that Form_Closing writes to the registry. Picking a language
        /// from the menu only changes this value, so the new language takes effect on the next
        /// start.
        /// </summary>
        string m_CurrentLanguage;
        /// <summary>
        /// Builds the list for the Language menu. English always comes first, followed by one
        /// specific culture for each subfolder of the executable's directory whose name is shorter
        /// than four characters. A folder "fi" yields the specific culture for that code. A folder
        /// whose name is not a culture name makes CreateSpecificCulture throw, and that folder is
        /// skipped. A folder named "en" adds English a second time.
        /// </summary>
        public System.Globalization.CultureInfo[] GetAvailableLanguages()
        {
            ArrayList list = new ArrayList();
            CultureInfo Culture = CultureInfo.CreateSpecificCulture("En");
            list.Add(Culture);
            //Add current EXE path.
            String path = Path.GetDirectoryName(Application.ExecutablePath);   
            DirectoryInfo dir = new DirectoryInfo(path);
            //Get directories.
            foreach (DirectoryInfo it2 in dir.GetDirectories())
            {
                try
                {
                    //Try to create culture from directory name.
                    if (it2.Name.Length < 4)
                    {
                        Culture = CultureInfo.CreateSpecificCulture(it2.Name);
                        list.Add(Culture);
                    }
                }
                catch
                {
                    //Exception can be ignored. It is thrown if 
                    //folder name doesn't match with any culture name.
                }
            }
            // Copies the ArrayList into a typed array, keeping insertion order, so English stays
            // at index zero.
            CultureInfo[] Langs = new CultureInfo[list.Count];
            list.CopyTo(Langs);
            return Langs;
        }

        /// <summary>
        /// Returns the docking window that matches the saved layout entry.
        /// </summary>
        private WeifenLuo.WinFormsUI.Docking.IDockContent GetContentFromPersistString(string persistString)
        {
            // Saved entries are compared with full type names. Renaming one of these classes, or
            // moving it to another namespace, leaves its saved entry unmatched.
            if (persistString == typeof(GXDesignForm).ToString())
            {
                return m_DesignForm;
            }
            if (persistString == typeof(GXPropertyWnd).ToString())
            {
                return m_Properties;
            }
            if (persistString == typeof(GXToolboxForm).ToString())
            {
                return m_Toolbox;
            }
            if (persistString == typeof(PropertyView).ToString())
            {
                return m_PropertyView;
            }
            if (persistString == typeof(TaskList).ToString())
            {
                return m_TaskList;
            }
            if (persistString == typeof(WindowsView).ToString())
            {
                return m_WindowList;
            }
            // Any other entry yields null. The six names checked here match the six view fields
            // this form creates.
            return null;
        }

        /// <summary>
        /// The order of steps matters. Both cultures are first forced to English so that
        /// InitializeComponent starts from a known state. Every view is created and bound to the
        /// design panel before LoadFromXml runs, because GetContentFromPersistString returns those
        /// fields. Language and user mode come from HKCU\Software\Quarinix\GXDeviceEditor\General.
        /// </summary>
        public MainForm()
        {
            //Set Culture to English. 
            //If some other culture is needed it will be update AFTER InitializeComponent call.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en");
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.dockPanel.Theme = new WeifenLuo.WinFormsUI.Docking.DockTheme();
            
            m_PropertyView = new PropertyView();
            m_TaskList = new TaskList();
            m_WindowList = new WindowsView();
            m_Toolbox = new GXToolboxForm();
            // The toolbox control also serves as the design panel's toolbox service, which is why
            // m_Toolbox is constructed on the line above.
            m_DesignForm.DesignPanel.ToolboxService = m_Toolbox.gxToolsBox1;
            // The task list and the design panel share one task collection, so validation results
            // written by the panel show up in the list.
            m_TaskList.Tasks = m_DesignForm.DesignPanel.Tasks;
            // Disable import/export/close until device type is selected
            CloseMnu.Enabled = ExportMnu.Enabled = ImportMnu.Enabled = false;

            //Dialog panel properties
            m_DesignForm.DesignPanel.Cursor = Cursors.Default;
            m_DesignForm.DesignPanel.Location = new System.Drawing.Point(0, 0);
            m_DesignForm.DesignPanel.Dock = DockStyle.Fill;
            m_DesignForm.DesignPanel.Name = "m_DesignForm.DesignPanel";
            // These subscriptions are the only links from the panel to the docking views. Each
            // event is forwarded by one of the small handlers further down.
            m_DesignForm.DesignPanel.OnRefreshItems += new RefreshItems(m_DesignFormDesignPanel_OnRefreshItems);
            m_DesignForm.DesignPanel.OnItemsSelected += new ItemsSelected(m_DesignFormDesignPanel_OnItemsSelected);
            m_DesignForm.DesignPanel.OnItemRemoved += new ItemRemoved(m_DesignFormDesignPanel_OnItemRemoved);
            m_DesignForm.DesignPanel.OnItemAdded += new ItemAdded(m_DesignFormDesignPanel_OnItemAdded);
            m_DesignForm.DesignPanel.OnItemContentChange += new ItemContentChange(m_DesignFormDesignPanel_OnItemContentChange);
            m_DesignForm.DesignPanel.OnShowPopUp += new ShowPopUp(m_DesignFormDesignPanel_OnPopUp);
            // The chained assignment gives all three views the same DesignPanel reference.
            m_PropertyView.DesignPanel = m_WindowList.DesignPanel = m_Properties.DesignPanel = m_DesignForm.DesignPanel;
            
            // CreateSubKey opens the application key, creating it if needed. The General subkey is
            // only opened, so on a first start it does not exist and Settings stays null.
            RegistryKey Settings = null, Settings2 = Registry.CurrentUser.CreateSubKey("Software\\Quarinix\\GXDeviceEditor");
            if (Settings2 != null)
            {
                Settings = Settings2.OpenSubKey("General");
            }
            
            // Read current language from registry
            m_CurrentLanguage = "en";
            if (Settings != null)
            {
                // If the Language value is missing, the cast yields null,
                // CreateSpecificCulture(null) throws, and the catch below falls back to "en".
                m_CurrentLanguage = (string)Settings.GetValue("Language");
            }
            try
            {
                // Only CurrentCulture changes here. CurrentUICulture stays English until the
                // setting is read a second time further down.
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(m_CurrentLanguage);
            }
            catch
            {
                m_CurrentLanguage = "en";
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(m_CurrentLanguage);
            }
            // Visibility starts at Normal, so the call below toggles it to Custom whenever a
            // different mode was stored.
            m_DesignForm.DesignPanel.Visibility = UserLevelType.Normal;
            RegistryKey Settings3 = null, Settings4 = Registry.CurrentUser.CreateSubKey("Software\\Quarinix\\GXDeviceEditor");
            if (Settings4 != null)
            {
                Settings3 = Settings4.OpenSubKey("General");
            }
            if (Settings3 != null)
            {
                object value = Settings3.GetValue("UserMode");
                // The stored value is the int written by UserModeMnu_Click, unboxed here as the
                // enum. Any stored value other than Normal routes through the experienced menu
                // item.
                if (value != null && (UserLevelType)value != UserLevelType.Normal)
                {
                    // The experienced item is passed as sender, so the handler moves Visibility
                    // from Normal to Custom, moves the radio check, and writes the value back. The
                    // EventArgs argument is not used.
                    UserModeMnu_Click(UserModeExperiencedMnu, null);                    
                }
            }
            //Add event handlers.
            NewMnu.Click += new EventHandler(NewMnu_Click);
            // Closing is raised by Close(), by the window's close box and through ExitMnu.
            // Form_Closing can cancel it.
            Closing += new CancelEventHandler(Form_Closing);
    		SaveMnu.Click += new EventHandler(SaveMnu_Click);
    		OpenMnu.Click += new System.EventHandler(this.OpenMnu_Click);
    		ImportMnu.Click += new System.EventHandler(this.ImportMnu_Click);
    		ExportMnu.Click += new System.EventHandler(this.ExportMnu_Click);
    		OpenExportedMnu.Click += new System.EventHandler(this.OpenExportedMnu_Click);
            ShowWizardMnu.Click += new EventHandler(ShowWizardMnu_Click);
            UserModeNormalMnu.Click += new EventHandler(UserModeMnu_Click);
            UserModeExperiencedMnu.Click += new EventHandler(UserModeMnu_Click);

            //Show docking windows.
            m_deserializeDockContent += new WeifenLuo.WinFormsUI.Docking.DeserializeDockContent(GetContentFromPersistString);

            // The state file lives in a Quarinix folder under the user data path, created on first
            // start. Form_Closing rebuilds the same path when it saves the layout.
            string path = GXCommon.UserDataPath + "\\Quarinix\\";            
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = Path.Combine(path, "state.xml");
            if (System.IO.File.Exists(path))
            {
                // If file is corrupted ignore it.
                try
                {
                    // LoadFromXml asks GetContentFromPersistString for each saved window, and
                    // every field it can return is already assigned at this point. A corrupt file
                    // falls back to the default layout through the catch.
                    dockPanel.LoadFromXml(path, m_deserializeDockContent);
                }
                catch
                {
                    //Do not throw exception.
                    DefaultLayoutMnu_Click(null, null);
                }
            }
            else
            {
                // There is no saved layout yet, so the built-in arrangement is applied.
                DefaultLayoutMnu_Click(null, null);
            }
            m_PropertyView.m_PropertyDlg = m_Properties;
            m_TaskList.PropertyWnd = m_Properties;
            //Read current language from registry
            string lang = null;
            // The General key is read again. This time both the UI culture and the formatting
            // culture are set from the stored language, so the resource lookups in UpdateResources
            // use it.
            if (Settings2 != null)
            {
                Settings = Settings2.OpenSubKey("General");
            }
            lang = "en";
            if (Settings != null)
            {
                lang = (string)Settings.GetValue("Language");
            }
            try
            {
                // A missing or invalid value again drops to "en" through the catch.
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
            }
            catch
            {
                lang = "en";
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
            }
            MenuItem item;
            // Adds one menu item per available language. The item text is the culture's native
            // name cut before the first "(", keeping the trailing space, so "English (United
            // States)" becomes "English ". OnChangeLanguage must produce the same text to find the
            // culture again.
            foreach (CultureInfo culture in GetAvailableLanguages())
            {
                string text = culture.NativeName;
                int index = text.IndexOf("(");
                // The condition index > 0 leaves a name with no "(" unchanged, and also one that
                // starts with "(".
                if (index > 0)
                {
                    text = text.Substring(0, index);
                }
                item = LanguageMnu.MenuItems.Add(text);
                // Each language item drives four handlers: this form's OnChangeLanguage, plus
                // UpdateLanguage on the task list, the window list and the property view.
                item.Click += new EventHandler(OnChangeLanguage);
                item.Click += new System.EventHandler(m_TaskList.UpdateLanguage);
                item.Click += new System.EventHandler(m_WindowList.UpdateLanguage);
                item.Click += new System.EventHandler(m_PropertyView.UpdateLanguage);
                // The item is checked when the stored code, such as "en", equals the culture's
                // two-letter code. Two items can both be checked if they share that code, for
                // example when English appears twice.
                if (lang == culture.TwoLetterISOLanguageName)
                {
                    item.Checked = true;
                }
            }
            // Records the code that was actually applied, after any fallback, so Form_Closing
            // saves a valid value.
            m_CurrentLanguage = lang;

            //Add IDLE handler.
            Application.Idle += new EventHandler(OnIdle);
            // Runs last, after the culture is set, so menu and tooltip texts come from the
            // matching resources.
            UpdateResources();
        }

        
        /// <summary>
        /// Resolves assemblies the runtime cannot find by itself. A request with exactly four
        /// comma-separated parts is a full display name ("Name, Version, Culture, PublicKeyToken").
        /// For that, any already loaded assembly whose simple name matches parts[0], ignoring case, is
        /// returned whatever its version. Otherwise the whole requested string must equal a loaded
        /// simple name exactly. As a last resort the requested name is passed to LoadFrom as a file
        /// path, which throws if no such file exists.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string[] parts = args.Name.Split(',');
            if (parts.Length == 4)
            {
                //Get current assemlies.
                foreach (Assembly it in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // The first loaded assembly with a matching name wins. The version, culture
                    // and token parts are never compared.
                    if (string.Compare(it.GetName().Name, parts[0], true) == 0)
                    {
                        return it;
                    }
                }
            }
            //Get current assemlies.
            foreach (Assembly it in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (it.GetName().Name.Equals(args.Name))
                {
                    return it;
                }
            }
            return Assembly.LoadFrom(args.Name);
        }

        /// <summary>
        /// Supplies the assembly for a type name the runtime could not resolve. The text before the
        /// last dot is treated as an assembly simple name: "Quarinix.Device.GXDevice" is looked up
        /// in an assembly named "Quarinix.Device", using a case-insensitive, non-throwing GetType.
        /// If that finds nothing, every type in every loaded assembly is compared exactly by Name
        /// or FullName, and the first assembly that owns a match is returned. Null means no match
        /// anywhere.
        /// </summary>
        static Assembly CurrentDomain_TypeResolve(object sender, ResolveEventArgs args)
        {
            int pos = args.Name.LastIndexOf('.');
            if (pos != -1)
            {
                string assembly = args.Name.Substring(0, pos);
                //Get current assemlies.
                foreach (Assembly it in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (it.GetName().Name == assembly)
                    {
                        //Assembly might be loaded partial trusted without management assembly.
                        if (it.GetType(args.Name, false, true) != null)
                        {
                            return it;
                        }
                    }
                }
            }
            //Without assembly name.
            //Get current assemlies.
            foreach (Assembly it in AppDomain.CurrentDomain.GetAssemblies())
            {
                //Iterate types inside of assembly.
                foreach (Type type in it.GetTypes())
                {                    
                    if (type.Name == args.Name || type.FullName == args.Name)
                    {
                        return it;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the window title. A device of type "Meter" with unsaved changes gives
        /// "GXDeviceEditor* Meter". With no device loaded the title is "GXDeviceEditor " with a
        /// trailing space.
        /// </summary>
        void UpdateFormText()
        {
            string name = "";
            if (m_DesignForm.DesignPanel.Device != null)
            {
                name = m_DesignForm.DesignPanel.Device.DeviceType;
            }
            this.Text = string.Format("GXDeviceEditor{0} {1}", m_DesignForm.DesignPanel.Dirty ? "*" : "", name);
        }

        /// <summary>
        /// Recomputes which commands are available on every idle pass rather than at each change.
        /// Save follows Dirty, Cut/Copy/Delete need a selection, Select All needs a selected
        /// dialog, and Paste needs editor data on the clipboard as well as a selected dialog.
        /// </summary>
        public void OnIdle(object sender, EventArgs e)
        {
            try
            {
                SaveMnu.Enabled = m_DesignForm.DesignPanel.Dirty;
                toolBarButtonSave.Enabled = m_DesignForm.DesignPanel.Dirty;
                UpdateFormText();

                DeleteMnu.Enabled = CopyMnu.Enabled = CutMnu.Enabled = (m_DesignForm.DesignPanel.SelectionCount > 0);
                SelectAllMnu.Enabled = m_DesignForm.DesignPanel.SelectedDlg != null;
                toolBarButtonCut.Enabled = toolBarButtonCopy.Enabled = m_DesignForm.DesignPanel.SelectionCount > 0;
                try
                {
                    // Clipboard access can fail while another process holds the clipboard, and
                    // GetDataObject can return null. Either way the inner catch just disables both
                    // Paste controls.
                    IDataObject data = Clipboard.GetDataObject();
                    PasteMnu.Enabled = data.GetDataPresent("GXDeviceEditor") &&
                        m_DesignForm.DesignPanel.SelectedDlg != null;
                    toolBarButtonPaste.Enabled = PasteMnu.Enabled;
                }
                catch
                {
                    PasteMnu.Enabled = toolBarButtonPaste.Enabled = false;
                }
            }
            catch(Exception Ex)
            {
                // Other failures are shown in an error box instead of escaping from the idle
                // event.
                GXCommon.ShowError(this, Ex);
            }
        }

     	/// <summary>
     	/// Clean up any resources being used.
     	/// </summary>
     	protected override void Dispose( bool disposing )
     	{
     		// Managed components are released only when disposing is true. The base call runs in
     		// both cases.
     		if( disposing )
     		{
     			if (m_components != null) 
     			{
     				m_components.Dispose();
     			}
     		}
     		base.Dispose( disposing );
     	}


    	/// <summary>
    	/// Allow user to change dialog window when pressed Ctrl+Tab.
    	/// </summary>
    	/// <param name="msg"></param>
    	/// <param name="keyData"></param>
    	/// <returns></returns>
    	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    	{
    		// Toggle between the two views	
    		if (keyData == (Keys.Tab | Keys.Control))
    		{
    			// Ctrl+Tab moves between the design windows through the window list view.
    			m_WindowList.CtrlTab();
    		}
            if (keyData == (Keys.S | Keys.Control))
            {
                // Ctrl+S also arrives here when focus is inside a child window. The form takes
                // focus first and then saves only if the panel layout is dirty. The key is still
                // passed on to the base implementation afterwards.
                this.Focus();
                if (m_DesignForm.DesignPanel.PanelDirty)
                {
                    this.SaveMnu_Click(null, null);
                }                
            }
    		return base.ProcessCmdKey(ref msg, keyData);
    	}

     	/// <summary>
     	/// Required method for Designer support - do not modify
     	/// the contents of this method with the code editor.
     	/// </summary>
     	private void InitializeComponent()
     	{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            WeifenLuo.WinFormsUI.Docking.DockPanelSkin dockPanelSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPanelSkin();
            WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin autoHideStripSkin1 = new WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient3 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient5 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin dockPaneStripSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient dockPaneStripGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient6 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient4 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient7 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient8 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient9 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient5 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient10 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient11 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.FileMnu = new System.Windows.Forms.MenuItem();
            this.NewMnu = new System.Windows.Forms.MenuItem();
            this.OpenMnu = new System.Windows.Forms.MenuItem();
            this.SaveMnu = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.ImportMnu = new System.Windows.Forms.MenuItem();
            this.ExportMnu = new System.Windows.Forms.MenuItem();
            this.OpenExportedMnu = new System.Windows.Forms.MenuItem();
            this.ConvertToWebMnu = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.CloseMnu = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.ExitMnu = new System.Windows.Forms.MenuItem();
            this.EditMnu = new System.Windows.Forms.MenuItem();
            this.CutMnu = new System.Windows.Forms.MenuItem();
            this.CopyMnu = new System.Windows.Forms.MenuItem();
            this.PasteMnu = new System.Windows.Forms.MenuItem();
            this.DeleteMnu = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.SelectAllMnu = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.ShowWizardMnu = new System.Windows.Forms.MenuItem();
            this.menuItemView = new System.Windows.Forms.MenuItem();
            this.ViewPropertyMnu = new System.Windows.Forms.MenuItem();
            this.ViewToolboxMnu = new System.Windows.Forms.MenuItem();
            this.PropertyListMnu = new System.Windows.Forms.MenuItem();
            this.DialogListMnu = new System.Windows.Forms.MenuItem();
            this.TaskListMnu = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.DefaultLayoutMnu = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.ViewToolbarMnu = new System.Windows.Forms.MenuItem();
            this.ViewStatusbarMnu = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.ViewUserModeMnu = new System.Windows.Forms.MenuItem();
            this.UserModeNormalMnu = new System.Windows.Forms.MenuItem();
            this.UserModeExperiencedMnu = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.LanguageMnu = new System.Windows.Forms.MenuItem();
            this.ProtocolsMnu = new System.Windows.Forms.MenuItem();
            this.UpdateProtocolsMnu = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.ContentsMnu = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.LibraryVersionsMnu = new System.Windows.Forms.MenuItem();
            this.UpdatesMnu = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.toolBarButtonNew = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonOpen = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSave = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSeparator = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonCut = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonCopy = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonPaste = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonPropertyWindow = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonToolbox = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonProperties = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonTasks = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonDialogs = new System.Windows.Forms.ToolBarButton();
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
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.FileMnu,
            this.EditMnu,
            this.menuItemView,
            this.UpdateProtocolsMnu,
            this.menuItemHelp});
            // 
            // FileMnu
            // 
            this.FileMnu.Index = 0;
            this.FileMnu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.NewMnu,
            this.OpenMnu,
            this.SaveMnu,
            this.menuItem4,
            this.ImportMnu,
            this.ExportMnu,
            this.OpenExportedMnu,
            this.ConvertToWebMnu,
            this.menuItem8,
            this.CloseMnu,
            this.menuItem2,
            this.ExitMnu});
            this.FileMnu.Text = "&File";
            // 
            // NewMnu
            // 
            this.NewMnu.Index = 0;
            this.NewMnu.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.NewMnu.Text = "&New";
            // 
            // OpenMnu
            // 
            this.OpenMnu.Index = 1;
            this.OpenMnu.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
            this.OpenMnu.Text = "&Open";
            // 
            // SaveMnu
            // 
            this.SaveMnu.Index = 2;
            this.SaveMnu.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.SaveMnu.Text = "&Save";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 3;
            this.menuItem4.Text = "-";
            // 
            // ImportMnu
            // 
            this.ImportMnu.Index = 4;
            this.ImportMnu.Text = "&Import...";
            // 
            // ExportMnu
            // 
            this.ExportMnu.Index = 5;
            this.ExportMnu.Text = "Export...";
            // 
            // OpenExportedMnu
            // 
            this.OpenExportedMnu.Index = 6;
            this.OpenExportedMnu.Text = "Open Exported...";
            // 
            // ConvertToWebMnu
            // 
            this.ConvertToWebMnu.Index = 7;
            this.ConvertToWebMnu.Text = "Convert to Web";
            this.ConvertToWebMnu.Visible = false;
            this.ConvertToWebMnu.Click += new System.EventHandler(this.ConvertToWebMnu_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 8;
            this.menuItem8.Text = "-";
            // 
            // CloseMnu
            // 
            this.CloseMnu.Index = 9;
            this.CloseMnu.Text = "&Close";
            this.CloseMnu.Click += new System.EventHandler(this.CloseMnu_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 10;
            this.menuItem2.Text = "-";
            // 
            // ExitMnu
            // 
            this.ExitMnu.Index = 11;
            this.ExitMnu.Text = "&Exit";
            this.ExitMnu.Click += new System.EventHandler(this.ExitMnu_Click);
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
            this.SelectAllMnu,
            this.menuItem12,
            this.ShowWizardMnu});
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
            // menuItem12
            // 
            this.menuItem12.Index = 6;
            this.menuItem12.Text = "-";
            // 
            // ShowWizardMnu
            // 
            this.ShowWizardMnu.Index = 7;
            this.ShowWizardMnu.Text = "Show Wizard";
            // 
            // menuItemView
            // 
            this.menuItemView.Index = 2;
            this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ViewPropertyMnu,
            this.ViewToolboxMnu,
            this.PropertyListMnu,
            this.DialogListMnu,
            this.TaskListMnu,
            this.menuItem14,
            this.DefaultLayoutMnu,
            this.menuItem1,
            this.ViewToolbarMnu,
            this.ViewStatusbarMnu,
            this.menuItem7,
            this.ViewUserModeMnu,
            this.menuItem15,
            this.LanguageMnu,
            this.ProtocolsMnu});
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
            // PropertyListMnu
            // 
            this.PropertyListMnu.Index = 2;
            this.PropertyListMnu.Text = "Device properties";
            this.PropertyListMnu.Click += new System.EventHandler(this.PropertyListMnu_Click);
            // 
            // DialogListMnu
            // 
            this.DialogListMnu.Index = 3;
            this.DialogListMnu.Text = "Window list";
            this.DialogListMnu.Click += new System.EventHandler(this.DialogListMnu_Click);
            // 
            // TaskListMnu
            // 
            this.TaskListMnu.Index = 4;
            this.TaskListMnu.Text = "Task List";
            this.TaskListMnu.Click += new System.EventHandler(this.TaskListMnu_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 5;
            this.menuItem14.Text = "-";
            // 
            // DefaultLayoutMnu
            // 
            this.DefaultLayoutMnu.Index = 6;
            this.DefaultLayoutMnu.Text = "Reset Default Layout";
            this.DefaultLayoutMnu.Click += new System.EventHandler(this.DefaultLayoutMnu_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 7;
            this.menuItem1.Text = "-";
            // 
            // ViewToolbarMnu
            // 
            this.ViewToolbarMnu.Checked = true;
            this.ViewToolbarMnu.Index = 8;
            this.ViewToolbarMnu.Text = "Tool Bar";
            this.ViewToolbarMnu.Click += new System.EventHandler(this.ViewToolbarMnu_Click);
            // 
            // ViewStatusbarMnu
            // 
            this.ViewStatusbarMnu.Checked = true;
            this.ViewStatusbarMnu.Index = 9;
            this.ViewStatusbarMnu.Text = "Status Bar";
            this.ViewStatusbarMnu.Click += new System.EventHandler(this.ViewStatusbarMnu_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 10;
            this.menuItem7.Text = "-";
            // 
            // ViewUserModeMnu
            // 
            this.ViewUserModeMnu.Index = 11;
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
            // menuItem15
            // 
            this.menuItem15.Index = 12;
            this.menuItem15.Text = "-";
            // 
            // LanguageMnu
            // 
            this.LanguageMnu.Index = 13;
            this.LanguageMnu.Text = "Language";
            // 
            // ProtocolsMnu
            // 
            this.ProtocolsMnu.Index = 14;
            this.ProtocolsMnu.Text = "Protocols...";
            this.ProtocolsMnu.Click += new System.EventHandler(this.ProtocolsMnu_Click);
            // 
            // UpdateProtocolsMnu
            // 
            this.UpdateProtocolsMnu.Index = 3;
            this.UpdateProtocolsMnu.Text = "New Protocols Available...";
            this.UpdateProtocolsMnu.Visible = false;
            this.UpdateProtocolsMnu.Click += new System.EventHandler(this.UpdateProtocolsMnu_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.Index = 4;
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ContentsMnu,
            this.menuItem9,
            this.LibraryVersionsMnu,
            this.UpdatesMnu,
            this.menuItem11,
            this.menuItemAbout});
            this.menuItemHelp.MergeOrder = 3;
            this.menuItemHelp.Text = "&Help";
            // 
            // ContentsMnu
            // 
            this.ContentsMnu.Index = 0;
            this.ContentsMnu.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.ContentsMnu.Text = "Contents...";
            this.ContentsMnu.Click += new System.EventHandler(this.ContentsMnu_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 1;
            this.menuItem9.Text = "-";
            // 
            // LibraryVersionsMnu
            // 
            this.LibraryVersionsMnu.Index = 2;
            this.LibraryVersionsMnu.Text = "Library Versions";
            this.LibraryVersionsMnu.Click += new System.EventHandler(this.LibraryVersionsMnu_Click);
            // 
            // UpdatesMnu
            // 
            this.UpdatesMnu.Index = 3;
            this.UpdatesMnu.Text = "Check for Updates";
            this.UpdatesMnu.Click += new System.EventHandler(this.UpdatesMnu_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 4;
            this.menuItem11.Text = "-";
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Index = 5;
            this.menuItemAbout.Text = "&About GXDeviceEditor...";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 650);
            this.statusBar.Name = "statusBar";
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(855, 22);
            this.statusBar.TabIndex = 4;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imageList.Images.SetKeyName(0, "App.ico");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "");
            this.imageList.Images.SetKeyName(8, "");
            this.imageList.Images.SetKeyName(9, "");
            this.imageList.Images.SetKeyName(10, "");
            this.imageList.Images.SetKeyName(11, "");
            this.imageList.Images.SetKeyName(12, "");
            // 
            // toolBar
            // 
            this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonNew,
            this.toolBarButtonOpen,
            this.toolBarButtonSave,
            this.toolBarButtonSeparator,
            this.toolBarButtonCut,
            this.toolBarButtonCopy,
            this.toolBarButtonPaste,
            this.toolBarButton1,
            this.toolBarButtonPropertyWindow,
            this.toolBarButtonToolbox,
            this.toolBarButtonProperties,
            this.toolBarButtonTasks,
            this.toolBarButtonDialogs});
            this.toolBar.DropDownArrows = true;
            this.toolBar.ImageList = this.imageList;
            this.toolBar.Location = new System.Drawing.Point(0, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.ShowToolTips = true;
            this.toolBar.Size = new System.Drawing.Size(855, 28);
            this.toolBar.TabIndex = 6;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // toolBarButtonNew
            // 
            this.toolBarButtonNew.ImageIndex = 0;
            this.toolBarButtonNew.Name = "toolBarButtonNew";
            this.toolBarButtonNew.ToolTipText = "New";
            // 
            // toolBarButtonOpen
            // 
            this.toolBarButtonOpen.ImageIndex = 7;
            this.toolBarButtonOpen.Name = "toolBarButtonOpen";
            this.toolBarButtonOpen.ToolTipText = "Open";
            // 
            // toolBarButtonSave
            // 
            this.toolBarButtonSave.ImageIndex = 1;
            this.toolBarButtonSave.Name = "toolBarButtonSave";
            this.toolBarButtonSave.ToolTipText = "Save";
            // 
            // toolBarButtonSeparator
            // 
            this.toolBarButtonSeparator.Name = "toolBarButtonSeparator";
            this.toolBarButtonSeparator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonCut
            // 
            this.toolBarButtonCut.ImageIndex = 9;
            this.toolBarButtonCut.Name = "toolBarButtonCut";
            this.toolBarButtonCut.ToolTipText = "Cut";
            // 
            // toolBarButtonCopy
            // 
            this.toolBarButtonCopy.ImageIndex = 10;
            this.toolBarButtonCopy.Name = "toolBarButtonCopy";
            this.toolBarButtonCopy.ToolTipText = "Copy";
            // 
            // toolBarButtonPaste
            // 
            this.toolBarButtonPaste.ImageIndex = 11;
            this.toolBarButtonPaste.Name = "toolBarButtonPaste";
            this.toolBarButtonPaste.ToolTipText = "Paste";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Name = "toolBarButton1";
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonPropertyWindow
            // 
            this.toolBarButtonPropertyWindow.ImageIndex = 3;
            this.toolBarButtonPropertyWindow.Name = "toolBarButtonPropertyWindow";
            this.toolBarButtonPropertyWindow.ToolTipText = "Property Window";
            // 
            // toolBarButtonToolbox
            // 
            this.toolBarButtonToolbox.ImageIndex = 4;
            this.toolBarButtonToolbox.Name = "toolBarButtonToolbox";
            this.toolBarButtonToolbox.ToolTipText = "Tool Box";
            // 
            // toolBarButtonProperties
            // 
            this.toolBarButtonProperties.ImageIndex = 5;
            this.toolBarButtonProperties.Name = "toolBarButtonProperties";
            this.toolBarButtonProperties.ToolTipText = "Device Properties";
            // 
            // toolBarButtonTasks
            // 
            this.toolBarButtonTasks.ImageIndex = 8;
            this.toolBarButtonTasks.Name = "toolBarButtonTasks";
            this.toolBarButtonTasks.ToolTipText = "Task List";
            // 
            // toolBarButtonDialogs
            // 
            this.toolBarButtonDialogs.ImageIndex = 12;
            this.toolBarButtonDialogs.Name = "toolBarButtonDialogs";
            this.toolBarButtonDialogs.ToolTipText = "Dialog List";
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
            this.dockPanel.Location = new System.Drawing.Point(0, 28);
            this.dockPanel.Name = "dockPanel";
            this.dockPanel.RightToLeftLayout = true;
            this.dockPanel.Size = new System.Drawing.Size(855, 622);
            dockPanelGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient3;
            tabGradient5.EndColor = System.Drawing.SystemColors.Control;
            tabGradient5.StartColor = System.Drawing.SystemColors.Control;
            tabGradient5.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient5;
            autoHideStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient6.EndColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient6.StartColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient6.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient6;
            dockPanelGradient4.EndColor = System.Drawing.SystemColors.Control;
            dockPanelGradient4.StartColor = System.Drawing.SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient4;
            tabGradient7.EndColor = System.Drawing.SystemColors.ControlLight;
            tabGradient7.StartColor = System.Drawing.SystemColors.ControlLight;
            tabGradient7.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            dockPaneStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            tabGradient8.EndColor = System.Drawing.SystemColors.ActiveCaption;
            tabGradient8.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient8.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
            tabGradient8.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient8;
            tabGradient9.EndColor = System.Drawing.SystemColors.Control;
            tabGradient9.StartColor = System.Drawing.SystemColors.Control;
            tabGradient9.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient9;
            dockPanelGradient5.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient5.StartColor = System.Drawing.SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient5;
            tabGradient10.EndColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient10.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient10.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient10.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient10;
            tabGradient11.EndColor = System.Drawing.Color.Transparent;
            tabGradient11.StartColor = System.Drawing.Color.Transparent;
            tabGradient11.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient11;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            this.dockPanel.TabIndex = 7;
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(855, 672);
            this.Controls.Add(this.dockPanel);
            this.Controls.Add(this.toolBar);
            this.Controls.Add(this.statusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.Name = "MainForm";
            this.Text = "GXDeviceEditor";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Activated += new System.EventHandler(MainForm_Activated);
            this.ResumeLayout(false);
            this.PerformLayout();

     	}

        /// <summary>
        /// Collect command line parameters to hash table. E.g. /r will be added Hashtable as "/r",String.Empty
        /// </summary>
        /// <returns>Hash table containing command line parameters and values.</returns>        
        static System.Collections.Hashtable GetCommandLineParams()
        {
            // Splitting is done on the joined string, so every '/' or '-' anywhere in the command
            // line starts a new entry, including those inside the executable path. For
            // "C:\Tools\GXDeviceEditor.exe /debug" the entries are "C:\Tools\GXDeviceEditor.exe "
            // and "debug". The first contains a space and becomes key
            // "c:\tools\gxdeviceeditor.exe" with an empty value. The second becomes key "debug".
            Hashtable list = new Hashtable();
            string cmd = null;
            string[] args = Environment.GetCommandLineArgs();
            cmd = String.Join(" ", args);
            char[] separators = { '/', '-' };
            args = cmd.Split(separators);
            foreach (String it in args)
            {
                // Each entry is in the form of "/r [value]".
                if (it.Length != 0)
                {
                    // Text before the first space is the key and the rest is the value, both
                    // trimmed and lower-cased, so "r Value" gives key "r" and value "value". An
                    // entry without a space is stored as it is, without trimming or lower-casing.
                    int pos = it.IndexOf(' ');
                    string key = it;
                    cmd = "";
                    //If value is given.
                    if (pos != -1)
                    {
                        key = it.Substring(0, pos).Trim().ToLower();
                        cmd = it.Substring(pos).Trim().ToLower();
                    }
                    // Hashtable.Add throws ArgumentException on a repeated key, so "/r /r" fails
                    // in the caller's try block.
                    list.Add(key, cmd);
                }
            }
            return list;
        }

    	/// <summary>
    	/// The main entry point for the application.
        /// Command line parameters can be used to debugging:
        /// GXDeviceEditor /debug
        /// </summary>
        [STAThread]
    	static void Main() 
    	{
            // The resolvers are registered before any add-in or library type is touched, so later
            // loads can fall back to assemblies already in memory.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AppDomain.CurrentDomain.TypeResolve += new ResolveEventHandler(CurrentDomain_TypeResolve);
            // The add-ins folder is created if needed, and its security is updated on every start.
            if (!Directory.Exists(GXCommon.ProtocolAddInsPath))
            {
                Directory.CreateDirectory(GXCommon.ProtocolAddInsPath);
            }
            GXCommon.UpdateDirectorySecurity(GXCommon.ProtocolAddInsPath);
            // The code updates Add-ins that use 4.0.
            string path = Path.Combine(GXCommon.ProtocolAddInsPath, "cached");
            // Add-in DLLs waiting in the "cached" subfolder are copied over the live ones,
            // overwriting them, and each copy is deleted after its security is updated. The folder
            // itself is removed last with a non-recursive Delete, which requires it to be empty.
            DirectoryInfo cacheDir = new DirectoryInfo(path);
            if (cacheDir.Exists)
            {
                foreach (FileInfo it in cacheDir.GetFiles("*.dll"))
                {
                    //Move new Add-ins.
                    string file = Path.Combine(GXCommon.ProtocolAddInsPath, Path.GetFileName(it.FullName));
                    File.Copy(it.FullName, file, true);
                    GXCommon.UpdateFileSecurity(file);
                    File.Delete(it.FullName);                    
                }
                cacheDir.Delete();
            }
           
            //Treat all exceptions if we are not debugging.
            if (!Debugger.IsAttached)
            {
                // Outside a debugger, unhandled exceptions go to GXExceptionHandler together with
                // the executable's file version. Under a debugger they are left to the debugger.
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                GXExceptionHandler.Install("GXDeviceEditor", info, FlagsType.SaveDebugFile | FlagsType.SaveLogFile, MinidumpType.ExceptionDataStreamOnly);
            }
            else 
            {
                //If we are debugging, copy new Add-ins to cache and allow all exceptions.
                try
                {
                    // Only a key equal to "debug", compared without case, triggers the copy. The
                    // break stops after the first such key.
                    Hashtable list = GetCommandLineParams();
                    foreach (System.Collections.DictionaryEntry it in list)
                    {
                        if (String.Compare(Convert.ToString(it.Key), "debug", true) == 0)
                        {                            
                            //Copy new Add-ins.
                            cacheDir = new DirectoryInfo(Directory.GetCurrentDirectory());
                            // Every DLL in the current working directory is copied into the
                            // add-ins folder, together with its .pdb when there is one. Each copy
                            // is then loaded so that its protocols register without a restart.
                            foreach (FileInfo it2 in cacheDir.GetFiles("*.dll"))
                            {
                                try
                                {
                                    string fn = Path.Combine(GXCommon.ProtocolAddInsPath, Path.GetFileName(it2.FullName));
                                    System.IO.File.Copy(it2.FullName, fn, true);
                                    GXCommon.UpdateFileSecurity(fn);
                                    // The .pdb name has no directory, so File.Exists checks it
                                    // against the current directory, which is the folder the DLL
                                    // came from.
                                    string pdb = Path.GetFileNameWithoutExtension(it2.FullName) + ".pdb";
                                    if (File.Exists(pdb))
                                    {
                                        string pdb2 = Path.Combine(GXCommon.ProtocolAddInsPath, Path.GetFileName(pdb));
                                        System.IO.File.Copy(pdb, pdb2, true);
                                        GXCommon.UpdateFileSecurity(pdb2);
                                    }
                                    //Load new Add-in.
                                    Assembly MyAssembly = Assembly.LoadFile(fn);
                                    //Enumerate through all Add-ins.
                                    foreach (Type it3 in MyAssembly.GetTypes())
                                    {
                                        // Each subclass of GXProtocolAddIn is instantiated and
                                        // added under its Name unless that name is already
                                        // registered. A failure in any step skips only the rest of
                                        // that file.
                                        if (it3.IsSubclassOf(typeof(GXProtocolAddIn)))
                                        {
                                            GXProtocolAddIn protocol = Activator.CreateInstance(it3) as GXProtocolAddIn;
                                            if (!GXDeviceList.Protocols.ContainsKey(protocol.Name))
                                            {
                                                GXDeviceList.Protocols.Add(protocol.Name, protocol);
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    //Silently pass
                                }                                
                            }
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    GXCommon.ShowError(ex);
                }
            }
            //Check updates.
            GXAutoUpdate updater;
            try
            {
                updater = new GXAutoUpdate();
                // Reading mainForm.Handle creates the window handle, so the form must be
                // constructed before the updater is given it.
                MainForm mainForm = new MainForm();
                updater.CheckUpdates(mainForm.Handle);
                updater.Start(mainForm.Handle, 2600 * 1000 * 36, DateTime.Now);
                Application.Run(mainForm);
            }
            catch (Exception Ex)
            {
                // Exceptions from construction, the update check or the message loop end up in a
                // plain message box showing the full exception text.
                MessageBox.Show(Ex.ToString());
            }
    	}

        /// <summary>
        /// Reuses the single property window instance; no new window is created.
        /// </summary>
        private void ViewPropertyMnu_Click(object sender, System.EventArgs e)
        {
            m_Properties.Show(dockPanel);
        }

        private void ViewToolboxMnu_Click(object sender, System.EventArgs e)
        {
            m_Toolbox.Show(dockPanel);
        }

        /// <summary>
        /// Shows the same property window as ViewPropertyMnu_Click.
        /// </summary>
        private void PropertyListMnu_Click(object sender, EventArgs e)
        {
            //Show only one instance of property list window.
            m_Properties.Show(dockPanel);
        }

        /// <summary>
        /// Records the chosen language without switching the UI. It looks for the specific culture
        /// whose cut native name equals the item text, stores that culture's two-letter code for
        /// Form_Closing to save, and asks the user to restart. Clicking "English " matches the
        /// first specific culture whose native name starts with "English (", which gives "en".
        /// </summary>
        void OnChangeLanguage(object sender, EventArgs e)
        {

            string lastLanguage = m_CurrentLanguage;
            try
            {
                // All language items are unchecked first. The clicked item is checked again after
                // the search, even if no culture matched.
                foreach (MenuItem it in LanguageMnu.MenuItems)
                {
                    it.Checked = false;
                }
                MenuItem item = (MenuItem)sender;
                foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                {
                    string text = culture.NativeName;
                    int index = text.IndexOf("(");
                    if (index > 0)
                    {
                        text = text.Substring(0, index);
                    }
                    // This must use the same cut-before-"(" rule as the constructor, or the texts
                    // never match.
                    if (text == item.Text)
                    {
                        m_CurrentLanguage = culture.TwoLetterISOLanguageName;
                        MessageBox.Show(global::GXDeviceEditor.Properties.Resources.RestartTxt,
                            global::GXDeviceEditor.Properties.Resources.GXDeviceEditorTxt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                }
                item.Checked = true;
            }
            catch
            {
                // On any exception the previous code is restored and the formatting culture is set
                // back to it.
                m_CurrentLanguage = lastLanguage;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(m_CurrentLanguage);
            }
        }

        private void MainForm_Load(object sender, System.EventArgs e)
        {
            try
            {
                // New and Open stay disabled while no protocol add-in is registered.
                this.toolBarButtonOpen.Enabled = this.toolBarButtonNew.Enabled = this.OpenMnu.Enabled = this.NewMnu.Enabled = GXDeviceList.Protocols.Count != 0;
                GXProtocolUpdater.CheckUpdatesEventHandler h = new GXProtocolUpdater.CheckUpdatesEventHandler(OnCheckUpdatesEnabled);
                // The protocol update check runs on a thread pool thread. OnCheckUpdatesEnabled is
                // passed to it as the work item's state.
                ThreadPool.QueueUserWorkItem(new WaitCallback(GXProtocolUpdater.CheckUpdates), h);
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Reloads menu, context menu and tooltip texts from the resource class for the current UI
        /// culture. It is called only from the constructor, so a language change shows after a
        /// restart.
        /// </summary>
        private void UpdateResources()
        {
            //Update Main form resources.
            FileMnu.Text = GXDeviceEditor.Properties.Resources.FileTxt;
            NewMnu.Text = GXDeviceEditor.Properties.Resources.NewTxt;
            OpenMnu.Text = GXDeviceEditor.Properties.Resources.OpenTxt;
            SaveMnu.Text = GXDeviceEditor.Properties.Resources.SaveTxt;
            ImportMnu.Text = GXDeviceEditor.Properties.Resources.ImportTxt;
            ExportMnu.Text = GXDeviceEditor.Properties.Resources.ExportTxt;
            OpenExportedMnu.Text = GXDeviceEditor.Properties.Resources.OpenExportedTxt;
            CloseMnu.Text = GXDeviceEditor.Properties.Resources.CloseTxt;
            ExitMnu.Text = GXDeviceEditor.Properties.Resources.ExitTxt;
            EditMnu.Text = GXDeviceEditor.Properties.Resources.EditTxt;
            CutMnu.Text = GXDeviceEditor.Properties.Resources.CutTxt;
            CopyMnu.Text = GXDeviceEditor.Properties.Resources.CopyTxt;
            PasteMnu.Text = GXDeviceEditor.Properties.Resources.PasteTxt;
            DeleteMnu.Text = GXDeviceEditor.Properties.Resources.DeleteTxt;
            SelectAllMnu.Text = GXDeviceEditor.Properties.Resources.SelectAllTxt;
            ShowWizardMnu.Text = GXDeviceEditor.Properties.Resources.ShowWizardTxt;
            menuItemView.Text = GXDeviceEditor.Properties.Resources.ViewTxt;
            ViewPropertyMnu.Text = GXDeviceEditor.Properties.Resources.PropertyWindowTxt;
            ViewToolboxMnu.Text = GXDeviceEditor.Properties.Resources.ToolboxTxt;
            PropertyListMnu.Text = GXDeviceEditor.Properties.Resources.DevicePropertiesTxt;
            DialogListMnu.Text = GXDeviceEditor.Properties.Resources.WindowListTxt;
            TaskListMnu.Text = GXDeviceEditor.Properties.Resources.TaskListTxt;
            ViewToolbarMnu.Text = GXDeviceEditor.Properties.Resources.ToolBarTxt;
            ViewStatusbarMnu.Text = GXDeviceEditor.Properties.Resources.StatusBarTxt;
            ViewUserModeMnu.Text = GXDeviceEditor.Properties.Resources.UserModeTxt;
            UserModeNormalMnu.Text = GXDeviceEditor.Properties.Resources.NormalTxt;
            UserModeExperiencedMnu.Text = GXDeviceEditor.Properties.Resources.ExperiencedTxt;
            LanguageMnu.Text = GXDeviceEditor.Properties.Resources.LanguageTxt;
            DefaultLayoutMnu.Text = GXDeviceEditor.Properties.Resources.ResetDefaultLayoutTxt;
            menuItemHelp.Text = GXDeviceEditor.Properties.Resources.HelpTxt;
            ContentsMnu.Text = GXDeviceEditor.Properties.Resources.ContentsTxt;
            menuItemAbout.Text = GXDeviceEditor.Properties.Resources.AboutGXDeviceEditorTxt;
            LibraryVersionsMnu.Text = GXDeviceEditor.Properties.Resources.LibraryVersionsTxt;
            UpdatesMnu.Text = GXDeviceEditor.Properties.Resources.CheckForUpdatesTxt;
            BringToFrontPopUpMnu.Text = GXDeviceEditor.Properties.Resources.BringToFrontTxt;
            SendToBackPopUpMnu.Text = GXDeviceEditor.Properties.Resources.SendToBackTxt;            
            LockPopUpMnu.Text = GXDeviceEditor.Properties.Resources.LockControlsTxt;
            CutPopUpMnu.Text = GXDeviceEditor.Properties.Resources.CutTxt;
            CopyPopUpMnu.Text = GXDeviceEditor.Properties.Resources.CopyTxt;
            PastePopUpMnu.Text = GXDeviceEditor.Properties.Resources.PasteTxt;
            DeletePopUpMnu.Text = GXDeviceEditor.Properties.Resources.DeleteTxt;
            PropertiesPopUpMnu.Text = GXDeviceEditor.Properties.Resources.PropertiesTxt;

            // Each tooltip reuses the string of the menu entry it mirrors.
            toolBarButtonNew.ToolTipText = GXDeviceEditor.Properties.Resources.NewTxt;
            toolBarButtonOpen.ToolTipText = GXDeviceEditor.Properties.Resources.OpenTxt;
            toolBarButtonSave.ToolTipText = GXDeviceEditor.Properties.Resources.SaveTxt;
            toolBarButtonCut.ToolTipText = GXDeviceEditor.Properties.Resources.CutTxt;
            toolBarButtonCopy.ToolTipText = GXDeviceEditor.Properties.Resources.CopyTxt;
            toolBarButtonPaste.ToolTipText = GXDeviceEditor.Properties.Resources.PasteTxt;
            toolBarButtonPropertyWindow.ToolTipText = GXDeviceEditor.Properties.Resources.PropertyWindowTxt;
            toolBarButtonToolbox.ToolTipText = GXDeviceEditor.Properties.Resources.ToolboxTxt;
            toolBarButtonProperties.ToolTipText = GXDeviceEditor.Properties.Resources.DevicePropertiesTxt;
            toolBarButtonTasks.ToolTipText = GXDeviceEditor.Properties.Resources.TaskListTxt;
            toolBarButtonDialogs.ToolTipText = GXDeviceEditor.Properties.Resources.WindowListTxt;
        }

        /// <summary>
        /// The point arrives in the sender's client coordinates. It is converted to screen
        /// coordinates and then to this form's client coordinates, because contextMenu1.Show is
        /// given this form as the reference control.
        /// </summary>
        void m_DesignFormDesignPanel_OnPopUp(object sender, Point pt)
        {
            //Convert pt to MainForm coordinates.
            pt = ((Control)sender).PointToScreen(pt);
            pt = this.PointToClient(pt);

            // The arrange, cut, copy and delete entries need at least one selected item. Unlike
            // the Edit menu, Paste here needs only editor data on the clipboard, not a selected
            // dialog.
            BringToFrontPopUpMnu.Enabled = SendToBackPopUpMnu.Enabled = 
                CutPopUpMnu.Enabled = CopyPopUpMnu.Enabled = 
                DeletePopUpMnu.Enabled = m_DesignForm.DesignPanel.SelectionCount > 0;
            //Update paste.
            IDataObject data = Clipboard.GetDataObject();
            PastePopUpMnu.Enabled = data != null && data.GetDataPresent("GXDeviceEditor");
            // The lock entry's check mark mirrors the panel's current lock state each time the
            // menu opens.
            LockPopUpMnu.Checked = m_DesignForm.DesignPanel.IsLocked;
            contextMenu1.Show(this, pt);
        }

        /// <summary>
        /// Additions, removals and selection changes from the panel go only to the property window.
        /// </summary>
        void m_DesignFormDesignPanel_OnItemAdded(object sender)
        {
            m_Properties.Add(sender);
        }

        void m_DesignFormDesignPanel_OnItemsSelected(Object[] sender)
        {
            m_Properties.Select(sender, true);
        }

        /// <summary>
        /// A content change is passed to all three views so that each of them redraws the changed
        /// item.
        /// </summary>
        void m_DesignFormDesignPanel_OnItemContentChange(object sender)
        {
            m_Properties.Update(sender);
            m_WindowList.Update(sender);
            m_PropertyView.Update(sender);
        }

        void m_DesignFormDesignPanel_OnItemRemoved(object sender)
        {
            m_Properties.Remove(sender);
        }

        /// <summary>
        /// Fills the about box with localized texts and this executable's file version, with this
        /// form's handle as the parent window.
        /// </summary>
        private void menuItemAbout_Click(object sender, System.EventArgs e)
        {
            GXLicense license = new GXLicense();
            license.Title = GXDeviceEditor.Properties.Resources.AboutGXDeviceEditorTxt;
            license.Application = GXDeviceEditor.Properties.Resources.GXDeviceEditorTxt;
            license.AboutText = GXDeviceEditor.Properties.Resources.ForMoreInfoTxt;
            license.CopyrightText = GXDeviceEditor.Properties.Resources.CopyrightTxt;
            license.ParentWindow = this.Handle;
            //Show current version.
            Assembly MyAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(MyAssembly.Location);
            license.ShowAbout(info.FileVersion);
        }

        /// <summary>
        /// The Edit menu, the toolbar and the context menu all route to these thin wrappers over
        /// the design panel.
        /// </summary>
        private void CutMnu_Click(object sender, EventArgs e)
        {
            m_DesignForm.DesignPanel.Cut();
        }

        private void CopyMnu_Click(object sender, EventArgs e)
        {
            m_DesignForm.DesignPanel.Copy();
        }

        private void PasteMnu_Click(object sender, EventArgs e)
        {
            m_DesignForm.DesignPanel.Paste();
        }

        private void DeleteMnu_Click(object sender, EventArgs e)
        {
            m_DesignForm.DesignPanel.Delete();
        }        

        private void SelectAllMnu_Click(object sender, EventArgs e)
        {
            m_DesignForm.DesignPanel.SelectAll();
        }

        private void BringToFrontPopUpMnu_Click(object sender, EventArgs e)
        {
            m_DesignForm.DesignPanel.BringToFront();
        }

        private void SendToBackPopUpMnu_Click(object sender, EventArgs e)
        {
            m_DesignForm.DesignPanel.SendToBack();
        }

        /// <summary>
        /// LockControls is called on each click. The check mark is recomputed from IsLocked the
        /// next time the context menu opens.
        /// </summary>
        private void LockPopUpMnu_Click(object sender, EventArgs e)
        {
            m_DesignForm.DesignPanel.LockControls();
        }

        /// <summary>
        /// Maps each toolbar button to the matching menu handler, passing null arguments.
        /// Separators match no branch and do nothing.
        /// </summary>
        private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button == toolBarButtonNew)
            {
                NewMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonOpen)
            {
                OpenMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonSave)
            {
                SaveMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonPropertyWindow)
            {
                ViewPropertyMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonToolbox)
            {
                ViewToolboxMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonProperties)
            {
                PropertyListMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonCut)
            {
                CutMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonCopy)
            {
                CopyMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonPaste)
            {
                PasteMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonTasks)
            {
                TaskListMnu_Click(null, null);
            }
            else if (e.Button == toolBarButtonDialogs)
            {
                DialogListMnu_Click(null, null);
            }            
        }


        /// <summary>
        /// Resets every view and detaches the device without asking anything. Callers that could
        /// lose changes go through ClearUI first.
        /// </summary>
        void Clear()
        {
            //Close all dialogs.            
            m_PropertyView.Clear();
            m_DesignForm.DesignPanel.Clear();
            // With Device set to null, the next idle pass drops the device name from the title.
            m_DesignForm.DesignPanel.Device = null;
            m_WindowList.Clear();
            m_Properties.Clear();
        }

        /// <summary>
        /// Close uses the same cancelable prompt as New and Open. When it goes ahead, the
        /// device-dependent File commands are disabled again until a device is created or loaded.
        /// </summary>
        private void CloseMnu_Click(object sender, EventArgs e)
        {
            CancelEventArgs cancelEvent = new CancelEventArgs();
            ClearUI(cancelEvent);
            if (cancelEvent.Cancel)
            {
                return;
            }
            Clear();
            CloseMnu.Enabled = ExportMnu.Enabled = ImportMnu.Enabled = false;
        }

        private void ExitMnu_Click(object sender, System.EventArgs e)
        {
            // Close raises Closing, so the unsaved-change prompt and layout saving happen in
            // Form_Closing.
            this.Close();
        }

        /// <summary>
        /// Shows the property window and then moves keyboard focus into its grid.
        /// </summary>
        private void PropertiesPopUpMnu_Click(object sender, System.EventArgs e)
        {
            //Show only one instance of property list window.
            m_Properties.Show(dockPanel);
            //Set focus.
            m_Properties.propertyGrid.Focus();
        }

        private void DialogListMnu_Click(object sender, System.EventArgs e)
        {
            m_WindowList.Show(dockPanel);
        }

        private void TaskListMnu_Click(object sender, EventArgs e)
        {
            m_TaskList.Show(dockPanel);
        }

        /// <summary>
        /// The panel sends its dialog collection when it refreshes, and the window list is rebuilt
        /// from it.
        /// </summary>
        void m_DesignFormDesignPanel_OnRefreshItems(System.Collections.ICollection Dlgs)
        {
            m_WindowList.ShowItems(Dlgs);
        }

        /// <summary>
        /// Flips the check mark and sets the toolbar's visibility to the new value in one chained
        /// assignment.
        /// </summary>
        private void ViewToolbarMnu_Click(object sender, System.EventArgs e)
        {
            toolBar.Visible = ViewToolbarMnu.Checked = !ViewToolbarMnu.Checked;
        }

        /// <summary>
        /// Same toggle as the toolbar entry, applied to the status bar.
        /// </summary>
        private void ViewStatusbarMnu_Click(object sender, System.EventArgs e)
        {
            statusBar.Visible = ViewStatusbarMnu.Checked = !ViewStatusbarMnu.Checked;
        }

        /// <summary>
        /// Show loaded libraries.
        /// </summary>        
        private void LibraryVersionsMnu_Click(object sender, System.EventArgs e)
        {
            // Shown as a modal dialog; nothing is read back from it.
            LibraryVersionsDlg dlg = new LibraryVersionsDlg();
            dlg.ShowDialog();
        }

        private void ConvertToWebMnu_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The help file is looked up next to the executable, or two folders above it when a
        /// debugger is attached. A startup path of "C:\src\Editor\bin\Debug" then gives
        /// "C:\src\Editor\GXDeviceEditor.chm". A missing file is silently ignored.
        /// </summary>
        private void ContentsMnu_Click(object sender, EventArgs e)
        {
            try
            {
                string targetPath = string.Empty;
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    targetPath = Directory.GetParent(Directory.GetParent(Application.StartupPath).FullName).FullName;
                }
                else
                {
                    targetPath = Application.StartupPath;
                }
                targetPath += @"\GXDeviceEditor.chm";
                if (File.Exists(targetPath))
                {
                    Help.ShowHelp(null, targetPath);
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Starts the update downloader from the Common Program Files folder with /check. A missing
        /// executable or a failed launch is shown as an error.
        /// </summary>
        private void UpdatesMnu_Click(object sender, EventArgs e)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                string path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                path = Path.Combine(path, "quarinix\\gxcom\\GXUpdateDownloader.exe");
                startInfo.FileName = path;
                startInfo.Arguments = "/check";
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }            
        }

        /// <summary>
        /// Rebuilds the built-in layout and is also the constructor's fallback. The design form
        /// becomes the document, the property view docks left and the property window right, and
        /// the task list docks at the bottom. The property view and the task list must be shown
        /// before the toolbox and the window list, because those two dock into their panes and take
        /// half of each.
        /// </summary>
        private void DefaultLayoutMnu_Click(object sender, EventArgs e)
        {
            try
            {
                // Clearing each Pane first detaches every window from wherever the user had docked
                // it.
                m_DesignForm.Pane = null;
                m_PropertyView.Pane = null;                
                m_Toolbox.Pane = null;
                m_Properties.Pane = null;                
                m_TaskList.Pane = null;
                m_WindowList.Pane = null;
                
                //Show design form.
                m_DesignForm.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);
                //Show device properties.                        
                m_PropertyView.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockLeft);
                //Show toolbox.
                m_Toolbox.Show(m_PropertyView.Pane, WeifenLuo.WinFormsUI.Docking.DockAlignment.Bottom, 0.5);
                //Show property window.
                m_Properties.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockRight);
                //Show task list.
                m_TaskList.Show(dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockBottom);
                //Show list of windows.
                m_WindowList.Show(m_TaskList.Pane, WeifenLuo.WinFormsUI.Docking.DockAlignment.Right, 0.5);
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }    
        }

        /// <summary>
        /// Save current Device.
        /// </summary>
        public void SaveMnu_Click(object sender, EventArgs e)
        {
            // The UI layout file is written only when the panel layout is dirty. The device
            // template is always saved through the protocol add-in named by the device and then
            // revalidated, so the task list matches what was saved. With no device loaded, the
            // Device access throws and the error is shown.
            try
            {
                if (m_DesignForm.DesignPanel.PanelDirty)
                {
                    this.m_DesignForm.DesignPanel.SaveDevice(this.m_DesignForm.DesignPanel.Device.DeviceUIPath);
                }
                // Protocols is keyed by protocol name. The add-in found here is what writes the
                // template.
                GXProtocolAddIn plugin = GXDeviceList.Protocols[m_DesignForm.DesignPanel.Device.ProtocolName];
                m_DesignForm.DesignPanel.Device.Save(m_DesignForm.DesignPanel.Device.DeviceTemplatePath, plugin);
                this.m_DesignForm.DesignPanel.Validate(this.m_DesignForm.DesignPanel.Device);                
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Export current device as a single file.
        /// </summary>        
        public void ExportMnu_Click(object sender, EventArgs e)
        {
            // Export needs a saved device. With unsaved changes the user must agree to save, and
            // any other answer cancels the export.
            if (m_DesignForm.DesignPanel.Dirty)
            {
                //Ask user is changes saved.
                DialogResult res = GXCommon.ShowQuestion(GXDeviceEditor.Properties.Resources.MandatorySaveQuestionTxt);
                if (res == DialogResult.Yes)
                {
                    SaveMnu_Click(null, null);
                }
                else
                {
                    return;
                }
            }
            try
            {
                
                SaveFileDialog dlg = new SaveFileDialog();
                string filter = GXDeviceEditor.Properties.Resources.ExportedFilesFileTxt;
                filter += GXDeviceEditor.Properties.Resources.AllFilesTxt;
                dlg.Filter = filter;
                // The device type name is offered as the default file name.
                dlg.FileName = m_DesignForm.DesignPanel.Device.DeviceType; 
                if (dlg.ShowDialog() == DialogResult.OK)
                {                    
                    GXDevice device = m_DesignForm.DesignPanel.Device;
                    // GXZip.Export writes the whole device to the chosen file. The confirmation
                    // message quotes the device type.
                    GXZip.Export(device, dlg.FileName);
                    MessageBox.Show("\"" + device.DeviceType + "\" " + GXDeviceEditor.Properties.Resources.WasExportedTxt, GXDeviceEditor.Properties.Resources.DoneTxt);
                }                

            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Open exported Device.
        /// </summary>
        public void OpenExportedMnu_Click(object sender, EventArgs e)
        {
            try
            {
                // Unsaved changes are settled before the file dialog appears. Cancelling the
                // prompt aborts without opening anything.
                CancelEventArgs cancelEvent = new CancelEventArgs();
                ClearUI(cancelEvent);
                if (cancelEvent.Cancel)
                {
                    return;
                }
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Multiselect = false;
                dlg.CheckFileExists = true;
                dlg.CheckPathExists = true;
                dlg.AddExtension = true;
                string filter = GXDeviceEditor.Properties.Resources.ExportedFilesFileTxt;
                filter += GXDeviceEditor.Properties.Resources.AllFilesTxt;
                dlg.Filter = filter;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                this.Cursor = Cursors.WaitCursor;
                // Import returns null when the package required add-in updates. The user is then
                // told to restart, and the automatic restart is skipped while a debugger is
                // attached.
                GXDeviceType deviceType = GXZip.Import(this, dlg.FileName);
                if (deviceType == null)
                {
                    MessageBox.Show(this, "You must restart application to update AddIns.", "GXDeviceEditor", MessageBoxButtons.OK);
                    if (!Debugger.IsAttached)
                    {
                        Application.Restart();
                    }
                    return;
                }
                // Protocols are refreshed before LoadDevice, which looks up the device's protocol
                // in GXDeviceList.Protocols.
                GXDeviceList.UpdateProtocols();
                this.LoadDevice(deviceType);
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Create a new device.
        /// </summary>
        public void NewMnu_Click(object sender, EventArgs e)
        {
            try
            {
                // ClearUI prompts about unsaved changes and, unless cancelled, also clears the
                // views.
                CancelEventArgs cancelEvent = new CancelEventArgs();
                ClearUI(cancelEvent);
                if (cancelEvent.Cancel)
                {
                    return;
                }
                // NewDlg receives the design panel, and the new device is read back from the
                // dialog after OK.
                NewDlg dlg = new NewDlg(m_DesignForm.DesignPanel);
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                m_PropertyView.ShowProperties(dlg.Device);
                // The device-dependent File commands are enabled once a device exists.
                if (CloseMnu != null)
                {
                    this.CloseMnu.Enabled = true;
                }
                if (ExportMnu != null)
                {
                    this.ExportMnu.Enabled = true;
                }
                if (ImportMnu != null)
                {
                    this.ImportMnu.Enabled = true;
                }

                // Selects and focuses the first node of the device property tree. An empty tree
                // throws here, and the error is shown.
                m_PropertyView.PropertyList.SelectedNode = m_PropertyView.PropertyList.Nodes[0];
                m_PropertyView.PropertyList.Focus();
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Close dialog.
        /// </summary>
        public void Form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Form_Closing passes its own CancelEventArgs to ClearUI, so choosing Cancel in the
            // save prompt keeps the window open and nothing is written.
            this.ClearUI(e);
            if (e.Cancel)
            {
                return;
            }

            RegistryKey Settings = Registry.CurrentUser.CreateSubKey("Software\\Quarinix\\GXDeviceEditor");
            if (Settings != null)
            {
                RegistryKey key = Settings.CreateSubKey("General");
                if (key != null)
                {
                    // Only the language is saved here. The user mode is written at the moment it
                    // changes.
                    key.SetValue("Language", m_CurrentLanguage);
                }
            }

            string path = GXCommon.UserDataPath + "\\Quarinix\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path = Path.Combine(path, "state.xml");
            // The dock layout goes to the same state.xml path that the constructor reads at
            // start-up.
            dockPanel.SaveAsXml(path);
        }

        /// <summary>
        /// Clear UI and ask the user is changes saved. 
        /// This is used when new is created, UI is opened or when
        /// the application is closed.
        /// </summary>
        void ClearUI(System.ComponentModel.CancelEventArgs e)
        {
            // Yes saves, No discards, and Cancel sets e.Cancel. The views are cleared whenever the
            // result is not Cancel, including when nothing was dirty.
            if (m_DesignForm.DesignPanel.Dirty)
            {
                //ask user is changes saved.
                DialogResult res = GXCommon.ShowQuestion(GXDeviceEditor.Properties.Resources.SaveChangesQuestionTxt);
                if (res == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
                else if (res == DialogResult.Yes)
                {
                    this.SaveMnu_Click(null, null);
                }
            }
            if (!e.Cancel)
            {
                Clear();
            }
        }

        /// <summary>
        /// Open device from file.
        /// </summary>
        public void OpenMnu_Click(object sender, EventArgs e)
        {
            try
            {
                CancelEventArgs cancelEvent = new CancelEventArgs();
                ClearUI(cancelEvent);
                if (cancelEvent.Cancel)
                {
                    return;
                }
                // OpenDlg picks a device type. LoadDevice does the loading and reports its own
                // errors.
                OpenDlg dlg = new OpenDlg();
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                this.LoadDevice(dlg.DeviceType);
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        public void ShowWizardMnu_Click(object sender, EventArgs e)
        {
            // Delegates to the device property view.
            this.m_PropertyView.ShowWizard();
        }

        /// <summary>
        /// Loads the template for a device type and makes it the current device. The path is built
        /// from protocol and name: protocol "P" with name "Meter" gives
        /// ApplicationDataPath\Quarinix\Devices\P\Meter.gxt. The panel receives the device first,
        /// then the property view, and then validation fills the task list.
        /// </summary>
        void LoadDevice(GXDeviceType deviceType)
        {
            try
            {
                if (deviceType == null)
                {
                    // Thrown inside the try, so a null type ends in the same error dialog as any
                    // other load failure.
                    throw new Exception("LoadDevice failed: DeviceType is null");
                }
                this.Cursor = Cursors.WaitCursor;
                Clear();
                string filename = GXCommon.ApplicationDataPath + "\\Quarinix\\Devices\\" + deviceType.Protocol + "\\" + deviceType.Name + ".gxt";
                GXProtocolAddIn protocol = GXDeviceList.Protocols[deviceType.Protocol];
                GXDevice device = GXDevice.Load(filename, protocol);
                this.m_DesignForm.DesignPanel.SelectDeviceType(device);
                this.m_PropertyView.ShowProperties(device);
                this.m_DesignForm.DesignPanel.Validate(device);
                if (CloseMnu != null)
                {
                    this.CloseMnu.Enabled = true;
                }
                if (ExportMnu != null)
                {
                    this.ExportMnu.Enabled = true;
                }
                if (ImportMnu != null)
                {
                    this.ImportMnu.Enabled = true;
                }
                // Dirty is reset last so that the load itself does not count as an unsaved change.
                m_DesignForm.DesignPanel.Dirty = false;
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Imports into a cleared clone and then merges into the current device by name. New
        /// categories and tables are added and renamed through GetNewObjectName. An existing
        /// category only gains properties whose names it lacks. A table whose name already exists
        /// is dropped. Event categories and tables follow the same rules when the clone has events.
        /// The device is marked dirty before merging starts.
        /// </summary>
        public void ImportMnu_Click(object sender, EventArgs e)
        {
            try
            {
                GXDevice device = m_DesignForm.DesignPanel.Device;
                GXProtocolAddIn plugin = GXDeviceList.Protocols[device.ProtocolName];
                // The clone keeps the device's other settings for the import dialog but starts
                // with no categories or tables, so after OK it holds only the imported items.
                GXDevice tmpDevice = device.Clone();
                tmpDevice.Categories.Clear();
                tmpDevice.Tables.Clear();
                TextBox tb = new TextBox();
                ImportDlg dlg = new ImportDlg(plugin, tmpDevice, ref tb);
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                device.Dirty = true;
                device.Description = tmpDevice.Description;
                m_DesignForm.DesignPanel.GetNewObjectName(tmpDevice, tmpDevice.DeviceType);
                foreach (GXCategory it in tmpDevice.Categories)
                {
                    if (device.Categories.Find(it.Name) == null)
                    {
                        device.Categories.Add(it);
                        it.Name = m_DesignForm.DesignPanel.GetNewObjectName(it, it.Name);
                    }
                    else
                    {
                        GXCategory exists = device.Categories.Find(it.Name);
                        foreach (GXProperty it2 in it.Properties)
                        {
                            if (exists.Properties.Find(it2.Name, null) == null)
                            {
                                exists.Properties.Add(it2);
                            }
                        }
                    }
                    // Every property of the imported category goes through GetNewObjectName,
                    // whether or not it was merged into an existing category.
                    foreach (GXProperty it2 in it.Properties)
                    {
                        it2.Name = m_DesignForm.DesignPanel.GetNewObjectName(it2, it2.Name);
                    }
                }
                if (tmpDevice.Events != null)
                {
                    foreach (GXCategory it in tmpDevice.Events.Categories)
                    {
                        if (device.Events.Categories.Find(it.Name) == null)
                        {
                            device.Events.Categories.Add(it);
                            it.Name = m_DesignForm.DesignPanel.GetNewObjectName(it, it.Name);
                        }
                        else
                        {
                            GXCategory exists = device.Events.Categories.Find(it.Name);
                            foreach (GXProperty it2 in it.Properties)
                            {
                                if (exists.Properties.Find(it2.Name, null) == null)
                                {
                                    exists.Properties.Add(it2);
                                }
                            }
                        }
                        foreach (GXProperty it2 in it.Properties)
                        {
                            it2.Name = m_DesignForm.DesignPanel.GetNewObjectName(it2, it2.Name);
                        }
                    }
                }
                // Tables are only ever added; a name clash keeps the device's existing table and
                // ignores the imported one.
                foreach (GXTable it in tmpDevice.Tables)
                {
                    if (device.Tables.Find(it.Name) == null)
                    {
                        device.Tables.Add(it);
                        it.Name = m_DesignForm.DesignPanel.GetNewObjectName(it, it.Name);
                    }
                }
                if (tmpDevice.Events != null)
                {
                    foreach (GXTable it in tmpDevice.Events.Tables)
                    {
                        if (device.Events.Tables.Find(it.Name) == null)
                        {
                            device.Events.Tables.Add(it);
                            it.Name = m_DesignForm.DesignPanel.GetNewObjectName(it, it.Name);
                        }
                    }
                }
                // The property view is rebuilt from the merged device, and validation results go
                // to the panel's task collection.
                m_PropertyView.Clear();
                m_PropertyView.ShowProperties(m_DesignForm.DesignPanel.Device);
                device.Validate(this.m_DesignForm.DesignPanel.Tasks);
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Toggles the panel between Normal and Custom visibility whichever item was clicked;
        /// clicking the item that is already checked returns early. For example, with Normal
        /// checked, clicking Experienced sets Custom, leaves only Experienced checked and writes
        /// the int value to UserMode. When the panel is already Experienced, every item in the
        /// submenu is checked and disabled, and nothing is stored.
        /// </summary>
        public void UserModeMnu_Click(object sender, EventArgs e)
        {
            try
            {
                // The sender must be a menu item. A null sender throws, and the error is shown.
                MenuItem target = (MenuItem)sender;
                // Disable normal mode from experienced user.
                if (m_DesignForm.DesignPanel.Visibility == UserLevelType.Experienced)
                {                    
                    foreach (MenuItem it in ((MenuItem)sender).Parent.MenuItems)
                    {
                        it.Checked = true;
                        it.Enabled = false;
                    }
                    return;
                }
                if (target.Checked)
                {
                    return;
                }        
                if (m_DesignForm.DesignPanel.Visibility == UserLevelType.Normal)
                {
                    m_DesignForm.DesignPanel.Visibility = UserLevelType.Custom;
                }
                else
                {
                    m_DesignForm.DesignPanel.Visibility = UserLevelType.Normal;
                }
                foreach (MenuItem it in ((MenuItem)sender).Parent.MenuItems)
                {
                    it.Checked = false;
                }                
                target.Checked = true;
                RegistryKey Settings = Registry.CurrentUser.CreateSubKey("Software\\Quarinix\\GXDeviceEditor");
                if (Settings != null)
                {
                    RegistryKey key = Settings.CreateSubKey("General");
                    if (key != null)
                    {
                        key.SetValue("UserMode", (int)m_DesignForm.DesignPanel.Visibility);
                    }
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread, posted there by OnCheckUpdatesEnabled.
        /// </summary>
        private void CheckUpdatesEnabled()
        {
            UpdateProtocolsMnu.Visible = true;
        }

        /// <summary>
        /// Passed as state to the thread pool work item started in MainForm_Load. BeginInvoke posts
        /// the menu change to the thread that owns the form, because controls must be changed on
        /// that thread.
        /// </summary>
        void OnCheckUpdatesEnabled()
        {
            this.BeginInvoke(new GXProtocolUpdater.CheckUpdatesEventHandler(CheckUpdatesEnabled));
        }

        /// <summary>
        /// Shows the add-in update list, with true as the argument, and hides this notification
        /// entry afterwards. New and Open are recomputed from the protocol count straight away.
        /// When both flags are set, RestartNeeded takes precedence over Updated.
        /// </summary>
        void UpdateProtocolsMnu_Click(object sender, EventArgs e)
        {
            try
            {
                GXProtocolUpdater.ProtocolUpdateStatus result = GXProtocolUpdater.ShowAddins(this, true);
                UpdateProtocolsMnu.Visible = false;
                //Update list if protocols are changed.
                this.toolBarButtonOpen.Enabled = this.toolBarButtonNew.Enabled = this.OpenMnu.Enabled = this.NewMnu.Enabled = GXDeviceList.Protocols.Count != 0;
                
                if ((result & GXProtocolUpdater.ProtocolUpdateStatus.RestartNeeded) != 0)
                {
                    MessageBox.Show(GXDeviceEditor.Properties.Resources.RestartTxt,
                            GXDeviceEditor.Properties.Resources.GXDeviceEditorTxt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);                
                }
                else if ((result & GXProtocolUpdater.ProtocolUpdateStatus.Updated) != 0)
                {
                    MessageBox.Show(GXDeviceEditor.Properties.Resources.ProtocolsUpdatedTxt,
                            GXDeviceEditor.Properties.Resources.GXDeviceEditorTxt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    this.toolBarButtonOpen.Enabled = this.toolBarButtonNew.Enabled = this.OpenMnu.Enabled = this.NewMnu.Enabled = GXDeviceList.Protocols.Count != 0;
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Same flow as UpdateProtocolsMnu_Click, with false passed to ShowAddins. Here New and
        /// Open are recomputed only when Updated is reported without RestartNeeded.
        /// </summary>
        void ProtocolsMnu_Click(object sender, EventArgs e)
        {
            try
            {
                GXProtocolUpdater.ProtocolUpdateStatus result = GXProtocolUpdater.ShowAddins(this, false);
                UpdateProtocolsMnu.Visible = false;
                if ((result & GXProtocolUpdater.ProtocolUpdateStatus.RestartNeeded) != 0)
                {
                    MessageBox.Show(GXDeviceEditor.Properties.Resources.RestartTxt,
                            GXDeviceEditor.Properties.Resources.GXDeviceEditorTxt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if ((result & GXProtocolUpdater.ProtocolUpdateStatus.Updated) != 0)
                {
                    MessageBox.Show(GXDeviceEditor.Properties.Resources.ProtocolsUpdatedTxt,
                            GXDeviceEditor.Properties.Resources.GXDeviceEditorTxt, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    this.toolBarButtonOpen.Enabled = this.toolBarButtonNew.Enabled = this.OpenMnu.Enabled = this.NewMnu.Enabled = GXDeviceList.Protocols.Count != 0;
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(this, Ex);
            }
        }

        /// <summary>
        /// Activating the window while it is minimized restores it to normal size.
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.Forms.FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
        }
    }
}
