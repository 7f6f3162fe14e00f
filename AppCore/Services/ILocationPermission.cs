using System.Threading.Tasks;

namespace AppCore.Services
{
    /// <summary>
    /// The user's permission to use the device's location.
    /// </summary>
    public interface ILocationPermission
    {
        /// <summary>
        /// True when the location is granted; when it is not and ask is true, the user is asked first.
        /// </summary>
        Task<bool> IsGrantedAsync(bool ask);
    }
}
