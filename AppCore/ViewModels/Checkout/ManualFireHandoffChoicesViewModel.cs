/*
 * First check-in step: offers the handoff modes that the order's restaurant supports, leaving out
 * the delivery ones. Picking a mode opens the check-in fields screen and passes on the order id
 * and origin.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// Check-in, first step: how the customer wants to receive the order.
    /// </summary>
    public class ManualFireHandoffChoicesViewModel : ViewModelBase
    {
        private string _orderId;
        private string _origin;
        private IList<HandoffChoice> _choices = new List<HandoffChoice>();

        public ManualFireHandoffChoicesViewModel()
        {
            SelectHandoffCommand = CreateSyncCommand<HandoffChoice>(Select);
        }

        public IList<HandoffChoice> Choices
        {
            get { return _choices; }
            private set
            {
                // HandoffChoices is another name for Choices, so it is notified too.
                if (SetProperty(ref _choices, value))
                {
                    RaisePropertyChanged(nameof(HandoffChoices));
                }
            }
        }

        public IList<HandoffChoice> HandoffChoices => Choices;
        public IMvxCommand SelectHandoffCommand { get; }

        public void Init(string orderId, string origin = null)
        {
            _orderId = orderId;
            _origin = origin;
        }

        protected override async Task<bool> LoadAsync()
        {
            var order = await ApiClient.GetOrderAsync(_orderId);
            var restaurant = await ApiClient.GetRestaurantAsync(order.RestaurantId);
            // Delivery and Dispatch are dropped. If nothing is left, the order's own mode is
            // offered alone, so the list is never empty.
            var modes = restaurant.SupportedDeliveryModes
                .Where(m => m != DeliveryMode.Delivery && m != DeliveryMode.Dispatch)
                .ToList();
            if (!modes.Any())
            {
                modes.Add(order.DeliveryMode);
            }

            Choices = modes.Select(m =>
            {
                var choice = new HandoffChoice(m, GetText("DeliveryMode_" + m));
                // Each choice also carries a command bound to itself, for views that bind per item
                // instead of to SelectHandoffCommand.
                choice.SelectCommand = new MvxCommand(() => Select(choice));
                return choice;
            }).ToList();
            return true;
        }

        private void Select(HandoffChoice choice)
        {
            if (choice != null)
            {
                ShowViewModel<ManualFireCustomFieldsViewModel>(new { orderId = _orderId, mode = choice.Mode, origin = _origin });
            }
        }
    }
}
