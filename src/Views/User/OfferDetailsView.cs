/*
 * Applies an offer, first asking for confirmation when that would replace a reward or coupon
 * already applied. A click either runs ApplyOfferCommand directly or shows a confirm dialog whose
 * target is this fragment with one of two request codes; OnActivityResult then applies on OK or
 * returns accessibility focus to the button on cancel. When the command finishes, focus is
 * likewise returned to the apply button.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCore.Annotations;
using AppCore.ViewModels.Base;
using AppCore.ViewModels.User;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.BindingContext;
using Square.Picasso;

namespace AppCoreUI.Droid.Views.User {
    public class OfferDetailsView : FragmentBase {
        /// <summary>
        /// The two codes tell the warning dialogs apart; OnActivityResult handles both the same
        /// way.
        /// </summary>
        private const int REQUEST_CODE_OFFER_ALREADY_APPLIED_WARNING_DIALOG = 20006;
        private const int REQUEST_CODE_COUPON_ALREADY_APPLIED_WARNING_DIALOG = 20007;
        /// <summary>
        /// Kept so OnActivityResult can dismiss whichever dialog was shown last.
        /// </summary>
        private ConfirmDialogFragment _applyOfferWarningDialog;

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            
            view.FindViewById<TextView>(Resource.Id.ApplyOfferButton)
                .Click += OnRedeemCouponClicked;

            Title = GetLanguage("OfferDetails_Title");
            AddFocusCommand(OnApplyOfferCommandFinished, ViewModel.ApplyOfferCommand);
        }

        private void OnRedeemCouponClicked(object sender, EventArgs e) {
            // The reward warning wins over the coupon warning when both apply; re-applying the
            // reward with this offer's own reference shows no warning.
            if (ViewModel.CurrentlyAppliedReward != null && ViewModel.CurrentlyAppliedReward.Reference != ViewModel.Offer.Reference) {
                _applyOfferWarningDialog = ConfirmDialogFragment.GetInstanceWithTitle(
                    GetLanguage("OfferDetails_ApplyOffer_ConfirmationTitle"),
                    GetLanguage("OfferDetails_ApplyOffer_RemoveAppliedOfferWarning", ViewModel.CurrentlyAppliedReward.Label),
                    GetLanguage("Button_Ok"),
                    GetLanguage("Button_Cancel"));

                _applyOfferWarningDialog.SetTargetFragment(this, REQUEST_CODE_OFFER_ALREADY_APPLIED_WARNING_DIALOG);
                // Both dialogs use the same fragment tag.
                _applyOfferWarningDialog.Show(FragmentManager, "textInputDlg");
            }
            else if (ViewModel.IsCouponApplied) {
                _applyOfferWarningDialog = ConfirmDialogFragment.GetInstanceWithTitle(
                    GetLanguage("OfferDetails_ApplyOffer_ConfirmationTitle"),
                    GetLanguage("OfferDetails_ApplyOffer_RemoveCouponWarning"),
                    GetLanguage("Button_Ok"),
                    GetLanguage("Button_Cancel"));

                _applyOfferWarningDialog.SetTargetFragment(this, REQUEST_CODE_COUPON_ALREADY_APPLIED_WARNING_DIALOG);
                _applyOfferWarningDialog.Show(FragmentManager, "textInputDlg");
            }
            else {
                ViewModel.ApplyOfferCommand.Execute();
            }
        }

        /// <summary>
        /// A true flag uses DoubleSetAdaFocus; false uses a single SetAdaFocus after
        /// NativeAdaFocusDelayMilliseconds.
        /// </summary>
        private void SetAdaFocusOnApplyButton(bool canceled = false) {
            var button = View?.FindViewById(Resource.Id.ApplyOfferButton);

            // View is null once the fragment's view is gone, in which case nothing is focused.
            if (button == null) {
                return;
            }

            if (canceled) {
                button.DoubleSetAdaFocus();
            }
            else {
                button.SetAdaFocus(NativeAdaFocusDelayMilliseconds, true);
            }
        }

        private void OnApplyOfferCommandFinished(int resultCode) {
            // The flag passed on is true only when resultCode equals Result.Ok.
            SetAdaFocusOnApplyButton(resultCode == (int)Result.Ok);
        }

        protected override int LayoutId => Resource.Layout.User_OfferDetails;

        private OfferDetailsViewModel ViewModel => (OfferDetailsViewModel)base.ViewModel;

        public override void OnActivityResult(int requestCode, int resultCode, Intent data) {
            // Other request codes are left untouched.
            if (requestCode == REQUEST_CODE_OFFER_ALREADY_APPLIED_WARNING_DIALOG || requestCode == REQUEST_CODE_COUPON_ALREADY_APPLIED_WARNING_DIALOG) {
                _applyOfferWarningDialog?.Dismiss();

                if (resultCode == (int)Result.Ok) {
                    // Yes
                    ViewModel.ApplyOfferCommand.Execute();
                }
                else {
                    // On cancel the offer is not applied and focus goes back to the apply button.
                    SetAdaFocusOnApplyButton(true);
                }
            }
        }
    }
}
