/*
 * Keeps the shared app state in fields and, on each effective change, publishes a
 * StateChangedMessage naming the property through the MvvmCross messenger, if one is registered.
 * Setting CurrentUser also copies the user's auth token onto the API client, so later calls carry
 * that user's token, and it announces IsUserLoggedIn. SignOut clears the user, the basket and the
 * payments through the same setters, so each of these changes is announced.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AppCore.Messaging.Messages;
using MvvmCross.Platform;
using MvvmCross.Plugins.Location;
using MvvmCross.Plugins.Messenger;
using OloApiClient;
using OloApiClient.Entities;

namespace AppCore.Services
{
    /// <summary>
    /// Holds the shared app state in memory.
    /// </summary>
    public class StateManager : IStateManager
    {
        private readonly IOloClient _client;
        private User _currentUser;
        private Basket _currentBasket;
        private Restaurant _currentRestaurant;
        private Menu _currentMenu;
        private OrderStatus _lastOrder;
        private string _lastGuestOrderId;
        private GuestInfo _guest;
        private List<PaymentMethod> _payments = new List<PaymentMethod>();
        private MvxCoordinates _lastKnownLocation;
        public StateManager(IOloClient client) => _client = client;

        public User CurrentUser
        {
            get { return _currentUser; }
            set
            {
                // The token reaches the client before the equality check, so it is refreshed even
                // when the same user object is set again after its token changed.
                if (_client != null)
                {
                    _client.AuthToken = value?.AuthToken;
                }

                if (Set(ref _currentUser, value))
                {
                    // IsUserLoggedIn has no setter of its own, so its change is announced here
                    // whenever the user is stored.
                    Publish(nameof(IsUserLoggedIn));
                }
            }
        }

        public bool IsUserLoggedIn => _currentUser != null && !string.IsNullOrEmpty(_currentUser.AuthToken);
        public Basket CurrentBasket
        {
            get { return _currentBasket; }
            set { Set(ref _currentBasket, value); }
        }
        public Restaurant CurrentRestaurant
        {
            get { return _currentRestaurant; }
            set { Set(ref _currentRestaurant, value); }
        }
        public Menu CurrentMenu
        {
            get { return _currentMenu; }
            set { Set(ref _currentMenu, value); }
        }
        public OrderStatus LastOrder
        {
            get { return _lastOrder; }
            set { Set(ref _lastOrder, value); }
        }
        public string LastGuestOrderId
        {
            get { return _lastGuestOrderId; }
            set { Set(ref _lastGuestOrderId, value); }
        }
        public GuestInfo Guest
        {
            get { return _guest; }
            set { Set(ref _guest, value); }
        }
        public List<PaymentMethod> Payments
        {
            get { return _payments; }
            // Null becomes an empty list, so readers never get a null Payments.
            set { Set(ref _payments, value ?? new List<PaymentMethod>()); }
        }
        public MvxCoordinates LastKnownLocation
        {
            get { return _lastKnownLocation; }
            set { Set(ref _lastKnownLocation, value); }
        }

        public void SignOut()
        {
            CurrentUser = null;
            CurrentBasket = null;
            Payments = new List<PaymentMethod>();
        }

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Setting the same entity again announces it too: it may have been changed in place.
            var sameValue = EqualityComparer<T>.Default.Equals(field, value);
            // Returns false with no message only for an unchanged null, string or value type; an
            // equal reference object is stored again and returns true, which also makes
            // CurrentUser announce IsUserLoggedIn.
            if (sameValue && (value == null || value is string || typeof(T).IsValueType))
            {
                return false;
            }

            field = value;
            Publish(propertyName);
            return true;
        }

        private void Publish(string propertyName)
        {
            // Without a registered messenger the value is still stored, but no message goes out.
            if (Mvx.TryResolve<IMvxMessenger>(out var messenger) && messenger != null)
            {
                messenger.Publish(new StateChangedMessage(this, propertyName));
            }
        }
    }
}
