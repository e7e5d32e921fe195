using System;
using System.Collections;
using System.Windows.Forms;
using Quarinix.Communication.Internal;

namespace Quarinix.Device
{
    /// <summary>
    /// A protocol add-in: it knows the items of its devices, imports them from a device or from
    /// files, and reads and writes them through a media. Add-ins are loaded from
    /// GXCommon.ProtocolAddInsPath.
    /// </summary>
    public abstract class GXProtocolAddIn
    {
        /// <summary>
        /// Which branches the editor shows for the devices of the add-in.
        /// </summary>
        [Flags]
        public enum VisibilityItems
        {
            None = 0,
            Table = 0x1,
            Category = 0x2,
            Notify = 0x4
        }

        /// <summary>
        /// What the editor may do with an item.
        /// </summary>
        [Flags]
        public enum Functionalities
        {
            None = 0,
            Add = 0x1,
            Remove = 0x2,
            Properties = 0x4
        }

        /// <summary>
        /// Name of the protocol.
        /// </summary>
        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// File dialog filter of the files that can be imported.
        /// </summary>
        public abstract string FileTypesFilter
        {
            get;
        }

        public abstract bool ImportFromFileEnabled
        {
            get;
        }

        public abstract bool ImportFromDeviceEnabled
        {
            get;
        }

        public abstract VisibilityItems ItemVisibility
        {
            get;
        }

        /// <summary>
        /// Reads the items of a device through the media into the device.
        /// </summary>
        /// <returns>True if the import succeeded.</returns>
        public abstract bool ImportFromDevice(Form[] customPages, GXDevice device, ref TextBox trace, IGXMedia2 media, ref ProgressBar progress);

        /// <summary>
        /// Reads the items of a device from the files into the device.
        /// </summary>
        /// <returns>True if the import succeeded.</returns>
        public abstract bool ImportFromFile(GXDevice device, ref TextBox trace, ArrayList fileNames, ref ProgressBar progress);

        /// <summary>
        /// Prototypes of the categories that can be added to the collection.
        /// </summary>
        public abstract GXCategory[] GetCategories(GXCategoryCollection target);

        /// <summary>
        /// Prototypes of the tables that can be added to the collection.
        /// </summary>
        public abstract GXTable[] GetTables(GXTableCollection target);

        /// <summary>
        /// Prototypes of the properties that can be added to a category or a table, or beside a
        /// property.
        /// </summary>
        public abstract GXProperty[] GetProperties(object parent);

        /// <summary>
        /// Reads the value of the property from the device through the media.
        /// </summary>
        public abstract object Read(GXProperty property, IGXMedia2 media);

        /// <summary>
        /// Writes the value of the property to the device through the media.
        /// </summary>
        public abstract void Write(GXProperty property, IGXMedia2 media);

        public abstract bool IsWizardAvailable(object target);

        public abstract Functionalities GetFunctionalities(object target);
    }

    /// <summary>
    /// The loaded protocol add-ins by name.
    /// </summary>
    public class GXProtocolAddInCollection : DictionaryBase
    {
        /// <summary>
        /// The add-in of the protocol, or null if it is not loaded.
        /// </summary>
        public GXProtocolAddIn this[string name]
        {
            get
            {
                return (GXProtocolAddIn)Dictionary[name];
            }
        }

        public void Add(string name, GXProtocolAddIn addIn)
        {
            Dictionary.Add(name, addIn);
        }

        public bool ContainsKey(string name)
        {
            return Dictionary.Contains(name);
        }

        public ICollection Values
        {
            get
            {
                return Dictionary.Values;
            }
        }
    }
}
