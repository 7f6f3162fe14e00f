// Stand-in for Xamarin.Android.Net.AndroidClientHandler: a plain HttpClientHandler that counts outstanding requests for the host.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            AndroidHost.HttpStarted();
            try
            {
                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                // The body is read in full before the outstanding-request count drops; the real
                // handler runs on Java's HttpURLConnection.
                if (response.Content != null) { await response.Content.LoadIntoBufferAsync().ConfigureAwait(false); }
                return response;
            }
            finally
            {
                AndroidHost.HttpEnded();
            }
        }
    }
}
