/*
 * Generic one-way MvvmCross target binding over a view that stores a callback for applying a value
 * to layout parameters of type TParams, and reports TParams as its target type.
 */
using System;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid.Binding {
    
    public class LayoutPropertyBinding<T, TValue, TParams> : MvxAndroidTargetBinding where T : View where TParams : ViewGroup.LayoutParams {
        private Action<TValue, TParams> _setParameters;

        public LayoutPropertyBinding(T target, Action<TValue, TParams> setParameters) : base(target) {
            _setParameters = setParameters;
        }

        public override Type TargetType => typeof(TParams);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
    }
}
