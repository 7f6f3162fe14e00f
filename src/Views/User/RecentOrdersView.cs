/*
 * Lists recent orders in a ListView through an adapter that gets the binding context, the view
 * model's manual fire command and its language source, and sets the title once loading completes.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCore.Annotations;
using AppCore.ViewModels.User;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.Droid.BindingContext;

namespace AppCoreUI.Droid.Views.User {
    public class RecentOrdersView : FragmentBase {
        protected override int LayoutId => Resource.Layout.User_RecentOrders;

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            
            var listView = view.FindViewById<ListView>(Resource.Id.RecentOrdersList);
            // The binding context is cast to the Android binding context interface the adapter
            // requires.
            var adapter = new RecentOrdersListAdapter(View.Context, (IMvxAndroidBindingContext)BindingContext, ViewModel.ManualFireOrderCommand, ViewModel.Language);
            listView.Adapter = adapter;
            
            // Items are assigned after the adapter is attached to the list.
            adapter.ItemsSource = ViewModel.RecentOrders;
        }

        protected override void OnLoadingComplete() {
            base.OnLoadingComplete();

            Title = GetLanguage("RecentOrders_Title");    
        }

        public override void OnDestroyView() {
            base.OnDestroyView();
            
            // Disposes the managed wrapper of the NoRecents image; the null-conditionals skip this
            // when the view or image is gone.
            View?.FindViewById<ImageView>(Resource.Id.NoRecents)?.Dispose();
        }

        private RecentOrdersViewModel ViewModel => (RecentOrdersViewModel)base.ViewModel;
    }
}
