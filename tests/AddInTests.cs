/*
 * Runs the installed Meter protocol add-in and the Net media against a Meter simulator on a
 * loopback port, or against a listener that never answers. It covers importing from a file, saving
 * and reloading a device type, exchanging and importing over the media, and timing out.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Quarinix.Communication.Internal;
using Quarinix.Device;
using Quarinix.Stubs;
using Xunit;

namespace Quarinix.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Passed by ref to the add-in's import methods; their handles are created once in the
        /// static constructor, before any test uses them.
        /// </summary>
        static TextBox m_Trace = new TextBox();
        static ProgressBar m_Progress = new ProgressBar();

        static AddInTests()
        {
            m_Trace.CreateControl();
            m_Progress.CreateControl();
        }

        static IGXMedia2 OpenMedia(int port)
        {
            // Each call makes a new GXDevice only to reach its client; the settings name the local
            // host and the given port, and the media is already open on return.
            IGXMedia2 media = (IGXMedia2)new GXDevice().GXClient.SelectMedia("Net");
            media.SetSettings("<Host>localhost</Host><Port>" + port + "</Port>");
            media.OpenMedia();
            return media;
        }

        [Fact]
        public void ProtocolsHoldTheInstalledAddInOnly()
        {
            Assert.NotNull(GXDeviceList.Protocols["Meter"]);
            Assert.Null(GXDeviceList.Protocols["Unknown"]);
            // Assert.Throws matches the exact type, so an unknown protocol must raise a plain
            // Exception, not a subclass of it.
            Assert.Throws<Exception>(() => GXDevice.Create("Unknown", "Type", "Name"));
            Assert.NotNull(GXDeviceList.GetMediaTypes()["Net"]);
        }

        [Fact]
        public void DeviceImportedFromFileSavesAndLoadsBackAsItsType()
        {
            GXProtocolAddIn addIn = GXDeviceList.Protocols["Meter"];
            GXDevice device = GXDevice.Create("Meter", "FileMeter", "");
            string file = Path.GetTempFileName();
            // As the assertions below show, the C line becomes category General with property
            // Voltage, and the T line becomes table Log, whose first column gets ReadWrite access.
            File.WriteAllLines(file, new string[] { "C;General;Voltage;System.Double;V;R", "T;Log;Energy;System.Double;kWh;RW" });
            Assert.True(addIn.ImportFromFile(device, ref m_Trace, new ArrayList(new string[] { file }), ref m_Progress));
            device.AllowedMediaTypes.Add(new GXMediaType("Net", "<Port>1</Port>"));
            device.Save(device.DeviceTemplatePath, addIn);

            GXDeviceType type = Array.Find(new GXDeviceList().GetDeviceTypes("", false), it => it.Name == "FileMeter");
            GXDevice loaded = GXDevice.Create(type.Protocol, type.Name, "Second");
            Assert.Equal("Second", loaded.Name);
            GXProperty voltage = loaded.Categories.Find("General").Properties.Find("Voltage", null);
            Assert.Equal("General.Voltage", voltage.GetType().GetProperty("Register").GetValue(voltage));
            Assert.Equal(typeof(double), voltage.ValueType);
            Assert.Equal(AccessMode.ReadWrite, loaded.Tables.Find("Log").Columns[0].AccessMode);
            // The property keeps the same offset from its device's ID after the save and reload,
            // even though the loaded device is a new one named Second.
            Assert.Equal(device.Categories[0].Properties[0].ID - device.ID, voltage.ID - loaded.ID);
            Assert.Equal("<Port>1</Port>", loaded.AllowedMediaTypes["Net"].DefaultMediaSettings);
            Assert.Null(loaded.AllowedMediaTypes["Serial"]);
        }

        [Fact]
        public void MediaExchangesWithTheMeterAndImportsItsRegisters()
        {
            Meter meter = new Meter(null);
            meter.Start(0);
            IGXMedia2 media = OpenMedia(meter.Port);
            object reply;
            Assert.True(media.SendSync("READ General.Voltage\r\n", VariantType.String, null, "\r\n", 0, 1000, false, VariantType.String, out reply));
            Assert.Equal("230.0\r\n", reply);
            // With no end marker and a count of 4, the reply is the first four bytes of the
            // answer, here F, a, l, s, returned as a byte array.
            media.SendSync("READ Settings.Relay\r\n", VariantType.String, null, null, 4, 1000, false, VariantType.Byte | VariantType.Array, out reply);
            Assert.Equal(new byte[] { (byte)'F', (byte)'a', (byte)'l', (byte)'s' }, reply);
            media.Close();

            GXDevice device = new GXDevice();
            // The import runs on the media closed above and leaves it closed.
            Assert.True(GXDeviceList.Protocols["Meter"].ImportFromDevice(new Form[0], device, ref m_Trace, media, ref m_Progress));
            Assert.Equal(2, device.Categories.Count);
            Assert.Equal(2, device.Tables.Find("Log").Columns.Count);
            Assert.Equal("Net", device.AllowedMediaTypes[0].Name);
            Assert.False(media.IsOpen);
            meter.Stop();
        }

        [Fact]
        public void SendSyncTimesOutWhenNoReplyComes()
        {
            // Port 0 lets the system pick a free port; the listener never sends a byte, so the 200
            // ms wait ends in TimeoutException.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            IGXMedia2 media = OpenMedia(((IPEndPoint)silent.LocalEndpoint).Port);
            object reply;
            Assert.Throws<TimeoutException>(() => media.SendSync("LIST\r\n", VariantType.String, null, "\r\n", 0, 200, false, VariantType.String, out reply));
            media.Close();
            silent.Stop();
        }
    }
}
