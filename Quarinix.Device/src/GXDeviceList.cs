using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Quarinix.Communication;

namespace Quarinix.Device
{
    /// <summary>
    /// The root of the device model: device groups, the selected item and the events of
    /// everything below it.
    /// </summary>
    public class GXDeviceList : GXObject, IServiceProvider
    {
        static GXProtocolAddInCollection m_Protocols;
        GXDeviceGroupCollection m_DeviceGroups;
        GXScheduleCollection m_Schedules;
        object m_SelectedItem;
        byte[] m_CustomUI;
        DisabledActions m_DisabledActions;

        public event ItemAddedEventHandler OnAdded;
        public event ItemRemovedEventHandler OnRemoved;
        public event ItemUpdatedEventHandler OnUpdated;
        public event ItemClearEventHandler OnClear;
        public event SelectedItemChangedEventHandler OnSelectedItemChanged;
        public event LocaleIdentifierChangedEventHandler OnLocaleIdentifierChanged;
        public event LoadEndEventHandler OnLoadEnd;
        public event DisplayTypeChangedEventHandler OnDisplayTypeChanged;
        public event ErrorEventHandler OnError;
        public event TransactionProgressEventHandler OnTransactionProgress;

        public GXDeviceList()
        {
            m_DeviceGroups = new GXDeviceGroupCollection(this);
            m_Schedules = new GXScheduleCollection(this);
        }

        public GXDeviceGroupCollection DeviceGroups
        {
            get
            {
                return m_DeviceGroups;
            }
        }

        public GXScheduleCollection Schedules
        {
            get
            {
                return m_Schedules;
            }
        }

        /// <summary>
        /// The item that the views show as selected: the list or any object in it.
        /// </summary>
        [Browsable(false)]
        public object SelectedItem
        {
            get
            {
                return m_SelectedItem;
            }
            set
            {
                m_SelectedItem = value;
                if (OnSelectedItemChanged != null)
                {
                    OnSelectedItemChanged(this, new GXSelectedItemEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Only the list itself and the objects that belong to it can be selected.
        /// </summary>
        public bool CanChangeSelectedItem(object item)
        {
            return item == null || item == this || FindParent<GXDeviceList>(item) == this;
        }

        /// <summary>
        /// The designed user interface of the list.
        /// </summary>
        [Browsable(false)]
        public byte[] CustomUI
        {
            get
            {
                return m_CustomUI;
            }
            set
            {
                m_CustomUI = value;
            }
        }

        /// <summary>
        /// Actions that are not allowed for any device of the list.
        /// </summary>
        public DisabledActions DisabledActions
        {
            get
            {
                return m_DisabledActions;
            }
            set
            {
                m_DisabledActions = value;
            }
        }

        /// <summary>
        /// The protocol add-ins, loaded from GXCommon.ProtocolAddInsPath when first asked for.
        /// </summary>
        public static GXProtocolAddInCollection Protocols
        {
            get
            {
                if (m_Protocols == null)
                {
                    UpdateProtocols();
                }
                return m_Protocols;
            }
        }

        /// <summary>
        /// Loads the add-ins of the add-in folder that are not loaded yet. A file that is not an
        /// add-in is skipped.
        /// </summary>
        public static void UpdateProtocols()
        {
            if (m_Protocols == null)
            {
                m_Protocols = new GXProtocolAddInCollection();
            }
            if (!Directory.Exists(GXCommon.ProtocolAddInsPath))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(GXCommon.ProtocolAddInsPath, "*.dll"))
            {
                try
                {
                    foreach (Type it in Assembly.LoadFrom(file).GetTypes())
                    {
                        if (it.IsSubclassOf(typeof(GXProtocolAddIn)) && !it.IsAbstract)
                        {
                            GXProtocolAddIn addIn = (GXProtocolAddIn)Activator.CreateInstance(it);
                            if (!m_Protocols.ContainsKey(addIn.Name))
                            {
                                m_Protocols.Add(addIn.Name, addIn);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //Not an add-in.
                }
            }
        }

        /// <summary>
        /// The device types of the saved templates. An empty protocol gives the types of every
        /// protocol; only the types of loaded add-ins are given unless uninstalled is set.
        /// </summary>
        public GXDeviceType[] GetDeviceTypes(string protocol, bool uninstalled)
        {
            System.Collections.Generic.List<GXDeviceType> types = new System.Collections.Generic.List<GXDeviceType>();
            string root = GXDevice.DevicesPath;
            if (Directory.Exists(root))
            {
                foreach (string dir in Directory.GetDirectories(root))
                {
                    string name = Path.GetFileName(dir);
                    if ((protocol == string.Empty || protocol == name) && (uninstalled || Protocols[name] != null))
                    {
                        foreach (string file in Directory.GetFiles(dir, "*.gxt"))
                        {
                            types.Add(new GXDeviceType(Path.GetFileNameWithoutExtension(file), name, file));
                        }
                    }
                }
            }
            return types.ToArray();
        }

        /// <summary>
        /// The media types that can be selected.
        /// </summary>
        public static GXMediaTypeCollection GetMediaTypes()
        {
            GXMediaTypeCollection types = new GXMediaTypeCollection();
            // The media are in the add-in folder too.
            UpdateProtocols();
            foreach (string it in GXClient.GetAvailableMedias())
            {
                types.Add(new GXMediaType(it, null));
            }
            return types;
        }

        public object GetService(Type serviceType)
        {
            return serviceType.IsInstanceOfType(this) ? this : null;
        }

        public void Reset(ResetTypes type)
        {
            foreach (GXDeviceGroup it in m_DeviceGroups)
            {
                it.Reset(type);
            }
        }

        internal override GXItemEventArgs NameChanged()
        {
            return new GXItemEventArgs(this);
        }

        internal override void Raise(GXEventType type, object sender, EventArgs e)
        {
            switch (type)
            {
                case GXEventType.Added:
                    if (OnAdded != null)
                    {
                        OnAdded(sender, (GXItemChangedEventArgs)e);
                    }
                    break;
                case GXEventType.Removed:
                    if (OnRemoved != null)
                    {
                        OnRemoved(sender, (GXItemEventArgs)e);
                    }
                    break;
                case GXEventType.Updated:
                    if (OnUpdated != null)
                    {
                        OnUpdated(sender, (GXItemEventArgs)e);
                    }
                    break;
                case GXEventType.Clear:
                    if (OnClear != null)
                    {
                        OnClear(sender, (GXItemEventArgs)e);
                    }
                    break;
                case GXEventType.Error:
                    if (OnError != null)
                    {
                        OnError(sender, (ErrorEventArgs)e);
                    }
                    break;
                case GXEventType.Progress:
                    if (OnTransactionProgress != null)
                    {
                        OnTransactionProgress(sender, (GXTransactionProgressEventArgs)e);
                    }
                    break;
            }
        }
    }
}
