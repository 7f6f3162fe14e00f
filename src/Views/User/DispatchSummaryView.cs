/*
 * Shows the dispatch summary layout, sets its localized title and ties the button container to the
 * view model's RefreshCommand.
 */
using Android.OS;
using Android.Views;
using AppCore.Annotations;
using AppCore.ViewModels.User;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User {
    [HideBasket]
    public class DispatchSummaryView : FragmentBase {
        protected override int LayoutId => Resource.Layout.User_DispatchSummary;

        /// <summary>
        /// Uses as, so a mismatched view model gives null rather than a cast exception.
        /// </summary>
        private DispatchSummaryViewModel ViewModel => base.ViewModel as DispatchSummaryViewModel;

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);

            Title = GetLanguage("DispatchSummary_Title");
            
            AddFocusCommand(Resource.Id.ButtonContainer, 1000, ViewModel.RefreshCommand);
        }
    }
}
