/*
 * Decides which checkout screen comes next and gives every step shared views of the state
 * manager's basket and restaurant. A step calls ContinueCheckoutAsync with the step it just
 * finished. The checks run in CheckoutStep order, and only steps after the finished one are
 * considered. The first step that still applies is shown, and the remaining checks wait for that
 * screen to call back.
 */
using System.Linq;
using System.Threading.Tasks;
using AppCore.ViewModels.Adapters.Checkout;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.User;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// A view model of a checkout step: moves on to the next step that applies.
    /// </summary>
    public abstract class CheckoutViewModelBase : ViewModelBase
    {
        /// <summary>
        /// These read through to the state manager instead of storing values, so they raise no
        /// change events of their own; RaiseBasketChanged does that.
        /// </summary>
        public Basket CurrentBasket => StateManager?.CurrentBasket;
        public Restaurant Restaurant => StateManager?.CurrentRestaurant;
        public bool IsManualFire => CurrentBasket?.TimeMode == TimeMode.ManualFire;
        public bool IsDispatch => CurrentBasket?.DeliveryMode == DeliveryMode.Dispatch;
        public bool HasDiscount => (CurrentBasket?.Discount ?? 0m) != 0m;
        public bool HasDeliveryFee => (CurrentBasket?.CustomerHandoffCharge ?? 0m) != 0m;

        protected async Task ContinueCheckoutAsync(CheckoutStep completed)
        {
            var basket = CurrentBasket;
            if (basket == null)
            {
                return;
            }

            // Enum order drives the chain. For example, finishing Phone skips the upsell, sign-in
            // and phone checks, and tests only custom fields before the place-order screen.
            if (completed < CheckoutStep.Upsell)
            {
                var upsells = await ApiClient.GetUpsellsAsync(basket.Id);
                if (upsells != null && upsells.Count > 0)
                {
                    ShowViewModel<UpsellViewModel>();
                    return;
                }
            }

            if (completed < CheckoutStep.SignIn && !IsUserLoggedIn && StateManager?.Guest == null)
            {
                ShowViewModel<LoginViewModel>(new { isCheckout = true });
                return;
            }

            // The signed-in user's number is used first; a null one falls back to the guest's
            // number.
            if (completed < CheckoutStep.Phone && string.IsNullOrWhiteSpace(CurrentUser?.PhoneNumber ?? StateManager?.Guest?.PhoneNumber))
            {
                ShowViewModel<CollectPhoneNumberViewModel>();
                return;
            }

            if (completed < CheckoutStep.CustomFields && CustomFieldsFor(basket).Any())
            {
                ShowViewModel<BasketCustomFieldsViewModel>();
                return;
            }

            ShowViewModel<PlaceOrderViewModel>();
        }

        protected System.Collections.Generic.IEnumerable<CustomField> CustomFieldsFor(Basket basket)
        {
            var fields = Restaurant?.CustomFields ?? new System.Collections.Generic.List<CustomField>();
            // A field with no modes listed applies to every delivery mode.
            return fields.Where(f => f.Modes == null || f.Modes.Count == 0 || f.Modes.Contains(basket.DeliveryMode));
        }

        protected void ShowPaymentOption(IPaymentOption option)
        {
            if (option != null)
            {
                // Options not tied to a saved billing account pass 0 as the account id.
                ShowViewModel(option.ViewModelType, new { billingAccountId = (option as PayWithBillingAccountOption)?.Account.Id ?? 0L });
            }
        }

        protected void RaiseBasketChanged()
        {
            RaisePropertiesChanged(nameof(CurrentBasket), nameof(Restaurant), nameof(IsManualFire), nameof(IsDispatch), nameof(HasDiscount), nameof(HasDeliveryFee));
        }
    }
}
