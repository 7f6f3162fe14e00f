/*
 * Password change screen that sets its title and registers the three password fields and
 * UpdatePasswordCommand with the base focus helper.
 */
using System;
using Android.OS;
using Android.Views;
using AppCore.Annotations;
using AppCore.ViewModels.User;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User {
    public class UpdatePasswordView : FragmentBase {
        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            
            Title = GetLanguage("UpdatePassword_Title");

            // Each pair gives an index and a field id; here the indices 0 to 2 follow the current,
            // new and confirm fields in layout order.
            AddFocusCommand(
                new[] {
                    Tuple.Create(0, Resource.Id.Password),
                    Tuple.Create(1, Resource.Id.NewPassword),
                    Tuple.Create(2, Resource.Id.ConfirmNewPassword)
                },
                ViewModel.UpdatePasswordCommand
            );
        }

        protected override int LayoutId => Resource.Layout.User_UpdatePassword;

        private UpdatePasswordViewModel ViewModel => (UpdatePasswordViewModel)base.ViewModel;
    }
}
