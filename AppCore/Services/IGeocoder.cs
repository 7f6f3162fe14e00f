using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Plugins.Location;

namespace AppCore.Services
{
    /// <summary>
    /// Turns an address typed by the user into coordinates.
    /// </summary>
    public interface IGeocoder
    {
        Task<IEnumerable<MvxCoordinates>> GeocodeAddress(string address);
    }
}
