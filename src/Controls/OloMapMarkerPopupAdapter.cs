/*
 * Builds the popup shown for a map marker. Returning null from GetInfoWindow makes the Maps SDK
 * keep its default window frame and call GetInfoContents for the inside. GetInfoContents inflates
 * a layout and fills the name and address from the marker's title and snippet, which OloMap sets
 * from each restaurant.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Controls
{
    public class OloMapMarkerPopupAdapter : Java.Lang.Object, GoogleMap.IInfoWindowAdapter
    {
        private readonly LayoutInflater _layoutInflater;

        public OloMapMarkerPopupAdapter(LayoutInflater inflater)
        {
            _layoutInflater = inflater;
        }

        public View GetInfoWindow(Marker marker)
        {
            // Null keeps the default bubble frame; only its contents are customised.
            return null;
        }

        public View GetInfoContents(Marker marker)
        {
            // A fresh view is inflated on each call and is not attached to a parent, because the
            // map renders it itself.
            var view = _layoutInflater.Inflate(Resource.Layout.OloMapMarkerPopup, null);
            var titleText = view.FindViewById<TextView>(Resource.Id.restaurantname);
            var addressText = view.FindViewById<TextView>(Resource.Id.streetaddress);

            // The null checks let the layout leave out either text view without failing.
            if (titleText != null)
            {
                titleText.Text = marker.Title;
            }

            if (addressText != null)
            {
                addressText.Text = marker.Snippet;
            }

            return view;
        }
    }
}
