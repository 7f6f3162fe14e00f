/*
 * Lists the restaurant's custom order fields for the basket, prefilled with values already on it,
 * and saves them before checkout moves on. Continue checks required fields in list order and
 * returns the index of the first blank one as the command result. Otherwise it sends each
 * non-blank value, stores the last returned basket and continues from the custom-fields step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppCore.ViewModels.Adapters;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The restaurant's own order fields (for the basket's handoff mode).
    /// </summary>
    public class BasketCustomFieldsViewModel : CheckoutViewModelBase
    {
        /// <summary>
        /// Same value as CommandFailed. The focus setter gets it when no field failed.
        /// </summary>
        public const int NoFailingField = -1;
        private IList<BindableOptionCustomField> _customFields = new List<BindableOptionCustomField>();

        public BasketCustomFieldsViewModel() => ContinueCommand = CreateCommand(ContinueAsync);

        public IList<BindableOptionCustomField> CustomFields
        {
            get { return _customFields; }
            private set { SetProperty(ref _customFields, value); }
        }
        public IMvxCommand ContinueCommand { get; }

        protected override Task<bool> LoadAsync()
        {
            var basket = CurrentBasket;
            if (basket == null)
            {
                return Task.FromResult(false);
            }

            // The value comes from the basket's entry with the same field id, or is null when
            // there is none yet.
            CustomFields = CustomFieldsFor(basket).Select(f => new BindableOptionCustomField
            {
                Id = f.Id,
                Label = f.Label,
                MaxLength = f.MaxLength,
                Required = f.Required,
                Value = basket.CustomFields?.FirstOrDefault(v => v.FieldId == f.Id)?.Value
            }).ToList();
            return Task.FromResult(true);
        }

        private async Task<int> ContinueAsync()
        {
            for (var i = 0; i < CustomFields.Count; i++)
            {
                if (CustomFields[i].Required && string.IsNullOrWhiteSpace(CustomFields[i].Value))
                {
                    ShowMessage(GetText("BasketCustomFields_Required", CustomFields[i].Label));
                    return i;
                }
            }

            var basket = CurrentBasket;
            foreach (var field in CustomFields.Where(f => !string.IsNullOrWhiteSpace(f.Value)))
            {
                // Each call returns the updated basket and the next call uses its id, so only the
                // last result is stored.
                basket = await ApiClient.SetCustomFieldAsync(basket.Id, field.Id, field.Value.Trim());
            }

            StateManager.CurrentBasket = basket;
            await ContinueCheckoutAsync(CheckoutStep.CustomFields);
            return NoFailingField;
        }
    }
}
