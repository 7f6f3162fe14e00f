/*
 * Recolors the left border layer of a view's layered background with a theme color; the bound
 * value plays no part in the result.
 */
using System;
using Android.App;
using Android.Views;
using AppCoreUI.Droid.Extensions;
using MvvmCross.Binding.Droid.Target;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid
{
	public class LeftBorderOverrideTintBinding : MvxAndroidTargetBinding
	{
		private View View => (View)Target;

		public LeftBorderOverrideTintBinding(View relativeLayout) : base(relativeLayout)
		{
		}

		public override Type TargetType => typeof(string);

		protected override void SetValueImpl(object target, object value)
		{
			//Retrieve the underlying Left Border that we can update the colors of (note this changes app wide as it is a shared static drawable)
			var leftBorder = (Android.Graphics.Drawables.GradientDrawable) ((Android.Graphics.Drawables.LayerDrawable) View.Background).FindDrawableByLayerId(Resource.Id.LeftBorder);

			// If the theme attribute cannot be read or the color cannot be set, the exception is
			// swallowed and the border keeps its current color; the casts above are outside this
			// guard.
			try
			{
				var color = Application.Context.GetThemeColor(Resource.Attribute.olo_color_spo_border);
				leftBorder.SetColor(color.ToArgb());
			}
			catch (Exception)
			{
				//For apps without this hook up yet it will still default to the general orange as found in the backup binding
			}
		}
	}

	
}
