using System.Collections.Generic;
using MvvmCross.Plugins.Location;
using OloApiClient.Entities;

namespace AppCore.Services
{
    /// <summary>
    /// The app state the view models share: who is signed in, the basket, the restaurant being ordered from.
    /// </summary>
    public interface IStateManager
    {
        User CurrentUser { get; set; }
        bool IsUserLoggedIn { get; }
        Basket CurrentBasket { get; set; }
        Restaurant CurrentRestaurant { get; set; }
        Menu CurrentMenu { get; set; }
        OrderStatus LastOrder { get; set; }
        string LastGuestOrderId { get; set; }
        GuestInfo Guest { get; set; }
        List<PaymentMethod> Payments { get; set; }
        MvxCoordinates LastKnownLocation { get; set; }

        void SignOut();
    }
}
