/*
 * A design-time host for a dialog. The constructor registers it in the given service container as
 * host, container, change service and type-descriptor filter, along with a selection service.
 * Components are sited under unique names. In a dialog host (main not null), the first component
 * becomes the root with a root designer, later ones get ordinary designers, and those designers
 * filter the attributes, events and properties the type descriptor reports. Device objects named
 * by AddGXObject are sited here and share the name space, but they are kept out of Components.
 * Open transactions form a stack: CreateTransaction pushes, and OnTransactionClosed pops.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Quarinix.DeviceUICtrls
{
    /// <summary>
    /// Holds the components of a designed dialog, makes their designers and tells the changes.
    /// The host of the main container (main is null) is the registry of the dialogs and of the
    /// named device objects: its components get no designers, and a dialog stays listed there
    /// after the host of the dialog has sited it.
    /// </summary>
    public class DesignerHost : IDesignerHost, IContainer, IComponentChangeService, ITypeDescriptorFilterService
    {
        /// <summary>
        /// m_Services is where this host publishes and looks up services. m_Main is only tested for
        /// null, which marks the main host; that host makes no designers.
        /// </summary>
        ServiceContainer m_Services, m_Main;
        /// <summary>
        /// The sited components, in the order they were added; only these appear in Components.
        /// </summary>
        ArrayList m_Components = new ArrayList();
        /// <summary>
        /// The designer of each component, keyed by the component; it is filled only in a dialog
        /// host.
        /// </summary>
        Hashtable m_Designers = new Hashtable();
        /// <summary>
        /// Device objects sited by AddGXObject. IsObjectName checks them because Components[name]
        /// does not.
        /// </summary>
        ArrayList m_Objects = new ArrayList();
        /// <summary>
        /// The open transactions, newest on top; InTransaction and TransactionDescription read it.
        /// </summary>
        Stack m_Transactions = new Stack();
        IComponent m_Root;
        /// <summary>
        /// Only stored and returned; the host itself does not read it.
        /// </summary>
        bool m_Loading;

        public event EventHandler Activated, Deactivated, LoadComplete;
        public event DesignerTransactionCloseEventHandler TransactionClosed, TransactionClosing;
        public event EventHandler TransactionOpened, TransactionOpening;
        public event ComponentEventHandler ComponentAdded, ComponentAdding, ComponentRemoved, ComponentRemoving;
        public event ComponentChangedEventHandler ComponentChanged;
        public event ComponentChangingEventHandler ComponentChanging;
        public event ComponentRenameEventHandler ComponentRename;

        /// <summary>
        /// ServiceContainer.AddService throws when a type is already registered, so each service
        /// container can take only one host.
        /// </summary>
        public DesignerHost(ServiceContainer services, ServiceContainer main)
        {
            m_Services = services;
            m_Main = main;
            services.AddService(typeof(IDesignerHost), this);
            services.AddService(typeof(IContainer), this);
            services.AddService(typeof(IComponentChangeService), this);
            services.AddService(typeof(ITypeDescriptorFilterService), this);
            services.AddService(typeof(ISelectionService), new SelectionService(this));
        }

        public IContainer Container
        {
            get
            {
                return this;
            }
        }

        public ComponentCollection Components
        {
            get
            {
                // Builds a new array on each call. Lookups by name, such as Components[name], go
                // through the names of the sites.
                return new ComponentCollection((IComponent[])m_Components.ToArray(typeof(IComponent)));
            }
        }

        public bool Loading
        {
            get
            {
                return m_Loading;
            }
            set
            {
                m_Loading = value;
            }
        }

        public IComponent RootComponent
        {
            get
            {
                return m_Root;
            }
        }

        public string RootComponentClassName
        {
            get
            {
                return m_Root == null ? null : m_Root.GetType().FullName;
            }
        }

        public bool InTransaction
        {
            get
            {
                return m_Transactions.Count != 0;
            }
        }

        public string TransactionDescription
        {
            get
            {
                // The description of the newest open transaction, or null when none is open.
                return InTransaction ? ((DesignerTransaction)m_Transactions.Peek()).Description : null;
            }
        }

        public void Activate()
        {
            if (Activated != null)
            {
                Activated(this, EventArgs.Empty);
            }
        }

        public void Add(IComponent component)
        {
            Add(component, null);
        }

        /// <summary>
        /// Sites the component under the name (a new one if it is empty or used) and, in the host
        /// of a dialog, makes its designer: the first component is the root.
        /// </summary>
        public void Add(IComponent component, string name)
        {
            // A null component is ignored without any event.
            if (component == null)
            {
                return;
            }
            // An empty name, or one a component already uses, is replaced by INameCreationService,
            // which must then be in the services. Names of device objects are not checked here.
            if (string.IsNullOrEmpty(name) || Components[name] != null)
            {
                name = ((INameCreationService)GetService(typeof(INameCreationService))).CreateName(this, component.GetType());
            }
            if (ComponentAdding != null)
            {
                ComponentAdding(this, new ComponentEventArgs(component));
            }
            // The site is set before the designer is made, so the designer sees the component's
            // name and container.
            component.Site = new Site(this, component, name);
            m_Components.Add(component);
            if (component is Control)
            {
                ((Control)component).Name = name;
            }
            // Only a dialog host makes designers. The main host just lists its components.
            if (m_Main != null)
            {
                IDesigner designer;
                // The first component added to an empty dialog host becomes the root and gets a
                // root designer.
                if (m_Root == null)
                {
                    m_Root = component;
                    designer = TypeDescriptor.CreateDesigner(component, typeof(IRootDesigner));
                }
                else
                {
                    designer = TypeDescriptor.CreateDesigner(component, typeof(IDesigner));
                }
                // The designers of the standard controls are missing on this platform.
                if (designer == null && component is Control)
                {
                    // Without this, a control lacking a registered designer would get none and
                    // would not be designable.
                    designer = new ControlDesigner();
                }
                if (designer != null)
                {
                    // The designers of this platform give every control its name as text; a
                    // control that has a text (a loaded or pasted one) keeps it.
                    string text = component is Control ? ((Control)component).Text : null;
                    m_Designers[component] = designer;
                    designer.Initialize(component);
                    // An empty text is not put back, so a new control keeps the text its designer
                    // gave it.
                    if (!string.IsNullOrEmpty(text))
                    {
                        ((Control)component).Text = text;
                    }
                }
                // Clears the cached descriptors of the component, so the filter methods below,
                // which ask its designer, apply to it from now on.
                TypeDescriptor.Refresh(component);
            }
            if (ComponentAdded != null)
            {
                ComponentAdded(this, new ComponentEventArgs(component));
            }
        }

        public void Remove(IComponent component)
        {
            // Components this host does not list are ignored, and that includes device objects.
            if (component == null || !m_Components.Contains(component))
            {
                return;
            }
            if (ComponentRemoving != null)
            {
                ComponentRemoving(this, new ComponentEventArgs(component));
            }
            // The designer is disposed before the component leaves the list. ComponentRemoved
            // comes last.
            IDesigner designer = (IDesigner)m_Designers[component];
            if (designer != null)
            {
                m_Designers.Remove(component);
                designer.Dispose();
            }
            RemoveComponentOnly(component);
            if (ComponentRemoved != null)
            {
                ComponentRemoved(this, new ComponentEventArgs(component));
            }
        }

        /// <summary>
        /// Takes the component or device object out of the host without telling anyone.
        /// </summary>
        public void RemoveComponentOnly(IComponent component)
        {
            // Takes the component out of both lists, so it works for components and device objects
            // alike. It raises no events and disposes nothing.
            m_Components.Remove(component);
            m_Objects.Remove(component);
            if (component == m_Root)
            {
                m_Root = null;
            }
            // The site is cleared only if it belongs to this host, so a dialog that another host
            // has since sited keeps that site.
            if (component.Site != null && component.Site.Container == this)
            {
                component.Site = null;
            }
        }

        /// <summary>
        /// Removes and disposes the component and the controls in it.
        /// </summary>
        public void DestroyComponent(IComponent component)
        {
            if (component is Control)
            {
                // The controls are copied, since destroying a child changes the Controls
                // collection. Only children listed in this host are destroyed, depth first, before
                // their parent.
                foreach (Control it in new ArrayList(((Control)component).Controls))
                {
                    if (m_Components.Contains(it))
                    {
                        DestroyComponent(it);
                    }
                }
            }
            Remove(component);
            // Disposed only after Remove, so the designer is already gone.
            component.Dispose();
        }

        /// <summary>
        /// Forgets every component and device object.
        /// </summary>
        public void Clear()
        {
            // Both lists are copied because RemoveComponentOnly changes them. Nothing is disposed
            // and no event is raised.
            foreach (IComponent it in new ArrayList(m_Components))
            {
                RemoveComponentOnly(it);
            }
            foreach (IComponent it in new ArrayList(m_Objects))
            {
                RemoveComponentOnly(it);
            }
        }

        /// <summary>
        /// Makes a dialog and lists it in this host, without a designer.
        /// </summary>
        public object CreateSvrComponent(Type type)
        {
            // Goes through Add, so the new object gets a designer only when this is a dialog host.
            IComponent component = (IComponent)Activator.CreateInstance(type);
            Add(component, null);
            return component;
        }

        /// <summary>
        /// Names a device object for the designer: the name, or the name with the first free
        /// number after it. The object is not one of the components.
        /// </summary>
        public string AddGXObject(object target, string name)
        {
            // The target must implement IComponent; the cast throws otherwise.
            IComponent component = (IComponent)target;
            // An object already sited here is taken out first, so its old name does not block the
            // new one.
            if (component.Site != null && component.Site.Container == this)
            {
                RemoveComponentOnly(component);
            }
            string newName = name;
            // Numbers are appended to the given name, not to the last try. For example, with
            // "Value" and "Value1" taken, the loop tries "Value", then "Value1", and returns
            // "Value2".
            for (int pos = 1; IsObjectName(newName) || Components[newName] != null; ++pos)
            {
                newName = name + pos.ToString();
            }
            component.Site = new Site(this, component, newName);
            m_Objects.Add(component);
            return newName;
        }

        bool IsObjectName(string name)
        {
            foreach (IComponent it in m_Objects)
            {
                // Every object in the list was given a site by AddGXObject.
                if (it.Site.Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        public IComponent CreateComponent(Type componentClass)
        {
            return CreateComponent(componentClass, null);
        }

        public IComponent CreateComponent(Type componentClass, string name)
        {
            IComponent component = (IComponent)Activator.CreateInstance(componentClass);
            Add(component, name);
            return component;
        }

        public DesignerTransaction CreateTransaction()
        {
            return CreateTransaction(null);
        }

        public DesignerTransaction CreateTransaction(string description)
        {
            if (TransactionOpening != null)
            {
                TransactionOpening(this, EventArgs.Empty);
            }
            DesignerTransaction transaction = new MegaDesignerTransaction(this, description);
            // Pushed after TransactionOpening and before TransactionOpened, so handlers of
            // TransactionOpened already see InTransaction as true.
            m_Transactions.Push(transaction);
            if (TransactionOpened != null)
            {
                TransactionOpened(this, EventArgs.Empty);
            }
            return transaction;
        }

        internal void OnTransactionClosing(bool commit)
        {
            if (TransactionClosing != null)
            {
                // The transaction is still on the stack here, so a count of one means the last one
                // is closing.
                TransactionClosing(this, new DesignerTransactionCloseEventArgs(commit, m_Transactions.Count == 1));
            }
        }

        internal void OnTransactionClosed(bool commit)
        {
            // Closing with no open transaction does not throw. The flag for the last transaction
            // is taken from the count after the pop.
            if (m_Transactions.Count != 0)
            {
                m_Transactions.Pop();
            }
            if (TransactionClosed != null)
            {
                TransactionClosed(this, new DesignerTransactionCloseEventArgs(commit, m_Transactions.Count == 0));
            }
        }

        public IDesigner GetDesigner(IComponent component)
        {
            return component == null ? null : (IDesigner)m_Designers[component];
        }

        public Type GetType(string typeName)
        {
            // Type.GetType is tried first, then each loaded assembly until one knows the name. The
            // result is null if none does.
            Type type = Type.GetType(typeName);
            foreach (System.Reflection.Assembly it in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (type == null)
                {
                    type = it.GetType(typeName);
                }
            }
            return type;
        }

        public object GetService(Type serviceType)
        {
            return m_Services.GetService(serviceType);
        }

        public void AddService(Type serviceType, object serviceInstance)
        {
            m_Services.AddService(serviceType, serviceInstance);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            m_Services.AddService(serviceType, serviceInstance, promote);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            m_Services.AddService(serviceType, callback);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            m_Services.AddService(serviceType, callback, promote);
        }

        public void RemoveService(Type serviceType)
        {
            m_Services.RemoveService(serviceType);
        }

        public void RemoveService(Type serviceType, bool promote)
        {
            m_Services.RemoveService(serviceType, promote);
        }

        public void OnComponentChanged(object component, MemberDescriptor member, object oldValue, object newValue)
        {
            if (ComponentChanged != null)
            {
                ComponentChanged(this, new ComponentChangedEventArgs(component, member, oldValue, newValue));
            }
        }

        public void OnComponentChanging(object component, MemberDescriptor member)
        {
            if (ComponentChanging != null)
            {
                ComponentChanging(this, new ComponentChangingEventArgs(component, member));
            }
        }

        bool ITypeDescriptorFilterService.FilterAttributes(IComponent component, IDictionary attributes)
        {
            IDesignerFilter filter = GetDesigner(component) as IDesignerFilter;
            if (filter != null)
            {
                // The pre and post filters of the designer run in turn on the same dictionary.
                filter.PreFilterAttributes(attributes);
                filter.PostFilterAttributes(attributes);
            }
            // Returning true lets the type descriptor cache the filtered result.
            return true;
        }

        bool ITypeDescriptorFilterService.FilterEvents(IComponent component, IDictionary events)
        {
            IDesignerFilter filter = GetDesigner(component) as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterEvents(events);
                filter.PostFilterEvents(events);
            }
            return true;
        }

        bool ITypeDescriptorFilterService.FilterProperties(IComponent component, IDictionary properties)
        {
            IDesignerFilter filter = GetDesigner(component) as IDesignerFilter;
            if (filter != null)
            {
                filter.PreFilterProperties(properties);
                filter.PostFilterProperties(properties);
            }
            return true;
        }

        public void Dispose()
        {
            // The values are copied before each designer is disposed. Components stay listed,
            // sited and undisposed, and the services stay registered.
            foreach (IDesigner it in new ArrayList(m_Designers.Values))
            {
                it.Dispose();
            }
            m_Designers.Clear();
            if (Deactivated != null)
            {
                Deactivated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Place of a component in the host. A new name is checked and told to the designer.
        /// </summary>
        class Site : ISite
        {
            DesignerHost m_Host;
            IComponent m_Component;
            string m_Name;

            public Site(DesignerHost host, IComponent component, string name)
            {
                m_Host = host;
                m_Component = component;
                m_Name = name;
            }

            public IComponent Component
            {
                get
                {
                    return m_Component;
                }
            }

            public IContainer Container
            {
                get
                {
                    return m_Host;
                }
            }

            public bool DesignMode
            {
                get
                {
                    // A component sited here always reports design mode.
                    return true;
                }
            }

            public string Name
            {
                get
                {
                    return m_Name;
                }
                set
                {
                    // Setting the current name again does nothing and raises no event.
                    if (value == m_Name)
                    {
                        return;
                    }
                    INameCreationService names = (INameCreationService)m_Host.GetService(typeof(INameCreationService));
                    if (names != null)
                    {
                        // ValidateName throws on a name it rejects, before anything changes.
                        names.ValidateName(value);
                    }
                    // Only components are checked, not device objects. The component's own name
                    // was already handled above, so it cannot clash with itself.
                    if (m_Host.Components[value] != null)
                    {
                        throw new ArgumentException("Name '" + value + "' is already in use.");
                    }
                    string old = m_Name;
                    m_Name = value;
                    if (m_Component is Control)
                    {
                        ((Control)m_Component).Name = value;
                    }
                    if (m_Host.ComponentRename != null)
                    {
                        // Raised after the change, with the old and the new name.
                        m_Host.ComponentRename(m_Host, new ComponentRenameEventArgs(m_Component, old, value));
                    }
                }
            }

            public object GetService(Type serviceType)
            {
                return m_Host.GetService(serviceType);
            }
        }
    }
}
