using System.Windows.Input;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// A handoff mode offered for check-in or order setup, with its label.
    /// </summary>
    public class HandoffChoice
    {
        public HandoffChoice(DeliveryMode mode, string label)
        {
            Mode = mode;
            Label = label;
        }

        public DeliveryMode Mode { get; }
        public string Label { get; }
        public ICommand SelectCommand { get; set; }
        public override string ToString() => Label;
    }
}
