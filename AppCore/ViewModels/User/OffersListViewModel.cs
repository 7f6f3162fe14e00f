/*
 * Lists the signed-in user's loyalty offers and opens one offer's details by reference. When
 * signed out, the list is empty.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The signed-in user's offers; one opens its details.
    /// </summary>
    public class OffersListViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as an empty list, so the view never binds to null.
        /// </summary>
        private IList<LoyaltyReward> _offers = new List<LoyaltyReward>();

        public OffersListViewModel()
        {
            ViewOfferCommand = CreateSyncCommand<LoyaltyReward>(offer =>
            {
                if (offer != null)
                {
                    // Only the reference is passed on, so the details screen fetches the offers
                    // again itself.
                    ShowViewModel<OfferDetailsViewModel>(new { reference = offer.Reference });
                }
            });
        }

        public IList<LoyaltyReward> Offers
        {
            get { return _offers; }
            private set { SetProperty(ref _offers, value); }
        }

        public IMvxCommand ViewOfferCommand { get; }

        protected override async Task<bool> LoadAsync()
        {
            // Signed-out users get a fresh empty list, and no request is made.
            Offers = IsUserLoggedIn ? await ApiClient.GetOffersAsync() : new List<LoyaltyReward>();
            return true;
        }
    }
}
