/*
 * Decorator that prefixes a node's spoken text with a type word and its position in a list, built
 * fresh each time node info is created.
 */
using AppCoreUI.Droid.Accessibility;
using MvvmCross.Localization;
using MvvmCross.Platform;

namespace AppCoreUI.Droid {
    /// <summary>
    /// Indicates to the User what item position they are in otherwise. This will inform them if they are in the 1st or 10th of 10 or 50 of 100
    /// items in a list
    /// The prefix attribute can be used to indicate what type of thing the user is interacting with. I.E. "Category" for each Category button
    /// </summary>
    public class CollectionItemDecorator : PrependDecorator {
        string _positionText;

        public CollectionItemDecorator(int position, int total, string prefix = "", IAccessibilityDecorator decorator = null)
            :base(prefix, decorator) {
            // The prefix passed to the base is only a starting value; each update replaces Text
            // with the full position text.
            Prefix = prefix;

            Position = position;
            Total = total;
            _positionText = Mvx.Resolve<IMvxLanguageBinder>().GetText("Android_ADA_CollectionItemDecorator_ItemPosition");
        }

        /// <summary>
        /// A string such as "Button" or "Category", which Talkback will speak out first "Control text is &lt;Prefix&gt;."
        /// </summary>
        public string Prefix { get; set; }

        public int Position { get; set; }
        public int Total { get; set; }

        protected override void OnInitializeAccessibilityNodeInfo(Android.Views.View host, Android.Views.Accessibility.AccessibilityNodeInfo info) {
            // For a format such as "{0} of {1}", prefix "Category", position 3 and total 10 give
            // "Category 3 of 10, ". The base then puts this before the description with one more
            // space.
            Text = Prefix + " " + string.Format(_positionText, Position, Total) + ", ";
            base.OnInitializeAccessibilityNodeInfo(host, info);
        }
    }
}
