/*
 * Builds the login screen with one button per external authentication provider, coloured,
 * icon-tinted and labelled from resources named after that provider. A click looks up the button's
 * provider in a dictionary and starts external login through the view model. When the view model
 * then reports a change to ExternalAuthUri, that URI opens in a browser activity. Login results
 * 101 and 201 move focus to email and password. Handlers are detached and the dictionary cleared
 * when the view is destroyed.
 */
using System;
using System.Collections.Generic;
using AppCore.Annotations;
using AppCore.Configuration;
using AppCore.ViewModels.User;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.Droid.BindingContext;
using Button = Android.Widget.Button;

namespace AppCoreUI.Droid.Views.User
{
    [HideBasket]
    public class LoginView : FragmentBase
    {
        protected override int LayoutId => Resource.Layout.User_Login;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var container = view.FindViewById<LinearLayout>(Resource.Id.ExternalProviders);
            // Emptying the container first leaves it holding exactly one button per provider
            // afterwards.
            container.RemoveAllViews();
            foreach (var provider in ViewModel.ExternalAuthenticationProviders)
            {
                var button = (Button) this.BindingInflate(Resource.Layout.User_Login_ExternalProviderItem, null);
                SetupProviderButton(button, provider);
                container.AddView(button);
            }

            ViewModel.PropertyChanged += ViewModelPropertyChanged;
            AddFocusCommand(
                new[]
                {
                    Tuple.Create(101, Resource.Id.Email),
                    Tuple.Create(201, Resource.Id.Password)
                }, ViewModel.LoginCommand);
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();

            Title = ViewModel.Title;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ViewModel.PropertyChanged -= ViewModelPropertyChanged;
            foreach (var button in _externalAuthButtons.Keys)
            {
                button.Click -= OnExternalAuthButtonClicked;
            }
            _externalAuthButtons.Clear();
        }

        private void SetupProviderButton(Button button, AuthenticationProvider provider)
        {
            // Resource names are derived from the lowercase provider name. For example, a provider
            // named Example uses color "example" and drawable "login_example".
            var lowercaseProvider = provider.ToString().ToLowerInvariant();
            var colorId = Resources.GetIdentifier(lowercaseProvider, "color", Activity.PackageName);
            button.SetLegacyButtonColorStates(Resources.GetColor(colorId));
            
            var iconId = Resources.GetIdentifier($"login_{lowercaseProvider}", "drawable", Activity.PackageName);
            var icon = Resources.GetDrawable(iconId);
            icon.SetLegacyTint(new Color(button.TextColors.DefaultColor));
            button.SetCompoundDrawablesWithIntrinsicBounds(icon, null, null, null);

            var fontScale = Android.Content.Res.Resources.System.Configuration.FontScale;
            // A system font scale above 1 selects the accessible label variant. The provider is
            // passed into the localized text.
            button.Text = GetLanguage(fontScale > 1 ? "Login_LoginWithProviderLabelAccessible" : "Login_LoginWithProviderLabel", provider);
            button.Click += OnExternalAuthButtonClicked;
            // Indexer assignment replaces any existing entry for the same button instead of
            // throwing.
            _externalAuthButtons[button] = provider;
        }

        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to ExternalAuthUri opens the browser; other property changes are
            // ignored.
            if (e.PropertyName == nameof(LoginViewModel.ExternalAuthUri))
            {
                LaunchBrowserForExternalAuth();
            }
        }

        private void OnExternalAuthButtonClicked(object sender, EventArgs args)
        {
            // Only buttons registered in SetupProviderButton map to a provider, so any other
            // sender does nothing.
            if (_externalAuthButtons.TryGetValue(sender as Button, out var provider))
            {
                ViewModel.StartExternalLoginCommand.Execute(provider);
            }
        }

        private void LaunchBrowserForExternalAuth()
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(ViewModel.ExternalAuthUri.ToString()));
            StartActivity(intent);
        }

        private LoginViewModel ViewModel => (LoginViewModel) base.ViewModel;
        
        /// <summary>
        /// This button-to-provider map is shared by setup, the click handler and the unsubscription
        /// in OnDestroyView.
        /// </summary>
        private readonly IDictionary<Button, AuthenticationProvider> _externalAuthButtons =
            new Dictionary<Button, AuthenticationProvider>();
    }
}
