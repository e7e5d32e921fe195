/*
 * Checks that device-bound controls follow and write their property, report faults, run their
 * commands and list broken bindings as tasks, on a form whose message queue is pumped by hand.
 * Each test starts from one device with one category holding a double property Voltage, ranging 0
 * to 100, and binds controls to it through GXDataIOSource. It then changes the property and reads
 * the controls back; the last test swaps in a device that talks to a Meter simulator.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Quarinix.Communication.Internal;
using Quarinix.Device;
using Quarinix.Device.Editor;
using Quarinix.DeviceUICtrls;
using Quarinix.Stubs;
using Xunit;
using static Quarinix.Tests.UI;

namespace Quarinix.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own device, property and
    /// form, and Dispose closes the form afterwards.
    /// </summary>
    public class ControlsTests : IDisposable
    {
        GXDevice m_Device = new GXDevice();
        GXProperty m_Property = new GXProperty();
        GXForm m_Form = new GXForm();

        public ControlsTests()
        {
            GXCategory cat = new GXCategory();
            m_Device.Categories.Add(cat);
            m_Property.Name = "Voltage";
            m_Property.ValueType = typeof(double);
            m_Property.Minimum = 0;
            m_Property.Maximum = 100;
            cat.Properties.Add(m_Property);
        }

        public void Dispose()
        {
            m_Form.Dispose();
        }

        /// <summary>
        /// Handles the message queue five times with 10 ms pauses, so that work still queued for
        /// the controls is done before the asserts read them.
        /// </summary>
        static void Pump()
        {
            for (int pos = 0; pos != 5; ++pos)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Binds the control to the target as a load does and puts it on the form.
        /// </summary>
        T Bind<T>(T control, object target, GXProperty.AvailableTargets? action) where T : Control, IGXComponent
        {
            if (control.DataIOSource == null)
            {
                control.DataIOSource = new GXDataIOSource(control);
            }
            if (action != null)
            {
                control.DataIOSource.Action = (int)action;
            }
            control.DataIOSource.Target = target;
            // The target is resolved against m_Device, so a control moved to another device must
            // be resolved again.
            control.DataIOSource.UpdateDataIOSource(m_Device);
            control.SetDevice(m_Device);
            m_Form.Controls.Add(control);
            return control;
        }

        [Fact]
        public void ControlsOfAShownFormFollowTheirProperty()
        {
            // Set before the binds, so the track bar already shows 42 once the form is shown,
            // without a pump.
            m_Property.SetValue(42, true, PropertyStates.None);
            GXGauge gauge = Bind(new GXGauge(), m_Property, null);
            GXTrackBar bar = Bind(new GXTrackBar(), m_Property, null);
            GXGroupBox group = Bind(new GXGroupBox(), m_Property, GXProperty.AvailableTargets.Value);
            GXPanel panel = Bind(new GXPanel(), m_Property, GXProperty.AvailableTargets.Maximum);
            GXButton button = Bind(new GXButton(), m_Property, GXProperty.AvailableTargets.Name);
            button.Command.Action = GXButtonCommand.GXAction.Read;
            GXPictureBox picture = Bind(new GXPictureBox(), m_Device, null);
            picture.ErrorImage = new Bitmap(2, 2);
            m_Form.Show();
            Assert.Equal(42, bar.Value);
            // Changes made after showing reach the controls only after Pump: the gauge and group
            // box show the value, the panel shows the maximum and the button shows the name.
            m_Property.Name = "Volts";
            m_Property.Maximum = 200;
            m_Property.SetValue(43, true, PropertyStates.None);
            Pump();
            Assert.Equal(43, gauge.Value);
            Assert.Equal("43", group.Text);
            Assert.Equal("200", panel.Text);
            Assert.Equal("Volts", button.Text);
            Assert.False(button.Enabled);

            bool scrolled = false;
            bar.Scroll += delegate { scrolled = true; };
            ((TrackBar)bar).Value = 7;
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bar, new object[] { EventArgs.Empty });
            Assert.Equal(7.0, m_Property.GetValue(true));
            Assert.True(scrolled);

            // An error reported on the device switches the picture box, which is bound to the
            // device itself, to its ErrorImage.
            m_Device.NotifyError(this, new Exception("No answer."));
            Assert.Same(picture.ErrorImage, picture.Image);
        }

        [Fact]
        public void AGaugeWithAnUpdateFrequencyStartsItsTimerWhenBound()
        {
            // The frequency is restored by a load before the device is set.
            GXGauge gauge = new GXGauge();
            gauge.UpdateFrequency = 100;
            Bind(gauge, m_Property, null);
            // The timer is private, so its field is read by reflection.
            Assert.True(((System.Windows.Forms.Timer)typeof(GXGauge).GetField("m_UpdateTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gauge)).Enabled);
        }

        [Fact]
        public void AValueTheGaugeCannotShowIsReportedToTheDevice()
        {
            GXGauge gauge = Bind(new GXGauge(), m_Property, null);
            m_Form.Show();
            // A string value that is not a number leaves the gauge with a value it cannot show,
            // and the device records an error.
            m_Property.ValueType = typeof(string);
            m_Property.SetValue("high", true, PropertyStates.None);
            Pump();
            Assert.True(m_Device.IsErrorOccurred);
        }

        [Fact]
        public void ButtonsShowAndCloseADialog()
        {
            GXDialog dlg = new GXDialog();
            GXButton close = new GXButton();
            close.Command.Action = GXButtonCommand.GXAction.CloseDialog;
            dlg.Controls.Add(close);
            // Bound to no target; its command target is the dialog, so a click shows it, and the
            // Shown handler at once clicks the close button. When the click returns, the dialog is
            // closed and the form is enabled again.
            GXButton open = Bind(new GXButton(), null, null);
            open.Command.Target = dlg;
            bool shown = false;
            dlg.Shown += delegate
            {
                shown = true;
                close.PerformClick();
            };
            m_Form.Show();
            open.PerformClick();
            Assert.True(shown);
            Assert.False(dlg.Visible);
            Assert.True(m_Form.Enabled);
            // A dialog that is not modal is hidden.
            dlg.Show();
            close.PerformClick();
            Assert.False(dlg.Visible);
        }

        [Fact]
        public void TasksNameTheBindingsThatDoNotWork()
        {
            GXTaskCollection tasks = new GXTaskCollection();
            GXButton button = Bind(new GXButton(), m_Property, null);
            GXGauge gauge = new GXGauge();
            gauge.Minimum = -10;
            gauge.Maximum = 0;
            // Resolving against an empty device leaves the target unknown; the tasks come in call
            // order: the source, the button's command, then the gauge that was never bound.
            button.DataIOSource.UpdateDataIOSource(new GXDevice());
            button.DataIOSource.Validate(tasks);
            button.Validate(tasks);
            gauge.Validate(tasks);
            Assert.Equal(new string[] { "Target is unknown.", "Command target is unknown.", "Value is not set." },
                new string[] { tasks[0].Description, tasks[1].Description, tasks[2].Description });
        }

        [Fact]
        public void ReadButtonReadsItsTargetFromTheMeter()
        {
            Meter meter = new Meter(null);
            meter.Start(0);
            GXDevice device = MeterDevice("Transactions", "Meter 1", meter.Port);
            try
            {
                // m_Device is pointed at the meter device so that Bind resolves against it;
                // MeterDevice comes from the UI class brought in by using static.
                m_Device = device;
                GXProperty voltage = device.Categories.Find("General").Properties.Find("Voltage", null);
                voltage.Minimum = 0;
                voltage.Maximum = 1000;
                GXTrackBar bar = Bind(new GXTrackBar(), voltage, null);
                GXButton read = Bind(new GXButton(), voltage, null);
                read.Command.Action = GXButtonCommand.GXAction.Read;
                read.Command.Target = voltage;
                m_Form.Show();
                // Once the device is connected and messages are pumped, the read button is
                // enabled; its click reads 230 from the meter, and the bar follows.
                new GXTransactionManager().Connect(device);
                Pump();
                Assert.True(read.Enabled);
                read.PerformClick();
                Pump();
                Assert.Equal(230.0, voltage.GetValue(true));
                Assert.Equal(230, bar.Value);
            }
            finally
            {
                // Runs even when an assert fails, so the meter is always stopped.
                device.Dispose();
                meter.Stop();
            }
        }
    }
}
