/*
 * Builds the user menu: each tappable row gets a pressed-state background in the theme background
 * color, and the user info row becomes clickable and shows its icon only when the view model asks
 * for the info to be updated. The preferences row reads ordering or contact preferences depending
 * on whether only third-party authentication is supported. The title is set once loading
 * completes, and the initial accessibility focus delay is overridden.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCore.Annotations;
using AppCore.ViewModels.User;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Platform.WeakSubscription;

namespace AppCoreUI.Droid.Views.User {
    public class UserMenuView : FragmentBase {
        /// <summary>
        /// Kept as a field so OnDestroyView can remove the click handler.
        /// </summary>
        private View _userInfoItem;
        protected override int LayoutId => Resource.Layout.User_Menu;

        /// <summary>
        /// Replaces the base class delay before initial accessibility focus for this screen.
        /// </summary>
        protected override int InitialAdaFocusDelay => 500;

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);

            // Resolved once from the theme and cast to int for every row below.
            var highlightedBackgroundColor = Activity.GetThemeColor(Resource.Attribute.olo_color_background);

            var upgradeIconImageView = view.FindViewById<ImageView>(Resource.Id.ImageViewIcon);
            _userInfoItem = view.FindViewById(Resource.Id.UserInfoItem);

            // Without the flag the row gets neither a pressed state nor a click handler, only the
            // hidden icon.
            if (ViewModel.ShouldUpdateUserInfo) {
                _userInfoItem.AddPressedBackgroundState((int)highlightedBackgroundColor);
                _userInfoItem.Click += UserInfoItem_Click;
                upgradeIconImageView.Visibility = ViewStates.Visible;
            }
            else {
                upgradeIconImageView.Visibility = ViewStates.Gone;
            }

            var contactAndOrderingPreferences = view.FindViewById<TextView>(Resource.Id.ContactOptionsItem);
            contactAndOrderingPreferences.AddPressedBackgroundState((int)highlightedBackgroundColor);
            contactAndOrderingPreferences.Text = ViewModel.SupportsOnlyThirdPartyAuthentication ?
                GetLanguage("UserMenu_OrderingPreferencesLabel") :
                GetLanguage("UserMenu_ContactPreferencesLabel");

            view.FindViewById(Resource.Id.PasswordItem).AddPressedBackgroundState((int)highlightedBackgroundColor);
            view.FindViewById(Resource.Id.LogoutItem).AddPressedBackgroundState((int)highlightedBackgroundColor);
        }

        protected override void OnLoadingComplete() {
            base.OnLoadingComplete();
            
            Title = GetLanguage("UserMenu_Title");
        }

        private void UserInfoItem_Click(object sender, EventArgs e) {
            ViewModel.UpdateUserInfoCommand.Execute();
        }

        public override void OnDestroyView() {
            base.OnDestroyView();
            // Safe for the path where no handler was added, as removing an unsubscribed handler
            // from a C# event does nothing.
            _userInfoItem.Click -= UserInfoItem_Click;
        }

        /// <summary>
        /// Hard cast to the user menu view model.
        /// </summary>
        private UserMenuViewModel ViewModel => (UserMenuViewModel)base.ViewModel;
    }
}
