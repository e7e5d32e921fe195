/*
 * Drives a GXTransactionManager against a Meter started with port 0, whose Port is then read back,
 * and against a device imported from it and placed in one group of a device list. The constructor
 * builds that chain in order, because the device needs the meter's port. Dispose releases the
 * device before it stops the meter. One test follows a read, a write and monitoring through to the
 * meter's registers and the list's progress events. The other checks that a read before
 * connecting, a disabled write and an unknown register each throw, and that the error is reported
 * to the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Quarinix.Communication.Internal;
using Quarinix.Device;
using Quarinix.Stubs;
using Xunit;
using static Quarinix.Tests.UI;

namespace Quarinix.Tests
{
    public class TransactionTests : IDisposable
    {
        Meter m_Meter = new Meter(null);
        GXDeviceList m_List = new GXDeviceList();
        GXDevice m_Device;
        GXTransactionManager m_Manager = new GXTransactionManager();

        public TransactionTests()
        {
            m_Meter.Start(0);
            m_Device = MeterDevice("Transactions", "Meter 1", m_Meter.Port);
            GXDeviceGroup group = new GXDeviceGroup();
            m_List.DeviceGroups.Add(group);
            group.Devices.Add(m_Device);
        }

        public void Dispose()
        {
            m_Device.Dispose();
            m_Meter.Stop();
        }

        GXProperty Property(string category, string name)
        {
            return m_Device.Categories.Find(category).Properties.Find(name, null);
        }

        [Fact]
        public void ReadWriteAndMonitorGoThroughTheAddInToTheMeter()
        {
            List<States> progress = new List<States>();
            m_List.OnTransactionProgress += (s, e) => progress.Add(e.Status);
            m_Manager.Connect(m_List);
            Assert.True(m_Manager.IsConnected(m_Device.Tables[0]));

            // Reading the General category leaves Voltage at 230 with one read of its own, ends
            // the progress events with ReadingReady, and brings the device's read count to 3.
            m_Manager.Read(m_Device.Categories.Find("General"));
            Assert.Equal(230.0, Property("General", "Voltage").GetValue(true));
            Assert.Equal(1, Property("General", "Voltage").Statistics.ReadCount);
            Assert.Equal(States.ReadingReady, progress[progress.Count - 1]);
            Assert.Equal(3, m_Device.Statistics.ReadCount);

            GXProperty interval = Property("Settings", "Interval");
            // After Write, the meter's register reads back 30, and masking the status shows that
            // the ValueChanged flag is cleared.
            interval.SetValue("30", true, PropertyStates.None);
            m_Manager.Write(m_Device);
            Assert.Equal("30", m_Meter.Answer("READ Settings.Interval"));
            Assert.Equal(PropertyStates.None, interval.Status & PropertyStates.ValueChanged);

            ManualResetEvent relayRead = new ManualResetEvent(false);
            GXProperty relay = Property("Settings", "Relay");
            // OnUpdated can fire for other values, so the event is set only once Relay reads back
            // true; WaitOne then waits at most 5 s for the change to arrive.
            relay.OnUpdated += (s, e) =>
            {
                if (true.Equals(relay.GetValue(true)))
                {
                    relayRead.Set();
                }
            };
            m_Manager.StartMonitoring(m_Device);
            Assert.True(m_Manager.IsMonitoring(m_List));
            // The register is changed on the meter's side, not through the manager, so the new
            // value can only reach the property by monitoring.
            m_Meter.Answer("WRITE Settings.Relay True");
            Assert.True(relayRead.WaitOne(5000));
            // Disconnecting the device ends both its monitoring and its connection.
            m_Manager.Disconnect(m_Device);
            Assert.False(m_Manager.IsMonitoring(m_Device) || m_Manager.IsConnected(m_Device));
        }

        [Fact]
        public void FailuresAreReportedToTheListAndThrown()
        {
            // Reading before Connect throws; with writing disabled on the list, Write throws even
            // though the device is connected.
            Assert.Throws<Exception>(() => m_Manager.Read(m_Device));
            m_List.DisabledActions = DisabledActions.Write;
            m_Manager.Connect(m_Device);
            Assert.Throws<Exception>(() => m_Manager.Write(m_Device));

            object sender = null;
            m_List.OnError += (s, e) => sender = s;
            GXProperty lost = Property("General", "Serial");
            // Reflection points Serial at a register name the meter does not know, so its read
            // fails with the meter's own message.
            lost.GetType().GetProperty("Register").SetValue(lost, "General.Missing");
            Exception ex = Assert.Throws<Exception>(() => lost.Read());
            Assert.Equal("Unknown register.", ex.Message);
            // The device is the sender of OnError; the failure marks the device and the property
            // with errors, counts one failed read and leaves the Reading flag cleared.
            Assert.Same(m_Device, sender);
            Assert.True(m_Device.IsErrorOccurred);
            Assert.Equal(PropertyStates.Error, lost.Status & PropertyStates.Error);
            Assert.Equal(1, lost.Statistics.ReadFailCount);
            Assert.Equal(States.None, m_Device.Status & States.Reading);
        }
    }
}
