// Stand-in for a protocol add-in (a plug-in that the programs load from the add-in folder):
// devices of the protocol "Meter". Their registers are listed by the meter stand-in through
// a media, or by register files with a line "kind;group;name;type;unit;access" a register
// (kind C for a category, T for a table; access R, W or RW).
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Quarinix.Communication.Internal;
using Quarinix.Device;

namespace Quarinix.Stubs
{
    /// <summary>
    /// A property of a meter: the register that holds its value.
    /// </summary>
    [Serializable]
    public class MeterProperty : GXProperty
    {
        string m_Register;

        /// <summary>
        /// The register of the meter, "group.name".
        /// </summary>
        public string Register
        {
            get
            {
                return m_Register;
            }
            set
            {
                m_Register = value;
            }
        }
    }

    public class MeterAddIn : GXProtocolAddIn
    {
        public override string Name
        {
            get
            {
                return "Meter";
            }
        }

        public override string FileTypesFilter
        {
            get
            {
                return "Register files (*.txt)|*.txt";
            }
        }

        public override bool ImportFromFileEnabled
        {
            get
            {
                return true;
            }
        }

        public override bool ImportFromDeviceEnabled
        {
            get
            {
                return true;
            }
        }

        public override VisibilityItems ItemVisibility
        {
            get
            {
                return VisibilityItems.Category | VisibilityItems.Table;
            }
        }

        /// <summary>
        /// Adds a line to the trace, on the thread of the trace box; without a box nothing.
        /// </summary>
        static void Trace(TextBox trace, string text)
        {
            if (trace != null)
            {
                trace.Invoke(new MethodInvoker(delegate { trace.AppendText(text + Environment.NewLine); }));
            }
        }

        internal static void Progress(ProgressBar progress, int value, int maximum)
        {
            if (progress != null)
            {
                progress.Invoke(new MethodInvoker(delegate
                {
                    progress.Maximum = maximum;
                    progress.Value = value;
                }));
            }
        }

        /// <summary>
        /// Adds the registers to the device: a category or a table for each group.
        /// </summary>
        internal static void AddRegisters(GXDevice device, string[] registers, TextBox trace, ProgressBar progress)
        {
            for (int pos = 0; pos != registers.Length; ++pos)
            {
                string[] parts = registers[pos].Split(';');
                if (parts.Length != 6)
                {
                    throw new Exception("Invalid register: " + registers[pos]);
                }
                MeterProperty prop = new MeterProperty();
                prop.Name = parts[2];
                prop.Register = parts[1] + "." + parts[2];
                prop.ValueType = Type.GetType(parts[3], true);
                prop.Unit = parts[4];
                prop.AccessMode = parts[5] == "R" ? AccessMode.Read : parts[5] == "W" ? AccessMode.Write : AccessMode.ReadWrite;
                if (parts[0] == "T")
                {
                    GXTable table = device.Tables.Find(parts[1]);
                    if (table == null)
                    {
                        table = new GXTable();
                        table.Name = parts[1];
                        device.Tables.Add(table);
                    }
                    table.Columns.Add(prop);
                }
                else
                {
                    GXCategory cat = device.Categories.Find(parts[1]);
                    if (cat == null)
                    {
                        cat = new GXCategory();
                        cat.Name = parts[1];
                        device.Categories.Add(cat);
                    }
                    cat.Properties.Add(prop);
                }
                Trace(trace, prop.Register);
                Progress(progress, pos + 1, registers.Length);
            }
        }

        /// <summary>
        /// Asks the meter for its registers.
        /// </summary>
        public override bool ImportFromDevice(Form[] customPages, GXDevice device, ref TextBox trace, IGXMedia2 media, ref ProgressBar progress)
        {
            Trace(trace, "Connecting to " + media.GetSettings());
            media.OpenMedia();
            try
            {
                AddRegisters(device, Request(media, "LIST", device.WaitTime).Split('|'), trace, progress);
                if (device.AllowedMediaTypes[media.MediaTypeAsString] == null)
                {
                    device.AllowedMediaTypes.Add(new GXMediaType(media.MediaTypeAsString, media.GetSettings()));
                }
            }
            finally
            {
                media.Close();
            }
            return true;
        }

        /// <summary>
        /// Reads the registers from register files.
        /// </summary>
        public override bool ImportFromFile(GXDevice device, ref TextBox trace, ArrayList fileNames, ref ProgressBar progress)
        {
            foreach (string it in fileNames)
            {
                Trace(trace, it);
                AddRegisters(device, File.ReadAllLines(it), trace, progress);
            }
            return true;
        }

        /// <summary>
        /// Sends a request to the meter and returns its answer.
        /// </summary>
        internal static string Request(IGXMedia2 media, string request, int waitTime)
        {
            object reply;
            media.SendSync(request + "\r\n", VariantType.String, null, "\r\n", 0, waitTime, false, VariantType.String, out reply);
            string answer = ((string)reply).TrimEnd();
            if (answer.StartsWith("ERR"))
            {
                throw new Exception(answer.Substring(4));
            }
            return answer;
        }

        public override object Read(GXProperty property, IGXMedia2 media)
        {
            return Request(media, "READ " + ((MeterProperty)property).Register, property.Device.WaitTime);
        }

        public override void Write(GXProperty property, IGXMedia2 media)
        {
            string value = Convert.ToString(property.GetValue(false), System.Globalization.CultureInfo.InvariantCulture);
            Request(media, "WRITE " + ((MeterProperty)property).Register + " " + value, property.Device.WaitTime);
        }

        public override GXCategory[] GetCategories(GXCategoryCollection target)
        {
            return new GXCategory[] { new GXCategory() };
        }

        public override GXTable[] GetTables(GXTableCollection target)
        {
            return new GXTable[] { new GXTable() };
        }

        public override GXProperty[] GetProperties(object parent)
        {
            return new GXProperty[] { new MeterProperty() };
        }

        public override bool IsWizardAvailable(object target)
        {
            return target is GXCategory || target is GXTable || target is GXProperty;
        }

        public override Functionalities GetFunctionalities(object target)
        {
            return target is GXDevice ? Functionalities.None : Functionalities.Add | Functionalities.Remove | Functionalities.Properties;
        }
    }
}
