using System.Net.Http;
using AppCore.Configuration;
using AppCore.Instrumentation;
using MvvmCross.Platform;
using OloApiClient;

namespace AppCore.Services
{
    /// <summary>
    /// Creates the ordering API client: it talks to ApiSettings.BaseAddress (OLO_API_URL) through the platform's
    /// registered IHttpMessageHandler (a plain .NET handler when none is registered).
    /// </summary>
    public static class ApiClientFactory
    {
        public static IOloClient Create()
        {
            HttpMessageHandler handler = Mvx.TryResolve<IHttpMessageHandler>(out var platformHandler) && platformHandler != null
                ? new PlatformHttpMessageHandler(platformHandler)
                : new HttpClientHandler();

            return new OloClient(handler, ApiSettings.BaseAddress.AbsoluteUri);
        }
    }
}
