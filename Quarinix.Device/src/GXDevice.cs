using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Quarinix.Communication;
using Quarinix.Communication.Internal;

namespace Quarinix.Device
{
    /// <summary>
    /// A device: its categories, tables and notifies, its state and its settings.
    /// </summary>
    [Serializable]
    public class GXDevice : GXObject
    {
        // Devices are numbered 0x10000 apart; the items of a device get the numbers between.
        static int m_LastDeviceID;
        [NonSerialized]
        int m_ID;
        int m_LastItemID;
        string m_DeviceType, m_ProtocolName, m_Description;
        GXCategoryCollection m_Categories;
        GXTableCollection m_Tables;
        GXEvents m_Events;
        [NonSerialized]
        States m_Status;
        [NonSerialized]
        bool m_IsErrorOccurred;
        bool m_Dirty;
        int m_ResendCount = 3, m_WaitTime = 5000, m_UpdateInterval = 1;
        DisabledActions m_DisabledActions;
        [NonSerialized]
        GXStatistics m_Statistics = new GXStatistics();
        GXMediaTypeCollection m_AllowedMediaTypes = new GXMediaTypeCollection();
        GXClient m_Client = new GXClient();
        [NonSerialized]
        object m_Sync = new object();
        [NonSerialized]
        ManualResetEvent m_StopMonitoring;

        [field: NonSerialized]
        public event ItemUpdatedEventHandler OnUpdated;
        [field: NonSerialized]
        public event ErrorEventHandler OnError;
        [field: NonSerialized]
        public event DisplayTypeChangedEventHandler OnDisplayTypeChanged;

        public GXDevice()
        {
            m_ID = NewDeviceID();
            m_Categories = new GXCategoryCollection(this);
            m_Tables = new GXTableCollection(this);
            m_Events = new GXEvents(this);
        }

        static int NewDeviceID()
        {
            return System.Threading.Interlocked.Add(ref m_LastDeviceID, 0x10000);
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            m_ID = NewDeviceID();
            m_Statistics = new GXStatistics();
            m_Sync = new object();
        }

        /// <summary>
        /// Number of the device; the numbers of its items follow it.
        /// </summary>
        [Browsable(false)]
        public int ID
        {
            get
            {
                return m_ID;
            }
        }

        /// <summary>
        /// Number of an item of this device: the device number plus the item's own number,
        /// which is given when the number is first asked for.
        /// </summary>
        internal static int ItemID(GXDevice device, ref int id)
        {
            if (device == null)
            {
                return id;
            }
            if (id == 0)
            {
                id = ++device.m_LastItemID;
            }
            else if (id > device.m_LastItemID)
            {
                device.m_LastItemID = id;
            }
            return device.ID + id;
        }

        /// <summary>
        /// Name of the device type.
        /// </summary>
        [ReadOnly(true)]
        public string DeviceType
        {
            get
            {
                return m_DeviceType;
            }
            set
            {
                m_DeviceType = value;
            }
        }

        /// <summary>
        /// Name of the protocol add-in of the device.
        /// </summary>
        [ReadOnly(true)]
        public string ProtocolName
        {
            get
            {
                return m_ProtocolName;
            }
            set
            {
                m_ProtocolName = value;
            }
        }

        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }

        [Browsable(false)]
        public GXCategoryCollection Categories
        {
            get
            {
                return m_Categories;
            }
        }

        [Browsable(false)]
        public GXTableCollection Tables
        {
            get
            {
                return m_Tables;
            }
        }

        /// <summary>
        /// The notify categories and tables of the device.
        /// </summary>
        [Browsable(false)]
        public GXEvents Events
        {
            get
            {
                return m_Events;
            }
        }

        [Browsable(false)]
        public GXDeviceCollection Parent
        {
            get
            {
                return m_Parent as GXDeviceCollection;
            }
        }

        [Browsable(false)]
        public GXDeviceList DeviceList
        {
            get
            {
                return FindParent<GXDeviceList>(this);
            }
        }

        [Browsable(false)]
        public States Status
        {
            get
            {
                return m_Status;
            }
        }

        /// <summary>
        /// Sets and clears states and tells the views which states changed.
        /// </summary>
        internal void SetStatus(States set, States clear)
        {
            m_Status = (m_Status & ~clear) | set;
            Notify(GXEventType.Updated, this, new GXDeviceEventArgs(this, set | clear));
        }

        /// <summary>
        /// Has an error occurred since the errors were last reset.
        /// </summary>
        [Browsable(false)]
        public bool IsErrorOccurred
        {
            get
            {
                return m_IsErrorOccurred;
            }
        }

        [Browsable(false)]
        public bool Dirty
        {
            get
            {
                return m_Dirty;
            }
            set
            {
                m_Dirty = value;
            }
        }

        /// <summary>
        /// How many times a request is sent again before it fails.
        /// </summary>
        public int ResendCount
        {
            get
            {
                return m_ResendCount;
            }
            set
            {
                m_ResendCount = value;
            }
        }

        /// <summary>
        /// How long a reply is waited for, in milliseconds.
        /// </summary>
        public int WaitTime
        {
            get
            {
                return m_WaitTime;
            }
            set
            {
                m_WaitTime = value;
            }
        }

        /// <summary>
        /// How often the device is read while it is monitored, in seconds.
        /// </summary>
        public int UpdateInterval
        {
            get
            {
                return m_UpdateInterval;
            }
            set
            {
                m_UpdateInterval = value;
            }
        }

        [Browsable(false)]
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

        [Browsable(false)]
        public GXStatistics Statistics
        {
            get
            {
                return m_Statistics;
            }
        }

        /// <summary>
        /// Every property of the device: of its categories, tables and notifies.
        /// </summary>
        internal System.Collections.Generic.IEnumerable<GXProperty> GetProperties()
        {
            foreach (GXCategoryCollection cats in new GXCategoryCollection[] { m_Categories, m_Events.Categories })
            {
                foreach (GXCategory cat in cats)
                {
                    foreach (GXProperty it in cat.Properties)
                    {
                        yield return it;
                    }
                }
            }
            foreach (GXTableCollection tables in new GXTableCollection[] { m_Tables, m_Events.Tables })
            {
                foreach (GXTable table in tables)
                {
                    foreach (GXProperty it in table.Columns)
                    {
                        yield return it;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the device, category, table or property with the given number, or null.
        /// </summary>
        public object FindItemByID(int id)
        {
            if (id == ID)
            {
                return this;
            }
            foreach (GXCategoryCollection cats in new GXCategoryCollection[] { m_Categories, m_Events.Categories })
            {
                foreach (GXCategory it in cats)
                {
                    if (it.ID == id)
                    {
                        return it;
                    }
                }
            }
            foreach (GXTableCollection tables in new GXTableCollection[] { m_Tables, m_Events.Tables })
            {
                foreach (GXTable it in tables)
                {
                    if (it.ID == id)
                    {
                        return it;
                    }
                }
            }
            foreach (GXProperty it in GetProperties())
            {
                if (it.ID == id)
                {
                    return it;
                }
            }
            return null;
        }

        /// <summary>
        /// Reports an error of the device to the views without throwing it.
        /// </summary>
        public void NotifyError(object sender, Exception ex)
        {
            m_IsErrorOccurred = true;
            SetStatus(States.Error | States.HasError, States.None);
            Notify(GXEventType.Error, this, new ErrorEventArgs(ex));
        }

        /// <summary>
        /// Resets the state, the errors or the values of the device.
        /// </summary>
        public void Reset(ResetTypes type)
        {
            States clear = States.None;
            if ((type & ResetTypes.Status) != 0)
            {
                clear = m_Status & ~(States.Connected | States.Monitoring);
            }
            if ((type & ResetTypes.Errors) != 0)
            {
                m_IsErrorOccurred = false;
                clear |= m_Status & (States.Error | States.HasError);
            }
            if (clear != States.None)
            {
                SetStatus(States.None, clear);
            }
            foreach (GXProperty it in GetProperties())
            {
                it.Reset(type);
            }
        }

        /// <summary>
        /// Makes a copy of the device and everything in it, outside any group.
        /// </summary>
        public GXDevice Clone()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms);
                ms.Position = 0;
                return Deserialize(ms);
            }
        }

        /// <summary>
        /// Writes the device without its group. Every item is numbered first, so that the copy
        /// keeps the numbers.
        /// </summary>
        void Serialize(Stream stream)
        {
            FindItemByID(0);
            object parent = m_Parent;
            m_Parent = null;
            try
            {
                new BinaryFormatter().Serialize(stream, this);
            }
            finally
            {
                m_Parent = parent;
            }
        }

        static GXDevice Deserialize(Stream stream)
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new GXBinder();
            return (GXDevice)bf.Deserialize(stream);
        }

        /// <summary>
        /// Folder of the device templates, with a folder for each protocol.
        /// </summary>
        internal static string DevicesPath
        {
            get
            {
                return Path.Combine(GXCommon.ApplicationDataPath, "Quarinix", "Devices");
            }
        }

        /// <summary>
        /// Template file of the device type.
        /// </summary>
        [Browsable(false)]
        public string DeviceTemplatePath
        {
            get
            {
                return Path.Combine(DevicesPath, m_ProtocolName, m_DeviceType + ".gxt");
            }
        }

        /// <summary>
        /// File of the designed user interface of the device type. The designer writes it before
        /// the template is saved, so the folder of the protocol is made here.
        /// </summary>
        [Browsable(false)]
        public string DeviceUIPath
        {
            get
            {
                Directory.CreateDirectory(Path.GetDirectoryName(DeviceTemplatePath));
                return Path.ChangeExtension(DeviceTemplatePath, ".gxu");
            }
        }

        /// <summary>
        /// Media that the device can use, with their default settings. Empty allows all.
        /// </summary>
        [Browsable(false)]
        public GXMediaTypeCollection AllowedMediaTypes
        {
            get
            {
                return m_AllowedMediaTypes;
            }
        }

        /// <summary>
        /// The connection of the device.
        /// </summary>
        [Browsable(false)]
        public GXClient GXClient
        {
            get
            {
                return m_Client;
            }
        }

        /// <summary>
        /// Creates a device of the device type, from its template if it has one.
        /// </summary>
        public static GXDevice Create(string protocol, string deviceType, string name)
        {
            GXProtocolAddIn addIn = GXDeviceList.Protocols[protocol];
            if (addIn == null)
            {
                throw new Exception("Unknown protocol: " + protocol);
            }
            GXDevice device = new GXDevice();
            device.m_ProtocolName = protocol;
            device.m_DeviceType = deviceType;
            if (File.Exists(device.DeviceTemplatePath))
            {
                device = Load(device.DeviceTemplatePath, addIn);
            }
            device.m_Name = name;
            return device;
        }

        /// <summary>
        /// Saves the device as the template of its type.
        /// </summary>
        public void Save(string path, GXProtocolAddIn addIn)
        {
            m_ProtocolName = addIn.Name;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = File.Create(path))
            {
                Serialize(fs);
            }
            GXCommon.UpdateFileSecurity(path);
            m_Dirty = false;
        }

        /// <summary>
        /// Loads a device from a template of the add-in. A template keeps the protocol that it
        /// was saved with.
        /// </summary>
        public static GXDevice Load(string path, GXProtocolAddIn addIn)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                GXDevice device = Deserialize(fs);
                if (device.m_ProtocolName == null)
                {
                    device.m_ProtocolName = addIn.Name;
                }
                return device;
            }
        }

        /// <summary>
        /// Checks the properties of the device and lists the problems in the task list.
        /// </summary>
        public void Validate(GXTaskCollection tasks)
        {
            tasks.ResetTasks();
            foreach (GXProperty it in GetProperties())
            {
                it.Validate(tasks);
                tasks.RemoveUnusedTasks(it, true);
            }
        }

        /// <summary>
        /// Refuses an action that the device or its list disables.
        /// </summary>
        void CheckAction(DisabledActions action)
        {
            GXDeviceList list = DeviceList;
            if (((m_DisabledActions | (list == null ? DisabledActions.None : list.DisabledActions)) & action) != 0)
            {
                throw new Exception(action + " is disabled for " + Name + ".");
            }
        }

        IGXMedia2 GetMedia()
        {
            IGXMedia2 media = m_Client.Media as IGXMedia2;
            if (media == null)
            {
                throw new Exception(Name + " has no media.");
            }
            return media;
        }

        /// <summary>
        /// Opens the media of the device.
        /// </summary>
        internal void Connect()
        {
            CheckAction(DisabledActions.Connect);
            if ((m_Status & (States.Connected | States.Connecting)) != 0)
            {
                return;
            }
            IGXMedia2 media = GetMedia();
            SetStatus(States.Connecting, States.None);
            try
            {
                media.OpenMedia();
            }
            catch (Exception ex)
            {
                SetStatus(States.None, States.Connecting);
                NotifyError(this, ex);
                throw;
            }
            SetStatus(States.Connected, States.Connecting);
        }

        /// <summary>
        /// Stops monitoring and closes the media of the device.
        /// </summary>
        internal void Disconnect()
        {
            CheckAction(DisabledActions.Disconnect);
            StopMonitoring();
            lock (m_Sync)
            {
                IGXMedia2 media = m_Client.Media as IGXMedia2;
                if (media != null && media.IsOpen)
                {
                    media.Close();
                }
            }
            SetStatus(States.None, m_Status & (States.Connected | States.Reading | States.Writing | States.WriteStart));
        }

        internal void Read(System.Collections.Generic.List<GXProperty> properties)
        {
            CheckAction(DisabledActions.Read);
            properties.RemoveAll(p => p.AccessMode == AccessMode.Write);
            Transaction(properties, true);
        }

        internal void Write(System.Collections.Generic.List<GXProperty> properties)
        {
            CheckAction(DisabledActions.Write);
            properties.RemoveAll(p => p.AccessMode == AccessMode.Read);
            Transaction(properties, false);
        }

        /// <summary>
        /// Reads or writes the properties one by one through the protocol add-in and the media.
        /// A request that times out is sent again ResendCount times. The first failure is
        /// reported to the views and thrown.
        /// </summary>
        void Transaction(System.Collections.Generic.List<GXProperty> properties, bool read)
        {
            if ((m_Status & States.Connected) == 0)
            {
                throw new Exception(Name + " is not connected.");
            }
            GXProtocolAddIn addIn = GXDeviceList.Protocols[m_ProtocolName];
            if (addIn == null)
            {
                throw new Exception("Unknown protocol: " + m_ProtocolName);
            }
            IGXMedia2 media = GetMedia();
            States busy = read ? States.Reading : States.Writing | States.WriteStart;
            States ready = read ? States.ReadingReady : States.WritingReady;
            lock (m_Sync)
            {
                SetStatus(busy, States.ReadingReady | States.WritingReady);
                try
                {
                    for (int pos = 0; pos != properties.Count; ++pos)
                    {
                        GXProperty it = properties[pos];
                        DateTime start = DateTime.Now;
                        try
                        {
                            for (int tries = 0; ; ++tries)
                            {
                                try
                                {
                                    if (read)
                                    {
                                        object value = addIn.Read(it, media);
                                        it.SetReadValue(value, (DateTime.Now - start).TotalMilliseconds);
                                    }
                                    else
                                    {
                                        addIn.Write(it, media);
                                        it.SetWritten((DateTime.Now - start).TotalMilliseconds);
                                    }
                                    break;
                                }
                                catch (TimeoutException)
                                {
                                    if (tries >= m_ResendCount)
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_Statistics.Add(read, false, 0);
                            it.SetFailed(read);
                            NotifyError(this, ex);
                            throw;
                        }
                        m_Statistics.Add(read, true, (DateTime.Now - start).TotalMilliseconds);
                        Notify(GXEventType.Progress, this, new GXTransactionProgressEventArgs(it, busy, pos + 1, properties.Count));
                    }
                }
                finally
                {
                    SetStatus(ready, busy);
                    Notify(GXEventType.Progress, this, new GXTransactionProgressEventArgs(this, ready, properties.Count, properties.Count));
                }
            }
        }

        /// <summary>
        /// Starts to read the device every UpdateInterval seconds on a thread of its own.
        /// </summary>
        internal void StartMonitoring()
        {
            CheckAction(DisabledActions.Monitor);
            if ((m_Status & States.Connected) == 0)
            {
                throw new Exception(Name + " is not connected.");
            }
            if (m_StopMonitoring != null)
            {
                return;
            }
            m_StopMonitoring = new ManualResetEvent(false);
            Thread thread = new Thread(Monitor);
            thread.IsBackground = true;
            SetStatus(States.Monitoring | States.MonitorStart, States.MonitorEnd);
            thread.Start(m_StopMonitoring);
        }

        void Monitor(object stop)
        {
            do
            {
                try
                {
                    Read(new System.Collections.Generic.List<GXProperty>(GetProperties()));
                }
                catch (Exception)
                {
                    //The error is shown in the views.
                }
            }
            while (!((ManualResetEvent)stop).WaitOne(Math.Max(1, m_UpdateInterval) * 1000));
        }

        internal void StopMonitoring()
        {
            if (m_StopMonitoring != null)
            {
                m_StopMonitoring.Set();
                m_StopMonitoring = null;
                SetStatus(States.MonitorEnd, States.Monitoring | States.MonitorStart);
            }
        }

        /// <summary>
        /// Stops the transactions of the device and closes its media.
        /// </summary>
        public override void Dispose()
        {
            StopMonitoring();
            IGXMedia2 media = m_Client.Media as IGXMedia2;
            if (media != null && media.IsOpen)
            {
                media.Close();
            }
            base.Dispose();
        }

        internal override GXItemEventArgs NameChanged()
        {
            return new GXDeviceEventArgs(this, States.None);
        }

        internal override void Raise(GXEventType type, object sender, EventArgs e)
        {
            if (type == GXEventType.Updated && OnUpdated != null)
            {
                OnUpdated(sender, (GXItemEventArgs)e);
            }
            else if (type == GXEventType.Error && OnError != null)
            {
                OnError(sender, (ErrorEventArgs)e);
            }
        }
    }

    /// <summary>
    /// Devices of a group. A collection made with new is a plain list of devices.
    /// </summary>
    [Serializable]
    public class GXDeviceCollection : GXCollection<GXDevice>
    {
        public GXDeviceCollection()
        {
        }

        internal GXDeviceCollection(object parent) : base(parent)
        {
        }
    }

    /// <summary>
    /// Finds the types of a copied or loaded device among the loaded assemblies, so that the
    /// types of add-ins loaded from a file are found too.
    /// </summary>
    class GXBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            string name = new AssemblyName(assemblyName).Name;
            foreach (Assembly it in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (it.GetName().Name == name)
                {
                    Type type = it.GetType(typeName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            return Type.GetType(typeName + ", " + assemblyName);
        }
    }
}
