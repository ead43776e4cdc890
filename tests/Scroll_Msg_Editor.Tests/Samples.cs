using Scroll_Msg_Editor.Message_Structures;

namespace Scroll_Msg_Editor.Tests
{
    static class Samples
    {
        /// <summary>
        /// Two messages; the first has one segment with scroll and flash set and a text long
        /// enough that the message takes two 200-byte frames.
        /// </summary>
        public static MessageFile TwoMessages()
        {
            var file = new MessageFile();
            var first = new Message { Name = "Shop ■" };
            var segment = new SubMessage
            {
                MessageString = "Open ■ 9-5 " + new string('x', 200),
                Font = SubMessage.FontEnum.FiveDot,
                HorizontalAlignment = SubMessage.HorizontalAlignmentEnum.RightEdge,
                VerticalAlignment = SubMessage.VerticalAlignmentEnum.Bottom,
                DisplayTime = 300,
            };
            segment.IsScrollEnabled = true;
            segment.Scroll.Direction = ScrollOption.DirectionEnum.Left;
            segment.Scroll.Period = 500;
            segment.Scroll.Loop = true;
            segment.Scroll.HorizontalScrollSpace = 4;
            segment.Scroll.VerticalScrollSpace = 2;
            segment.IsFlashEnabled = true;
            segment.Flash.ONTime = 700;
            segment.Flash.OFFTime = 260;
            first.SubMessages.Add(segment);
            file.Messages.Add(first);
            file.Messages.Add(new Message { Name = "Closed" });
            return file;
        }

        /// <summary>
        /// The two messages and six more of 240 characters: about 2 KB, eleven data frames,
        /// so that a read takes well over a second.
        /// </summary>
        public static MessageFile EightMessages()
        {
            MessageFile file = TwoMessages();
            for (int i = 0; i < 6; ++i)
            {
                var message = new Message { Name = "Long " + i };
                message.SubMessages.Add(new SubMessage { MessageString = new string('x', 240) });
                file.Messages.Add(message);
            }
            return file;
        }
    }
}
