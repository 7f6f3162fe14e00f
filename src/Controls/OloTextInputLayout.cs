using System;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AppCoreUI.Droid.Controls
{
	/// <summary>
	/// Re-applies the hint once after the first layout, so the floating label takes its text from
	/// the EditText hint.
	/// </summary>
	public class OloTextInputLayout : TextInputLayout
	{
		private string _hint;
		private bool _hintSet;

		public OloTextInputLayout (Context context) : base (context)
		{
		}

		public OloTextInputLayout (Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}

		protected OloTextInputLayout (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public override void AddView (View child, int index, ViewGroup.LayoutParams @params)
		{
			var editText = child as EditText;
            // Captures the child EditText's hint as it is added. This is the fallback used in
            // OnDraw if the EditText hint is blank by then.
            if (editText != null)
			    _hint = editText.Hint;

			base.AddView (child, index, @params);
		}

		protected override void OnDraw (Canvas canvas)
		{
			// This runs only once, on the first draw after layout, guarded by _hintSet.
			if (!_hintSet && ViewCompat.IsLaidOut (this)) {
				// hide the hint that has been set, but save value so that the hint can be repositioned in the floating
				// label appropriately when the control is focused with a value and the hint just goes above the box
				Hint = null;
				var hint = EditText.Hint;
				if (!string.IsNullOrWhiteSpace (hint))
				{
					_hint = hint;
				}

				Hint = _hint;
				_hintSet = true;
			}

			base.OnDraw (canvas);
		}
	}
}
