/*
 * Checks that the About view model lists only the three newest version-history entries, newest
 * first. It also checks that the newest entry's first detail appears as a bulleted line, that the
 * third newest entry's user appears in parentheses, and that the version string ends with
 * 1.21.0.0.
 */
using CANIO_Setup.GUI.About;
using Xunit;

namespace Scroll_Msg_Editor.Tests
{
    public class AboutTests
    {
        [Fact]
        public void AboutListsTheThreeNewestVersionsNewestFirst()
        {
            var about = new AboutViewModel();
            AssemblyVersionInformation[] history = AssemblyVersionHistory.VersionHistory;

            string information = about.Information;

            int newest = information.IndexOf("1V21\t");
            int second = information.IndexOf("1V20\t");
            int third = information.IndexOf("1V19\t");
            Assert.True(newest == 0 && second > newest && third > second, information);
            Assert.DoesNotContain("1V18\t", information);
            Assert.Contains("\n \t o " + history[history.Length - 1].Details[0], information);
            Assert.Contains("(" + history[history.Length - 3].User + ")", information);
            Assert.EndsWith("Version: 1.21.0.0", about.Version);
            Assert.Equal("", about.AvailableFirmwares);
        }
    }
}
