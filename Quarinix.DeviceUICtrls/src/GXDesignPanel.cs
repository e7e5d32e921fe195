/*
 * Hosts a forms designer for device user interfaces inside one WinForms panel. A main service
 * container holds the device model objects and every form and dialog, and each form also gets its
 * own sub-container with its own designer host, selection service and menu command service;
 * DlgList maps each form to that sub-container. SelectedDlg chooses which form's root designer
 * view fills the panel and moves the add/remove handlers to that form's change service. Cut, copy
 * and paste go through the main container's serialization service and the clipboard. Component
 * changes feed validation results into the shared Tasks collection and raise the panel's events
 * for the surrounding editor. SelectDeviceType loads a device's UI file or builds a default
 * MainForm, and SaveDevice/SaveUI write the components back with BinaryFormatter.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.IO;
using System.ComponentModel;
using System.Drawing.Design;
using Silver.UI;
using System.Drawing;
using System.Xml.Serialization;
using System.Reflection;
using Quarinix.Device;
using Quarinix.Device.Editor;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// The panel acts as the document window: SelectedDlg replaces its Controls with the root
    /// designer view of the chosen form, and RemoveDialog and Clear empty them again.
    /// </summary>
    [ToolboxItem(true)]
    public class GXDesignPanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container m_Components = null;
        //Container for the main 
        public ServiceContainer MainContainer;
        //Form selection Service of Dynamic UI
        MenuCommandService m_MenuService;
        /// <summary>
        /// Raised only by ShowPopUpMnu with the point it was given; the panel builds no menu
        /// itself, so the handler decides what to show.
        /// </summary>
        public event ShowPopUp OnShowPopUp;
        /// <summary>
        /// Raised from OnSelectionChanged with null when nothing is selected, or otherwise with an
        /// array copy of the selected components.
        /// </summary>
        public event ItemsSelected OnItemsSelected;
        /// <summary>
        /// Raised when a component is renamed, when a Form reports a change, and when a GXProperty
        /// changes.
        /// </summary>
        public event ItemContentChange OnItemContentChange;
        /// <summary>
        /// Raised for every component added to the selected form's host, and replayed once for each
        /// existing component whenever another form becomes selected.
        /// </summary>
        public event ItemAdded OnItemAdded;
        /// <summary>
        /// Raised when a component leaves the selected form, and replayed for each component of a
        /// form that is deselected or removed by RemoveDialog.
        /// </summary>
        public event ItemRemoved OnItemRemoved;
        /// <summary>
        /// Receives the main host's Components from RefreshItems, NotifyRefresh, file loading,
        /// ResetForm, and a paste that added a form.
        /// </summary>
        public event RefreshItems OnRefreshItems;
        /// <summary>
        /// Created Forms List
        /// </summary>
        public Hashtable DlgList = new Hashtable();
        /// <summary>
        /// If true, grid is drawn to the designer.
        /// </summary>        
        public bool ShowGrid = true;

        /// <summary>
        /// Reads and writes the level held on GXDesigner rather than a field of this panel.
        /// </summary>
        public Quarinix.Device.Editor.UserLevelType Visibility
        {
            get
            {
                return GXDesigner.Visibility;
            }
            set
            {
                GXDesigner.Visibility = value;
                // TypeDescriptor caches property descriptors per type, so each exported type of
                // this assembly is refreshed and property grids rebuild them under the new level.
                foreach (Type type in Assembly.GetExecutingAssembly().GetExportedTypes())
                {
                    TypeDescriptor.Refresh(type);
                }
            }
        }

        /// <summary>
        /// Current selected object(s).
        /// </summary>
        /// <returns>Current selected object(s).</returns>
        public ServiceContainer GetSelectedContainer()
        {
            // Returns null when no form is selected; the Hashtable lookup also yields null for a
            // form that is not a key in DlgList.
            if (m_SelectedDlg == null)
            {
                return null;
            }
            return (ServiceContainer)DlgList[m_SelectedDlg];
        }

        // Create a full copy of the components using the designer serialization services.
        /// <summary>
        /// Copy selected components string.
        /// </summary>
        /// <returns>Copied items.</returns>
        private System.Collections.ICollection CopyObjects()
        {
            // Works only on the selected form's sub-container, so a selection can only ever come
            // from one form.
            ServiceContainer container = GetSelectedContainer();
            if (container == null)
            {
                return null;
            }
            ISelectionService selSvc = (ISelectionService)container.GetService(typeof(ISelectionService));
            // Nothing selected means nothing is copied, and the caller gets null instead of an
            // empty list.
            if (selSvc.SelectionCount == 0)
            {
                return null;
            }
            ArrayList selected = new ArrayList(selSvc.GetSelectedComponents());
            // The overload removes Form objects from this same list, so the list returned to
            // OnMenuCut (which destroys it) holds no forms.
            CopyObjects(selected, false);
            return selected;
        }

        /// <summary>
        /// Serializes the given components to the clipboard and, when cut is true, destroys them in
        /// the selected form's host. The list passed in is changed in place: forms are taken out of
        /// it.
        /// </summary>
        public void CopyObjects(ArrayList list, bool cut)
        {
            // Only the main container registers IDesignerSerializationService (see Initialize), so
            // sub-containers never supply it.
            IDesignerSerializationService ds = (IDesignerSerializationService)MainContainer.GetService(typeof(IDesignerSerializationService));
            if (ds == null)
            {
                return;
            }
            //Dialogs are not copied.
            for (int pos = 0; pos != list.Count; ++pos)
            {
                // Removing at pos shifts the next item into pos, so pos is stepped back. For
                // example, with [Form, Button] the Form is removed at 0, pos becomes -1 and then
                // 0, and the Button is still checked.
                Type type = list[pos].GetType();
                if (type.IsSubclassOf(typeof(Form)))
                {
                    list.RemoveAt(pos);
                    --pos;
                }
            }
            // The result is cast to GXSerializer and stored under the "GXDeviceEditor" format;
            // OnMenuPaste reads that same format name.
            GXSerializer ser = (GXSerializer)ds.Serialize(list);
            DataObject data = new DataObject("GXDeviceEditor", ser);
            // Passing true asks the clipboard to keep the data after the application exits.
            Clipboard.SetDataObject(data, true);
            if (cut)
            {
                ServiceContainer container = GetSelectedContainer();
                if (container == null)
                {
                    return;
                }
                // Destruction happens in the selected form's host, because the components being
                // cut were selected there.
                DesignerHost srv = (DesignerHost)container.GetService(typeof(IDesignerHost));
                foreach (IComponent comp in list)
                {
                    srv.DestroyComponent(comp);
                }
            }
        }

        /// <summary>
        /// Copies the selection to the clipboard and destroys it inside one designer transaction,
        /// so the host sees the cut as a single unit. The description carries the count, for
        /// example "Cut 3" for three selected components.
        /// </summary>
        public void OnMenuCut(object sender, EventArgs e)
        {
            DesignerTransaction transaction = null;
            try
            {
                ServiceContainer container = GetSelectedContainer();
                if (container == null)
                {
                    return;
                }
                ISelectionService selSvc = (ISelectionService)container.GetService(typeof(ISelectionService));
                if (selSvc.SelectionCount == 0)
                {
                    return;
                }
                DesignerHost srv = (DesignerHost)container.GetService(typeof(IDesignerHost));
                transaction = srv.CreateTransaction("Cut " + selSvc.SelectionCount.ToString());
                // CopyObjects has already removed forms from what it returns, so a selected form
                // survives a cut.
                System.Collections.ICollection components = CopyObjects();
                foreach (IComponent comp in components)
                {
                    srv.DestroyComponent(comp);
                }
                // Commit is reached only after every component was destroyed; any exception jumps
                // to the handler below instead.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // A cut that fails leaves no transaction open on the host.
                if (transaction != null)
                {
                    transaction.Cancel();
                }
                // Errors are shown to the user rather than rethrown, because this runs as a menu
                // command handler.
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Re-validates one object into the shared Tasks collection, choosing a path by its type. A
        /// device validates directly. A property first resets the tasks, then validates, then
        /// prunes. Any other IGXComponent is pruned first, then its data source and then the
        /// component itself validate. Null and unknown types do nothing.
        /// </summary>
        public void Validate(object source)
        {
            if (source == null)
            {
                return;
            }
            if (source is Quarinix.Device.GXDevice)
            {
                Quarinix.Device.GXDevice device = (Quarinix.Device.GXDevice)source;
                device.Validate(Tasks);
            }
            else if (source is Quarinix.Device.GXProperty)
            {
                Quarinix.Device.GXProperty property = (Quarinix.Device.GXProperty)source;
                Tasks.ResetTasks();
                property.Validate(Tasks);
                Tasks.RemoveUnusedTasks(source, true);
            }
            else if (source is IGXComponent)
            {
                IGXComponent compo = (IGXComponent)source;
                // Pruning comes before validation here, so tasks left from this component's
                // earlier state are removed before new ones are added.
                Tasks.RemoveUnusedTasks(source, false);
                if (compo.DataIOSource != null)
                {
                    // A component with no data source skips this step but still validates itself
                    // below.
                    compo.DataIOSource.Validate(Tasks);
                }
                compo.Validate(Tasks);
            }
        }

        /// <summary>
        /// Copy selected objects.
        /// </summary>
        private void OnMenuCopy(object sender, EventArgs e)
        {
            // Errors are reported here because the Copy menu command is invoked through the menu
            // service and has no caller to catch them.
            try
            {
                CopyObjects();
            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Paste selected objects from clipboard.
        /// </summary>
        private void OnMenuPaste(object sender, EventArgs e)
        {
            // Pastes clipboard content from the "GXDeviceEditor" format into the selected form
            // inside a "Paste" transaction. Afterwards the pasted items are bound to the device
            // and selected.
            DesignerTransaction transaction = null;
            try
            {
                IDataObject data = Clipboard.GetDataObject();
                // A clipboard without this format is ignored quietly, while the missing container,
                // data or services below are reported as errors.
                if (data == null || !data.GetDataPresent("GXDeviceEditor"))
                {
                    return;
                }
                ServiceContainer selectedContainer = GetSelectedContainer();
                if (selectedContainer == null)
                {
                    throw new Exception("Paste failed. Selected container is unknown.");
                }
                object dataobj = null;
                if ((dataobj = data.GetData("GXDeviceEditor")) == null)
                {
                    throw new Exception("Paste failed. Failed to get data.");
                }
                DesignerHost selectedHost = (DesignerHost)selectedContainer.GetService(typeof(IDesignerHost));
                // The concrete SerializationService is needed because Parent and SelectedItem are
                // set on it to tell Paste where the new items go.
                SerializationService ds = (SerializationService)MainContainer.GetService(typeof(IDesignerSerializationService));
                if (ds == null || selectedHost == null)
                {
                    throw new Exception("Paste failed. Serialization or designer service is unknown.");
                }
                // SelectedItem is cleared first so that a value left from an earlier paste cannot
                // leak into this one.
                ds.Parent = this;
                ds.SelectedItem = null;
                ISelectionService selectionService = (ISelectionService)selectedContainer.GetService(typeof(ISelectionService));
                transaction = selectedHost.CreateTransaction("Paste");
                // The first selected component decides the paste target, so at least one component
                // must be selected; an empty selection throws here, and the handler below cancels
                // and reports it.
                Array selComponents = (Array)selectionService.GetSelectedComponents();
                Type selType = selComponents.GetValue(0).GetType();
                // Container-like controls (forms, GXGroupBox, GXTabPage, GXTabControl) receive
                // pasted items themselves; any other control passes its parent. For example, with
                // a button inside a group box selected, the items go into the group box. A
                // selection that is not a control targets the selected dialog.
                if (selType.IsSubclassOf(typeof(Control)))
                {
                    //Get parent if no container.
                    if (!selType.IsSubclassOf(typeof(Form)) && selType != typeof(GXGroupBox) &&
                            selType != typeof(GXTabPage) && selType != typeof(GXTabControl))
                    {
                        ds.SelectedItem = ((Control)selComponents.GetValue(0)).Parent;
                    }
                    else
                    {
                        ds.SelectedItem = (Control)selComponents.GetValue(0);
                    }
                }
                else
                {
                    ds.SelectedItem = SelectedDlg;
                }
                // ds.Paste returns the newly created components, which are then bound and selected
                // below.
                System.Collections.ICollection objects = ds.Paste(dataobj);
                bool formAdded = false;
                // Pasted components are bound to the device registered on the host, or else to a
                // device list.
                object dev = selectedHost.GetService(typeof(GXDevice));
                if (dev == null)
                {
                    dev = selectedHost.GetService(typeof(GXDeviceList));
                }
                // Each element is cast to Component by the foreach, so Paste must return only
                // Component instances.
                foreach (System.ComponentModel.Component c in objects)
                {
                    if (c.GetType().IsSubclassOf(typeof(Form)))
                    {
                        formAdded = true;
                    }
                    IGXComponent com = c as IGXComponent;
                    if (com != null)
                    {
                        // The order is: first rebind the data source to the device, then
                        // SetDevice, then AfterLoad.
                        com.DataIOSource.UpdateDataIOSource(dev);
                        com.SetDevice(dev);
                        com.AfterLoad(dev);
                    }
                }
                // Follow-up steps run only when the paste target was a control, which covers
                // pastes into forms and containers.
                if (selType.IsSubclassOf(typeof(Control)))
                {
                    SelectItems(objects);
                    if (formAdded && OnRefreshItems != null)
                    {
                        // A pasted form belongs to the main host, so listeners are refreshed with
                        // the main host's components rather than with the form's.
                        selectedHost = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
                        OnRefreshItems(selectedHost.Components);
                    }
                    // Runs the Copy command through the menu service against the now-selected
                    // pasted items, so those items become the clipboard content.
                    Copy();
                    BringToFront();
                }
                // On any failure the transaction is cancelled below, so a half-done paste does not
                // stay open on the host.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                if (transaction != null)
                {
                    transaction.Cancel();
                }
                Quarinix.Device.GXCommon.ShowError(ex);
            }
        }

        /// <summary>
        /// Initialize new service container.
        /// </summary>
        private ServiceContainer Initialize(bool main)
        {
            // Builds a service container for either the main designer (main true) or one form
            // (main false). Name creation and UI services go into every container.
            ServiceContainer service = new ServiceContainer();
            service.AddService(typeof(INameCreationService), new NameCreationService());
            service.AddService(typeof(System.Windows.Forms.Design.IUIService), new UIService(this));
            if (main)
            {
                // The data source service is created once for the main container and shared by
                // reference with every form container.
                service.AddService(typeof(GXDataSourceService), new GXDataSourceService());
            }
            else
            {
                service.AddService(typeof(GXDataSourceService), MainContainer.GetService(typeof(GXDataSourceService)));
            }
            // When called from the constructor, MainContainer is still null, so the main host gets
            // a null parent and the block below is skipped.
            IDesignerHost svc = new DesignerHost(service, MainContainer);
            svc.Activate();
            if (MainContainer != null)
            {
                // Form containers share the main container's dialog service and device or device
                // list, so lookups from inside a form find the same objects.
                service.AddService(typeof(GXDialogService), MainContainer.GetService(typeof(GXDialogService)));
                if (MainContainer.GetService(typeof(Quarinix.Device.GXDevice)) != null)
                {
                    service.AddService(typeof(Quarinix.Device.GXDevice), MainContainer.GetService(typeof(Quarinix.Device.GXDevice)));
                }
                if (MainContainer.GetService(typeof(Quarinix.Device.GXDeviceList)) != null)
                {
                    service.AddService(typeof(Quarinix.Device.GXDeviceList), MainContainer.GetService(typeof(Quarinix.Device.GXDeviceList)));
                }
            }
            // The selection and change services are looked up rather than added here, and they are
            // used without a null check, so they must be present once the host exists.
            SelectionService selService = (SelectionService)service.GetService(typeof(ISelectionService));
            IComponentChangeService changeSvc = (IComponentChangeService)service.GetService(typeof(IComponentChangeService));
            selService.Designer = this;
            // Only form containers get a menu command service with Cut, Copy and Paste, and only
            // they report selection changes. m_MenuService points at the newest one until
            // SelectedDlg looks it up again.
            if (!main)
            {
                m_MenuService = new MenuCommandService(this);
                service.AddService(typeof(IMenuCommandService), m_MenuService);
                // Add Cut, Copy and Paste commands.
                MenuCommand[] menuCommands = new MenuCommand[]
                {
                    new MenuCommand(new EventHandler(OnMenuCut), StandardCommands.Cut),
                    new MenuCommand(new EventHandler(OnMenuCopy), StandardCommands.Copy),
                    new MenuCommand(new EventHandler(OnMenuPaste), StandardCommands.Paste)
                };
                foreach (MenuCommand cmd in menuCommands)
                {
                    m_MenuService.RemoveCommand(cmd); // remove old
                    m_MenuService.AddCommand(cmd);    // insert new
                }
                selService.SelectionChanged += new EventHandler(OnSelectionChanged);
            }
            else
            {
                // Only the main container holds the serialization service that copy, paste, load
                // and save all fetch from MainContainer.
                service.AddService(typeof(IDesignerSerializationService),
                new SerializationService());
            }
            // Change and rename handlers are attached to every container, including the main one,
            // so edits to device objects also trigger validation.
            changeSvc.ComponentChanged += new ComponentChangedEventHandler(change_ComponentChanged);
            changeSvc.ComponentRename += new ComponentRenameEventHandler(OnComponentRename);
            return service;
        }

        /// <summary>
        /// Adds controls depth first, each parent before its children, and names each one after its
        /// Name property.
        /// </summary>
        private void AddControlsRecursive(DesignerHost host, Control.ControlCollection controls)
        {
            foreach (Control c in controls)
            {
                host.Add(c, c.Name);
                AddControlsRecursive(host, c.Controls);
            }
        }

        /// <summary>
        /// Create new Sub dialog.
        /// </summary>
        /// <param name="type">Target type.</param>
        /// <returns>Created form.</returns>
        public Form CreateForm(Type type)
        {
            //Create new container for the designer.
            ServiceContainer container = Initialize(false);
            // The toolbox service is copied in at creation time, so a form created before
            // ToolboxService is replaced keeps the old one.
            IToolboxService svr = (IToolboxService)MainContainer.GetService(typeof(IToolboxService));
            if (svr != null)
            {
                container.AddService(typeof(IToolboxService), svr);
            }
            // The form is created by the main host, which is why IsInUse and
            // UpdateComponentBySource find every form among the main host's components.
            DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
            // Create a new sub dialog.
            Form form = (Form)host.CreateSvrComponent(type);
            // Controls the new form brings with it are first sited in the main host so they can be
            // serialized like any copied selection.
            AddControlsRecursive(host, form.Controls);
            ArrayList ar = new ArrayList();
            ar.AddRange(form.Controls);
            if (ar.Count > 0)
            {
                // The controls were added to the main host above, so they are destroyed there.
                CopyObjects(ar, false);
                foreach (IComponent comp in ar)
                {
                    host.DestroyComponent(comp);
                }
                form.Controls.Clear();
            }
            host = (DesignerHost)container.GetService(typeof(IDesignerHost));
            host.Add(form, form.Name);
            // The caption is set from the name the host gave the form when it was added.
            form.Text = form.Name;
            // This mapping is the key that GetSelectedContainer and RemoveDialog use to find the
            // form's designer container.
            DlgList.Add(form, container);
            // Selecting the form also selects it in its own host. The paste below therefore sees a
            // Form as its first selection and uses the form as the paste target.
            SelectedDlg = form;
            if (ar.Count > 0)
            {
                OnMenuPaste(null, null);
            }
            PanelDirty = true;
            return form;
        }

        /// <summary>
        /// Searches every form's components for one that uses target, either through its data
        /// source or, for a GXButton, through its command target. On a match it fills form and comp
        /// and returns true; otherwise both are left as passed in. Only the first match is
        /// reported.
        /// </summary>
        public bool IsInUse(object target, ref Form form, ref IComponent comp)
        {
            DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
            foreach (IComponent c in host.Components)
            {
                if (c.GetType().IsSubclassOf(typeof(Form)))
                {
                    // Each form reaches its own designer host through its site, not through
                    // DlgList.
                    DesignerHost subHost = (DesignerHost)((Form)c).Site.GetService(typeof(IDesignerHost));
                    foreach (IComponent subC in subHost.Components)
                    {
                        if (subC is IGXComponent)
                        {
                            Quarinix.Device.Editor.IGXComponent gxComponent = (Quarinix.Device.Editor.IGXComponent)subC;
                            if (gxComponent.DataIOSource != null && gxComponent.DataIOSource.IsInUse(target))
                            {
                                form = (Form)c;
                                comp = subC;
                                return true;
                            }
                            else if (subC is GXButton)
                            {
                                GXButton btn = (GXButton)subC;
                                if (btn.Command.Target == target)
                                {
                                    form = (Form)c;
                                    comp = subC;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Add new Sub dialog.
        /// </summary>
        /// <returns>Added dialog.</returns>
        public Form AddDialog()
        {
            return CreateForm(typeof(GXDialog));
        }

        /// <summary>
        /// Add new Form dialog.
        /// </summary>
        /// <returns>Added dialog.</returns>
        public Form AddForm()
        {
            return CreateForm(typeof(GXForm));
        }

        /// <summary>
        /// Remove dialog form.
        /// </summary>
        /// <param name="dlg">Dialog to remove.</param>
        public void RemoveDialog(Form dlg)
        {
            //Get the container of the removed dialog.
            ServiceContainer container = (ServiceContainer)DlgList[dlg];
            // A dialog missing from DlgList skips the per-component cleanup, but it is still
            // removed from the main host and disposed.
            if (container != null)
            {
                DesignerHost subHost = (DesignerHost)container.GetService(typeof(IDesignerHost));
                foreach (IComponent c in subHost.Components)
                {
                    //Notify that component is removed.
                    OnComponentRemoved(this, new ComponentEventArgs(c));
                    if (c is IGXComponent)
                    {
                        ((IGXComponent)c).ClearComponentData();
                    }
                }
            }
            DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
            // Takes the dialog out of the main host's component list before it is disposed below.
            host.RemoveComponentOnly(dlg);
            //Remove Sub dialog from List.
            DlgList.Remove(dlg);
            // Only the selected dialog's view is on the panel, so only then does the panel need
            // clearing.
            if (m_SelectedDlg == dlg)
            {
                Controls.Clear();
            }
            if (dlg is IGXComponent)
            {
                ((IGXComponent)dlg).ClearComponentData();
            }
            dlg.Dispose();
            // Removing a dialog is an unsaved change to the panel, even though the device itself
            // has not changed.
            PanelDirty = true;
        }

        //Selected Dialog.
        private Form m_SelectedDlg = null;

        // Get or set currently selected form...
        public Form SelectedDlg
        {
            // Returns the form last assigned, or null after Clear or before any form exists.
            get
            {
                return m_SelectedDlg;
            }
            set
            {
                // Null is ignored, so the current form stays selected.
                if (value == null)
                {
                    return;
                }
                ArrayList ar = new ArrayList();
                // Because they are the same it's not neccessary to reload designer.
                if (m_SelectedDlg == value)
                {
                    ar.Add(value);
                    SelectItems(ar);
                    return;
                }
                //If this is the first. Set it.
                if (m_SelectedDlg == null)
                {
                    // On the first selection the new form is also treated as the old one, so the
                    // unbinding step below runs against its own container.
                    m_SelectedDlg = value;
                }
                IComponentChangeService changeSvc = null;
                // Unbind events if there is old selected form.
                ServiceContainer selectedContainer = GetSelectedContainer();
                // Unbind events.
                if (selectedContainer != null)
                {
                    changeSvc = (IComponentChangeService)selectedContainer.GetService(
                        typeof(IComponentChangeService));
                    if (changeSvc != null)
                    {
                        // Handlers are removed from the old container before they are added to the
                        // new one, so a form's events never reach the panel once another form is
                        // shown.
                        changeSvc.ComponentAdded -= OnComponentAdded;
                        changeSvc.ComponentRemoved -= OnComponentRemoved;
                    }
                    DesignerHost selectedHost = (DesignerHost)selectedContainer.GetService(typeof(IDesignerHost));
                    foreach (IComponent component in selectedHost.Components)
                    {
                        // Listeners are told that each component of the outgoing form is gone,
                        // because the panel only reports the shown form's contents.
                        OnComponentRemoved(this, new ComponentEventArgs(component));
                    }
                }
                // Load / create a new form into editor...
                m_SelectedDlg = value;
                //If dialog
                selectedContainer = GetSelectedContainer();
                if (selectedContainer == null)
                {
                    return;
                }
                // Adding edited objects to collection...                
                DesignerHost host = (DesignerHost)selectedContainer.GetService(typeof(IDesignerHost));
                // Look up the root designer for the referenced document
                IRootDesigner rootDesigner = (IRootDesigner)host.GetDesigner(value);

                // Get the view for the root designer, this is what we want to display in our document window.
                Control view = (Control)rootDesigner.GetView(ViewTechnology.Default);

                // Set it to fill out the document window and add it to the document window.
                view.Dock = DockStyle.Fill;
                Controls.Clear();
                Controls.Add(view);
                foreach (IComponent comp in host.Components)
                {
                    // Replays addition for each component of the new form, which also gives any
                    // IGXComponent without a data source a new one.
                    OnComponentAdded(this, new ComponentEventArgs(comp));
                }
                SelectionService selService = (SelectionService)selectedContainer.GetService(typeof(ISelectionService));
                ar.Add(value);
                // The form itself becomes the only selection, so OnItemsSelected reports the form.
                selService.SetSelectedComponents(ar, SelectionTypes.Replace);
                // Bind events.
                changeSvc = (IComponentChangeService)selectedContainer.GetService(typeof(IComponentChangeService));
                if (changeSvc != null)
                {
                    changeSvc.ComponentAdded += OnComponentAdded;
                    changeSvc.ComponentRemoved += OnComponentRemoved;
                }
                //Force to update menu handler.
                m_MenuService = null;
                // Find Menu Service
                object service = selectedContainer.GetService(typeof(IMenuCommandService));
                // Form containers register a MenuCommandService directly, and in that case it is
                // taken as is.
                if (service.GetType() == typeof(MenuCommandService))
                {
                    m_MenuService = (MenuCommandService)service;
                    return;
                }
                // Otherwise the first property of type IMenuCommandService on the registered
                // service is used; if there is none, m_MenuService stays null and every command
                // method does nothing.
                foreach (PropertyDescriptor info in TypeDescriptor.GetProperties(service, true))
                {
                    if (info.PropertyType == typeof(IMenuCommandService))
                    {
                        m_MenuService = (MenuCommandService)info.GetValue(service);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only raises OnShowPopUp with the point it was given; nothing happens when no handler is
        /// attached.
        /// </summary>
        public void ShowPopUpMnu(Point pt)
        {
            if (OnShowPopUp != null)
            {
                OnShowPopUp(this, pt);
            }
        }


        /// <summary>
        /// Prepares each added component: an IGXComponent gets a data source if it lacks one, and a
        /// control's data source gets the control as its parent. Exceptions are shown so that one
        /// bad component does not break the add.
        /// </summary>
        void OnComponentAdded(object sender, ComponentEventArgs e)
        {
            try
            {
                if (e.Component is IGXComponent && ((IGXComponent)e.Component).DataIOSource == null)
                {
                    ((IGXComponent)e.Component).DataIOSource = new GXDataIOSource(e.Component);
                }
                if (e.Component is System.Windows.Forms.Control && e.Component is IGXComponent)
                {
                    if (((IGXComponent)e.Component).DataIOSource.Parent == null)
                    {
                        ((IGXComponent)e.Component).DataIOSource.Parent = e.Component;
                    }
                    // While Loading is set, validation is skipped so a bulk load does not validate
                    // every component one at a time.
                    if (!Loading)
                    {
                        ((IGXComponent)e.Component).DataIOSource.Validate(Tasks);
                        ((IGXComponent)e.Component).Validate(Tasks);
                    }
                }
                if (OnItemAdded != null)
                {
                    OnItemAdded(e.Component);
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
        }

        void OnComponentRemoved(object sender, ComponentEventArgs e)
        {
            // Tasks tied to the removed component are pruned before listeners hear of the removal.
            Tasks.RemoveUnusedTasks(e.Component, false);
            if (OnItemRemoved != null)
            {
                OnItemRemoved(e.Component);
            }
        }

        /// <summary>
        /// A rename is reported as a content change of the renamed component.
        /// </summary>
        void OnComponentRename(object sender, ComponentRenameEventArgs e)
        {
            if (OnItemContentChange != null)
            {
                OnItemContentChange(e.Component);
            }
        }

        /// <summary>
        /// Runs for every change in any container. It validates, repaints, raises content-change
        /// events, and always marks the panel dirty, because the last step sits outside the try
        /// block.
        /// </summary>
        void change_ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            try
            {
                // A null Member means the change names no particular member, and in that case
                // validation is skipped.
                if (e.Member != null)
                {
                    Validate(e.Component);
                }
                if (e.Component is System.Windows.Forms.Control)
                {
                    ((System.Windows.Forms.Control)e.Component).Invalidate();
                }
                if (e.Component is System.Windows.Forms.Form && OnItemContentChange != null)
                {
                    OnItemContentChange(e.Component);
                }
                if (e.Component is GXProperty)
                {
                    // A changed property forces every control that uses it to repaint, across all
                    // forms.
                    UpdateComponentBySource(e.Component);
                    if (OnItemContentChange != null)
                    {
                        OnItemContentChange(e.Component);
                    }
                }

            }
            catch (Exception ex)
            {
                Quarinix.Device.GXCommon.ShowError(ex);
            }
            PanelDirty = true;
        }

        /// <summary>
        /// Property is changed. Update Component that using property as a source.
        /// </summary>
        private void UpdateComponentBySource(object source)
        {
            DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
            foreach (IComponent c in host.Components)
            {
                if (c.Site != null && c.GetType().IsSubclassOf(typeof(Form)))
                {
                    DesignerHost subHost = (DesignerHost)((Form)c).Site.GetService(typeof(IDesignerHost));
                    foreach (IComponent subC in subHost.Components)
                    {
                        IGXComponent gxComponent = subC as IGXComponent;
                        if (gxComponent != null && gxComponent.DataIOSource != null && subC is Control && gxComponent.DataIOSource.IsInUse(source))
                        {
                            ((Control)subC).Invalidate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the panel to empty: main host contents, the view, the selection and the dialog
        /// list. Tasks are cleared only when a device is set.
        /// </summary>
        public void Clear()
        {
            DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
            host.Clear();
            if (Device != null)
            {
                Tasks.Clear();
            }
            this.Controls.Clear();
            m_SelectedDlg = null;
            DlgList.Clear();
            // Setting Dirty also clears the device's own dirty flag when a device is set.
            Dirty = false;
        }

        public ToolBox ToolboxService
        {
            get
            {
                // Returns whatever toolbox service is registered on the main container, cast to
                // ToolBox.
                return (ToolBox)MainContainer.GetService(typeof(IToolboxService));
            }
            set
            {
                // Replaces the main container's toolbox service and gives the new toolbox a back
                // reference to this panel; a null value throws at the last step.
                MainContainer.RemoveService(typeof(IToolboxService), true);
                MainContainer.AddService(typeof(IToolboxService), value);
                value.DesignPanel = this;
            }
        }

        /// <summary>
        /// Selection changes during loading are ignored, so listeners only see selections made
        /// after the load ends.
        /// </summary>
        void OnSelectionChanged(Object sender, EventArgs e)
        {
            if (Loading)
            {
                return;
            }
            ServiceContainer container = GetSelectedContainer();
            if (container == null)
            {
                return;
            }
            ISelectionService selSvc = (ISelectionService)container.GetService(typeof(ISelectionService));

            // Nothing selected.
            if (selSvc.SelectionCount == 0)
            {
                if (OnItemsSelected != null)
                {
                    OnItemsSelected(null);
                }
            }
            else
            {
                object[] selComponents = new object[selSvc.SelectionCount];
                // The selection is copied into an array so listeners get a snapshot and not the
                // service's live collection.
                selSvc.GetSelectedComponents().CopyTo(selComponents, 0);
                // Something selected, find out what we've got.
                if (OnItemsSelected != null)
                {
                    OnItemsSelected(selComponents);
                }
            }
        }

        /// <summary>
        /// True when either the panel layout or the device has unsaved changes; the setter writes
        /// the same value to both.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return PanelDirty || (Device != null && Device.Dirty);
            }
            set
            {
                if (Device != null)
                {
                    Device.Dirty = value;
                }
                PanelDirty = value;
            }
        }

        /// <summary>
        /// The device being edited, set by SelectDeviceType from the main container's device
        /// service.
        /// </summary>
        public Quarinix.Device.GXDevice Device
        {
            get;
            set;
        }

        /// <summary>
        /// Read tasks that needs to be done when device data items are read.
        /// </summary>
        public GXTaskCollection Tasks
        {
            get;
            private set;
        }

        public GXDesignPanel()
        {
            InitializeComponent();
            // Tasks must exist before Initialize wires handlers that validate into it.
            Tasks = new GXTaskCollection();
            //Global container for Dialogs.
            MainContainer = Initialize(true);
            //Add own dialog service.
            MainContainer.AddService(typeof(GXDialogService), new GXDialogService(MainContainer));
            // These paint styles give the panel double-buffered drawing that also repaints on
            // resize.
            SetStyle(ControlStyles.UserPaint
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer
                | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Registers target in the main host under the proposed name and returns what AddGXObject
        /// returns.
        /// </summary>
        public string GetNewObjectName(object target, string name)
        {
            DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
            if (host == null)
            {
                throw new Exception("GetNewPropertyName failed. Failed to get Designer Host.");
            }
            return host.AddGXObject(target, name);
        }

        /// <summary>
        /// Removes obj from the main host. A category also loses each of its properties, both from
        /// the host and from its Properties list.
        /// </summary>
        public void RemoveGXObject(object obj)
        {
            DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
            if (host == null)
            {
                throw new Exception("RemoveGXObject failed. Failed to get Designer Host.");
            }
            host.RemoveComponentOnly((IComponent)obj);
            if (obj is Quarinix.Device.GXCategory)
            {
                // Always removing index 0 until the list is empty avoids index shifting while the
                // list shrinks.
                while (((Quarinix.Device.GXCategory)obj).Properties.Count > 0)
                {
                    Quarinix.Device.GXProperty p = ((Quarinix.Device.GXCategory)obj).Properties[0];
                    host.RemoveComponentOnly(p);
                    ((Quarinix.Device.GXCategory)obj).Properties.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Rebuilds the designer from a stream written by SaveDevice, then tells listeners inside a
        /// "LoadFile" transaction. The finally block restores the cursor and clears Dirty even when
        /// loading fails.
        /// </summary>
        private void LoadFile(System.IO.Stream stream, object target)
        {
            IComponentChangeService changeSvc = (IComponentChangeService)MainContainer.GetService(typeof(IComponentChangeService));
            try
            {
                //Show wait cursor while loading.
                Cursor = System.Windows.Forms.Cursors.WaitCursor;
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter
                = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder sits between stored type names and the types BinaryFormatter creates.
                binaryFormatter.Binder = new VersionDeserializationBinder();
                GXSerializer ser = (GXSerializer)binaryFormatter.Deserialize(stream);
                // The GXSerializer rebuilds the components into this panel, binding them to
                // target.
                ser.Deserialize(this, null, target, false);
                DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
                SerializationService ss = (SerializationService)MainContainer.GetService(typeof(IDesignerSerializationService));
                if (ss == null || host == null)
                {
                    return;
                }
                DesignerTransaction transaction = host.CreateTransaction("LoadFile");
                //Notify that controls are refreshed.
                NotifyRefresh(host.Components);
                transaction.Commit();
            }
            finally
            {
                Cursor = System.Windows.Forms.Cursors.Default;
                Dirty = false;
            }
        }

        public void NotifyRefresh(System.Collections.ICollection components)
        {
            if (OnRefreshItems != null)
            {
                OnRefreshItems(components);
            }
        }

        /// <summary>
        /// Copies the bytes into a memory stream and rewinds it to position 0, because the write
        /// leaves the position at the end and deserialization must start at the beginning.
        /// </summary>
        public void LoadFile(byte[] data, object target)
        {
            Stream stream = null;
            try
            {
                stream = new MemoryStream();
                stream.Write(data, 0, data.Length);
                stream.Position = 0;
                LoadFile(stream, target);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Load UI from the file.
        /// </summary>
        /// <param name="device">Device whose UI file is loaded.</param>
        private void LoadFile(Quarinix.Device.GXDevice device)
        {
            System.IO.Stream stream = null;
            try
            {
                // The device's UI file is opened read-only; a missing file throws here, which
                // SelectDeviceType avoids by checking that the file exists first.
                stream = System.IO.File.OpenRead(device.DeviceUIPath);
                LoadFile(stream, device);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Refresh items
        /// </summary>
        public void RefreshItems()
        {
            // The main host's components are fetched only when someone is listening.
            if (OnRefreshItems != null)
            {
                DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
                OnRefreshItems(host.Components);
            }
        }

        /// <summary>
        /// Save device configuration.
        /// </summary>
        ///The stream to write data to.
        public void SaveDevice(ComponentCollection components, System.IO.Stream stream)
        {
            try
            {
                Cursor = System.Windows.Forms.Cursors.WaitCursor;
                // The assembly's descriptors are refreshed before and after GXDesigner.Serializing
                // changes, so cached property information follows the flag.
                TypeDescriptor.Refresh(GetType().Assembly);
                //Save items in that order.
                GXDesigner.Serializing = true;
                SortedList forms = new SortedList();
                ArrayList extraforms = new ArrayList();
                ArrayList dlgs = new ArrayList();
                ArrayList comps = new ArrayList();
                foreach (IComponent component in components)
                {
                    if (component is GXForm)
                    {
                        int index = ((GXForm)component).Index;
                        if (index != -1)
                        {
                            // SortedList.Add throws ArgumentException when two forms share the
                            // same Index.
                            forms.Add(index, component);
                        }
                        else
                        {
                            extraforms.Add(component);
                        }
                    }
                    else if (component is GXDialog)
                    {
                        dlgs.Add(component);
                    }
                    else if (component is System.ComponentModel.Component)
                    {
                        // Items that implement IComponent but are not Component instances are left
                        // out of the save.
                        comps.Add(component);
                    }
                }
                comps.AddRange(forms.Values);
                comps.AddRange(extraforms);
                comps.AddRange(dlgs);
                //Create a serialization manager.
                IDesignerSerializationService manager = (IDesignerSerializationService)MainContainer.GetService(typeof(IDesignerSerializationService));
                if (manager == null)
                {
                    throw new Exception("Save failed. Failed to get serialization component.");
                }
                //Serialize window.
                object serobj = manager.Serialize(comps);
                //End a serialization manager.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binary = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binary.Serialize(stream, serobj);
                // Dirty is cleared only after a successful write; the finally block resets the
                // flag, the descriptors and the cursor in every case.
                Dirty = false;
            }
            finally
            {
                Quarinix.Device.Editor.GXDesigner.Serializing = false;
                TypeDescriptor.Refresh(GetType().Assembly);
                Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Saves into memory and returns the bytes. The stream's position after writing equals the
        /// number of bytes written, so the array is sized from it before rewinding and reading
        /// back.
        /// </summary>
        public byte[] SaveUI(ComponentCollection components)
        {
            Stream stream = null;
            byte[] data = null;
            try
            {
                stream = new MemoryStream();
                SaveDevice(components, stream);
                data = new byte[stream.Position];
                stream.Position = 0;
                stream.Read(data, 0, data.Length);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            return data;
        }

        /// <summary>
        /// Save device configuration.
        /// </summary>
        public void SaveDevice(string filePath)
        {
            Stream stream = null;
            try
            {
                // Saves every component of the main host, which includes the device objects and
                // all forms and dialogs.
                DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
                ComponentCollection components = host.Components;
                // FileMode.Create replaces an existing file, so its old content is gone before
                // serialization starts.
                stream = File.Open(filePath, FileMode.Create);
                GXCommon.UpdateFileSecurity(filePath);
                SaveDevice(components, stream);
            }
            catch (Exception ex)
            {
                // Failures are shown and not rethrown, so the caller can only tell that saving
                // failed because Dirty stays set.
                Quarinix.Device.GXCommon.ShowError(ex);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The dialog list and the view are cleared before the base class disposes the
                // control.
                DlgList.Clear();
                Controls.Clear();
                if (m_Components != null)
                {
                    m_Components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Name = "GXDesignPanel";
            this.Size = new System.Drawing.Size(616, 504);
        }
        #endregion

        /// <summary>
        /// Reports the selection size in the shown form, or 0 when no form or selection service
        /// exists.
        /// </summary>
        public int SelectionCount
        {
            get
            {
                ServiceContainer container = GetSelectedContainer();
                if (container == null)
                {
                    return 0;
                }
                SelectionService selSvc = (SelectionService)container.GetService(typeof(ISelectionService));
                if (selSvc == null)
                {
                    return 0;
                }
                return selSvc.SelectionCount;
            }
        }

        private void ResetForm()
        {
            // Starts over with a single GXForm named "MainForm". A GXDevice must already be
            // registered in the main container, because the form's data source is bound to it.
            Clear();
            // CreateForm also selects the new form, so it becomes the shown view.
            GXForm form = (GXForm)CreateForm(typeof(GXForm));
            form.Site.Name = form.Text = "MainForm";
            GXDevice device = (GXDevice)MainContainer.GetService(typeof(GXDevice));
            form.DataIOSource.Target = device;
            //Update dialog list
            if (OnRefreshItems != null)
            {
                DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
                OnRefreshItems(host.Components);
            }
        }

        /// <summary>
        /// Switches the editor to a device: clears everything, registers the device in the main
        /// container, then loads its UI file or builds a default form. Afterwards it registers the
        /// device, its tables, categories and properties, and its event tables and categories in
        /// the main host.
        /// </summary>
        public void SelectDeviceType(GXDevice device)
        {
            Clear();
            MainContainer.RemoveService(typeof(GXDevice));
            MainContainer.AddService(typeof(GXDevice), device);
            DesignerHost host = (DesignerHost)MainContainer.GetService(typeof(IDesignerHost));
            if (host == null)
            {
                throw new Exception("SelectDeviceType failed. Failed to get Designer Host.");
            }
            // Both the panel and host are marked as loading so add handlers skip validation and
            // selection events are ignored during the bulk work.
            Loading = host.Loading = true;
            if (File.Exists(device.DeviceUIPath))
            {
                try
                {
                    LoadFile(device);
                }
                catch
                {
                    // A file that cannot be read leaves the designer loading no longer.
                    Loading = host.Loading = false;
                    throw;
                }
            }
            else
            {
                ResetForm();
            }
            // The device is read back from the main container, because that is the object the
            // loaded forms were bound to.
            GXDevice dev = (GXDevice)MainContainer.GetService(typeof(GXDevice));
            Device = dev;
            if (dev == null)
            {
                Loading = host.Loading = false;
                throw new Exception("SelectDeviceType failed. Failed to get GXDevice.");
            }
            // Each group is registered in its own try block, so a failure in one group is shown
            // and the later groups are still registered.
            try
            {
                host.AddGXObject(dev, dev.DeviceType);
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
            try
            {
                //Get tables.                    
                foreach (GXTable t in dev.Tables)
                {
                    host.AddGXObject(t, t.Name);
                }
            }
            catch (Exception Ex)
            {
                GXCommon.ShowError(Ex);
            }
            try
            {
                //Get categories.                    
                foreach (GXCategory cat in dev.Categories)
                {
                    host.AddGXObject(cat, cat.Name);
                    // A nested try per category lets one category's property failure leave the
                    // remaining categories registered.
                    try
                    {
                        //Get properties.
                        foreach (GXProperty property in cat.Properties)
                        {
                            host.AddGXObject(property, property.Name);
                        }
                    }
                    catch (Exception ex)
                    {
                        GXCommon.ShowError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
            try
            {
                //Get events.
                if (dev.Events != null)
                {
                    //Get tables.                    
                    foreach (GXTable table in dev.Events.Tables)
                    {
                        host.AddGXObject(table, table.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
            try
            {
                //Get categories.
                if (dev.Events != null)
                {
                    //Get categories.                    
                    foreach (GXCategory cat in dev.Events.Categories)
                    {
                        host.AddGXObject(cat, cat.Name);
                        try
                        {
                            //Get properties.
                            foreach (GXProperty property in cat.Properties)
                            {
                                host.AddGXObject(property, property.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            GXCommon.ShowError(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GXCommon.ShowError(ex);
            }
            // Loading ends only here, after all registrations, so validation and selection
            // reporting resume on a complete model.
            Loading = host.Loading = false;
        }

        /// <summary>
        /// Tracks layout changes on the panel apart from the device's own flag; Dirty combines the
        /// two.
        /// </summary>
        public bool PanelDirty = false;

        /// <summary>
        /// While true, OnComponentAdded skips validation and OnSelectionChanged raises nothing.
        /// </summary>
        public bool Loading = false;

        /// <summary>
        /// Replaces the selection in the shown form with objects; it does nothing when no form is
        /// selected.
        /// </summary>
        public void SelectItems(System.Collections.ICollection objects)
        {
            ServiceContainer container = GetSelectedContainer();
            if (container == null)
            {
                return;
            }
            SelectionService selService = (SelectionService)container.GetService(typeof(ISelectionService));
            selService.SetSelectedComponents(objects, SelectionTypes.Replace);
        }

        /// <summary>
        /// Each command method forwards a standard command to the shown form's menu service and
        /// does nothing when none is set. This class registers only Cut, Copy and Paste itself, so
        /// the other commands run only if something else has added them, because GlobalInvoke finds
        /// no command otherwise.
        /// </summary>
        public void Delete()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.Delete);
            }
        }

        public void SelectAll()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.SelectAll);
            }
        }

        public void Cut()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.Cut);
            }
        }

        public void Copy()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.Copy);
            }
        }

        public void Paste()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.Paste);
            }
        }

        public void BringForward()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.BringForward);
            }
        }

        public void BringToFront()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.BringToFront);
            }
        }

        public void SendBackward()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.SendBackward);
            }
        }

        public void SendToBack()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.SendToBack);
            }
        }

        public void SizeToGrid()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.SizeToGrid);
            }
        }

        public void LockControls()
        {
            if (m_MenuService != null)
            {
                m_MenuService.GlobalInvoke(StandardCommands.LockControls);
            }
        }

        /// <summary>
        /// Reports whether the LockControls command exists and is checked; it is false when no menu
        /// service is set.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                if (m_MenuService == null)
                {
                    return false;
                }
                MenuCommand command = m_MenuService.FindCommand(StandardCommands.LockControls);
                return (command != null && command.Checked);
            }
        }
    }
}
