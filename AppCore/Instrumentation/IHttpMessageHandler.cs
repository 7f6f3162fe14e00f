using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AppCore.Instrumentation
{
    /// <summary>
    /// The platform's HTTP stack; the API client sends every request through it.
    /// </summary>
    public interface IHttpMessageHandler
    {
        Task<HttpResponseMessage> Send(HttpRequestMessage request, CancellationToken cancellationToken);
    }
}
