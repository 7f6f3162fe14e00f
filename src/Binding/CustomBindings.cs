/*
 * Accessibility bindings that change how a view is described to accessibility services, mostly by
 * replacing its accessibility delegate. Most wrap decorators in a ViewAccessibilityDelegate:
 * AppendDecorator and PrependDecorator add bound text around the spoken description, and
 * CheckedDecorator or SelectedDecorator carry a boolean parsed from the bound value.
 * ButtonTypeDecorator is passed in as the inner decorator when the view should also be reported as
 * a button. Because SetAccessibilityDelegate replaces any earlier delegate, two of these delegate
 * bindings on one view overwrite each other.
 */
using System;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Controls;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Views;
using Android.Widget;
using AppCore;
using AppCore.ViewModels.Adapters;
using MvvmCross.Binding;
using MvvmCross.Binding.Combiners;
using MvvmCross.Binding.Converters;
using MvvmCross.Binding.Droid;
using MvvmCross.Binding.Droid.Binders;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.Extensions;
using MvvmCross.Localization;
using MvvmCross.Platform;
using OloApp = AppCoreUI.Droid.OloApp;

namespace AppCoreUI.Droid.Binding
{
    /// <summary>
    /// Adds the bound text after the view's spoken description, separated by a comma and a space.
    /// </summary>
    public class AdaAppendBinding : MvxAndroidTargetBinding
    {
        private View View => Target as View;

        public AdaAppendBinding(View view)
            : base(view)
        {
        }

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            // A null value leaves whatever delegate the view already has in place.
            if (value == null)
            {
                return;
            }

            // For the value "2 items", the decorator receives ", 2 items".
            View.SetAccessibilityDelegate(
                new ViewAccessibilityDelegate(
                    new AppendDecorator($", {value}")));
        }
    }

    /// <summary>
    /// Marks the view as a button for accessibility. The bound value is ignored, so any update,
    /// null included, installs the same delegate.
    /// </summary>
    public class AdaButtonBinding : MvxAndroidTargetBinding
    {
        private View View => Target as View;

        public AdaButtonBinding(View view)
            : base(view)
        {
        }

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            View.SetAccessibilityDelegate(
                new ViewAccessibilityDelegate(
                    new ButtonTypeDecorator()));
        }
    }

    public class AdaCheckedButtonBinding : MvxAndroidTargetBinding
    {
        public AdaCheckedButtonBinding(View view)
            : base(view)
        {
        }

        private View View => Target as View;

        public override Type TargetType => typeof(View);

        protected override void SetValueImpl(object target, object value)
        {
            // A value whose string form parses as a boolean (case-insensitive "true" or "false")
            // sets the state; null or anything else leaves isChecked false.
            bool.TryParse(value?.ToString(), out bool isChecked);

            View.SetAccessibilityDelegate(
                new ViewAccessibilityDelegate(
                    new CheckedDecorator(isChecked, new ButtonTypeDecorator())));
        }
    }

    /// <summary>
    /// Sets the content description directly instead of using a delegate, and removes the view from
    /// accessibility when there is nothing to say.
    /// </summary>
    public class AdaImageViewBinding : MvxAndroidTargetBinding
    {
        public AdaImageViewBinding(View imageView)
            : base(imageView)
        {
        }

        private View View => Target as View;

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            View.ContentDescription = value as string;
            // A null, empty or whitespace-only description makes the view unfocusable and not
            // important for accessibility.
            View.Focusable = !string.IsNullOrWhiteSpace(View.ContentDescription);
            View.ImportantForAccessibility = View.Focusable
                ? ImportantForAccessibility.Yes
                : ImportantForAccessibility.No;
        }
    }

    /// <summary>
    /// Puts the bound text before the spoken description: "Total" becomes "Total, " ahead of it. A
    /// null value changes nothing.
    /// </summary>
    public class AdaPrependBinding : MvxAndroidTargetBinding
    {
        public AdaPrependBinding(View view)
            : base(view)
        {
        }

        private View View => Target as View;

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            if (value == null)
            {
                return;
            }

            View.SetAccessibilityDelegate(
                new ViewAccessibilityDelegate(
                    new PrependDecorator($"{value}, ")));
        }
    }

    /// <summary>
    /// Uses the same prefix as the prepend binding, with a ButtonTypeDecorator nested inside so the
    /// view is also reported as a button.
    /// </summary>
    public class AdaPrependTextWithButtonBinding : MvxAndroidTargetBinding
    {
        public AdaPrependTextWithButtonBinding(View view)
            : base(view)
        {
        }

        private View View => Target as View;

        public override Type TargetType => typeof(string);

        protected override void SetValueImpl(object target, object value)
        {
            if (value == null)
            {
                return;
            }

            View.SetAccessibilityDelegate(
                new ViewAccessibilityDelegate(
                    new PrependDecorator($"{value}, ", new ButtonTypeDecorator())));
        }
    }

    public class AdaSelectedBinding : MvxAndroidTargetBinding
    {

        public AdaSelectedBinding(View view)
            : base(view)
        {
        }

        private View View => Target as View;

        public override Type TargetType => typeof(View);

        protected override void SetValueImpl(object target, object value)
        {
            // Parsed the same way as the checked binding, so null or unparseable values count as
            // not selected.
            bool.TryParse(value?.ToString(), out bool isSelected);

            View.SetAccessibilityDelegate(
                new ViewAccessibilityDelegate(
                    new SelectedDecorator(isSelected)));
        }
    }

    /// <summary>
    /// Combines selected state and button role by nesting the decorators.
    /// </summary>
    public class AdaSelectedButtonBinding : MvxAndroidTargetBinding
    {
        public AdaSelectedButtonBinding(View view)
            : base(view)
        {
        }

        private View View => Target as View;

        public override Type TargetType => typeof(View);

        protected override void SetValueImpl(object target, object value)
        {
            bool.TryParse(value?.ToString(), out bool isSelected);

            View.SetAccessibilityDelegate(
                new ViewAccessibilityDelegate(
                    new SelectedDecorator(isSelected, new ButtonTypeDecorator())));
        }
    }

}
