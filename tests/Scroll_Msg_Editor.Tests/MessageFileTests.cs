/*
 * Saves the two-message sample to a temporary .mdc file and reads it back, checking every field of
 * both messages. It then checks that corrupt bytes, an unsupported version and an empty file are
 * each refused.
 */
using System;
using System.IO;
using Scroll_Msg_Editor.Message_Structures;
using Xunit;

namespace Scroll_Msg_Editor.Tests
{
    public class MessageFileTests
    {
        [Fact]
        public void SaveThenOpenGivesEveryFieldBack()
        {
            MessageFile file = Samples.TwoMessages();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mdc");
            try
            {
                MessageFileWriterReader.WriteMessageFile(path, file);
                // Pins one fixed byte of the written layout, so a change to the file format fails
                // here before the read-back.
                Assert.Equal(0x7F, File.ReadAllBytes(path)[12]);
                MessageFile read = MessageFileWriterReader.ReadMessageFile(path);

                Assert.Equal(path, read.FileName);
                Assert.Equal(new[] { "Shop ■", "Closed" }, new[] { read.Messages[0].Name, read.Messages[1].Name });
                // A message saved with no segments comes back with an empty list rather than a
                // missing one.
                Assert.Empty(read.Messages[1].SubMessages);
                SubMessage back = Assert.Single(read.Messages[0].SubMessages);
                Assert.Equal("Open ■ 9-5 " + new string('x', 200), back.MessageString);
                Assert.Equal(SubMessage.FontEnum.FiveDot, back.Font);
                Assert.Equal(SubMessage.HorizontalAlignmentEnum.RightEdge, back.HorizontalAlignment);
                Assert.Equal(SubMessage.VerticalAlignmentEnum.Bottom, back.VerticalAlignment);
                Assert.Equal(300, back.DisplayTime);
                Assert.Equal(ScrollOption.DirectionEnum.Left, back.Scroll.Direction);
                Assert.Equal(500, back.Scroll.Period);
                Assert.True(back.Scroll.Loop);
                Assert.Equal(4, back.Scroll.HorizontalScrollSpace);
                Assert.Equal(2, back.Scroll.VerticalScrollSpace);
                Assert.Equal(700, back.Flash.ONTime);
                Assert.Equal(260, back.Flash.OFFTime);
            }
            finally
            {
                // The finally block removes the file even when an assertion fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void BrokenFilesAreRefused()
        {
            byte[] bytes = Samples.TwoMessages().ToBytes();
            // Flipping one bit makes the in-memory parser return null rather than throw, unlike
            // ReadMessageFile below.
            bytes[10] ^= 0x01;
            Assert.Null(MessageFileWriterReader.GetMessageFile1(bytes));

            string path = Path.GetTempFileName();
            try
            {
                // These bytes still carry the flipped bit, yet the error reported is the version
                // one, so the version problem surfaces before the corruption does.
                bytes[0] = 2;
                File.WriteAllBytes(path, bytes);
                Assert.Equal("Version Not Supported", Assert.Throws<Exception>(() => MessageFileWriterReader.ReadMessageFile(path)).Message);
                File.WriteAllBytes(path, new byte[0]);
                // Assert.Throws needs the exact Exception type, so a derived exception thrown here
                // would fail the test.
                Assert.Equal("No data in file", Assert.Throws<Exception>(() => MessageFileWriterReader.ReadMessageFile(path)).Message);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
