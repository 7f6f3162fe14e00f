// Stand-in for the ordering API client library's helper on menu label images (OloApiClient.Entities).
using System.Collections.Generic;
using System.Linq;

namespace OloApiClient.Entities
{
    public static class MenuImageExtensions
    {
        /// <summary>
        /// The URL of the image of the given group (e.g. "mobile-app"), or null.
        /// </summary>
        public static string GetImageUrl(this IEnumerable<MenuImage> images, string groupName)
        {
            return images?.FirstOrDefault(i => i.GroupName == groupName)?.Url;
        }
    }
}
