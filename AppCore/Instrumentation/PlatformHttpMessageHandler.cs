/*
 * Connects HttpClient's handler pipeline to the platform abstraction: each request is forwarded
 * unchanged with its cancellation token, and the returned task is passed back as is.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AppCore.Instrumentation
{
    /// <summary>
    /// Lets an HttpClient send through the platform's IHttpMessageHandler.
    /// </summary>
    public class PlatformHttpMessageHandler : HttpMessageHandler
    {
        private readonly IHttpMessageHandler _handler;
        public PlatformHttpMessageHandler(IHttpMessageHandler handler) => _handler = handler ?? throw new ArgumentNullException(nameof(handler));
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) => _handler.Send(request, cancellationToken);
    }
}
