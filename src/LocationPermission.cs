/*
 * Checks the location permission and requests it only when it is not yet granted and ask is true.
 * It reports true only for a Granted status.
 */
using System.Threading.Tasks;
using AppCore.Services;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace AppCoreUI.Droid
{
    /// <summary>
    /// Asks for the location through Plugin.Permissions, whose requests HomeView completes.
    /// </summary>
    public class LocationPermission : ILocationPermission
    {
        public async Task<bool> IsGrantedAsync(bool ask)
        {
            var status = await PermissionsImplementation.Current.CheckPermissionStatusAsync(Permission.Location);
            if (status != PermissionStatus.Granted && ask)
            {
                var results = await PermissionsImplementation.Current.RequestPermissionsAsync(Permission.Location);
                // If the results lack a Location entry, TryGetValue still overwrites status with
                // the enum's default value.
                results.TryGetValue(Permission.Location, out status);
            }

            return status == PermissionStatus.Granted;
        }
    }
}
