/*
 * Profile edit screen that sets its title and registers the name and email fields and
 * UpdateInfoCommand with the base focus helper.
 */
using System;
using Android.OS;
using Android.Views;
using AppCore.Annotations;
using AppCore.ViewModels.User;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User {
    public class UpdateUserInfoView : FragmentBase {
        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            
            Title = GetLanguage("UpdateUserInfo_Title");

            // Array order differs from the indices: Email is listed first but carries 2, FirstName
            // 0 and LastName 1.
            AddFocusCommand(
                new[] {
                    Tuple.Create(2, Resource.Id.Email),
                    Tuple.Create(0, Resource.Id.FirstName),
                    Tuple.Create(1, Resource.Id.LastName)
                },

                ViewModel.UpdateInfoCommand
            );
        }

        protected override int LayoutId => Resource.Layout.User_UpdateUserInfo;

        private UpdateUserInfoViewModel ViewModel => (UpdateUserInfoViewModel)base.ViewModel;
    }
}
