/*
 * Drives the find-locations toolbar: a search box and a list/map tab pair, both backed by a
 * FindLocationsViewModelBase. Each keystroke updates the view model's Address, and submitting runs
 * a search. If a location search is running, the address search waits on PropertyChanged and runs
 * when IsSearchingByLocation turns false. Selecting a tab sets the view model's location view type
 * and the accessibility selected state of both tabs. On resume the search runs again if a query is
 * present, and the selected tab is brought back in line with the view model.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCoreUI.DroidResources;
using Resource = AppCoreUI.DroidResources.Resource;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Extensions;
using Android.Views.Accessibility;
using Android.Support.Design.Widget;
using System.ComponentModel;

namespace AppCoreUI.Droid.Views.Toolbars
{
	public class FindLocationsToolbarFragment : OloFragmentBase
	{
        /// <summary>
        /// These indices must match the tab order in the layout's TabLayout.
        /// </summary>
        const int ListTabIndex = 0;
        const int MapTabIndex = 1;

        SearchView _search;
		EditText _searchViewEditText;
        TabLayout _tabs;
        SelectedDecorator _listSelectedDecorator;
        SelectedDecorator _mapSelectedDecorator;
        ViewGroup _listTab;
        ViewGroup _mapTab;

		protected override int LayoutId => Resource.Layout.Vendor_FindLocations_Toolbar;

        /// <summary>
        /// Example: tab 0 is selected while the view model says Map, so this is true.
        /// </summary>
        bool TabsOutOfSync => (_tabs.SelectedTabPosition == ListTabIndex && ViewModel.LocationViewType == AppCore.ViewModels.Vendor.LocationViewType.Map) ||
                              (_tabs.SelectedTabPosition == MapTabIndex && ViewModel.LocationViewType == AppCore.ViewModels.Vendor.LocationViewType.List);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			_search = view.FindViewById<SearchView>(Resource.Id.SearchLocations);
			_search.SubmitButtonEnabled = true;
			_search.SetQueryHint(GetLanguage("FindLocations_SearchBar_Placeholder"));
			_search.QueryTextSubmit += OnQueryTextSubmitted;
			_search.QueryTextChange += OnQueryTextChange;

			// The SearchView's inner EditText is found by a tree walk; it is used as the
			// accessibility label target and for ADA focus.
			_searchViewEditText = FindEditTextField(_search);

			if (_searchViewEditText != null)
			{
				// Links the accessibility label to the text field; skipped when no EditText is
				// found.
				view.FindViewById(Resource.Id.SearchLocationsAdaLabel).LabelFor = _searchViewEditText.Id;
			}

			_tabs = view.FindViewById<TabLayout>(Resource.Id.LocationTabs);
            _tabs.TabSelected += OnTabSelected;

            // Assumes each tab has a custom view that is a ViewGroup containing Image and Title
            // children.
            _listTab = _tabs.GetTabAt(ListTabIndex).CustomView as ViewGroup;
            _listTab.FindViewById<ImageView>(Resource.Id.Image).SetImageResource(Resource.Drawable.list);
            _listTab.FindViewById<TextView>(Resource.Id.Title).Text = GetLanguage("FindLocations_List_Label");
            // The list decorator starts selected and the map decorator does not, which matches the
            // first tab being the list.
            _listSelectedDecorator = new SelectedDecorator(true, new ButtonTypeDecorator(null));
            _listTab.SetAccessibilityDelegate(new ViewAccessibilityDelegate(_listSelectedDecorator));

            _mapTab = _tabs.GetTabAt(MapTabIndex).CustomView as ViewGroup;
            _mapTab.FindViewById<ImageView>(Resource.Id.Image).SetImageResource(Resource.Drawable.map);
            _mapTab.FindViewById<TextView>(Resource.Id.Title).Text = GetLanguage("FindLocations_Map_Label");
            _mapSelectedDecorator = new SelectedDecorator(false, new ButtonTypeDecorator(null));
            _mapTab.SetAccessibilityDelegate(new ViewAccessibilityDelegate(_mapSelectedDecorator));

            return view;
		}

		public override void OnResume()
		{
			base.OnResume();

			// A non-blank query left over from before the pause is searched again on return.
			if (!String.IsNullOrWhiteSpace(_search.Query))
			{
				ExecuteSearch();
			}

            if (TabsOutOfSync)
            {
                // Selecting the other tab raises TabSelected, so OnTabSelected also runs the
                // command and updates the decorators.
                _tabs.GetTabAt(ViewModel.LocationViewType == AppCore.ViewModels.Vendor.LocationViewType.List 
                    ? ListTabIndex : MapTabIndex).Select();
            }
        }

        public override void OnDestroyView()
        {
			_search.QueryTextSubmit -= OnQueryTextSubmitted;
			_search.QueryTextChange -= OnQueryTextChange;
            _tabs.TabSelected -= OnTabSelected;
            // Also drops any subscription still pending from a deferred search.
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;

            base.OnDestroyView();
        }

        public void SetAdaFocusOnSearchInput()
        {
            if (_searchViewEditText == null)
            {
                return;
            }
            _searchViewEditText.SetAdaFocus(360, true);
        }

        void OnTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // Map is the default; only position 0 switches it to List.
            var locationType = AppCore.ViewModels.Vendor.LocationViewType.Map;
			var selectedTab = _mapTab;

            if (e.Tab.Position == ListTabIndex)
            {
                locationType = AppCore.ViewModels.Vendor.LocationViewType.List;
                selectedTab = _listTab;
            }

			ViewModel.SetLocationViewTypeCommand.Execute(locationType);
            // Exactly one decorator ends up selected, so screen readers report a single selected
            // tab.
            _listSelectedDecorator.IsSelected = locationType == AppCore.ViewModels.Vendor.LocationViewType.List;
            _mapSelectedDecorator.IsSelected = locationType == AppCore.ViewModels.Vendor.LocationViewType.Map;
            selectedTab.SendAccessibilityEvent(EventTypes.ViewAccessibilityFocused);

            // After 200 ms, if the tab still lacks accessibility focus, a plain focus event is
            // sent as a fallback on the UI thread.
            selectedTab.PostDelayed(() =>
            {
                if (!selectedTab.IsAccessibilityFocused)
                {
                    selectedTab.SendAccessibilityEvent(EventTypes.ViewFocused);
                }
            }, 200);
        }

        void OnQueryTextSubmitted(object sender, SearchView.QueryTextSubmitEventArgs e)
		{
            ExecuteSearch();
		}

		void OnQueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
		{
			// Only Address changes here; the search itself waits for a submit or a resume.
			ViewModel.Address = e.NewText;
		}

        void ExecuteSearch()  
        {
            // A running location search puts the address search off. Removing the handler before
            // adding it keeps at most one subscription when this runs repeatedly.
            if (ViewModel.IsSearchingByLocation)
            {
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                ViewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            else 
            {
                ViewModel.SearchByAddressCommand.Execute();
            }
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e) 
        {
            // Acts only when IsSearchingByLocation changes to false. It unsubscribes first, then
            // retries; the retry now runs SearchByAddressCommand unless the flag has turned true
            // again.
            if (e.PropertyName == nameof(AppCore.ViewModels.Vendor.FindLocationsViewModel.IsSearchingByLocation) &&
               !ViewModel.IsSearchingByLocation) {
                   ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                   ExecuteSearch();
               }
        }

		/// <summary>
		/// Depth-first search that returns the first EditText in child order, or null if the tree
		/// holds none.
		/// </summary>
		EditText FindEditTextField(ViewGroup parent)
		{
			var childCount = parent.ChildCount;
			for (var i = 0; i < childCount; ++i)
			{
				var child = parent.GetChildAt(i);
				if (child is EditText editText)
				{
					return editText;
				}
				if (child is ViewGroup viewGroup)
				{
					editText = FindEditTextField(viewGroup);
					if (editText != null)
					{
						return editText;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The as cast yields null when the bound view model is another type.
		/// </summary>
		AppCore.ViewModels.Vendor.FindLocationsViewModelBase ViewModel => base.ViewModel as AppCore.ViewModels.Vendor.FindLocationsViewModelBase;
    }
}
