 /*
  * Shows one restaurant on an embedded Google map with its marker and info window, plus a floating
  * button that opens directions to it. OnViewCreated first checks Google Play Services. When the
  * check fails, it shows the error dialog and stops, leaving the map and button unset. Otherwise
  * it adds a SupportMapFragment and asks it for the map, and OnMapReady places the marker and
  * camera from ViewModel.Restaurant.
  */
 using Android.OS;
 using Android.Support.V4.App;
 using Android.Views;
 using AppCoreUI.Droid.Controls;
 using AppCore.Annotations;
 using AppCore.ViewModels.Vendor;
 using System;
 using System.Windows.Input;
 using Android.Gms.Maps;
 using Android.Gms.Common;
 using MvvmCross.Core.ViewModels;
 using Android.Gms.Maps.Model;
 using Android.Content;
 using Android.Net;
 using AppCoreUI.Droid.Extensions;
 using System.Globalization;

namespace AppCoreUI.Droid.Views.Vendor
{
    [HideBasket]
    public class VendorLocationView : FragmentBase, IOnMapReadyCallback
    {
        private const int RequestCodeErrorDialog = 27940; // arbitrary request code for the Google Play Services error dialog
        private const int GoogleLogoOffsetDp = 50;

        protected override int LayoutId => AppCoreUI.DroidResources.Resource.Layout.Vendor_Location;

        private FloatingCallToActionButton _button;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Title = Language.GetText("VendorLocation_Title");

            var result = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(Activity);
            if (result != ConnectionResult.Success)
            {
                var dlg = GooglePlayServicesUtil.GetErrorDialog(result, Activity, RequestCodeErrorDialog);
                dlg.Show();
                return;
            }
            else
            {
                var supportMapFragment = new SupportMapFragment();
                var ft = ChildFragmentManager.BeginTransaction();
                ft.Add(AppCoreUI.DroidResources.Resource.Id.FrameLayoutMap, supportMapFragment);
                ft.Commit();
                // GetMapAsync is posted to the message queue because Commit only schedules the
                // transaction; posting lets the fragment be added first.
                new Handler().Post(() =>
                {
                    supportMapFragment.GetMapAsync(this);
                });
            }

            _button = view.FindViewById<FloatingCallToActionButton>(AppCoreUI.DroidResources.Resource.Id.Directions);
            _button.ActionClick = RequestDirectionsCommand;
        }

        public void OnMapReady(GoogleMap map)
        {
            var marker = new MarkerOptions();
            var poi = new LatLng(ViewModel.Restaurant.Latitude, ViewModel.Restaurant.Longitude);
            marker.SetPosition(poi);
            marker.SetTitle(ViewModel.Restaurant.Name);
            marker.SetSnippet(ViewModel.Restaurant.StreetAddress);
            map.AddMarker(marker).ShowInfoWindow();
            // Zoom level 17 centres closely on the restaurant's coordinates.
            map.MoveCamera(CameraUpdateFactory.NewLatLngZoom(poi, 17));
            map.UiSettings.MapToolbarEnabled = false;
            // A bottom padding of GoogleLogoOffsetDp, converted to pixels for the screen density,
            // lifts the map's logo and controls by that much.
            map.SetPadding(0, 0, 0, Activity.DpToPx(GoogleLogoOffsetDp));
        }

        private VendorLocationViewModel ViewModel => (VendorLocationViewModel)base.ViewModel;

        /// <summary>
        /// A new command is created each time this property is read; OnViewCreated reads it once.
        /// </summary>
        private ICommand RequestDirectionsCommand =>
            new MvxCommand(() =>
            {
                // Invariant culture keeps a dot as the decimal separator, so 40.75 and -73.99 give
                // daddr=40.75,-73.99; a comma-decimal culture would produce 40,75,-73,99.
                string uriString = string.Format(CultureInfo.InvariantCulture, "http://maps.google.com/maps?daddr={0},{1}", ViewModel.Restaurant.Latitude, ViewModel.Restaurant.Longitude);
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uriString)));
            });
    }
}
