// Stand-in for the ordering API server's routes: one per call of the client, JSON in and out.
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using OloApiClient.Entities;

namespace ApiServer
{
    public static class Routes
    {
        private class EmailBody { public string EmailAddress { get; set; } }
        private class SignInBody { public string EmailAddress { get; set; } public string Password { get; set; } }
        private class RestaurantIdBody { public long RestaurantId { get; set; } }
        private class DeliveryModeBody { public DeliveryMode DeliveryMode { get; set; } }
        private class TimeBody { public TimeMode TimeMode { get; set; } public DateTime? TimeWanted { get; set; } }
        private class CouponBody { public string CouponCode { get; set; } }
        private class TipBody { public decimal Amount { get; set; } }
        private class ReferenceBody { public string Reference { get; set; } }
        private class ValueBody { public string Value { get; set; } }
        private class GiftCardBody { public string CardNumber { get; set; } public string Pin { get; set; } }
        private class PasswordBody { public string Password { get; set; } }
        private class ChangePasswordBody { public string CurrentPassword { get; set; } public string NewPassword { get; set; } }
        private class FavoriteBody { public string OrderId { get; set; } public string Name { get; set; } }

        private static string Token(HttpRequest request)
        {
            var header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
        }

        private static IResult Ok() => Results.Json(new { ok = true });

        public static void Map(WebApplication app, Store s)
        {
            app.MapGet("/", () => "ok");

            // Restaurants and menus
            app.MapGet("/restaurants/near", (double lat, double lng, double? radius, int? limit) =>
                s.RestaurantsNear(lat, lng, radius ?? 50, limit ?? 20));
            app.MapGet("/restaurants/{id:long}", (long id) => s.GetRestaurant(id));
            app.MapGet("/restaurants/{id:long}/menu", (long id) => s.GetMenu(id));
            app.MapPost("/restaurants/{id:long}/notify", (long id, EmailBody body) =>
            {
                s.NotifyWhenOrderingAvailable(id, body.EmailAddress);
                return Ok();
            });

            // Baskets
            app.MapPost("/baskets", (RestaurantIdBody body) => s.CreateBasket(body.RestaurantId));
            app.MapGet("/baskets/{id}", (string id) => s.GetBasket(id));
            app.MapPost("/baskets/{id}/products", (string id, BasketProductRequest body) => s.AddProduct(id, body));
            app.MapPut("/baskets/{id}/products/{line:long}", (string id, long line, BasketProductRequest body) => s.UpdateProduct(id, line, body));
            app.MapDelete("/baskets/{id}/products/{line:long}", (string id, long line) => s.RemoveProduct(id, line));
            app.MapPut("/baskets/{id}/deliverymode", (string id, DeliveryModeBody body) => s.SetDeliveryMode(id, body.DeliveryMode));
            app.MapPut("/baskets/{id}/timewanted", (string id, TimeBody body) => s.SetTimeWanted(id, body.TimeMode, body.TimeWanted));
            app.MapPut("/baskets/{id}/deliveryaddress", (string id, DeliveryAddress body) => s.SetDeliveryAddress(id, body));
            app.MapPut("/baskets/{id}/coupon", (string id, CouponBody body) => s.ApplyCoupon(id, body.CouponCode));
            app.MapDelete("/baskets/{id}/coupon", (string id) => s.RemoveCoupon(id));
            app.MapPut("/baskets/{id}/tip", (string id, TipBody body) => s.SetTip(id, body.Amount));
            app.MapPost("/baskets/{id}/rewards", (HttpRequest r, string id, ReferenceBody body) => s.ApplyReward(Token(r), id, body.Reference));
            app.MapDelete("/baskets/{id}/rewards/{reference}", (string id, string reference) => s.RemoveReward(id, reference));
            app.MapGet("/baskets/{id}/rewards", (HttpRequest r, string id) => s.GetBasketRewards(Token(r), id));
            app.MapPut("/baskets/{id}/customfields/{field:long}", (string id, long field, ValueBody body) => s.SetCustomField(id, field, body.Value));
            app.MapPost("/baskets/{id}/transfer", (string id, RestaurantIdBody body) => s.TransferBasket(id, body.RestaurantId));
            app.MapGet("/baskets/{id}/upsells", (string id) => s.GetUpsells(id));
            app.MapPost("/baskets/{id}/submit", (HttpRequest r, string id, SubmitOrderRequest body) => s.Submit(Token(r), id, body));
            app.MapPost("/giftcards/balance", (GiftCardBody body) => s.GetGiftCardBalance(body.CardNumber, body.Pin));

            // Orders
            app.MapGet("/orders/{id}", (string id) => s.GetOrder(id));
            app.MapPost("/orders/{id}/cancel", (string id) => s.CancelOrder(id));
            app.MapPost("/orders/{id}/checkin", (string id, CheckInRequest body) => s.CheckIn(id, body));
            app.MapPost("/orders/{id}/reorder", (string id) => s.Reorder(id));
            app.MapPost("/orders/{id}/account", (string id, PasswordBody body) => s.CreateAccountFromOrder(id, body.Password));

            // Users
            app.MapPost("/users", (CreateUserRequest body) => s.CreateUser(body));
            app.MapPost("/users/signin", (SignInBody body) => s.SignIn(body.EmailAddress, body.Password));
            app.MapPost("/users/forgotpassword", (EmailBody body) =>
            {
                s.ForgotPassword(body.EmailAddress);
                return Ok();
            });
            app.MapGet("/users/me", (HttpRequest r) => s.GetUser(Token(r)));
            app.MapPut("/users/me", (HttpRequest r, User body) => s.UpdateUser(Token(r), body));
            app.MapPost("/users/me/password", (HttpRequest r, ChangePasswordBody body) =>
            {
                s.ChangePassword(Token(r), body.CurrentPassword, body.NewPassword);
                return Ok();
            });
            app.MapGet("/users/me/contactoptions", (HttpRequest r) => s.GetContactOptions(Token(r)));
            app.MapPut("/users/me/contactoptions", (HttpRequest r, ContactOptions body) => s.UpdateContactOptions(Token(r), body));
            app.MapGet("/users/me/deliveryaddresses", (HttpRequest r) => s.GetDeliveryAddresses(Token(r)));
            app.MapPost("/users/me/deliveryaddresses", (HttpRequest r, DeliveryAddress body) => s.AddDeliveryAddress(Token(r), body));
            app.MapDelete("/users/me/deliveryaddresses/{id:long}", (HttpRequest r, long id) =>
            {
                s.DeleteDeliveryAddress(Token(r), id);
                return Ok();
            });
            app.MapGet("/users/me/billingaccounts", (HttpRequest r) => s.GetBillingAccounts(Token(r)));
            app.MapDelete("/users/me/billingaccounts/{id:long}", (HttpRequest r, long id) =>
            {
                s.DeleteBillingAccount(Token(r), id);
                return Ok();
            });
            app.MapGet("/users/me/recentorders", (HttpRequest r) => s.GetRecentOrders(Token(r)));
            app.MapGet("/users/me/favorites", (HttpRequest r) => s.GetFavorites(Token(r)));
            app.MapPost("/users/me/favorites", (HttpRequest r, FavoriteBody body) => s.SaveFavorite(Token(r), body.OrderId, body.Name));
            app.MapDelete("/users/me/favorites/{id:long}", (HttpRequest r, long id) =>
            {
                s.DeleteFavorite(Token(r), id);
                return Ok();
            });
            app.MapPost("/users/me/favorites/{id:long}/basket", (HttpRequest r, long id) => s.BasketFromFavorite(Token(r), id));
            app.MapGet("/users/me/rewards", (HttpRequest r) => s.GetRewards(Token(r)));
            app.MapGet("/users/me/offers", (HttpRequest r) => s.GetOffers(Token(r)));
            app.MapGet("/users/me/favoritelocations", (HttpRequest r) => s.GetFavoriteLocations(Token(r)));
            app.MapPut("/users/me/favoritelocations/{id:long}", (HttpRequest r, long id) =>
            {
                s.AddFavoriteLocation(Token(r), id);
                return Ok();
            });
            app.MapDelete("/users/me/favoritelocations/{id:long}", (HttpRequest r, long id) =>
            {
                s.RemoveFavoriteLocation(Token(r), id);
                return Ok();
            });

            app.MapPost("/feedback", (HttpRequest r, FeedbackSubmission body) =>
            {
                s.SubmitFeedback(body, Token(r));
                return Ok();
            });

            // The external sign-in provider's page: answers at once with a redirect back to the app.
            app.MapGet("/external/login", (HttpRequest r) =>
            {
                var provider = r.Query["provider"].ToString();
                var redirect = r.Query["redirect_uri"].ToString();
                if (string.IsNullOrEmpty(redirect))
                {
                    throw ApiError.BadRequest("redirect_uri is missing.");
                }
                var separator = redirect.Contains('?') ? "&" : "?";
                var token = s.ExternalSignIn(provider, r.Query["email"].ToString());
                var target = token == null
                    ? $"{redirect}{separator}error=unknown_account&provider={Uri.EscapeDataString(provider)}"
                    : $"{redirect}{separator}token={token}&provider={Uri.EscapeDataString(provider)}";
                return Results.Redirect(target);
            });
        }
    }
}
