/*
 * List adapter for recent orders that inflates the recent-order item layout for every row. It sets
 * each row's check-in button text from the language binder and routes the button's click to the
 * manual fire order command, passing that row's item.
 */
using System.Windows.Input;
using Android.Content;
using Android.Widget;
using Android.Views;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Localization;
using AppCoreUI.Droid.Views;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid
{
    public class RecentOrdersListAdapter : MvxAdapter
    {
        readonly ICommand _manualFireOrderCommand;
        readonly IMvxLanguageBinder _language;

        public RecentOrdersListAdapter(Context context, IMvxAndroidBindingContext bindingContext, ICommand manualFireOrderCommand, IMvxLanguageBinder language) : base(context, bindingContext)
        {
            _manualFireOrderCommand = manualFireOrderCommand;
            _language = language;
        }

        protected override View GetBindableView(View convertView, object dataContext, int templateId)
        {
            // The template id passed in is ignored, so every row uses the same layout.
            View view = base.GetBindableView(convertView, dataContext, Resource.Layout.User_RecentOrders_Item);

            Button checkInButton = view.FindViewById<Button>(Resource.Id.CheckIn);
            checkInButton.Text = _language.GetText("ManualFire_CallToAction");
            // Removing the handler before adding it keeps exactly one handler on a recycled row's
            // button, so a click runs the command once.
            checkInButton.Click -= checkInButtonClicked;
            checkInButton.Click += checkInButtonClicked;
            // The row position is stored on the button, letting the single shared handler find
            // which row's item was clicked.
            checkInButton.SetTag(Resource.Id.CheckIn, GetPosition(dataContext));

            return view;
        }

        private void checkInButtonClicked(object sender, System.EventArgs e)
        {
            int position = (int)(sender as View).GetTag(Resource.Id.CheckIn);
            object item = GetRawItem(position);
            _manualFireOrderCommand.Execute(item);
        }
    }
}
