using System;
using Scroll_Msg_Editor.Message_Structures;

namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// Event args wrapping a <see cref="MessageFile"/>.
    /// </summary>
    internal class MessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The message file instance.
        /// </summary>
        public MessageFile File { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="File">The message file payload.</param>
        public MessageReceivedEventArgs(MessageFile File) => this.File = File;
    }
}
