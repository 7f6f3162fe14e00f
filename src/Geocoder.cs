/*
 * Turns an address string into coordinates using Android's platform geocoder, if the device has
 * one.
 */
using System.Threading.Tasks;
using Android.Content;
using AppCore.Services;
using Android.OS;
using MvvmCross.Plugins.Location;

namespace AppCoreUI.Droid
{
	public class Geocoder : IGeocoder
	{
		private readonly Android.Locations.Geocoder _geocoder;

		public Geocoder(Context context)
		{
			// A null field marks a device without a geocoder, and GeocodeAddress checks it before
			// every lookup.
			this._geocoder = Android.Locations.Geocoder.IsPresent ? new Android.Locations.Geocoder(context) : null;
		}

		public async Task<System.Collections.Generic.IEnumerable<MvxCoordinates>> GeocodeAddress(string address)
		{
			if (this._geocoder == null)
			{
				return System.Linq.Enumerable.Empty<MvxCoordinates>();
			}
#pragma warning disable CS0618 // Type or member is obsolete
            // Asks for at most 5 matches; ConfigureAwait(false) lets the continuation run off the
            // caller's context.
            var addresses = await _geocoder.GetFromLocationNameAsync(address, 5).ConfigureAwait(false);
#pragma warning restore CS0618 // Type or member is obsolete
            // Only latitude and longitude are kept from each match.
            return System.Linq.Enumerable.Select(addresses, m => new MvxCoordinates { Latitude = m.Latitude, Longitude = m.Longitude });
		}
	}
}
