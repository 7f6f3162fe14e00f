/*
 * Shows one offer and applies it to the current basket. LoadAsync finds the offer by reference in
 * the user's full offer list. The apply command chains server calls, each of which returns the
 * updated basket. These calls remove a different reward already applied, remove any coupon and
 * apply this offer, then store the result and close the screen.
 */
using System.Linq;
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// One offer; applying it to the basket replaces an applied reward (the view asks first).
    /// </summary>
    public class OfferDetailsViewModel : ViewModelBase
    {
        private string _reference;
        private LoyaltyReward _offer;

        public OfferDetailsViewModel() => ApplyOfferCommand = CreateCommand(ApplyAsync);

        public LoyaltyReward Offer
        {
            get { return _offer; }
            private set { SetProperty(ref _offer, value); }
        }
        /// <summary>
        /// Only the first applied reward is considered.
        /// </summary>
        public AppliedReward CurrentlyAppliedReward => StateManager?.CurrentBasket?.AppliedRewards?.FirstOrDefault();
        public bool IsCouponApplied => StateManager?.CurrentBasket?.Coupon != null;
        public IMvxCommand ApplyOfferCommand { get; }

        public void Init(string reference) => _reference = reference;

        protected override async Task<bool> LoadAsync()
        {
            var offers = await ApiClient.GetOffersAsync();
            Offer = offers.FirstOrDefault(o => o.Reference == _reference);
            // Returns false when no offer has the reference, which reports a failed load.
            return Offer != null;
        }

        private async Task<int> ApplyAsync()
        {
            var basket = StateManager?.CurrentBasket;
            if (basket == null)
            {
                return Fail("OfferDetails_NoBasket", CommandFailed);
            }

            var applied = CurrentlyAppliedReward;
            // For example, with reward A applied, offer B chosen and a coupon present, the calls
            // are: remove A, remove the coupon, apply B.
            if (applied != null && applied.Reference != Offer.Reference)
            {
                basket = await ApiClient.RemoveRewardAsync(basket.Id, applied.Reference);
            }

            // A coupon is removed in every case, even when this offer is already applied.
            if (basket.Coupon != null)
            {
                basket = await ApiClient.RemoveCouponAsync(basket.Id);
            }

            // When this offer is already applied, it is not applied a second time.
            if (applied == null || applied.Reference != Offer.Reference)
            {
                basket = await ApiClient.ApplyRewardAsync(basket.Id, Offer.Reference);
            }

            // The basket goes into the shared state only after every call has succeeded. If a call
            // throws partway, the earlier server changes remain but the stored basket does not
            // change.
            StateManager.CurrentBasket = basket;
            RaisePropertiesChanged(nameof(CurrentlyAppliedReward), nameof(IsCouponApplied));
            CloseSelf();
            return CommandSucceeded;
        }
    }
}
