/*
 * Turns a message into bytes and checks that the code view explains them: a comment line for each
 * field of each segment, a header packet that gives the total length, and one data packet per 200
 * bytes.
 */
using Scroll_Msg_Editor.Message_Code;
using Scroll_Msg_Editor.Message_Structures;
using Xunit;

namespace Scroll_Msg_Editor.Tests
{
    public class MessageCodeTests
    {
        [Fact]
        public void CodeNamesEveryFieldAndSendsADataPacketPer200Bytes()
        {
            Message message = Samples.TwoMessages().Messages[0];
            // The second segment has neither option, so its fields follow straight on.
            message.SubMessages.Add(new SubMessage { MessageString = "Bye", DisplayTime = 45 });
            byte[] bytes = message.ToBytes();

            string code = new MessageCodeViewModel(bytes).MessageCode;

            // The newline after the length pins the whole number, so a longer length that starts
            // with the same digits would not match.
            string[] expected =
            {
                "//Name = Shop ■", "//Text = Open ■ 9-5 " + new string('x', 200), "//Scroll Enabled",
                "//Direction = 3", "//Period = 500ms", "//Horizontal Space = 4", "//Vertical Space = 2",
                "//ON Time = 700ms", "//OFF Time = 260ms", "//Display Time = 300ms",
                "//Text = Bye", "//Scroll Disabled", "//Flash Disabled", "//Display Time = 45ms",
                "//***** Header Packet *****", "//Length = " + bytes.Length + "\n", "//***** Data Packet 2 *****",
            };
            foreach (string text in expected)
                Assert.Contains(text, code);
            // A length from 201 to 400 bytes means exactly two data packets, so a third must be
            // absent.
            Assert.True(bytes.Length > 200 && bytes.Length <= 400);
            Assert.DoesNotContain("//***** Data Packet 3 *****", code);
        }
    }
}
