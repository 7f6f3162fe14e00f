/*
 * One-way binding that shows an image from a URL string in an ImageView. A null, empty or
 * whitespace URL hides the view with the state given to the constructor, which is Gone by default,
 * and clears its drawable. Any other value makes the view visible and has Picasso load the URL
 * into it without the fade-in animation.
 */
using System;
using Android.Views;
using Android.Widget;
using MvvmCross;
using AppCore.Configuration;
using MvvmCross.Binding;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using MvvmCross.Binding.Droid.Target;
using Square.Picasso;

namespace AppCoreUI.Droid.Binding
{
	public class ImageViewImageUrlBinding : MvxAndroidTargetBinding
	{
		private ImageView View => Target as ImageView;

		private readonly ViewStates _hiddenViewState;

		public ImageViewImageUrlBinding(ImageView imageView, ViewStates hiddenViewState = ViewStates.Gone)
			: base(imageView)
		{
			_hiddenViewState = hiddenViewState;
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
		public override Type TargetType => typeof(string);

		protected override void SetValueImpl(object target, object value)
		{
			var url = value as string;
			if (string.IsNullOrWhiteSpace(url))
			{
				View.Visibility = _hiddenViewState;
				// Clearing the drawable stops a previous image from reappearing when the view is
				// shown again.
				View.SetImageDrawable(null);
				return;
			}

			View.Visibility = ViewStates.Visible;

			Picasso.With(View.Context)
				.Load(url)
				.NoFade()
				.Into(View);
		}
	}
}
