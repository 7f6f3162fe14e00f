/*
 * Displays one order through the shared order display base and sets the localized order details
 * title once loading completes.
 */
using AppCore.Helpers;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.User;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Views.Checkout;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User {
    public class OrderDetailsView : OrderDisplayViewBase {
        protected override int LayoutId => Resource.Layout.User_OrderDetails;

        protected override void OnLoadingComplete() {
            base.OnLoadingComplete();

            Title = GetLanguage("OrderDetails_Title");
        }

        private OrderDetailsViewModel ViewModel => base.ViewModel as OrderDetailsViewModel;
    }
}
