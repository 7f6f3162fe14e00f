/*
 * Maps links of the app's scheme to screens: the host and path segments pick a view model and its
 * parameters, and the query can supply ids or sign-in results. The scheme comes from
 * IAppConfiguration.UrlScheme, falling back to DefaultScheme when that is blank. A link whose
 * first segment is the external-login host opens no screen; its token or error goes to the waiting
 * sign-in view model instead, and each token is completed at most once per process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AppCore.Configuration;
using AppCore.Presentation;
using AppCore.ViewModels;
using AppCore.ViewModels.Checkout;
using AppCore.ViewModels.User;
using AppCore.ViewModels.Vendor;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace AppCore.Services
{
    /// <summary>
    /// Opens the screen a link of the app's scheme names (dalvedex://restaurant/{id}, order/{id}, basket, ...), and completes external sign-ins.
    /// </summary>
    public static class UrlProcessor
    {
        public const string DefaultScheme = "dalvedex";
        public const string ExternalLoginHost = "externallogin";
        /// <summary>
        /// Tokens already completed; shared across calls and threads, so access is locked.
        /// </summary>
        private static readonly HashSet<string> ProcessedTokens = new HashSet<string>();

        public static bool HandleNavigationResult(string uri, IPresenter presenter)
        {
            // Blank, unparseable, relative or foreign-scheme links are reported as not handled.
            if (string.IsNullOrWhiteSpace(uri) || !Uri.TryCreate(uri.Trim(), UriKind.Absolute, out var link) || !IsAppLink(link))
            {
                return false;
            }

            var segments = Segments(link);
            var query = ParseQuery(link.Query);
            if (segments.Count == 0)
            {
                return false;
            }

            if (segments[0].Equals(ExternalLoginHost, StringComparison.OrdinalIgnoreCase))
            {
                // Sign-in links count as handled whatever their query holds, since
                // CompleteExternalLogin returns true on every path.
                return CompleteExternalLogin(query, null);
            }

            var request = CreateRequest(segments, query);
            if (request == null)
            {
                Mvx.Warning("Link {0} names no screen", uri);
                return false;
            }

            // A given presenter shows the request directly; otherwise the result is whether a
            // registered view dispatcher accepts it.
            if (presenter != null)
            {
                presenter.Show(request);
                return true;
            }

            return Mvx.TryResolve<IMvxViewDispatcher>(out var dispatcher) && dispatcher.ShowViewModel(request);
        }

        public static bool ProcessExternalAuthUri(Uri uri, ExternalLoginViewModel viewModel)
        {
            var returnUri = viewModel?.ReturnUri;
            // With a ReturnUri, scheme, host and path must match it ignoring case, the query and a
            // trailing slash; without one the link must be an app link whose first segment is the
            // external-login host.
            var isReturn = uri != null && uri.IsAbsoluteUri && (!string.IsNullOrEmpty(returnUri)
                ? uri.GetLeftPart(UriPartial.Path).TrimEnd('/').Equals(returnUri.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)
                : IsAppLink(uri) && ExternalLoginHost.Equals(Segments(uri).FirstOrDefault(), StringComparison.OrdinalIgnoreCase));
            return isReturn && CompleteExternalLogin(ParseQuery(uri.Query), viewModel);
        }

        private static bool IsAppLink(Uri uri)
        {
            var scheme = Mvx.TryResolve<IAppConfiguration>(out var configuration) ? configuration?.UrlScheme : null;
            return string.Equals(uri.Scheme, string.IsNullOrWhiteSpace(scheme) ? DefaultScheme : scheme, StringComparison.OrdinalIgnoreCase);
        }

        private static bool CompleteExternalLogin(IDictionary<string, string> query, ExternalLoginViewModel viewModel)
        {
            if (query.TryGetValue("token", out var token) && !string.IsNullOrEmpty(token))
            {
                lock (ProcessedTokens)
                {
                    // A repeated token returns true without starting the sign-in a second time.
                    if (!ProcessedTokens.Add(token))
                    {
                        return true;
                    }
                }

                // The completion is not awaited: the link counts as handled at once, and the
                // continuation only logs a failure.
                var login = viewModel != null ? viewModel.CompleteExternalLoginAsync(token) : ExternalLoginViewModel.CompletePendingLoginAsync(token);
                login.ContinueWith(t => Mvx.Error("External sign-in failed: {0}", t.Exception?.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);
                return true;
            }

            // With no usable token, the error (null when absent) goes to the given view model,
            // else to the pending one; with neither it is dropped.
            query.TryGetValue("error", out var error);
            (viewModel ?? ExternalLoginViewModel.Pending)?.ExternalLoginFailed(error);
            return true;
        }

        /// <summary>
        /// The first segment picks the screen, the second is an id and the third a detail screen;
        /// e.g. restaurant/42/info gives VendorInfoViewModel with restaurantId 42, while
        /// restaurant/abc gives null because the id is not a number.
        /// </summary>
        private static MvxViewModelRequest CreateRequest(IList<string> segments, IDictionary<string, string> query)
        {
            var argument = segments.Count > 1 ? segments[1] : null;
            var detail = segments.Count > 2 ? segments[2].ToLowerInvariant() : null;
            switch (segments[0].ToLowerInvariant())
            {
                case "home":
                    return Request(typeof(HomeViewModel));
                case "menu":
                case "restaurant":
                    // The path id wins over the restaurantId query value, and parsing then
                    // printing normalises it, e.g. 007 becomes 7.
                    var id = long.TryParse(argument ?? Value(query, "restaurantId"), out var restaurantId) ? restaurantId.ToString() : null;
                    var type = detail == "info" ? typeof(VendorInfoViewModel) : detail == "location" ? typeof(VendorLocationViewModel) : typeof(VendorMenuViewModel);
                    return id == null ? null : Request(type, ("restaurantId", id));
                case "locations":
                    return Request(typeof(FindLocationsViewModel));
                case "order":
                    var orderId = argument ?? Value(query, "orderId");
                    // Without an order id the recent-orders list opens; order ids are passed on as
                    // given, without parsing.
                    return string.IsNullOrEmpty(orderId) ? Request(typeof(RecentOrdersViewModel))
                        : Request(detail == "status" ? typeof(DispatchStatusViewModel) : typeof(OrderDetailsViewModel), ("orderId", orderId));
                case "recentorders":
                    return Request(typeof(RecentOrdersViewModel));
                case "favorites":
                    return Request(typeof(FavoritesViewModel));
                case "basket":
                    return Request(typeof(BasketViewModel));
                case "login":
                    return Request(typeof(LoginViewModel));
                default:
                    return null;
            }
        }

        /// <summary>
        /// The parameter pairs become the bundle, and the request is tagged as coming from a
        /// bookmark.
        /// </summary>
        private static MvxViewModelRequest Request(Type viewModelType, params (string Key, string Value)[] parameters) =>
            new MvxViewModelRequest(viewModelType, new MvxBundle(parameters.ToDictionary(p => p.Key, p => p.Value)), null, new MvxRequestedBy(MvxRequestedByType.Bookmark, "link"));

        private static IList<string> Segments(Uri uri) => new[] { uri.Host }.Concat(uri.AbsolutePath.Split('/'))
            .Where(s => !string.IsNullOrEmpty(s)).Select(WebUtility.UrlDecode).ToList();

        /// <summary>
        /// Keys match ignoring case and a repeated key keeps its last value; a part without = maps
        /// to an empty string, e.g. ?a=1&amp;A=2&amp;b gives a=2 and b empty.
        /// </summary>
        private static IDictionary<string, string> ParseQuery(string query) => (query ?? string.Empty).TrimStart('?')
            .Split('&', StringSplitOptions.RemoveEmptyEntries).Select(part => part.Split('=', 2))
            .GroupBy(kv => WebUtility.UrlDecode(kv[0]), StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => WebUtility.UrlDecode(g.Last().Length > 1 ? g.Last()[1] : string.Empty), StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// An empty value counts as absent, so ?orderId= behaves like no orderId at all.
        /// </summary>
        private static string Value(IDictionary<string, string> query, string key) => query.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value) ? value : null;
    }
}
