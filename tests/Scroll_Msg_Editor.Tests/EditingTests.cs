/*
 * Checks two things about the message model. First, a change anywhere under a MessageFile sets its
 * UnSaved flag, from the message list down to a segment's scroll settings. Second, switching
 * scroll or flash off and on again returns the same option object with its values intact, while
 * ScrollFlashOptions tracks whichever option is switched on.
 */
using System;
using Scroll_Msg_Editor.Message_Structures;
using Xunit;

namespace Scroll_Msg_Editor.Tests
{
    public class EditingTests
    {
        private static void AssertMarksUnsaved(MessageFile file, Action edit)
        {
            // Clearing the flag first means each check proves that its own edit set the flag, not
            // an earlier one.
            file.UnSaved = false;
            edit();
            Assert.True(file.UnSaved);
        }

        [Fact]
        public void EveryEditLeavesTheFileUnsaved()
        {
            var file = new MessageFile();
            Assert.False(file.UnSaved);
            var message = new Message { Name = "Shop" };
            var segment = new SubMessage { MessageString = "Open" };

            AssertMarksUnsaved(file, () => file.Messages.Add(message));
            AssertMarksUnsaved(file, () => message.SubMessages.Add(segment));
            AssertMarksUnsaved(file, () => segment.MessageString = "Closed");
            AssertMarksUnsaved(file, () => segment.IsScrollEnabled = true);
            AssertMarksUnsaved(file, () => segment.Scroll.Period = 250);
        }

        [Fact]
        public void OptionsTurnedOnAgainComeBackWithTheirValues()
        {
            var segment = new SubMessage();
            segment.IsScrollEnabled = true;
            ScrollOption scroll = segment.Scroll;
            scroll.Period = 250;
            Assert.Same(scroll, segment.ScrollFlashOptions);
            segment.IsFlashEnabled = true;
            FlashOption flash = segment.Flash;
            flash.ONTime = 100;
            Assert.Same(flash, segment.ScrollFlashOptions);

            // Turning scroll off empties Scroll, but ScrollFlashOptions falls back to the flash
            // option that is still on; once both are off it is null.
            segment.IsScrollEnabled = false;
            Assert.Null(segment.Scroll);
            Assert.Same(flash, segment.ScrollFlashOptions);
            segment.IsFlashEnabled = false;
            Assert.Null(segment.Flash);
            Assert.Null(segment.ScrollFlashOptions);

            // Assert.Same shows that switching back on returns the kept instance, so the 250 ms
            // period and the 100 ON time survive the off and on cycle.
            segment.IsScrollEnabled = true;
            Assert.Same(scroll, segment.Scroll);
            Assert.Equal(250, segment.Scroll.Period);
            Assert.Same(scroll, segment.ScrollFlashOptions);
            segment.IsFlashEnabled = true;
            Assert.Same(flash, segment.Flash);
            Assert.Equal(100, segment.Flash.ONTime);
            Assert.Same(flash, segment.ScrollFlashOptions);
        }
    }
}
