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

        public bool IsBlocking { get; }
        public bool IsStarted { get; }
    }
}
