/*
 * Screen for editing contact options: the button container runs UpdateOptionsCommand, and after
 * loading the title reads ordering preferences when only third-party authentication is supported,
 * or contact preferences otherwise.
 */
using Android.OS;
using Android.Views;
using AppCore.Annotations;
using AppCore.ViewModels.User;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User {
    public class UpdateContactOptionsView : FragmentBase {
        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            
            AddFocusCommand(Resource.Id.ButtonContainer, ViewModel.UpdateOptionsCommand);
        }

        protected override void OnLoadingComplete() {
            base.OnLoadingComplete();
            
            // Same flag and choice as the matching row label in UserMenuView.
            Title = ViewModel.SupportsOnlyThirdPartyAuthentication ?
                GetLanguage("UpdateContactOptions_Title_OrderingPreferences") :
                GetLanguage("UpdateContactOptions_Title_ContactPreferences");
        }

        protected override int LayoutId => Resource.Layout.User_UpdateContactOptions;

        private UpdateContactOptionsViewModel ViewModel => (UpdateContactOptionsViewModel)base.ViewModel;
    }
}
