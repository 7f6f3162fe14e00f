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
    /// Opens the screen a link of the app's scheme names, and completes external sign-ins from the
    /// provider's redirect. Links (scheme "dalvedex" unless the brand sets another):
    /// <list type="bullet">
    /// <item>menu/{restaurantId} (also restaurant/{id}, restaurants/{id}/menu, menu?restaurantId={id}): the restaurant's menu</item>
    /// <item>restaurant/{id}/info (also info/{id}): the restaurant's details and hours</item>
    /// <item>restaurant/{id}/location: the restaurant on the map</item>
    /// <item>locations: find a restaurant</item>
    /// <item>order/{orderId}: the order's details; order/{orderId}/status: a delivery's progress</item>
    /// <item>recentorders, favorites, basket, login, home</item>
    /// <item>externallogin?token={token} (or ?error={message}): the external provider's sign-in result</item>
    /// </list>
    /// </summary>
    public static class UrlProcessor
    {
        public const string DefaultScheme = "dalvedex";
        public const string ExternalLoginHost = "externallogin";

        private static readonly object Lock = new object();
        private static readonly HashSet<string> ProcessedTokens = new HashSet<string>();

        /// <summary>
        /// Shows the screen the link names; false when the link is not the app's or names nothing.
        /// </summary>
        public static bool HandleNavigationResult(string uri, IPresenter presenter)
        {
            if (string.IsNullOrWhiteSpace(uri) || !Uri.TryCreate(uri.Trim(), UriKind.Absolute, out var link))
            {
                return false;
            }

            if (!string.Equals(link.Scheme, AppScheme, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var segments = Segments(link);
            var query = ParseQuery(link.Query);
            if (segments.Count == 0)
            {
                return false;
            }

            if (string.Equals(segments[0], ExternalLoginHost, StringComparison.OrdinalIgnoreCase))
            {
                return CompleteExternalLogin(query, null);
            }

            var request = CreateRequest(segments, query);
            if (request == null)
            {
                Mvx.Warning("Link {0} names no screen", uri);
                return false;
            }

            if (presenter != null)
            {
                presenter.Show(request);
            }
            else if (Mvx.TryResolve<IMvxViewDispatcher>(out var dispatcher))
            {
                dispatcher.ShowViewModel(request);
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When the address is the external sign-in's return address, signs in the user of the
        /// token it carries (or reports the error it carries) through the sign-in screen; each token
        /// is used once. False for any other address.
        /// </summary>
        public static bool ProcessExternalAuthUri(Uri uri, ExternalLoginViewModel viewModel)
        {
            if (uri == null || !uri.IsAbsoluteUri || !IsExternalLoginReturn(uri, viewModel))
            {
                return false;
            }

            return CompleteExternalLogin(ParseQuery(uri.Query), viewModel);
        }

        private static string AppScheme
        {
            get
            {
                var scheme = Mvx.TryResolve<IAppConfiguration>(out var configuration) ? configuration?.UrlScheme : null;
                return string.IsNullOrWhiteSpace(scheme) ? DefaultScheme : scheme;
            }
        }

        private static bool IsExternalLoginReturn(Uri uri, ExternalLoginViewModel viewModel)
        {
            if (viewModel != null && !string.IsNullOrEmpty(viewModel.ReturnUri)
                && Uri.TryCreate(viewModel.ReturnUri, UriKind.Absolute, out var returnUri))
            {
                return string.Equals(uri.Scheme, returnUri.Scheme, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(uri.Host, returnUri.Host, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(uri.AbsolutePath.TrimEnd('/'), returnUri.AbsolutePath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
            }

            var segments = Segments(uri);
            return string.Equals(uri.Scheme, AppScheme, StringComparison.OrdinalIgnoreCase) && segments.Count > 0 && string.Equals(segments[0], ExternalLoginHost, StringComparison.OrdinalIgnoreCase);
        }

        private static bool CompleteExternalLogin(IDictionary<string, string> query, ExternalLoginViewModel viewModel)
        {
            if (query.TryGetValue("token", out var token) && !string.IsNullOrEmpty(token))
            {
                lock (Lock)
                {
                    if (!ProcessedTokens.Add(token))
                    {
                        return true;
                    }
                }

                Task login = viewModel != null
                    ? viewModel.CompleteExternalLoginAsync(token)
                    : ExternalLoginViewModel.CompletePendingLoginAsync(token);
                login.ContinueWith(t => Mvx.Error("External sign-in failed: {0}", t.Exception?.GetBaseException().Message), TaskContinuationOptions.OnlyOnFaulted);
                return true;
            }

            query.TryGetValue("error", out var error);
            if (viewModel != null)
            {
                viewModel.ExternalLoginFailed(error);
            }
            else
            {
                Mvx.Warning("External sign-in returned no token: {0}", error);
            }

            return true;
        }

        private static MvxViewModelRequest CreateRequest(IList<string> segments, IDictionary<string, string> query)
        {
            var name = segments[0].ToLowerInvariant();
            var argument = segments.Count > 1 ? segments[1] : null;
            var detail = segments.Count > 2 ? segments[2].ToLowerInvariant() : null;

            switch (name)
            {
                case "home":
                    return Request(typeof(HomeViewModel));
                case "menu":
                case "vendor":
                case "restaurant":
                case "restaurants":
                    var restaurantId = ParseId(argument) ?? ParseId(Value(query, "restaurantId")) ?? ParseId(Value(query, "id"));
                    if (restaurantId == null)
                    {
                        return name == "restaurants" ? Request(typeof(FindLocationsViewModel)) : null;
                    }

                    switch (detail)
                    {
                        case "info":
                        case "hours":
                            return Request(typeof(VendorInfoViewModel), ("restaurantId", restaurantId.Value.ToString()));
                        case "location":
                        case "map":
                            return Request(typeof(VendorLocationViewModel), ("restaurantId", restaurantId.Value.ToString()));
                        default:
                            return Request(typeof(VendorMenuViewModel), ("restaurantId", restaurantId.Value.ToString()));
                    }

                case "info":
                    var infoId = ParseId(argument) ?? ParseId(Value(query, "restaurantId"));
                    return infoId == null ? null : Request(typeof(VendorInfoViewModel), ("restaurantId", infoId.Value.ToString()));
                case "locations":
                case "findlocations":
                    return Request(typeof(FindLocationsViewModel));
                case "order":
                case "orders":
                    var orderId = argument ?? Value(query, "orderId") ?? Value(query, "id");
                    if (string.IsNullOrEmpty(orderId))
                    {
                        return Request(typeof(RecentOrdersViewModel));
                    }

                    return detail == "status" || detail == "tracking"
                        ? Request(typeof(DispatchStatusViewModel), ("orderId", orderId))
                        : Request(typeof(OrderDetailsViewModel), ("orderId", orderId));
                case "recentorders":
                    return Request(typeof(RecentOrdersViewModel));
                case "favorites":
                case "favourites":
                    return Request(typeof(FavoritesViewModel));
                case "basket":
                    return Request(typeof(BasketViewModel));
                case "login":
                    return Request(typeof(LoginViewModel));
                default:
                    return null;
            }
        }

        private static MvxViewModelRequest Request(Type viewModelType, params (string Key, string Value)[] parameters)
        {
            var values = parameters.ToDictionary(p => p.Key, p => p.Value);
            return new MvxViewModelRequest(viewModelType, new MvxBundle(values), null, new MvxRequestedBy(MvxRequestedByType.Bookmark, "link"));
        }

        /// <summary>
        /// Host (lower case) and path segments ("dalvedex://menu/12" gives menu, 12).
        /// </summary>
        private static IList<string> Segments(Uri uri)
        {
            var segments = new List<string>();
            if (!string.IsNullOrEmpty(uri.Host))
            {
                segments.Add(uri.Host.ToLowerInvariant());
            }

            segments.AddRange(uri.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => WebUtility.UrlDecode(s)));
            return segments;
        }

        private static IDictionary<string, string> ParseQuery(string query)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = part.IndexOf('=');
                var key = WebUtility.UrlDecode(index < 0 ? part : part.Substring(0, index));
                var value = index < 0 ? string.Empty : WebUtility.UrlDecode(part.Substring(index + 1));
                values[key] = value;
            }

            return values;
        }

        private static string Value(IDictionary<string, string> query, string key)
        {
            return query.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value) ? value : null;
        }

        private static long? ParseId(string text)
        {
            return long.TryParse(text, out var id) ? id : (long?)null;
        }
    }
}
