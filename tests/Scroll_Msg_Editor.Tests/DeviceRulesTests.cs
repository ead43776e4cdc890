/*
 * Checks device rules that need no port. It covers how MatrixSettings reads its 30 settings bytes,
 * the defaults MatrixSettings and G4Settings offer, and how StateInfo splits a progress text into
 * a type and a description.
 */
using System.Linq;
using Scroll_Msg_Editor.Main_View;
using Xunit;

namespace Scroll_Msg_Editor.Tests
{
    public class DeviceRulesTests
    {
        [Fact]
        public void MatrixSettingsBytesFollowTheirRules()
        {
            var bytes = new byte[30];
            bytes[0x00] = 7;
            bytes[0x05] = 1;
            bytes[0x06] = 9;
            bytes[0x1D] = 0x04;

            var settings = new MatrixSettings(bytes);

            // Brightness bytes of 1 and 9 both read back as 10, so any stored value under 10 is
            // shown as the minimum of 10.
            Assert.Equal(10, settings.DayBrightness);
            Assert.Equal(10, settings.NightBrightness);
            Assert.Equal("Open Downward", settings.Orientation.Name);
            Assert.Equal("UART Over CAN", settings.Protocol.Name);
            // 0xFB is 0x04 with every bit inverted, and the protocol flips to CAN. Setting byte 6
            // to 0 shows that a night brightness of zero still reads as 10.
            bytes[0x1D] = 0xFB;
            bytes[0x06] = 0;
            Assert.Equal("CAN", new MatrixSettings(bytes).Protocol.Name);
            Assert.Equal(10, new MatrixSettings(bytes).NightBrightness);
        }

        [Fact]
        public void DefaultSettingsOfferEveryOptionAndTheMinimumBrightness()
        {
            Assert.Equal(new[] { G4Settings.InvertEnum.Normal, G4Settings.InvertEnum.Invert }, new G4Settings().Orientations);
            var matrix = new MatrixSettings();
            Assert.Equal(new[] { "Open Downward", "Open Upward" }, matrix.Orientations.Select(x => x.Name));
            Assert.Equal(new[] { "CAN", "UART Over CAN" }, matrix.Protocols.Select(x => x.Name));
            Assert.Equal(10, matrix.DayBrightness);
            Assert.Equal(10, matrix.NightBrightness);
        }

        [Fact]
        public void ProgressTextsAreSplitIntoTypeAndText()
        {
            Assert.Equal((StateInfo.StateTypeEnum.Information, "Complete"), Split("*I*Complete"));
            Assert.Equal((StateInfo.StateTypeEnum.Comms, "Sending"), Split("*C*Sending"));
            Assert.Equal((StateInfo.StateTypeEnum.Error, "Device Unresponsive"), Split("*E*Device Unresponsive"));
            // An unknown type letter gives None and drops the prefix. A prefix with nothing after
            // it is not split, so the whole string stays the description.
            Assert.Equal((StateInfo.StateTypeEnum.None, "Odd"), Split("*X*Odd"));
            Assert.Equal((StateInfo.StateTypeEnum.None, "*I*"), Split("*I*"));
        }

        private static (StateInfo.StateTypeEnum, string) Split(string text)
        {
            var info = new StateInfo(text);
            return (info.Type, info.Description);
        }
    }
}
