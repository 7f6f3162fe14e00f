/*
 * One-way MvvmCross target binding that sets a LinearLayout's orientation from a bound Orientation
 * value and then invalidates the layout.
 */
using System;
using Android.Widget;
using AppCore.UiCore.Microinteractions;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;

namespace AppCoreUI.Droid {

	/// <summary>
	/// Binding to add support to animate the LinearLayout Orientation
	/// Orientation Enum; 0 = Horizontal, 1 = Vertical
	/// </summary>
	public class LinearLayoutOrientationBinding : MvxAndroidTargetBinding {
		public LinearLayoutOrientationBinding(LinearLayout target) : base(target) {
		}

		public override Type TargetType => typeof(Orientation);

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

		protected override void SetValueImpl(object target, object value) {
			// A null value leaves the orientation unchanged.
			if (value == null)
				return;

			var linearLayout = target as LinearLayout;
			// The value must be a boxed Orientation; any other type fails this cast.
			var orientation = (Orientation) value;

			linearLayout.Orientation = orientation;

			//Necessary to help push the layout to the top during animation form previous positioning
			linearLayout.Invalidate();
		}
	}
}
