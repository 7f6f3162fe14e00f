/*
 * Shows the signed-in user's loyalty rewards for the current basket and lets each one be applied
 * or removed. Each change replaces the basket and reloads the list from the server. The set
 * applied at load is remembered so Cancel can undo every toggle made since then. Apply just closes
 * the screen and leaves the changes on the basket.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The signed-in user's rewards for this basket; applying or removing one changes the totals.
    /// </summary>
    public class LoyaltyRewardsViewModel : CheckoutViewModelBase
    {
        private IList<LoyaltyReward> _rewards = new List<LoyaltyReward>();
        /// <summary>
        /// References of the rewards applied when the screen loaded; null until LoadAsync succeeds.
        /// </summary>
        private IList<string> _appliedAtStart;

        public LoyaltyRewardsViewModel()
        {
            ToggleRewardCommand = CreateCommand<LoyaltyReward>(ToggleRewardAsync);
            CancelCommand = CreateCommand(CancelAsync);
            ApplyRewardsCommand = CreateSyncCommand(CloseSelf);
            LinkLoyaltyAccountCommand = CreateSyncCommand(() => ShowViewModel<LinkLoyaltyWebViewModel>());
        }

        public IList<LoyaltyReward> Rewards
        {
            get { return _rewards; }
            private set { SetProperty(ref _rewards, value); }
        }

        public bool CanLinkLoyaltyAccount => !string.IsNullOrEmpty(Configuration?.ExternalLoyaltySiteUrl);
        public IMvxCommand ToggleRewardCommand { get; }
        public IMvxCommand CancelCommand { get; }
        public IMvxCommand ApplyRewardsCommand { get; }
        public string LoyaltyBalance => CurrentUser == null ? null : GetText("LoyaltyRewards_Balance", CurrentUser.LoyaltyPoints);
        public IMvxCommand LinkLoyaltyAccountCommand { get; }

        protected override async Task<bool> LoadAsync()
        {
            if (CurrentBasket == null || !IsUserLoggedIn)
            {
                return false;
            }

            Rewards = await ApiClient.GetBasketRewardsAsync(CurrentBasket.Id);
            _appliedAtStart = Rewards.Where(r => r.Applied).Select(r => r.Reference).ToList();
            return true;
        }

        private async Task<int> CancelAsync()
        {
            // Rewards whose applied state differs from the start are toggled back. ToList takes a
            // snapshot first because each toggle replaces Rewards.
            foreach (var reward in Rewards.Where(r => _appliedAtStart != null && r.Applied != _appliedAtStart.Contains(r.Reference)).ToList())
            {
                await ToggleRewardAsync(reward);
            }

            CloseSelf();
            return CommandSucceeded;
        }

        private async Task<int> ToggleRewardAsync(LoyaltyReward reward)
        {
            if (reward == null)
            {
                return CommandSucceeded;
            }

            // The reward's current state picks the call: an applied reward is removed, any other
            // is applied.
            var basket = reward.Applied
                ? await ApiClient.RemoveRewardAsync(CurrentBasket.Id, reward.Reference)
                : await ApiClient.ApplyRewardAsync(CurrentBasket.Id, reward.Reference);
            StateManager.CurrentBasket = basket;
            Rewards = await ApiClient.GetBasketRewardsAsync(basket.Id);
            // Notifies the base class's basket-derived properties, which don't raise changes on
            // their own.
            RaiseBasketChanged();
            // Returns the toggled reward's position in the refreshed list, or -1 if it is no
            // longer listed.
            return Rewards.ToList().FindIndex(r => r.Reference == reward.Reference);
        }
    }
}
