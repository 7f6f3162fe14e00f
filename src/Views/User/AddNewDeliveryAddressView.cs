/*
 * Shows the add-delivery-address screen with the basket hidden. When the add-address command
 * finishes, it moves accessibility focus to the field that matches the returned code. Once the
 * view exists, it also executes the banner-displayed command a single time.
 */
using AppCore.Annotations;
using AppCore.ViewModels;
using AppCore.ViewModels.User;
using Android.OS;
using Android.Views;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User
{
    [HideBasket]
    public class AddNewDeliveryAddressView : FragmentBase
    {
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            Title = GetLanguage("AddNewDeliveryAddress_Title");
            AddFocusCommand(errorCode =>
            {
                // Codes 100, 200 and 300 map to street address, zip and city. Any other code
                // leaves focus where it already is.
                if (errorCode == 100)
                    View.FindViewById(Resource.Id.StreetAddress).SetAdaFocus();
                else if (errorCode == 200)
                    View.FindViewById(Resource.Id.Zip).SetAdaFocus();
                else if (errorCode == 300)
                    View.FindViewById(Resource.Id.City).SetAdaFocus();
            }, ViewModel.AddNewDeliveryAddressCommand);
            ViewModel.RegisterDeliveryBannerDisplayedCommand.Execute(null);
        }

        protected override int LayoutId => Resource.Layout.User_AddNewDeliveryAddress;

        private AddNewDeliveryAddressViewModel ViewModel => (AddNewDeliveryAddressViewModel) base.ViewModel;
    }
}
