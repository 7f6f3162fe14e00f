/*
 * Feeds a list of MenuItemLabel to an MvxLinearLayout as its items source, hiding the layout when
 * there is nothing to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore.Extensions;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Binding.Droid.Views;
using OloApiClient.Entities;

namespace AppCoreUI.Droid.Binding
{
    public class MenuItemLabelSourceBinding : MvxAndroidTargetBinding
    {
        public MenuItemLabelSourceBinding(MvxLinearLayout linearLayoutView) : base(linearLayoutView)
        {
        }
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(IList<MenuItemLabel>);
        
        private MvxLinearLayout View => (MvxLinearLayout)Target;

        protected override void SetValueImpl(object target, object value)
        {
            // Gone when the value is not an IList<MenuItemLabel>, is empty, or has no label with a
            // "mobile-app" image URL. One label with such an image is enough to show the whole
            // list.
            if (!(value is IList<MenuItemLabel> source) 
             || !source.Any() 
             || source.All(mil => mil.Images?.GetImageUrl("mobile-app") == null))
            {
                View.Visibility = ViewStates.Gone;
                return;
            }

            View.Visibility = ViewStates.Visible;
            View.ItemsSource = source;
        }
    }
}
