/*
 * Shows the forgot-password form with the basket hidden. Once loading completes, it sets the title
 * and makes the email field the focus target after the reset-password command finishes.
 */
using AppCore.Annotations;
using AppCore.ViewModels;
using AppCore.ViewModels.User;
using Android.OS;
using Android.Views;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User
{
    [HideBasket]
    public class ForgotPasswordView : FragmentBase
    {
        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();

            Title = GetLanguage("ForgotPassword_Title");
            AddFocusCommand(View.FindViewById(Resource.Id.Email), ViewModel.ResetPasswordCommand);
        }

        protected override int LayoutId => Resource.Layout.User_ForgotPassword;

        private ForgotPasswordViewModel ViewModel => (ForgotPasswordViewModel) base.ViewModel;
    }
}
