/*
 * Find-locations screen built on FindLocationsViewBase with its own layout. It sets a localized
 * title once loading completes and disposes the no-results image view after the view is destroyed.
 */
using Android.Widget;
using AppCore.ViewModels.Vendor;
using Resource = AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid.Views.Vendor
{
    public class FindLocationsView : FindLocationsViewBase
    {
		protected override int LayoutId => Resource.Layout.Vendor_FindLocations;

		protected override void OnLoadingComplete()
		{
			base.OnLoadingComplete();
			Title = GetLanguage("FindLocations_Title");
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			// The null-conditionals skip the dispose when the view or the image is absent.
			View?.FindViewById<ImageView>(Resource.Id.NoResults)?.Dispose();
		}

		FindLocationsViewModel ViewModel => (FindLocationsViewModel)base.ViewModel;
	}
}
