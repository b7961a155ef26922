/*
 * Checks QuareLin's local transfer helpers without a server: the display size and time, the
 * content type taken from a file extension, and renaming a file on disk. The rename test works in
 * its own random temp folder and deletes it afterwards.
 */
using System.IO;
using System.Linq;
using BELBELIO.Common;
using Xunit;

namespace QuareLin.Tests
{
    // QuareLin's own transfer and file rules that load without WPF.
    public class TransferRulesTests
    {
        [Fact]
        public void DisplaySizeRoundsInTheLargestUnit()
        {
            // 1536 bytes is 1.5KB, which is shown rounded up as "2KB"; a size of 0 gives an empty
            // string.
            Assert.Equal("2KB", TransferUtils.getDisplaySize(1536));
            Assert.Equal("1MB", TransferUtils.getDisplaySize(1024 * 1024));
            Assert.Equal("", TransferUtils.getDisplaySize(0));
        }

        [Fact]
        public void DisplayTimeShowsHoursMinutesSeconds()
        {
            // 3661 seconds is 1 hour, 1 minute and 1 second.
            Assert.Equal("01:01:01", TransferUtils.getDisplayTime(3661));
        }

        [Fact]
        public void ContentTypeFollowsTheExtension()
        {
            Assert.Equal("text/plain", TransferUtils.getContentType("memo.txt"));
            // The uppercase extension still maps to the lowercase type.
            Assert.Equal("image/png", TransferUtils.getContentType("photo.PNG"));
        }

        [Fact]
        public void LocalRenameKeepsAnExtensionTheShownNameHides()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "a.txt"), "");
                // Given the shown names "b" and "a" without an extension, the rename keeps .txt,
                // so a.txt becomes b.txt; the next line renames with full names to c.txt.
                new FileInfo(Path.Combine(folder, "a.txt")).Rename("b", "a");
                new FileInfo(Path.Combine(folder, "b.txt")).Rename("c.txt", "b.txt");
                Assert.Equal(new[] { "c.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
