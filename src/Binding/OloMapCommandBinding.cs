/*
 * One-way binding that assigns the bound ICommand to an OloMap's Command property. The cast lets
 * null through and throws on any non-command value.
 */
using System;
using AppCoreUI.Droid.Controls;
using System.Windows.Input;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid.Binding
{
    public class OloMapCommandBinding : MvxAndroidTargetBinding
    {
        private OloMap View => (OloMap)Target;

        public OloMapCommandBinding(OloMap oloMap) : base(oloMap)
        {

        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public override Type TargetType => typeof(OloMap);

        protected override void SetValueImpl(object target, object value)
        {
            ((OloMap)target).Command = (ICommand) value;
        }
    }
}
