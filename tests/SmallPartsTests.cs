using System;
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
            Assert.Equal(11010, (int)PingState.Timeout);
            Assert.Equal(PingState.Unknown, (PingState)(-1));
            Assert.Equal(43, (int)Command.GetSystemInformation);
            Assert.Equal(IsoError.Unknown, (IsoError)15);
            Assert.Equal(Status.None, default(Status));
        }

        [Fact]
        public void SmsMessageHandsOutItsControlUntilDisposed()
        {
            GXSMSMessage message = new GXSMSMessage();
            IGXComponentHost host = message;
            object ocx = host.GetOcx();
            Assert.Equal("Quarinix.Stubs.SMSControl", ocx.GetType().FullName);
            Assert.Same(ocx, host.GetOcx());
            message.Dispose();
            message.Dispose();
            Assert.Throws<ObjectDisposedException>(() => host.GetOcx());
        }
    }
}
