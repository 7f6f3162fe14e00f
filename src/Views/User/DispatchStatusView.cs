/*
 * Shows a three-step dispatch progress (prepare, pickup, delivery) by binding each step's icon,
 * title and subtitle, plus the two lines between steps, to the view model. Every binding uses
 * DispatchStatusUpdated as its source and passes the view model with a step or transition as the
 * converter parameter, so the named converters can read the current state from the view model each
 * time that property changes. All bindings go into one set that is applied once, and the button
 * container is then tied to UpdateStatusCommand.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AppCore.Annotations;
using AppCore.Converters;
using AppCore.ViewModels.User;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.BindingContext;
using Square.Picasso;

namespace AppCoreUI.Droid.Views.User {
    [HideBasket]
    public class DispatchStatusView : FragmentBase {
        protected override int LayoutId => Resource.Layout.User_DispatchStatus;

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);

            Title = GetLanguage("DispatchStatus_Title");

            var prepareImage = view.FindViewById<ImageView>(Resource.Id.PrepareImage);
            var prepareTitle = view.FindViewById<TextView>(Resource.Id.PrepareTitle);
            var prepareSubtitle = view.FindViewById<TextView>(Resource.Id.PrepareSubtitle);
            var pickupImage = view.FindViewById<ImageView>(Resource.Id.PickupImage);
            var pickupTitle = view.FindViewById<TextView>(Resource.Id.PickupTitle);
            var pickupSubtitle = view.FindViewById<TextView>(Resource.Id.PickupSubtitle);
            var deliveryImage = view.FindViewById<ImageView>(Resource.Id.DeliveryImage);
            var deliveryTitle = view.FindViewById<TextView>(Resource.Id.DeliveryTitle);
            var deliverySubtitle = view.FindViewById<TextView>(Resource.Id.DeliverySubtitle);
            var prepareToPickupTransition = view.FindViewById(Resource.Id.PrepareToPickupTransition);
            var pickupToDeliveryTransition = view.FindViewById(Resource.Id.PickupToDeliveryTransition);
            
            // Bindings added to this set do not take effect until Apply is called.
            var bindingSet = this.CreateBindingSet<DispatchStatusView, DispatchStatusViewModel>();
            
            // One tuple per step, reused for that step's image, title and subtitle so all three
            // convert against the same step.
            var prepareStatusParameter = Tuple.Create(ViewModel, DispatchProgressStep.Prepare);
            BindImage(bindingSet, prepareStatusParameter, prepareImage);
            BindTitle(bindingSet, prepareStatusParameter, prepareTitle);
            BindSubtitle(bindingSet, prepareStatusParameter, prepareSubtitle);
            
            var pickupStatusParameter = Tuple.Create(ViewModel, DispatchProgressStep.Pickup);
            BindImage(bindingSet, pickupStatusParameter, pickupImage);
            BindTitle(bindingSet, pickupStatusParameter, pickupTitle);
            BindSubtitle(bindingSet, pickupStatusParameter, pickupSubtitle);
            
            var deliveryStatusParameter = Tuple.Create(ViewModel, DispatchProgressStep.Delivery);
            BindImage(bindingSet, deliveryStatusParameter, deliveryImage);
            BindTitle(bindingSet, deliveryStatusParameter, deliveryTitle);
            BindSubtitle(bindingSet, deliveryStatusParameter, deliverySubtitle);

            // Transition lines take a DispatchStepTransition instead of a step; BindTransition
            // builds their parameter tuple itself.
            BindTransition(bindingSet, DispatchStepTransition.PrepareToPickup, prepareToPickupTransition);
            BindTransition(bindingSet, DispatchStepTransition.PickupToDelivery, pickupToDeliveryTransition);

            // Must follow every Bind call above, since it activates what is in the set at this
            // point.
            bindingSet.Apply();
            
            // Tied to the button container after the bindings are live.
            AddFocusCommand(Resource.Id.ButtonContainer, 1000, ViewModel.UpdateStatusCommand);
        }

        /// <summary>
        /// Sets the line's background color through the "DispatchStateTransitionColor" converter;
        /// the target is named by string.
        /// </summary>
        private void BindTransition(MvxFluentBindingDescriptionSet<DispatchStatusView, DispatchStatusViewModel> bindingSet,
            DispatchStepTransition stepTransition, View transitionLine) {
            bindingSet.Bind(transitionLine)
                .To(vm => vm.DispatchStatusUpdated)
                .WithConversion("DispatchStateTransitionColor", Tuple.Create(ViewModel, stepTransition))
                .For("BackgroundColor");
        }
        
        /// <summary>
        /// Sets the image through a target named "Icon", using the "DispatchStateIcon" converter
        /// for the given step.
        /// </summary>
        private void BindImage(
            MvxFluentBindingDescriptionSet<DispatchStatusView, DispatchStatusViewModel> binding,
            Tuple<DispatchStatusViewModel, DispatchProgressStep> parameter,
            ImageView image) {

            binding.Bind(image)
                .To(vm => vm.DispatchStatusUpdated)
                .WithConversion("DispatchStateIcon", parameter)
                .For("Icon");
        }

        /// <summary>
        /// Binds the title twice, once for its text and once for its color; the color converter is
        /// the same one the subtitle uses, so a step's title and subtitle share a color.
        /// </summary>
        private void BindTitle(
            MvxFluentBindingDescriptionSet<DispatchStatusView, DispatchStatusViewModel> binding,
            Tuple<DispatchStatusViewModel, DispatchProgressStep> parameter,
            TextView title) {
            
            binding.Bind(title)
                .To(vm => vm.DispatchStatusUpdated)
                .WithConversion("DispatchStateTitle", parameter)
                .For(text => text.Text);

            binding.Bind(title)
                .To(vm => vm.DispatchStatusUpdated)
                .WithConversion("DispatchStateTextColor", parameter)
                .For("TextColor");
        }

        /// <summary>
        /// Three bindings on the subtitle: text, the shared text color, and visibility, so the
        /// visibility converter can hide the subtitle for some steps.
        /// </summary>
        private void BindSubtitle(
            MvxFluentBindingDescriptionSet<DispatchStatusView, DispatchStatusViewModel> binding,
            Tuple<DispatchStatusViewModel, DispatchProgressStep> parameter,
            TextView subtitle) {
            binding.Bind(subtitle)
                .To(vm => vm.DispatchStatusUpdated)
                .WithConversion("DispatchStateSubtitle", parameter)
                .For(text => text.Text);

            binding.Bind(subtitle)
                .To(vm => vm.DispatchStatusUpdated)
                .WithConversion("DispatchStateTextColor", parameter)
                .For("TextColor");

            binding.Bind(subtitle)
                .To(vm => vm.DispatchStatusUpdated)
                .WithConversion("DispatchStateSubtitleVisibility", parameter)
                .For(text => text.Visibility);
        }

        /// <summary>
        /// Hard cast to the dispatch status view model.
        /// </summary>
        private DispatchStatusViewModel ViewModel => (DispatchStatusViewModel)base.ViewModel;
    }
}
