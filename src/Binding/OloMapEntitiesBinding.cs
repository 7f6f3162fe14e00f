/*
 * One-way binding that passes a sequence of BindableRestaurant to an OloMap's Restaurants
 * property. The cast lets null through and throws on any other type.
 */
using System;
using System.Collections.Generic;
using AppCore.ViewModels.Adapters;
using AppCoreUI.Droid.Controls;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid.Binding
{
    public class OloMapEntitiesBinding : MvxAndroidTargetBinding
    {
        private OloMap View => (OloMap)Target;

        public OloMapEntitiesBinding(OloMap oloMap) : base(oloMap)
        {

        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(OloMap);

        protected override void SetValueImpl(object target, object value)
        {
            ((OloMap)target).Restaurants = (IEnumerable<BindableRestaurant>) value;
        }
    }
}
