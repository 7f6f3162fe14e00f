using System;

namespace AppCore.Configuration
{
    /// <summary>
    /// Where the ordering API server is: environment variable OLO_API_URL, read on each access, default http://127.0.0.1:5080/.
    /// </summary>
    public static class ApiSettings
    {
        public const string ApiUrlVariable = "OLO_API_URL";
        public const string DefaultApiUrl = "http://127.0.0.1:5080/";

        public static Uri BaseAddress
        {
            get
            {
                var value = System.Environment.GetEnvironmentVariable(ApiUrlVariable);
                if (string.IsNullOrWhiteSpace(value) || !Uri.TryCreate(value.Trim(), UriKind.Absolute, out var uri))
                {
                    uri = new Uri(DefaultApiUrl);
                }

                // A base address without a trailing slash would drop its last segment when
                // relative paths are resolved against it.
                return uri.AbsoluteUri.EndsWith("/") ? uri : new Uri(uri.AbsoluteUri + "/");
            }
        }
    }
}
