// Stand-in for the ordering API server's host: starts the HTTP service on a loopback address, in its own process or in a test's.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using OloApiClient;

namespace ApiServer
{
    /// <summary>
    /// A running server: its bound address and its state. Dispose stops it.
    /// </summary>
    public sealed class ServerHost : IAsyncDisposable, IDisposable
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        private readonly WebApplication _app;

        private ServerHost(WebApplication app, Store store, string address)
        {
            _app = app;
            Store = store;
            Address = address;
        }

        /// <summary>
        /// The bound address with a trailing slash, e.g. "http://127.0.0.1:5080/".
        /// </summary>
        public string Address { get; }

        public Store Store { get; }

        /// <summary>
        /// Starts the server on <paramref name="url"/> (port 0 picks a free one) with the data file (null: data.json beside the assembly).
        /// </summary>
        public static ServerHost Start(string url, string dataPath = null)
        {
            var app = Build(new string[0], url, dataPath, quiet: true, out var store);
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses.FirstOrDefault() ?? url;
            return new ServerHost(app, store, address.TrimEnd('/') + "/");
        }

        /// <summary>
        /// Runs the server until the process is stopped: --urls URL (default http://127.0.0.1:5080), --data PATH.
        /// </summary>
        public static void Run(string[] args)
        {
            string url = null;
            string dataPath = null;
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--urls")
                {
                    url = args[i + 1];
                }
                else if (args[i] == "--data")
                {
                    dataPath = args[i + 1];
                }
            }
            var app = Build(args, url ?? DefaultUrl, dataPath, quiet: false, out _);
            app.Run();
        }

        private static WebApplication Build(string[] args, string url, string dataPath, bool quiet, out Store store)
        {
            var path = dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            var seed = JsonSerializer.Deserialize<SeedData>(File.ReadAllText(path), OloJson.Options);
            store = new Store(seed);

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                Args = args.Where(a => a != "--data" && a != dataPath).ToArray(),
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            if (!quiet)
            {
                builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
                builder.Logging.SetMinimumLevel(LogLevel.Warning);
                builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            }
            builder.Services.ConfigureHttpJsonOptions(o => OloJson.Configure(o.SerializerOptions));
            builder.Services.AddSingleton(store);
            builder.Services.Configure<RouteHandlerOptions>(o => o.ThrowOnBadRequest = true);

            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                try
                {
                    await next(context);
                }
                catch (ApiError e)
                {
                    await WriteError(context, e.StatusCode, e.Message);
                }
                catch (BadHttpRequestException e)
                {
                    await WriteError(context, 400, "The request is not valid: " + e.Message);
                }
                catch (JsonException e)
                {
                    await WriteError(context, 400, "The request is not valid: " + e.Message);
                }
                catch (NullReferenceException)
                {
                    // A route called without the body it needs.
                    await WriteError(context, 400, "The request is not complete.");
                }
            });
            Routes.Map(app, store);
            return app;
        }

        private static Task WriteError(HttpContext context, int status, string message)
        {
            context.Response.Clear();
            context.Response.StatusCode = status;
            return context.Response.WriteAsJsonAsync(new { message });
        }

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
        }

        public void Dispose()
        {
            DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
