/*
 * HTTP handler that exposes the Android client handler's send through the instrumentation
 * interface's Send method, running each call on the thread pool.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AppCore.Instrumentation;
using Xamarin.Android.Net;

namespace AppCoreUI.Droid.Instrumentation {
    public class AndroidHttpClientHandler : AndroidClientHandler, IHttpMessageHandler {
        public Task<HttpResponseMessage> Send(HttpRequestMessage request, CancellationToken cancellationToken) {
            // Split out this task wrapper to ensure that we can get instrumented inside
            return Task.Run(() => base.SendAsync(request, cancellationToken));
        }
    }
}
