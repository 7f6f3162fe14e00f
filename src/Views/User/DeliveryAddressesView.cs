/*
 * Lists saved delivery addresses with the basket hidden. A long press on a row executes the delete
 * command for that row's address. After a deletion, the returned position decides which row
 * container gets accessibility focus, with the title as fallback. After adding an address, focus
 * goes to the button container. The banner-displayed command runs on every resume.
 */
using AppCore.Annotations;
using AppCore.ViewModels.User;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.User
{
    [HideBasket]
    public class DeliveryAddressesView : FragmentBase
    {
        private ListView _listView;

        protected override int LayoutId => Resource.Layout.User_DeliveryAddresses;

        private DeliveryAddressesViewModel ViewModel => (DeliveryAddressesViewModel) base.ViewModel;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            Title = GetLanguage("DeliveryAddressesView_Title");

            _listView = view.FindViewById<ListView>(Resource.Id.ListViewAddresses);
            _listView.ItemLongClick += OnAddressLongClicked;
            AddFocusCommand(OnDeleteAddressCommandFinished, ViewModel.DeleteDeliveryAddressCommand);
            AddFocusCommand(Resource.Id.ButtonContainer, ViewModel.AddNewDeliveryAddressCommand);
        }

        public override void OnResume()
        {
            base.OnResume();

            ViewModel.RegisterDeliveryBannerDisplayedCommand.Execute(null);
        }

        public override void OnDestroyView()
        {
            // Removes the long-press handler added in OnViewCreated so it does not outlive the
            // view.
            _listView.ItemLongClick -= OnAddressLongClicked;

            base.OnDestroyView();
        }

        private void OnDeleteAddressCommandFinished(int position)
        {
            // If no row view or container exists for the position, this chain yields null and
            // focus moves to the title instead.
            var container = _listView.GetViewForPosition(position)?.FindViewById(Resource.Id.DeliveryAddressContainer);
            if (container != null)
            {
                container.SetAdaFocus();
            }
            else
            {
                SetAdaFocusOnTitle();
            }
        }

        private void OnAddressLongClicked(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            ViewModel.DeleteDeliveryAddressCommand.Execute(ViewModel.DeliveryAddresses[e.Position]);
        }
    }
}
