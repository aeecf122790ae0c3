using System.Text;
using ipp_dotnet__vcd_decoder;
using Xunit;

namespace IVA_MAD.Tests
{
    public class DecoderTests
    {
        [Fact]
        public void MalformedRecordFailsThePacketAndNamesTheLine()
        {
            var decoder = new CVCDDecoder();
            Assert.False(decoder.decodePacket(Encoding.UTF8.GetBytes("counter|1|In|people|3\nevent|1|Line|99|1")));
            Assert.Contains("line 2", decoder.lastError());
            Assert.Empty(decoder.getEvents());
        }
    }
}
