/*
 * Builds an accessibility content description from two parts: a localized base message, looked up
 * through the language binder with the payload's key, and the payload's optional state message,
 * joined with a comma. The node is also marked as not clickable.
 */
using System.Text;
using Android.App;
using Android.Views;
using Android.Views.Accessibility;
using Android.Content;
using Android.Widget;
using Android.Graphics.Drawables;
using MvvmCross;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Localization;
using AppCore.Accessibility;
using AppCore.ViewModels;
using AppCore.Database.Tables;
using AppCoreUI.Droid.Extensions;

namespace AppCoreUI.Droid.Accessibility
{
    /// <summary>
    /// Decorates a view with localized accessibility text.
    /// </summary>
    public class PayloadDecorator : AccessibilityDecorator
    {
        IMvxLanguageBinder _languageBinder;
        AccessibilityPayload _payload;

        /// <summary>
        /// Calls GetMessage on every read, so OnInitializeAccessibilityNodeInfo calls it once for
        /// the blank check and again for the append. A null payload gives null here.
        /// </summary>
        string StateMessage { get => _payload?.GetMessage(); }

        public PayloadDecorator(IMvxLanguageBinder languageBinder, AccessibilityPayload payload, IAccessibilityDecorator decorator = null) : base(decorator)
        {
            _languageBinder = languageBinder;
            _payload = payload;
        }

        protected override void OnInitializeAccessibilityNodeInfo(Android.Views.View host, AccessibilityNodeInfo info)
        {
            // Ensure Talkback doesn't associate the object with the clickable action. 
            info.Clickable = false;

            StringBuilder text = new StringBuilder(_languageBinder.GetText(_payload.BaseMessageKey));
            // Example: base text "Order" and state "Ready" give "Order, Ready". A blank or
            // whitespace-only state leaves just the base text.
            if (!string.IsNullOrWhiteSpace(StateMessage))
            {
                AppendText(text, StateMessage);
            }

            info.ContentDescription = text.ToString();
        }

        void AppendText(StringBuilder text, string appendText)
        {
            if (string.IsNullOrWhiteSpace(appendText))
            {
                return;
            }

            // The comma separator is added only when earlier text exists, so an empty base message
            // yields the state message with no leading comma.
            if (text.Length > 0)
            {
                text.Append(", " + appendText);
            }
            else
            {
                text.Append(appendText);
            }
        }
    }
}
