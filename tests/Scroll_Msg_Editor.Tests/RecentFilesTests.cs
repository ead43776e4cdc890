using System.IO;
using mru;
using Xunit;

namespace Scroll_Msg_Editor.Tests
{
    public class RecentFilesTests
    {
        [Fact]
        public void KeepsFiveNewestFirstAndReadsThemBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "mru-" + Path.GetRandomFileName());
            string path = Path.Combine(folder, "MRU.xml");
            try
            {
                var recent = new MRU(path, 5);
                recent.addPath(@"C:\Signs\Bob's.mdc");
                for (int i = 1; i <= 5; i++)
                    recent.addPath(@"C:\Signs\" + i + ".mdc");
                Assert.Equal(new[] { @"C:\Signs\5.mdc", @"C:\Signs\4.mdc", @"C:\Signs\3.mdc", @"C:\Signs\2.mdc", @"C:\Signs\1.mdc" }, recent.Paths);

                recent.addPath(@"C:\Signs\3.mdc");
                recent.addPath(@"C:\Signs\Bob's.mdc");
                recent.addPath(@"C:\Signs\5.mdc");
                recent.addPath(@"C:\Signs\Bob's.mdc");
                Assert.Equal(new[] { @"C:\Signs\Bob's.mdc", @"C:\Signs\5.mdc", @"C:\Signs\3.mdc", @"C:\Signs\4.mdc", @"C:\Signs\2.mdc" }, recent.Paths);

                string[] handed = null;
                new MRU(path, 5).PathsListChanged += (sender, e) => handed = e.Paths;
                Assert.Equal(recent.Paths, handed);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
