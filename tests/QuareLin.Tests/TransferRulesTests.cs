using BELBELIO.Common;
using Xunit;

namespace QuareLin.Tests
{
    // QuareLin's own transfer rules that load without WPF.
    public class TransferRulesTests
    {
        [Fact]
        public void DisplaySizeRoundsInTheLargestUnit()
        {
            Assert.Equal("2KB", TransferUtils.getDisplaySize(1536));
            Assert.Equal("1MB", TransferUtils.getDisplaySize(1024 * 1024));
            Assert.Equal("", TransferUtils.getDisplaySize(0));
        }

        [Fact]
        public void DisplayTimeShowsHoursMinutesSeconds()
        {
            Assert.Equal("01:01:01", TransferUtils.getDisplayTime(3661));
        }

        [Fact]
        public void ContentTypeFollowsTheExtension()
        {
            Assert.Equal("text/plain", TransferUtils.getContentType("memo.txt"));
            Assert.Equal("image/png", TransferUtils.getContentType("photo.PNG"));
        }
    }
}
