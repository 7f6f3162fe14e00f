/*
 * Pager adapter that shows one image from the app's assets on each page. Each page is a new
 * ImageView, added to the container at once with the theme background colour. The bitmap is
 * decoded on a background task and set on the UI thread only if the view is still in the
 * container; otherwise the bitmap is recycled. DestroyItem recycles the bitmap being shown and
 * removes the view.
 */
using System.IO;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.View;
using Android.Widget;
using Java.Lang;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.Platform
{
	public class ImageFlipperPagerAdapter : PagerAdapter
	{
		private readonly string[] _images;
		private readonly Activity _activity;
		private readonly Color _imageBackground;

		public ImageFlipperPagerAdapter(Activity activity, string[] images)
		{
			_activity = activity;
			_images = images;

			_imageBackground = _activity.GetThemeColor(Resource.Attribute.olo_color_background);
		}

		public override bool IsViewFromObject(Android.Views.View view, Object @object)
		{
			// The page object returned by InstantiateItem is the ImageView itself.
			return view == @object;
		}

		public override int Count => _images.Length;

		public override Object InstantiateItem(Android.Views.ViewGroup container, int position)
		{
			var imageView = new ImageView(_activity);
			container.AddView(imageView);

			// Push Bitmap loading on to a separate thread
			System.Threading.Tasks.Task.Run(() =>
			{
				var images = _activity.Assets;

				Bitmap bmp;
				using (Stream imageStream = images.Open(_images[position]))
				{
					bmp = BitmapFactory.DecodeStream(imageStream);
				}

				_activity.RunOnUiThread(() =>
				    {
						// Verify that the view hasn't been removed from its parent before destroying it.
						if (container.IndexOfChild(imageView) >= 0)
						{
							imageView.SetImageBitmap(bmp);
						}
						else
						{
							bmp.Recycle();
						}
					}
				);
			});

			// The background colour shows while the image is still loading.
			imageView.SetBackgroundColor(_imageBackground);
			return imageView;
		}

		public override void DestroyItem(Android.Views.ViewGroup container, int position, Object @object)
		{
			var view = (ImageView)@object;
			(view.Drawable as BitmapDrawable)?.Bitmap.Recycle();
			container.RemoveView(view);
		}
	}
}
