using MvvmCross.Plugins.Messenger;

namespace AppCore.Messaging.Messages
{
    /// <summary>
    /// A modal view (a modal screen or the blocking loading indicator) started or ended.
    /// </summary>
    public class ModalViewChangedMessage : MvxMessage
    {
        public ModalViewChangedMessage(object sender, bool isBlocking, bool isStarted) : base(sender)
        {
            IsBlocking = isBlocking;
            IsStarted = isStarted;
        }

        /// <summary>
        /// True for the loading indicator, which blocks every input.
        /// </summary>
        public bool IsBlocking { get; }

        /// <summary>
        /// True when the modal view appeared, false when it went away.
        /// </summary>
        public bool IsStarted { get; }
    }
}
