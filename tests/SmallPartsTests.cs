/*
 * Checks small pieces of separate modules: the fixed numbers of ping and RFID enumerations, the
 * one-line error output of two example programs run in-process, and the lifetime of the control an
 * SMS message hands out. RunExample swaps Console.Out for a buffer around a reflective call to an
 * example's non-public static Main. It restores the writer in a finally block, so a throwing
 * example does not leave later tests writing into its buffer.
 */
using System;
using System.IO;
using System.Reflection;
using Quarinix.Common;
using Quarinix.Ping;
using Quarinix.RFID;
using Quarinix.SMS;
using Xunit;

namespace Quarinix.Tests
{
    public class SmallPartsTests
    {
        [Fact]
        public void PingStateAndRfidCodesKeepTheirNumbers()
        {
            // Each assertion pins a member to its number, so a renumbered member fails here;
            // default(Status) being None means None is the zero value.
            Assert.Equal(11010, (int)PingState.Timeout);
            Assert.Equal(PingState.Unknown, (PingState)(-1));
            Assert.Equal(43, (int)Command.GetSystemInformation);
            Assert.Equal(IsoError.Unknown, (IsoError)15);
            Assert.Equal(Status.None, default(Status));
        }

        /// <summary>
        /// Runs the Main of an example and returns the lines it wrote.
        /// </summary>
        static string[] RunExample(string type, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Passing true makes GetType throw when the name does not resolve; args is wrapped
                // in an object[] so it arrives as Main's single string[] parameter.
                Type.GetType(type, true).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            // Empty entries are dropped, so the trailing newline of the last write adds no blank
            // line.
            return output.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void PingAndRfidExamplesReportAMistakeInOneLine()
        {
            // Assert.Single requires exactly one line for the host that cannot be resolved; for
            // the RFID example the reply error is its second line.
            Assert.StartsWith("no-such-host.invalid: ", Assert.Single(RunExample("PingExample, PingExample", "no-such-host.invalid")));
            Assert.StartsWith("Reply \"zz\": ", RunExample("RFIDExample, RFIDExample", "ReadMultipleBlocks", "zz")[1]);
        }

        [Fact]
        public void SmsMessageHandsOutItsControlUntilDisposed()
        {
            GXSMSMessage message = new GXSMSMessage();
            IGXComponentHost host = message;
            // The same object comes back on every call until disposal; a second Dispose must not
            // throw, and after it GetOcx throws ObjectDisposedException.
            object ocx = host.GetOcx();
            Assert.Equal("Quarinix.Stubs.SMSControl", ocx.GetType().FullName);
            Assert.Same(ocx, host.GetOcx());
            message.Dispose();
            message.Dispose();
            Assert.Throws<ObjectDisposedException>(() => host.GetOcx());
        }
    }
}
