/*
 * Checks the recent-files list. It holds at most five paths, newest first, and a re-added path
 * moves to the front without being duplicated. The list is stored in an XML file that a new
 * instance reads back; a missing folder is created, and a bare file name is accepted.
 */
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
                // The sixth add pushes this first path out, because the list keeps five.
                recent.addPath(@"C:\Signs\Bob's.mdc");
                for (int i = 1; i <= 5; i++)
                    recent.addPath(@"C:\Signs\" + i + ".mdc");
                Assert.Equal(new[] { @"C:\Signs\5.mdc", @"C:\Signs\4.mdc", @"C:\Signs\3.mdc", @"C:\Signs\2.mdc", @"C:\Signs\1.mdc" }, recent.Paths);

                // Starting from 5,4,3,2,1, adding 3 gives 3,5,4,2,1. Adding Bob's gives
                // Bob's,3,5,4,2 and drops 1. Adding 5 gives 5,Bob's,3,4,2, and adding Bob's again
                // gives the expected order.
                recent.addPath(@"C:\Signs\3.mdc");
                recent.addPath(@"C:\Signs\Bob's.mdc");
                recent.addPath(@"C:\Signs\5.mdc");
                recent.addPath(@"C:\Signs\Bob's.mdc");
                Assert.Equal(new[] { @"C:\Signs\Bob's.mdc", @"C:\Signs\5.mdc", @"C:\Signs\3.mdc", @"C:\Signs\4.mdc", @"C:\Signs\2.mdc" }, recent.Paths);

                string[] handed = null;
                // No path is added here, so the handler must receive the list loaded from disk
                // when it is attached.
                new MRU(path, 5).PathsListChanged += (sender, e) => handed = e.Paths;
                Assert.Equal(recent.Paths, handed);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ListFilesWithAnotherTableNoRowsOrNoFolderAreRead()
        {
            string folder = Path.Combine(Path.GetTempPath(), "mru-" + Path.GetRandomFileName());
            string path = Path.Combine(folder, "MRU.xml");
            string bare = "MRU-" + Path.GetRandomFileName() + ".xml";
            try
            {
                Directory.CreateDirectory(folder);
                // Entries outside the MRU table, such as the window position, are ignored.
                File.WriteAllText(path, @"<MRU.xml><MRU><MRUPATH>C:\Signs\1.mdc</MRUPATH></MRU><WINDOW><TOP>10</TOP></WINDOW></MRU.xml>");
                var recent = new MRU(path, 5);
                Assert.Equal(new[] { @"C:\Signs\1.mdc" }, recent.Paths);

                recent.deletePath(@"C:\Signs\1.mdc");
                Assert.Empty(new MRU(path, 5).Paths);

                new MRU(bare, 5).addPath(@"C:\Signs\2.mdc");
                Assert.Equal(new[] { @"C:\Signs\2.mdc" }, new MRU(bare, 5).Paths);
            }
            finally
            {
                Directory.Delete(folder, true);
                File.Delete(bare);
            }
        }
    }
}
