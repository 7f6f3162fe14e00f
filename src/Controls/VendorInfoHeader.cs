/*
 * Callout-colored header that shows a restaurant's name and street address and an optional action
 * label. The constructor inflates the layout and finds its views. Setting Restaurant copies its
 * fields into the text views, and setting ActionText shows or hides the action container. It is
 * marked obsolete in favor of InfoBar.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using OloApiClient.Entities;
using Android.Widget;
using AppCoreUI.DroidResources;
using AppCoreUI.Droid.Extensions;

namespace AppCoreUI.Droid.Controls
{
    [Obsolete("Use InfoBar instead.")]
    public class VendorInfoHeader : RelativeLayout
    {
        private readonly TextView _storeNameView;
        private readonly TextView _storeAddressView; 
        private readonly TextView _headerAction;
        private readonly LinearLayout _actionContainer;

        private Restaurant _restaurant;
        public Restaurant Restaurant
        {
            get
            {
                return _restaurant;
            }
            set
            {
                _restaurant = value;
                // Assigning null clears both text views instead of leaving old values.
                setRestaurant(value);
            }
        }

        public string ActionText
        {
            get { return _headerAction.Text; }
            set
            {
                _headerAction.Text = value;
                // Null or empty text hides the whole action container and blanks the content
                // description.
                if (string.IsNullOrEmpty(value))
                {
                    _actionContainer.Visibility = ViewStates.Gone;
                    _headerAction.ContentDescription = string.Empty;
                }
                else
                {
                    _actionContainer.Visibility = ViewStates.Visible;
                    // Newlines become spaces so a multi-line label is announced as one phrase:
                    // "Change\nStore" becomes "Change Store".
                    _headerAction.ContentDescription = value.Replace('\n', ' ');
                }
            }
        }

        /// <summary>
        /// This is the only constructor, so the view is built from layout XML with attributes. It
        /// passes 0 as the default style attribute.
        /// </summary>
        public VendorInfoHeader(Context context, IAttributeSet attrs) : base(context, attrs, 0)
        {
            SetBackgroundColor(context.GetThemeColor(Resource.Attribute.olo_color_callout_box_background));

            // Attached to this view with attachToRoot true, so the returned root is this view and
            // the lookups below search its children.
            var rootView = LayoutInflater.From(context).Inflate(Resource.Layout.VendorInfoHeader, this, true);

            _storeNameView = rootView.FindViewById<TextView>(Resource.Id.StoreName);
            _storeAddressView = rootView.FindViewById<TextView>(Resource.Id.StoreAddress);
            _actionContainer = rootView.FindViewById<LinearLayout>(Resource.Id.ActionContainer);
            _headerAction = rootView.FindViewById<TextView>(Resource.Id.HeaderAction);
        } 

        private void setRestaurant(Restaurant restaurant)
        {
            if (restaurant == null)
            {
                _storeNameView.Text = _storeAddressView.Text = string.Empty;
                return;
            }
            
            _storeNameView.Text = restaurant.Name;
            _storeAddressView.Text = restaurant.StreetAddress;
        }
    }
}
