using MvvmCross.Plugins.Messenger;

namespace AppCore.Messaging.Messages
{
    /// <summary>
    /// A property of the shared app state (IStateManager) changed: CurrentUser, CurrentBasket, ...
    /// </summary>
    public class StateChangedMessage : MvxMessage
    {
        public StateChangedMessage(object sender, string propertyName) : base(sender) => PropertyName = propertyName;
        public string PropertyName { get; }
    }
}
