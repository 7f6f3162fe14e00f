using System.Linq;
using AppCore.ViewModels.User;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Adapters;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User
{
    public class FavoritesView : FragmentBase
    {
        private const int UnknownIndex = -1;
        
        private ListView _favoritesList;
        private View _emptyView;
        /// <summary>
        /// Holds the row last tapped or long-pressed until focus has been placed; UnknownIndex
        /// means there is no pending action to follow.
        /// </summary>
        private int _selectedIndex;
        private OloDataSetObserver _dataObserver;

        protected override int LayoutId => Resource.Layout.User_Favorites;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _selectedIndex = UnknownIndex;
            // Both changed and invalidated events use the same handler, so either kind of refresh
            // can place pending focus.
            _dataObserver = new OloDataSetObserver
            {
                OnDataSetChanged = OnDataSetChanged,
                OnDataSetInvalidated = OnDataSetChanged
            };
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Title = GetLanguage("Favorites_Title");
            _favoritesList = view.FindViewById<ListView>(Resource.Id.ListView);
            _emptyView = view.FindViewById(Resource.Id.NoFavorites);

            AddFocusCommand(
                OnFavoriteCommandFinished,
                ViewModel.DeleteFavoriteCommand,
                ViewModel.OrderFavoriteCommand);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Handlers and the observer are attached in OnResume and removed in OnPause, so they
            // are only active while the screen is in front.
            _favoritesList.ItemClick += OnOrderFavorite;
            _favoritesList.ItemLongClick += OnRemoveFavorite;
            _favoritesList.Adapter.RegisterDataSetObserver(_dataObserver);
        }

        public override void OnPause()
        {
            base.OnPause();

            _favoritesList.ItemClick -= OnOrderFavorite;
            _favoritesList.ItemLongClick -= OnRemoveFavorite;
            _favoritesList.Adapter.UnregisterDataSetObserver(_dataObserver);
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
        }
        
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _emptyView?.Dispose();
        }
        
        private void OnRemoveFavorite(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            _selectedIndex = e.Position;
            ViewModel.DeleteFavoriteCommand.Execute(ViewModel.Faves[_selectedIndex]);
        }
        
        private void OnOrderFavorite(object sender, AdapterView.ItemClickEventArgs e)
        {
            _selectedIndex = e.Position;
            ViewModel.OrderFavoriteCommand.Execute(ViewModel.Faves[_selectedIndex]);
        }
        
        private void OnFavoriteCommandFinished(int ignored = UnknownIndex)
        {
            // A count mismatch means the adapter has not caught up yet. Focus is left to the later
            // data-set-changed event, which still sees the saved index.
            if (_favoritesList.Adapter.Count != ViewModel.Faves.Count || _selectedIndex == UnknownIndex)
            {
                // During deletion for a multi-item removal or any favorite addition, the adapter count will exceed the count of the
                // collection while awaiting removal/item addition feedback. Do not set AdaFocus at this point. The expectation is
                // a data set changed event will be fired for a refresh.
                return;
            }
            
            SetAdaFocusAfterFavoriteAction();
        }
        
        private void OnDataSetChanged()
        {
            if (_selectedIndex == UnknownIndex)
            {
                // If favorites were not explicitly deleted or ordered, a refresh is arbitrary and
                // should have no impact on AdaFocus.
                return;
            }
            
            SetAdaFocusAfterFavoriteAction();
        }
        
        private void SetAdaFocusAfterFavoriteAction(bool actionCanceled = false)
        {
            // The index is cleared first, so one action places focus only once, even if the
            // finished command and the data-set event both arrive.
            var deletedIndex = _selectedIndex;
            _selectedIndex = UnknownIndex;
            
            // With no favourites left, focus goes to the empty-state view.
            if (!ViewModel.Faves.Any())
            {
                _emptyView.SetAdaFocus();
                return;
            }
            
            var itemCount = ViewModel.Faves.Count;
            // Clamping to the new last row: deleting row 4 of 5 leaves 4 items, so focus goes to
            // row 3.
            if (deletedIndex >= itemCount)
            {
                // The favorite deleted or ordered was the last item, so set AdaFocus on the last item.
                deletedIndex = itemCount - 1;
            }
            
            var container = _favoritesList.GetViewForPosition(deletedIndex)?.FindViewById(Resource.Id.FavoriteItemContainer);
            if (container != null)
            {
                if (actionCanceled)
                {
                    // On OrderDuplicateException's Cancel click, the modal is dismissed afterwards posting additional
                    // TYPE_WINDOWS_STATE_CHANGED. Once the modal is fully dismissed, we can finally set AdaFocus.
                    container.DoubleSetAdaFocus();
                }
                else
                {
                    container.SetAdaFocus();
                }
            }
            else
            {
                // At this point, the item beneath the deleted or ordered item does not appear in the favorites list and should not 
                // get AdaFocus (e.g. sync removes a previously available item). Set AdaFocus on the Title instead.
                SetAdaFocusOnTitle();
                if (actionCanceled)
                {
                    // The comment above applies more forcefully on a Cancel action, so set AdaFocus again for certainty.
                    SetAdaFocusOnTitle();
                }
            }
        }
        
        private FavoritesViewModel ViewModel => (FavoritesViewModel) base.ViewModel;
    }
}
