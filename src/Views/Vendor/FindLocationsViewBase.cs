/*
 * Shows restaurant search results as a list or a map, and after a search or a restaurant selection
 * moves accessibility focus to whichever result view is showing. OnCreateView finds the map and
 * list and registers the two focus callbacks with the base. OnLoadingComplete subscribes to the
 * view model so that a FilterOptions change rebuilds the options menu, whose filter icon reflects
 * IsFilterActive. Dispose removes that subscription. Tapping the filter item runs
 * FilterResultsCommand, and a granted location permission turns on the map's my-location layer.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Extensions;
using AppCore.Annotations;
using AppCore.Configuration;
using AppCore.Extensions;
using AppCore.ViewModels.Vendor;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Views.Toolbars;
using IMenuItem = Android.Views.IMenuItem;

namespace AppCoreUI.Droid.Views.Vendor
{
    public abstract class FindLocationsViewBase : FragmentBase
    {
        /// <summary>
        /// Request code sent with the location permission request; OnRequestPermissionsResult
        /// enables my-location only for results carrying this code.
        /// </summary>
        private const int RequestLocationPermissionId = 101;

        private OloMap _mellaniaMap;
        private ListView _restaurantList;

        public override string ToolbarFragmentTag => "FindLocationsToolbar";

        public FindLocationsViewBase()
        {
            // Without this, the fragment's OnCreateOptionsMenu is not called and the filter item
            // never appears.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            _mellaniaMap = view.FindViewById<OloMap>(AppCoreUI.DroidResources.Resource.Id.RestaurantMap);
            _restaurantList = view.FindViewById<ListView>(AppCoreUI.DroidResources.Resource.Id.Restaurantlist);
            // Both search commands share one callback, which ignores its int argument. The
            // selection callback treats its argument as the chosen restaurant's index.
            AddFocusCommand(OnSearchFinished, ViewModel.SearchByAddressCommand, ViewModel.SearchByLocationCommand);
            AddFocusCommand(OnSelectRestaurantFinished, ViewModel.SelectRestaurantCommand);

            return view;
        }

        public override OloFragmentBase CreateToolbarFragment()
        {
            return new FindLocationsToolbarFragment();
        }

        private void OnSearchFinished(int unused)
        {
            // The toolbar lookup below goes through Activity, so a callback arriving while the
            // fragment is detached does nothing.
            if(Activity == null)
            {
                return;
            }

            // Focus goes to the first of these: the visible list, the map when it holds at least
            // one restaurant, or the toolbar's search input. An empty map therefore sends focus
            // back to the search input.
            if (ViewModel.IsListVisible && _restaurantList?.Visibility == ViewStates.Visible)
            {
                _restaurantList.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
            }
            else if (ViewModel.IsMapVisible && _mellaniaMap != null && !_mellaniaMap.Restaurants.IsNullOrEmpty())
            {
                _mellaniaMap.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
            }
            else if (Activity.SupportFragmentManager.FindFragmentByTag(ToolbarFragmentTag) is FindLocationsToolbarFragment fragment)
            {
                fragment.SetAdaFocusOnSearchInput();
            }
        }

        private void OnSelectRestaurantFinished(int index)
        {
            if (ViewModel.IsMapVisible)
            {
                _mellaniaMap.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
            }
            else
            {
                // Clamps the index to the filtered list's range: with 5 filtered restaurants, -2
                // becomes 0 and 7 becomes 4.
                var safeIndex = index < 0 ? 0 : index;
                var maxFilteredRestaurantIndex = ViewModel.FilteredRestaurants.Count() - 1;
                if (safeIndex > maxFilteredRestaurantIndex)
                {
                    safeIndex = maxFilteredRestaurantIndex;
                }

                var listItemView = _restaurantList?.GetViewForPosition(safeIndex);
                // When no view comes back for that position, focus is left unchanged.
                if (listItemView == null)
                {
                    return;
                }

                listItemView.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
            }
        }

        private void RequestLocationPermission_Click(object sender, EventArgs e)
        {
            // The permission workflow is awaited off the UI thread, so enabling my-location is
            // sent back with RunOnUiThread.
            Task.Run(async () =>
            {
                string[] locationPermissions = new string[]
                {
                    Android.Manifest.Permission.AccessFineLocation,
                    Android.Manifest.Permission.AccessCoarseLocation
                };
                await this.RequestPermissionWorkFlowAsync(locationPermissions, () => Activity.RunOnUiThread(() =>
                {
                    _mellaniaMap.MyLocationEnabled = true;
                }), GetLanguage("LocationPermission"), RequestLocationPermissionId);
            });
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();
            // Removed again in Dispose.
            ViewModel.PropertyChanged += OnPropertyChanged;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // The menu is inflated only for filterable view models; otherwise no filter item
            // exists for OnOptionsItemSelected to receive.
            if (ViewModel != null && ViewModel.IsFilterable)
            {
                // Filled icon while a filter is applied, outline icon otherwise. OnPropertyChanged
                // invalidates the menu so this choice is made again.
                var iconId = ViewModel.IsFilterActive
                    ? AppCoreUI.DroidResources.Resource.Drawable.vendor_filter_filled
                    : AppCoreUI.DroidResources.Resource.Drawable.vendor_filter;

                inflater.Inflate(AppCoreUI.DroidResources.Resource.Menu.Vendor_FindLocations, menu);

                var filterItemId = AppCoreUI.DroidResources.Resource.Id.FilterLocations;
                var tintedIcon = Resources.GetDrawable(iconId);
                menu.SetTintedIconToMenuItem(filterItemId, tintedIcon, Activity);
                menu.FindItem(filterItemId).SetTitle(GetLanguage("FindLocation_Ada_Filter"));
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != AppCoreUI.DroidResources.Resource.Id.FilterLocations)
            {
                return base.OnOptionsItemSelected(item);
            }

            ViewModel.FilterResultsCommand.Execute(null);
            return true;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Guards the index into grantResults below against empty result arrays.
            if(permissions.Length == 0 || grantResults.Length == 0)
            {
                return;
            }

            // The |= lets a result turn my-location on but never off. Only the first grant result
            // is checked, which is fine location in the order requested above.
            _mellaniaMap.MyLocationEnabled |= requestCode == RequestLocationPermissionId && grantResults[0] == Permission.Granted;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && ViewModel != null)
            {
                ViewModel.PropertyChanged -= OnPropertyChanged;
            }
            base.Dispose(disposing);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "FilterOptions")
            {
                // Makes OnCreateOptionsMenu run again so the filter icon follows the new filter
                // state.
                Activity?.InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// A direct cast, so a base view model of another type throws here.
        /// </summary>
        private FindLocationsViewModelBase ViewModel => (FindLocationsViewModelBase)base.ViewModel;
    }
}
