/*
 * Fragment that pages through a titled set of asset images, with a row of dot indicators.
 * GetInstance stores the file names and title in the arguments bundle, and OnCreate reads them
 * back. OnCreateView builds the pager with ImageFlipperPagerAdapter, attaches the indicator
 * listener, draws the first indicator row and updates the title bar.
 */
using System;
using System.Linq;
using Android.Content;
using AppCore.Configuration;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Graphics.Drawables;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Views.Platform
{
	public class ImageFlipperViewFragment : Fragment
	{
		ViewPager _viewPager;
		string[] _images;
		string _title;

		/// <summary>
		/// Rebuilds the indicator row each time a page is selected. The two drawables are loaded
		/// and tinted once: the body-text colour for other pages and the accent colour for the
		/// current page.
		/// </summary>
		class OnPageChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
		{
			readonly LinearLayout _linearLayout;
			readonly int _totalPages;
			readonly Context _context;
			readonly Drawable _pageIndicator;
			readonly Drawable _currentPageIndicator;

			public OnPageChangeListener(Context context, LinearLayout linearLayout, int totalPages)
			{
				_linearLayout = linearLayout;
				_totalPages = totalPages;
				_context = context;

				_pageIndicator = _context.Resources.GetDrawable(Resource.Drawable.ImageFlipper_PageIndicator);
				_pageIndicator.SetLegacyTint(_context.GetThemeColor(Resource.Attribute.olo_color_body_text));
				_currentPageIndicator = _context.Resources.GetDrawable(Resource.Drawable.ImageFlipper_PageIndicatorCurrent);
				_currentPageIndicator.SetLegacyTint(_context.GetThemeColor(Resource.Attribute.olo_color_body_accent));
			}

			public void OnPageScrollStateChanged(int state)
			{
			}

			public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
			{
			}

			public void OnPageSelected(int position)
			{
				_linearLayout.RemoveAllViews();

				// Each page gets one 20dp indicator with 10dp margins on each side. For 3 pages at
				// position 1, the row reads normal, current, normal.
				for (int i = 0; i < _totalPages; i++)
				{
					var imageView = new ImageView(_context);
					var size = _context.DpToPx(20);
					var layoutParams = new LinearLayout.LayoutParams(size, size)
					{
						LeftMargin = size / 2,
						RightMargin = size / 2,
					};

					imageView.LayoutParameters = layoutParams;
					imageView.SetImageDrawable(position == i ? _currentPageIndicator : _pageIndicator);
					_linearLayout.AddView(imageView);
				}
			}
		}

		/// <summary>
		/// The constructor is private, so instances come from GetInstance with their arguments set.
		/// </summary>
		ImageFlipperViewFragment()
		{
		}

		public static ImageFlipperViewFragment GetInstance(ImageFlipperMenuItem menu)
		{
			var bundle = new Bundle();
			bundle.PutStringArray("images", menu.ImageFileNames.ToArray());
			bundle.PutString("title", menu.Text);

			return new ImageFlipperViewFragment { Arguments = bundle };
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			_images = Arguments.GetStringArray("images");
			_title = Arguments.GetString("title");
		}

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			// The layout is inflated with no parent, and the returned view becomes the fragment's
			// view.
			var view = inflater.Inflate(Resource.Layout.Platform_ImageFlipper, null);
			var linearLayout = view.FindViewById<LinearLayout>(Resource.Id.LinearLayoutPageIndicator);

			_viewPager = view.FindViewById<ViewPager>(Resource.Id.ViewPager);
			var pageListener = new OnPageChangeListener(Activity, linearLayout, _images.Length);
			_viewPager.SetOnPageChangeListener(pageListener);
			_viewPager.Adapter = new ImageFlipperPagerAdapter(Activity, _images);
			// The listener is not called for the page shown first, so the initial indicator row is
			// drawn here.
			pageListener.OnPageSelected(_viewPager.CurrentItem);

			Activity.UpdateTitleBar(_title);

			return view;
		}
	}
}
