/*
 * Maps a SelectionStyle from the view model to the check-mark drawable of a CheckedTextView. The
 * style picks one of two platform list-choice indicator attributes, and that attribute is resolved
 * against the application theme to a drawable resource id.
 */
using Android.Util;
using AppCore;
using AppCore.ViewModels.Adapters;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Platform;
using System;
using Android.Widget;

namespace AppCoreUI.Droid.Binding
{
    public class CheckedTextViewSelectionStyleBinding : MvxAndroidTargetBinding
    {
        public CheckedTextViewSelectionStyleBinding(CheckedTextView textView)
            : base(textView)
        {
        }
        
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(SelectionStyle);
        private CheckedTextView View => Target as CheckedTextView;

        protected override void SetValueImpl(object target, object value)
        {
            // Ticked is the fallback, so a null or non-SelectionStyle value still gets the
            // multiple-choice indicator.
            SelectionStyle style = SelectionStyle.Ticked;

            if (value is SelectionStyle)
            {
                style = (SelectionStyle)value;
            }

            var styleAttribute = Android.Resource.Attribute.ListChoiceIndicatorMultiple;

            // Radio uses the single-choice indicator attribute and every other style uses the
            // multiple-choice one.
            if (style == SelectionStyle.Radio)
            {
                styleAttribute = Android.Resource.Attribute.ListChoiceIndicatorSingle;
            }

            TypedValue tv = new TypedValue();
            // Passing true for resolveRefs follows theme references, so tv.ResourceId ends up
            // holding the drawable's resource id.
            OloApp.AppContext.Theme.ResolveAttribute(styleAttribute, tv, true);
            View.SetCheckMarkDrawable(tv.ResourceId);
        }
    }
}
