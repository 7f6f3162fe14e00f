using Android.Views;
using AppCore.Accessibility;
using AppCoreUI.Droid.Accessibility;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Localization;
using MvvmCross.Platform;

namespace AppCoreUI.Droid.Binding
{
    public class ADAViewStateBinding : MvxAndroidTargetBinding
    {
        protected View TargetView => (View)Target;

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override System.Type TargetType => typeof(View);

        private IMvxLanguageBinder _language;
        public ADAViewStateBinding(View target) : base(target) {
            _language = Mvx.Resolve<IMvxLanguageBinder>();
        }

        protected override void SetValueImpl(object target, object value)
        {
            // Only an exact AccessibilityPayload is handled; null, other types and subclasses
            // leave the view unchanged.
            if (value == null || value.GetType() != typeof(AccessibilityPayload))
                return;
            var payload = (value as AccessibilityPayload);

            // For accessibility services which don't understand ADA components
            TargetView.ContentDescription = payload?.GetMessage();

            // Accesibility delegate allows setting, speaking, and previewing via "Talkback"
            TargetView.SetAccessibilityDelegate(new ViewAccessibilityDelegate(new PayloadDecorator(_language, payload, null)));

            // Speak if initialized, but if text could be "" also then android speaks error. 
            var message = payload.GetMessage();
			// Announcing an empty or whitespace message makes Android speak an error, so only
			// initialized payloads with real text are announced.
			if (payload.Initialized && !string.IsNullOrWhiteSpace(message))
                TargetView.AnnounceForAccessibility(message);
        }
    }
}
