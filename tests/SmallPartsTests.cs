using Quarinix.Ping;
using Quarinix.RFID;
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
    }
}
