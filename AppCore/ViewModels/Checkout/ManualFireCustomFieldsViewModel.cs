/*
 * Second check-in step: lists the restaurant's check-in fields for the chosen handoff mode, checks
 * the required ones, and sends the check-in for the order. Init must run before LoadAsync, because
 * loading needs the order id and the mode. After a successful check-in it shows a message, then
 * navigates back to the screen named by origin or simply closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.ViewModels.Adapters;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// Check-in, second step: the chosen mode's fields (such as the car), then the check-in itself.
    /// </summary>
    public class ManualFireCustomFieldsViewModel : ViewModelBase
    {
        /// <summary>
        /// Returned by ContinueAsync when no field failed; otherwise it returns the index of the
        /// failing field.
        /// </summary>
        public const int NoFailingField = -1;
        private string _orderId;
        private string _origin;
        private HandoffChoice _mode;
        private IList<BindableOptionCustomField> _customFields = new List<BindableOptionCustomField>();

        public ManualFireCustomFieldsViewModel() => ContinueCommand = CreateCommand(ContinueAsync);

        public HandoffChoice Mode
        {
            get { return _mode; }
            private set { SetProperty(ref _mode, value); }
        }
        public IList<BindableOptionCustomField> CustomFields
        {
            get { return _customFields; }
            private set { SetProperty(ref _customFields, value); }
        }
        public IMvxCommand ContinueCommand { get; }

        public void Init(string orderId, DeliveryMode mode, string origin = null)
        {
            _orderId = orderId;
            _origin = origin;
            // The label comes from the text key "DeliveryMode_" followed by the mode's name.
            Mode = new HandoffChoice(mode, GetText("DeliveryMode_" + mode));
        }

        protected override async Task<bool> LoadAsync()
        {
            // The order supplies the restaurant id. The restaurant's check-in fields are kept when
            // they list no modes or include the chosen one.
            var order = await ApiClient.GetOrderAsync(_orderId);
            var restaurant = await ApiClient.GetRestaurantAsync(order.RestaurantId);
            CustomFields = (restaurant.CheckInFields ?? new List<CustomField>())
                .Where(f => f.Modes == null || f.Modes.Count == 0 || f.Modes.Contains(Mode.Mode))
                .Select(f => new BindableOptionCustomField { Id = f.Id, Label = f.Label, MaxLength = f.MaxLength, Required = f.Required })
                .ToList();
            return true;
        }

        private async Task<int> ContinueAsync()
        {
            for (var i = 0; i < CustomFields.Count; i++)
            {
                // Example: if the second field is required and blank, a message names it and 1 is
                // returned, and the check-in is not sent.
                if (CustomFields[i].Required && string.IsNullOrWhiteSpace(CustomFields[i].Value))
                {
                    ShowMessage(GetText("BasketCustomFields_Required", CustomFields[i].Label));
                    return i;
                }
            }

            var request = new CheckInRequest
            {
                DeliveryMode = Mode.Mode,
                Fields = CustomFields.Where(f => !string.IsNullOrWhiteSpace(f.Value))
                    .Select(f => new CustomFieldValue { FieldId = f.Id, Label = f.Label, Value = f.Value.Trim() })
                    .ToList()
            };

            var order = await ApiClient.CheckInAsync(_orderId, request);
            // The stored last order is replaced only if it is the order just checked in.
            if (StateManager?.LastOrder?.Id == order.Id)
            {
                StateManager.LastOrder = order;
            }

            ShowMessage(GetText("ManualFire_CheckedIn"));
            NavigateBackAfterCheckIn();
            return NoFailingField;
        }

        private void NavigateBackAfterCheckIn()
        {
            // If origin names no known view model type, this screen simply closes.
            var origin = ViewModelTypeNamed(_origin);
            if (origin != null)
            {
                NavigateBackTo(origin);
            }
            else
            {
                CloseSelf();
            }
        }
    }
}
