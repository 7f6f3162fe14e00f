/*
 * Shows a placed order and the actions on it. OnViewCreated looks up the buttons, sets up the
 * check-in call-to-action and subscribes to the view model's PropertyChanged and
 * SafeOperationCompleted events. When loading completes with an order present, it lists one row
 * per product and wires the click handlers and focus commands. The cancel confirmation, check-in
 * tutorial and two text-input dialogs (account password, favorite name) run as fragments. Their
 * results come back through OnActivityResult or DialogButtonClicked, which copy input into the
 * view model and run its commands. OnDestroyView detaches the click, dialog and view-model
 * handlers added earlier.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AppCore;
using AppCore.Extensions;
using AppCore.UserTask.ConvertGuestToAccount;
using AppCore.ViewModels.Base;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.BindingContext;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace AppCoreUI.Droid.Views.Checkout
{
    public abstract class OrderDisplayViewBase : FragmentBase
    {
        private LinearLayout _linearLayoutProducts;
        private ImageView _checkInTutorial;
        private TextView _reviewButton;
        private TextView _cancelOrderButton;
        private TextView _saveFavoriteButton;
        private TextView _createAccountButton;
        private TextView _reorderButton;
        private FloatingCallToActionButton _checkInButton;

        /// <summary>
        /// Request codes given to SetTargetFragment; OnActivityResult tells the returning dialog
        /// apart only by these values, so the ones it checks must stay distinct.
        /// </summary>
        private const int REQUEST_ORDER_CANCEL_CONFIRM_DIALOG = 20006;
        private const int REQUEST_CODE_FAVORITE_NAME_INPUT_DIALOG = 20007;
        private const int REQUEST_CODE_CREATE_ACCOUNT_DIALOG = 20008;

        private const int RequestCodeShowManualFireTutorial = 20015;

        /// <summary>
        /// Tags under which the text-input dialogs are shown and later found again with
        /// FindFragmentByTag; changing a tag breaks lookup of a dialog already in the fragment
        /// manager.
        /// </summary>
        private const string CREATE_ACCOUNT_DIALOG_FRAGMENT_TAG = "CreateAccountDialogFragment";
        private const string SAVE_FAVORITE_DIALOG_FRAGMENT_TAG = "SaveFavoriteDialogFragment";

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            _reviewButton = view.FindViewById<TextView>(Resource.Id.ButtonReview);
            _linearLayoutProducts = view.FindViewById<LinearLayout>(Resource.Id.LinearLayoutItems);
            _cancelOrderButton = View.FindViewById<TextView>(Resource.Id.CancelOrder);
            _saveFavoriteButton = view.FindViewById<TextView>(Resource.Id.SaveFavorite);
            _createAccountButton = view.FindViewById<TextView>(Resource.Id.CreateAccount);
            _reorderButton = view.FindViewById<TextView>(Resource.Id.Reorder);
            _checkInTutorial = view.FindViewById<ImageView>(Resource.Id.checkin_tutorial);
            // The tutorial image is announced with the restaurant's about-manual-fire text, the
            // same text ClickCheckInTutorial uses as the dialog title.
            _checkInTutorial.ContentDescription = ViewModel.Restaurant.GetAboutManualFire(ViewModel.Language);
            _checkInButton = view.FindViewById<FloatingCallToActionButton>(Resource.Id.CheckInButton);

            // Sets the initial call-to-action state; later changes arrive through
            // OnViewModelPropertyChanged.
            UpdateCheckInButton();
            // Only dialogs the fragment manager already holds under their tags get handlers here.
            // The subscription made in GetCreateAccountDialog or GetSaveFavoriteDialog belongs to
            // the fragment instance that method created.
            RegisterDialogEvents();

            ViewModel.SafeOperationCompleted += OnSafeOperationCompleted;
            ViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names refresh the button; any other property change is
            // ignored here.
            if (e.PropertyName == nameof(ViewModel.CanManualFire) || e.PropertyName == nameof(ViewModel.IsPendingCheckIn))
            {
                UpdateCheckInButton();
            }
        }

        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();

            // Cleared first, so a repeated completion rebuilds the product list instead of
            // appending a second copy of every row.
            _linearLayoutProducts.RemoveAllViews();

            if (ViewModel.Order != null)
            {
                // Actions are wired only when an order exists, which keeps buttons inert on an
                // empty order; each is detached first, so a second completion wires it once.
                _checkInTutorial.Click -= ClickCheckInTutorial;
                _checkInTutorial.Click += ClickCheckInTutorial;
                _reviewButton.Click -= LoadPlayStoreAppPage;
                _reviewButton.Click += LoadPlayStoreAppPage;
                _cancelOrderButton.Click -= ConfirmOrderCancellation;
                _cancelOrderButton.Click += ConfirmOrderCancellation;
                _saveFavoriteButton.Click -= ClickSaveFavorite;
                _saveFavoriteButton.Click += ClickSaveFavorite;
                _createAccountButton.Click -= ClickCreateAccount;
                _createAccountButton.Click += ClickCreateAccount;

                foreach (var product in ViewModel.Order.Products)
                {
                    // Inflated with binding support and no parent; AddView below attaches it to
                    // the list.
                    View productView = this.BindingInflate(Resource.Layout.OrderDisplay_Item, null);
                    var productDescriptionTextView = productView.FindViewById<TextView>(Resource.Id.OrderDetailItem);
                    // The localized template receives the quantity first and the name second, e.g.
                    // 2 and the product name.
                    productDescriptionTextView.Text = GetLanguage(
                        "OrderDisplay_ProductQuantity",
                        product.Quantity,
                        product.Name);
                    _linearLayoutProducts.AddView(productView);
                }

                AddFocusCommand(_createAccountButton, 1000, ViewModel.ConvertToAccountCommand);
                AddFocusCommand(_reorderButton, ViewModel.ReOrderCommand);
                AddFocusCommand(_saveFavoriteButton, ViewModel.SaveFavoriteCommand);
                AddFocusCommand(_cancelOrderButton, ViewModel.CancelOrderCommand);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // Runs on a thread-pool thread and is not awaited, so OnResume returns at once. A
            // resulting IsPendingCheckIn change reaches the button through
            // OnViewModelPropertyChanged.
            Task.Run(async () =>
            {
                await ViewModel.UpdatePendingCheckInStatus();
            });
        }

        /// <summary>
        /// Routes results of dialogs shown with SetTargetFragment by request code. Declining
        /// cancellation, leaving the favorite prompt without Yes, or closing the tutorial returns
        /// accessibility focus to the control that opened the dialog.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == REQUEST_ORDER_CANCEL_CONFIRM_DIALOG)
            {
                if (resultCode == (int)DialogButtonResult.Yes)
                {
                    // Only an explicit Yes cancels the order; any other result code counts as a
                    // refusal.
                    ViewModel.CancelOrderCommand.Execute(null);
                }
                else
                {
                    _cancelOrderButton?.DoubleSetAdaFocus();
                }
            }
            else if (requestCode == REQUEST_CODE_FAVORITE_NAME_INPUT_DIALOG)
            {
                if (resultCode != (int)DialogButtonResult.Yes)
                {
                    _saveFavoriteButton.DoubleSetAdaFocus();
                }
            }
            else if (requestCode == RequestCodeShowManualFireTutorial)
            {
                _checkInTutorial?.DoubleSetAdaFocus();
            }
        }

        /// <summary>
        /// Undoes the subscriptions from OnViewCreated and OnLoadingComplete; each view field is
        /// null-checked before its handler is removed.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (_checkInTutorial != null)
            {
                _checkInTutorial.Click -= ClickCheckInTutorial;
            }

            if (_reviewButton != null)
            {
                _reviewButton.Click -= LoadPlayStoreAppPage;
            }

            if (_cancelOrderButton != null)
            {
                _cancelOrderButton.Click -= ConfirmOrderCancellation;
            }

            if (_saveFavoriteButton != null)
            {
                _saveFavoriteButton.Click -= ClickSaveFavorite;
            }

            if (_createAccountButton != null)
            {
                _createAccountButton.Click -= ClickCreateAccount;
            }

            UnregisterDialogEvents();

            ViewModel.SafeOperationCompleted -= OnSafeOperationCompleted;
            ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        /// <summary>
        /// Looks dialogs up without creating them, so only dialogs already in the fragment manager
        /// receive a handler.
        /// </summary>
        private void RegisterDialogEvents()
        {
            var createAccountDialog = GetCreateAccountDialog();
            if (createAccountDialog != null)
            {
                createAccountDialog.DialogButtonClicked += OnCreateAccountDialogButtonClicked;
            }

            var saveFavoriteDialog = GetSaveFavoriteDialog();
            if (saveFavoriteDialog != null)
            {
                saveFavoriteDialog.DialogButtonClicked += OnSaveFavoriteDialogButtonClicked;
            }
        }

        private void UnregisterDialogEvents()
        {
            var createAccountDialog = GetCreateAccountDialog();
            if (createAccountDialog != null)
            {
                createAccountDialog.DialogButtonClicked -= OnCreateAccountDialogButtonClicked;
            }

            var saveFavoriteDialog = GetSaveFavoriteDialog();
            if (saveFavoriteDialog != null)
            {
                saveFavoriteDialog.DialogButtonClicked -= OnSaveFavoriteDialogButtonClicked;
            }
        }

        /// <summary>
        /// Picks the floating button's action by priority: check-in when the order needs it, else
        /// manual fire when allowed, else none. Visibility follows ActionClick, so with no action
        /// the button is Gone and its old text is never shown.
        /// </summary>
        private void UpdateCheckInButton()
        {
            if (ViewModel.OrderNeedsOloCheckin)
            {
                _checkInButton.ActionText = ViewModel.Language.GetText("OrderDisplay_OloCurbsideNotification_CheckIn");
                _checkInButton.ActionClick = ViewModel.OloCurbisdeArrivedCommand;
            }
            else if (ViewModel.CanManualFire)
            {
                _checkInButton.ActionText = ViewModel.Language.GetText("ManualFire_CallToAction");
                _checkInButton.ActionClick = ViewModel.ManualFireOrderCommand;
            }
            else
            {
                _checkInButton.ActionClick = null;
            }

            _checkInButton.Visibility = _checkInButton.ActionClick == null
                ? ViewStates.Gone
                : ViewStates.Visible;
        }

        /// <summary>
        /// Logs the review event, then opens the store page for this app's package. The market
        /// scheme needs an installed store app; when no activity handles it, the
        /// ActivityNotFoundException branch opens the web store page instead.
        /// </summary>
        private void LoadPlayStoreAppPage(object sender, EventArgs eventArgs)
        {
            ViewModel.LogStoreReviewEvent();

            string package = Activity.PackageName;

            try
            {
                var intent = new Intent(Intent.ActionView)
                    .SetData(Android.Net.Uri.Parse(
                        $"market://details?id={package}"));
                StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                var intent = new Intent(Intent.ActionView)
                    .SetData(Android.Net.Uri.Parse(
                        $"http://play.google.com/store/apps/details?id={package}"));
                StartActivity(intent);
            }
        }

        private void ClickCheckInTutorial(object sender, EventArgs e)
        {
            // The dialog reports back with RequestCodeShowManualFireTutorial, which lets
            // OnActivityResult return focus to the tutorial image.
            var dialog = ConfirmDialogFragment.GetInstanceWithTitle(
                ViewModel.Restaurant.GetAboutManualFire(ViewModel.Language),
                GetLanguage("ManualFire_Tutorial"),
                "Ok",
                null);

            dialog.SetTargetFragment(this, RequestCodeShowManualFireTutorial);
            // Not cancelable, so back or an outside touch does not dismiss it; only its Ok button
            // closes it.
            dialog.Cancelable = false;
            dialog.Show(FragmentManager, "checkInTutorial");

        }

        private void ClickSaveFavorite(object sender, EventArgs eventArgs)
        {
            // Reuses a favorite dialog already registered under the tag, or creates one with its
            // handler attached.
            var dialog = GetSaveFavoriteDialog(true);
            dialog.SetTargetFragment(this, REQUEST_CODE_FAVORITE_NAME_INPUT_DIALOG);
            dialog.Show(FragmentManager, SAVE_FAVORITE_DIALOG_FRAGMENT_TAG);
        }

        private void ClickCreateAccount(object sender, EventArgs eventArgs)
        {
            // No target fragment is set, so the outcome arrives only through DialogButtonClicked,
            // never through OnActivityResult.
            GetCreateAccountDialog(true).Show(FragmentManager, CREATE_ACCOUNT_DIALOG_FRAGMENT_TAG);
        }

        private void ConfirmOrderCancellation(object sender, EventArgs e)
        {
            var dialog = ConfirmDialogFragment.GetInstance(
                GetLanguage("OrderDisplay_CancelConfirm"),
                GetLanguage("Dialog_Yes"),
                GetLanguage("Dialog_No"));
            dialog.SetTargetFragment(this, REQUEST_ORDER_CANCEL_CONFIRM_DIALOG);
            dialog.Show(FragmentManager, "orderCancelConfirmDlg");
        }

        /// <summary>
        /// AutoDismissOnButtonClick is false, so Submit leaves the dialog open. It closes on Cancel
        /// here, or in OnSafeOperationCompleted once the user is logged in. Cancel clears the
        /// password; Submit stores the typed text (empty if the sender is not a text-input dialog)
        /// and runs the command.
        /// </summary>
        private void OnCreateAccountDialogButtonClicked(object sender, DialogFragmentBase.ButtonClickEventArgs args)
        {
            var dialog = sender as TextInputDialogFragment;

            if (args.Button == DialogButtonResult.Cancel)
            {
                ViewModel.Password = string.Empty;
                dialog?.DismissAllowingStateLoss();
                ViewModel.DialogCanceledFromCommand(ViewModel.ConvertToAccountCommand);
            }
            else
            {
                ViewModel.Password = dialog?.InputText ?? string.Empty;
                ViewModel.ConvertToAccountCommand.Execute(null);
            }
        }

        /// <summary>
        /// Same pattern for the favorite name: Cancel clears it and closes the dialog. Submit
        /// stores the text and runs the save command, and the dialog stays open until
        /// OnSafeOperationCompleted reports a successful save.
        /// </summary>
        private void OnSaveFavoriteDialogButtonClicked(object sender, DialogFragmentBase.ButtonClickEventArgs args)
        {
            var dialog = sender as TextInputDialogFragment;

            if (args.Button == DialogButtonResult.Cancel)
            {
                ViewModel.FavoriteName = string.Empty;
                dialog?.DismissAllowingStateLoss();
                ViewModel.DialogCanceledFromCommand(ViewModel.SaveFavoriteCommand);
            }
            else
            {
                ViewModel.FavoriteName = dialog?.InputText ?? string.Empty;
                ViewModel.SaveFavoriteCommand.Execute(null);
            }
        }

        /// <summary>
        /// Reacts to the end of a guarded view-model operation, identified by its busy-flag
        /// property name. Account creation is judged by whether the user is now logged in, not by
        /// args.Successful. A failure clears the stored password or favorite name and leaves the
        /// dialog open for another attempt.
        /// </summary>
        private void OnSafeOperationCompleted(object sender, ViewModelBase.SafeOperationCompletedEventArgs args)
        {
            if (args.PropertyName == nameof(ViewModel.IsCreatingAccount))
            {
                if (ViewModel.StateManager.IsUserLoggedIn)
                {
                    GetCreateAccountDialog()?.DismissAllowingStateLoss();
                }
                else
                {
                    ViewModel.Password = string.Empty;
                }
            }
            else if (args.PropertyName == nameof(ViewModel.IsSavingFavorite))
            {
                if (args.Successful)
                {
                    GetSaveFavoriteDialog()?.DismissAllowingStateLoss();
                }
                else
                {
                    ViewModel.FavoriteName = string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the dialog registered under the tag, or null. With createIfNeeded it builds a
        /// password prompt and subscribes the handler itself, so callers must not subscribe again.
        /// A newly built dialog is found by tag only after it has been shown.
        /// </summary>
        private TextInputDialogFragment GetCreateAccountDialog(bool createIfNeeded = false)
        {
            TextInputDialogFragment fragment = FragmentManager.FindFragmentByTag(CREATE_ACCOUNT_DIALOG_FRAGMENT_TAG) as TextInputDialogFragment;

            if (fragment == null && createIfNeeded)
            {
                fragment = TextInputDialogFragment.GetInstance(
                    GetLanguage("OrderDisplay_CreateAccount_PasswordPromptTitle"),
                    GetLanguage("OrderDisplay_CreateAccount_PasswordPromptHint"),
                    GetLanguage("OrderDisplay_CreateAccount_PasswordPromptMessage"),
                    GetLanguage("Button_Submit"),
                    GetLanguage("Button_Cancel"));
                fragment.AutoDismissOnButtonClick = false;
                // Combining the text class with the password variation masks the typed characters.
                fragment.TextInputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                fragment.DialogButtonClicked += OnCreateAccountDialogButtonClicked;
            }

            return fragment;
        }

        /// <summary>
        /// Same lookup-or-create pattern as GetCreateAccountDialog, for the favorite name and
        /// without a message line.
        /// </summary>
        private TextInputDialogFragment GetSaveFavoriteDialog(bool createIfNeeded = false)
        {
            TextInputDialogFragment fragment = FragmentManager.FindFragmentByTag(SAVE_FAVORITE_DIALOG_FRAGMENT_TAG) as TextInputDialogFragment;

            if (fragment == null && createIfNeeded)
            {
                fragment = TextInputDialogFragment.GetInstance(
                    GetLanguage("OrderDisplay_FavoritePrompt"),
                    GetLanguage("OrderDisplay_FavoritePromptPlaceholder"),
                    null,
                    GetLanguage("Button_Submit"),
                    GetLanguage("Button_Cancel"));
                fragment.AutoDismissOnButtonClick = false;
                fragment.DialogButtonClicked += OnSaveFavoriteDialogButtonClicked;
            }

            return fragment;
        }

        /// <summary>
        /// A direct cast, so a fragment bound to another view model type throws
        /// InvalidCastException on first access.
        /// </summary>
        private AppCore.ViewModels.Base.OrderDisplayViewModelBase ViewModel => (AppCore.ViewModels.Base.OrderDisplayViewModelBase)base.ViewModel;
    }
}
