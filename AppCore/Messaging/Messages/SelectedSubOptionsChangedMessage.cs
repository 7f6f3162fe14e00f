using AppCore.ViewModels.Adapters;
using MvvmCross.Plugins.Messenger;

namespace AppCore.Messaging.Messages
{
    /// <summary>
    /// The choices under a product option changed (after editing its sub-options).
    /// </summary>
    public class SelectedSubOptionsChangedMessage : MvxMessage
    {
        public SelectedSubOptionsChangedMessage(object sender, IMenuOption option) : base(sender) => Option = option;
        public IMenuOption Option { get; }
    }
}
