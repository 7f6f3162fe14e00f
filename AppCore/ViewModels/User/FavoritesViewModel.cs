/*
 * Lists the signed-in user's favourite orders. A tap orders one again by having the server build a
 * basket from it and loading that basket's restaurant into the shared state before the basket
 * screen opens. A long press asks for confirmation, then deletes the favourite on the server and
 * from the list. Both commands return the item's index, which the view can use to find the row.
 */
using System.Threading.Tasks;
using AppCore.Services;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.Checkout;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// The signed-in user's favourite orders: a tap orders one again, a long press deletes it.
    /// </summary>
    public class FavoritesViewModel : ViewModelBase
    {
        private bool _noFavorites;

        public FavoritesViewModel()
        {
            OrderFavoriteCommand = CreateCommand<Favorite>(OrderFavoriteAsync);
            DeleteFavoriteCommand = CreateCommand<Favorite>(DeleteFavoriteAsync);
        }

        public MvxObservableCollection<Favorite> Faves { get; } = new MvxObservableCollection<Favorite>();

        public bool NoFavorites
        {
            get { return _noFavorites; }
            private set { SetProperty(ref _noFavorites, value); }
        }

        public IMvxCommand OrderFavoriteCommand { get; }
        public IMvxCommand DeleteFavoriteCommand { get; }

        protected override async Task<bool> LoadAsync()
        {
            // When signed out, nothing is fetched, so on a first load the list stays empty and
            // NoFavorites reads true.
            if (IsUserLoggedIn)
            {
                Faves.ReplaceWith(await ApiClient.GetFavoritesAsync());
            }

            NoFavorites = Faves.Count == 0;
            return true;
        }

        private async Task<int> OrderFavoriteAsync(Favorite favorite)
        {
            // A null item does nothing and still counts as success.
            if (favorite == null)
            {
                return CommandSucceeded;
            }

            var basket = await ApiClient.CreateBasketFromFavoriteAsync(favorite.Id);
            // The restaurant is fetched before the basket is stored, so the shared state never
            // holds a basket without its restaurant. If that fetch throws, the state is left
            // untouched.
            StateManager.CurrentRestaurant = await ApiClient.GetRestaurantAsync(basket.RestaurantId);
            StateManager.CurrentBasket = basket;
            // Payments are cleared because they belonged to the previous basket.
            StateManager.Payments = null;
            ShowViewModel<BasketViewModel>();
            return Faves.IndexOf(favorite);
        }

        private async Task<int> DeleteFavoriteAsync(Favorite favorite)
        {
            if (favorite == null)
            {
                return CommandSucceeded;
            }

            // The index is taken before removal, so the row can still be identified after the item
            // is gone.
            var index = Faves.IndexOf(favorite);
            var dialogs = TryResolve<IDialogInputService>();
            // Without a dialog service the delete goes ahead unconfirmed.
            var answer = dialogs == null ? ButtonType.Positive : await dialogs.GetChoiceAsync(new DialogParameters
            {
                Message = GetText("Favorites_DeleteConfirm", favorite.Name),
                PositiveButton = GetText("Favorites_Delete"),
                NegativeButton = GetText("Button_Cancel")
            });
            if (answer != ButtonType.Positive)
            {
                // When the user cancels, nothing is deleted, but the index is still returned.
                return index;
            }

            // The server delete comes first. If it throws, the item stays in the list.
            await ApiClient.DeleteFavoriteAsync(favorite.Id);
            Faves.Remove(favorite);
            NoFavorites = Faves.Count == 0;
            return index;
        }
    }
}
