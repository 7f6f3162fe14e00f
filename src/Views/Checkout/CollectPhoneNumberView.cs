/*
 * Checkout screen that collects a phone number. When the view is created, it finds the input,
 * picks a hint text depending on IsAdaEnabled, and may open the soft keyboard. While the screen is
 * resumed, pressing Done runs the view model's CollectNumberCommand, which is also passed to
 * AddFocusCommand once loading completes.
 */
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using AppCore.Annotations;
using AppCore.ViewModels.Checkout;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.Checkout
{
    [HideBasket]
    public class CollectPhoneNumberView : FragmentBase
    {
		private EditText _phoneNumber;

		protected override int LayoutId => Resource.Layout.Checkout_CollectPhoneNumber;

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			_phoneNumber = view.FindViewById<EditText>(Resource.Id.phoneinput);

            _phoneNumber.Hint = GetLanguage(IsAdaEnabled ? "Phone_NumberHint_Ada" : "Phone_NumberHint");
        
			// With touch exploration on, the keyboard is not opened automatically.
			if (!ViewModel.AccessibilityManager.IsTouchExploreEnabled)
			{
				_phoneNumber.ShowSoftInput();
			}
		}

		public override void OnResume()
		{
			base.OnResume();
			// The handler is added here and removed in OnPause, so only one handler is attached
			// and Done is ignored while the screen is in the background.
			_phoneNumber.EditorAction += HandleReturn;
		}

		public override void OnPause()
		{
			base.OnPause();
			_phoneNumber.EditorAction -= HandleReturn;
		}

		private void HandleReturn(object sender, TextView.EditorActionEventArgs args)
		{
			// Other IME actions, such as Next, are ignored.
			if (args.ActionId == Android.Views.InputMethods.ImeAction.Done)
			{
				ViewModel.CollectNumberCommand.Execute(this);
			}
		}

		protected override void OnLoadingComplete()
		{
			base.OnLoadingComplete();

            Title = GetLanguage("Phone_Title");

			AddFocusCommand(_phoneNumber, ViewModel.CollectNumberCommand);
		}

		private CollectPhoneNumberViewModel ViewModel => (CollectPhoneNumberViewModel)base.ViewModel;
    }
}
