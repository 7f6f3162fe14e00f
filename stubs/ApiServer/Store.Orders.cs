// Stand-in for the ordering API server's orders: submit with payments, status that follows the clock, cancel, check-in, reorder.
using System;
using System.Collections.Generic;
using System.Linq;
using OloApiClient.Entities;

namespace ApiServer
{
    public partial class Store
    {
        private class OrderRecord
        {
            public OrderStatus Order;
            public Restaurant Restaurant;
            public long? UserId;
            public GuestInfo Guest;
            public int LeadMinutes;
            public DateTime? ReadyTime;
            public bool Cancelled;
            public List<BasketProductRequest> Lines;
            public List<PaymentMethod> Payments;
            public List<CustomFieldValue> CheckInFields;
        }

        private OrderRecord FindOrder(string id)
        {
            if (id == null || !_orders.TryGetValue(id, out var order))
            {
                throw ApiError.NotFound("Order not found.");
            }
            return order;
        }

        private OrderRecord CreateOrder(BasketRecord basketRecord, UserRecord user, GuestInfo guest, List<PaymentMethod> payments, DateTime placed)
        {
            var basket = basketRecord.Basket;
            var restaurant = basketRecord.Restaurant;
            var record = new OrderRecord
            {
                Restaurant = restaurant,
                UserId = user?.Id,
                Guest = guest,
                LeadMinutes = restaurant.LeadTimeMinutes,
                Lines = basket.Products.Select(p => Clone(basketRecord.Lines[p.Id])).ToList(),
                Payments = payments,
                Order = new OrderStatus
                {
                    Id = Guid.NewGuid().ToString("N"),
                    OloId = (_nextOrderNumber++).ToString(),
                    RestaurantId = restaurant.Id,
                    RestaurantName = restaurant.Name,
                    DeliveryMode = basket.DeliveryMode,
                    TimeMode = basket.TimeMode,
                    TimePlaced = placed,
                    Products = Clone(basket.Products),
                    DeliveryAddress = Clone(basket.DeliveryAddress),
                    SubTotal = basket.SubTotal,
                    Discount = basket.Discount,
                    SalesTax = basket.SalesTax,
                    CustomerHandoffCharge = basket.CustomerHandoffCharge,
                    Tip = basket.Tip,
                    Total = basket.Total,
                    IsGuestOrder = user == null,
                    CustomerEmail = user?.EmailAddress ?? guest?.EmailAddress,
                    CustomerFirstName = user?.FirstName ?? guest?.FirstName,
                    CustomerLastName = user?.LastName ?? guest?.LastName
                }
            };
            if (basket.TimeMode == TimeMode.AdvancedOrder && basket.TimeWanted.HasValue)
            {
                record.ReadyTime = basket.TimeWanted.Value;
            }
            else if (basket.TimeMode == TimeMode.Asap)
            {
                record.ReadyTime = basket.EarliestReadyTime;
            }
            _orders[record.Order.Id] = record;
            user?.OrderIds.Add(record.Order.Id);
            return record;
        }

        /// <summary>
        /// Status and delivery state here come only from the clock and the stored ready time, with
        /// a fixed delivery span added, so orders complete or arrive by themselves. A real server
        /// reports what the restaurant and the courier actually do.
        /// </summary>
        private OrderStatus Refresh(OrderRecord record)
        {
            var order = record.Order;
            var now = Now;
            order.ReadyTime = record.ReadyTime;
            var isDelivery = order.DeliveryMode == DeliveryMode.Delivery || order.DeliveryMode == DeliveryMode.Dispatch;
            order.EstimatedDeliveryTime = isDelivery && record.ReadyTime.HasValue ? record.ReadyTime.Value.AddMinutes(DeliveryMinutes) : (DateTime?)null;
            var done = isDelivery ? order.EstimatedDeliveryTime : record.ReadyTime;
            // An order that waits for its customer (manual-fire not yet fired, curbside not yet checked in) stays received until the check-in.
            var waiting = !order.IsCheckedIn && (order.TimeMode == TimeMode.ManualFire || order.DeliveryMode == DeliveryMode.Curbside);
            if (record.Cancelled)
            {
                order.Status = OrderState.Cancelled;
            }
            else if (waiting)
            {
                order.Status = OrderState.Received;
            }
            else
            {
                order.Status = done.HasValue && now >= done.Value ? OrderState.Completed : OrderState.InProgress;
            }
            order.CanCancel = !record.Cancelled && now < order.TimePlaced.AddMinutes(CancelWindowMinutes);

            if (!isDelivery)
            {
                order.DeliveryState = DeliveryState.Unknown;
            }
            else if (record.Cancelled)
            {
                order.DeliveryState = DeliveryState.Cancelled;
            }
            else if (!record.ReadyTime.HasValue || now < record.ReadyTime.Value)
            {
                order.DeliveryState = DeliveryState.Preparing;
            }
            else
            {
                order.DeliveryState = now < order.EstimatedDeliveryTime.Value ? DeliveryState.OutForDelivery : DeliveryState.Delivered;
            }
            return Clone(order);
        }

        public OrderStatus Submit(string token, string basketId, SubmitOrderRequest request)
        {
            lock (_lock)
            {
                var record = FindBasket(basketId);
                var basket = record.Basket;
                var restaurant = record.Restaurant;
                var user = OptionalUser(token);
                Recompute(record);

                if (!restaurant.IsAvailable)
                {
                    throw ApiError.BadRequest(restaurant.AvailabilityMessage ?? "Online ordering is not available at this location.");
                }
                if (basket.Products.Count == 0)
                {
                    throw ApiError.BadRequest("The basket is empty.");
                }
                var isDelivery = basket.DeliveryMode == DeliveryMode.Delivery || basket.DeliveryMode == DeliveryMode.Dispatch;
                if (isDelivery && basket.DeliveryAddress == null)
                {
                    throw ApiError.BadRequest("Please choose a delivery address.");
                }
                if (isDelivery && basket.SubTotal < restaurant.MinimumDeliveryOrder)
                {
                    throw ApiError.BadRequest($"Delivery orders need a subtotal of at least {M(restaurant.MinimumDeliveryOrder)}.");
                }
                if (basket.TimeMode == TimeMode.AdvancedOrder)
                {
                    CheckTimeWanted(record, basket.TimeWanted ?? Now);
                }
                foreach (var field in restaurant.CustomFields.Where(f => f.Required && (f.Modes.Count == 0 || f.Modes.Contains(basket.DeliveryMode))))
                {
                    if (!basket.CustomFields.Any(v => v.FieldId == field.Id && !string.IsNullOrWhiteSpace(v.Value)))
                    {
                        throw ApiError.BadRequest($"Please fill in \"{field.Label}\".");
                    }
                }

                GuestInfo guest = null;
                if (user == null)
                {
                    if (!restaurant.SupportsGuestOrdering)
                    {
                        throw ApiError.Unauthorized();
                    }
                    guest = request?.Guest;
                    if (guest == null || string.IsNullOrWhiteSpace(guest.FirstName) || string.IsNullOrWhiteSpace(guest.LastName))
                    {
                        throw ApiError.BadRequest("Please enter your first and last name.");
                    }
                    if (!IsEmail(guest.EmailAddress))
                    {
                        throw ApiError.BadRequest("Please enter a valid e-mail address.");
                    }
                }
                if (basket.AppliedRewards.Count > 0 && user == null)
                {
                    throw ApiError.Unauthorized();
                }

                var payments = request?.Payments ?? new List<PaymentMethod>();
                CheckPayments(payments, basket.Total, restaurant, user);

                // Everything is checked: now charge the gift cards and keep the new cards asked to be saved.
                foreach (var payment in payments)
                {
                    var card = GiftCardOf(payment, user);
                    if (card != null)
                    {
                        card.Balance -= payment.Amount;
                    }
                    if (payment.SaveOnFile && user != null)
                    {
                        SaveOnFile(user, payment);
                    }
                }
                if (user != null)
                {
                    var used = new HashSet<string>(basket.AppliedRewards.Select(r => r.Reference));
                    user.Rewards.RemoveAll(r => used.Contains(r.Reference));
                    user.Offers.RemoveAll(r => used.Contains(r.Reference));
                    user.LoyaltyPoints += (int)Math.Floor(basket.SubTotal);
                }

                record.Submitted = true;
                var order = CreateOrder(record, user, guest, Clone(payments), Now);
                return Refresh(order);
            }
        }

        private void CheckPayments(List<PaymentMethod> payments, decimal total, Restaurant restaurant, UserRecord user)
        {
            if (payments.Count == 0)
            {
                throw ApiError.BadRequest("Please choose how to pay.");
            }
            var spentPerCard = new Dictionary<string, decimal>();
            foreach (var payment in payments)
            {
                if (payment.Amount <= 0)
                {
                    throw ApiError.BadRequest("Each payment needs an amount.");
                }
                switch (payment.Type)
                {
                    case PaymentType.CreditCard:
                        CheckCard(payment, restaurant);
                        break;
                    case PaymentType.GiftCard:
                        if (!restaurant.AcceptsGiftCards)
                        {
                            throw ApiError.BadRequest("Gift cards are not accepted at this location.");
                        }
                        if (string.IsNullOrWhiteSpace(payment.GiftCardNumber) || !_giftCards.TryGetValue(payment.GiftCardNumber.Trim(), out var giftCard))
                        {
                            throw ApiError.BadRequest("The gift card number is not valid.");
                        }
                        if (giftCard.Pin != payment.Pin)
                        {
                            throw ApiError.BadRequest("The gift card PIN is not correct.");
                        }
                        break;
                    case PaymentType.BillingAccount:
                        if (user == null)
                        {
                            throw ApiError.Unauthorized();
                        }
                        if (!user.BillingAccounts.Any(a => a.Id == payment.BillingAccountId))
                        {
                            throw ApiError.BadRequest("This saved payment method was not found.");
                        }
                        break;
                    case PaymentType.PayInStore:
                        if (!restaurant.AcceptsPayInStore)
                        {
                            throw ApiError.BadRequest("Paying in store is not possible at this location.");
                        }
                        break;
                    case PaymentType.External:
                        if (!restaurant.AcceptsExternalPayments)
                        {
                            throw ApiError.BadRequest("Paying with an external provider is not possible at this location.");
                        }
                        break;
                }
                var card = GiftCardOf(payment, user);
                if (card != null)
                {
                    spentPerCard[card.Number] = (spentPerCard.TryGetValue(card.Number, out var spent) ? spent : 0m) + payment.Amount;
                    if (spentPerCard[card.Number] > card.Balance)
                    {
                        throw ApiError.BadRequest($"The gift card balance ({M(card.Balance)}) does not cover {M(spentPerCard[card.Number])}.");
                    }
                }
            }
            var sum = payments.Sum(p => p.Amount);
            if (sum < total)
            {
                throw ApiError.BadRequest($"The payments ({M(sum)}) do not cover the order total ({M(total)}).");
            }
            if (sum > total)
            {
                throw ApiError.BadRequest($"The payments ({M(sum)}) are more than the order total ({M(total)}).");
            }
        }

        private GiftCardSeed GiftCardOf(PaymentMethod payment, UserRecord user)
        {
            string number = null;
            if (payment.Type == PaymentType.GiftCard)
            {
                number = payment.GiftCardNumber?.Trim();
            }
            else if (payment.Type == PaymentType.BillingAccount && user != null)
            {
                number = user.BillingAccounts.FirstOrDefault(a => a.Id == payment.BillingAccountId)?.GiftCardNumber;
            }
            return number != null && _giftCards.TryGetValue(number, out var card) ? card : null;
        }

        private static string CardBrand(string digits)
        {
            if (digits.StartsWith("4"))
            {
                return "Visa";
            }
            if (digits.StartsWith("34") || digits.StartsWith("37"))
            {
                return "Amex";
            }
            if (digits.StartsWith("5") || digits.StartsWith("2"))
            {
                return "Mastercard";
            }
            if (digits.StartsWith("6"))
            {
                return "Discover";
            }
            return "Card";
        }

        private static bool LuhnValid(string digits)
        {
            var sum = 0;
            var doubleIt = false;
            for (var i = digits.Length - 1; i >= 0; i--)
            {
                var d = digits[i] - '0';
                if (doubleIt)
                {
                    d *= 2;
                    if (d > 9)
                    {
                        d -= 9;
                    }
                }
                sum += d;
                doubleIt = !doubleIt;
            }
            return sum % 10 == 0;
        }

        /// <summary>
        /// Cards are only checked here, by length, Luhn sum, brand, expiry and security code, and
        /// one fixed number is refused; no card is authorized or charged. A real ordering server
        /// sends the card to a payment processor, which can decline it for reasons these local
        /// checks cannot see.
        /// </summary>
        private void CheckCard(PaymentMethod payment, Restaurant restaurant)
        {
            var digits = new string((payment.CardNumber ?? string.Empty).Where(c => c != ' ' && c != '-').ToArray());
            if (digits.Length < 13 || digits.Length > 19 || !digits.All(char.IsDigit) || !LuhnValid(digits))
            {
                throw ApiError.BadRequest("Please enter a valid card number.");
            }
            var brand = CardBrand(digits);
            if (restaurant.AcceptedCardTypes.Count > 0 && !restaurant.AcceptedCardTypes.Contains(brand, StringComparer.OrdinalIgnoreCase))
            {
                throw ApiError.BadRequest($"{brand} cards are not accepted at this location.");
            }
            var year = payment.ExpiryYear < 100 ? 2000 + payment.ExpiryYear : payment.ExpiryYear;
            if (payment.ExpiryMonth < 1 || payment.ExpiryMonth > 12 || year < 2000)
            {
                throw ApiError.BadRequest("Please enter a valid expiration date.");
            }
            if (new DateTime(year, payment.ExpiryMonth, 1).AddMonths(1) <= Now)
            {
                throw ApiError.BadRequest("The card has expired.");
            }
            var cvv = payment.Cvv ?? string.Empty;
            if (cvv.Length < 3 || cvv.Length > 4 || !cvv.All(char.IsDigit))
            {
                throw ApiError.BadRequest("Please enter a valid security code (CVV).");
            }
            if (digits == "4000000000000002")
            {
                throw ApiError.BadRequest("The card was declined.");
            }
        }

        private void SaveOnFile(UserRecord user, PaymentMethod payment)
        {
            if (payment.Type == PaymentType.CreditCard)
            {
                var digits = new string(payment.CardNumber.Where(char.IsDigit).ToArray());
                var suffix = digits.Substring(digits.Length - 4);
                var brand = CardBrand(digits);
                if (user.BillingAccounts.Any(a => a.AccountType == PaymentType.CreditCard && a.CardSuffix == suffix && a.CardType == brand))
                {
                    return;
                }
                user.BillingAccounts.Add(new BillingAccountSeed
                {
                    Id = NextId(),
                    AccountType = PaymentType.CreditCard,
                    CardType = brand,
                    CardSuffix = suffix,
                    Description = $"{brand} ending in {suffix}",
                    Expiration = $"{payment.ExpiryMonth:00}/{payment.ExpiryYear % 100:00}"
                });
            }
            else if (payment.Type == PaymentType.GiftCard)
            {
                var number = payment.GiftCardNumber.Trim();
                if (user.BillingAccounts.Any(a => a.GiftCardNumber == number))
                {
                    return;
                }
                var suffix = number.Substring(Math.Max(0, number.Length - 4));
                user.BillingAccounts.Add(new BillingAccountSeed
                {
                    Id = NextId(),
                    AccountType = PaymentType.GiftCard,
                    CardType = "Gift card",
                    CardSuffix = suffix,
                    Description = $"Gift card ending in {suffix}",
                    GiftCardNumber = number
                });
            }
        }

        public GiftCardBalance GetGiftCardBalance(string number, string pin)
        {
            lock (_lock)
            {
                if (string.IsNullOrWhiteSpace(number) || !_giftCards.TryGetValue(number.Trim(), out var card))
                {
                    throw ApiError.BadRequest("The gift card number is not valid.");
                }
                if (card.Pin != pin)
                {
                    throw ApiError.BadRequest("The gift card PIN is not correct.");
                }
                return new GiftCardBalance { CardNumber = card.Number, Balance = card.Balance };
            }
        }

        public OrderStatus GetOrder(string id)
        {
            lock (_lock)
            {
                return Refresh(FindOrder(id));
            }
        }

        public OrderStatus CancelOrder(string id)
        {
            lock (_lock)
            {
                var record = FindOrder(id);
                var status = Refresh(record);
                if (!status.CanCancel)
                {
                    throw ApiError.BadRequest("This order can no longer be cancelled.");
                }
                record.Cancelled = true;
                foreach (var payment in record.Payments)
                {
                    var card = GiftCardOf(payment, record.UserId.HasValue ? _users[record.UserId.Value] : null);
                    if (card != null)
                    {
                        card.Balance += payment.Amount;
                    }
                }
                return Refresh(record);
            }
        }

        public OrderStatus CheckIn(string id, CheckInRequest request)
        {
            lock (_lock)
            {
                var record = FindOrder(id);
                var status = Refresh(record);
                if (status.Status == OrderState.Cancelled || status.Status == OrderState.Completed)
                {
                    throw ApiError.BadRequest("This order is already " + (status.Status == OrderState.Cancelled ? "cancelled." : "completed."));
                }
                if (record.Order.IsCheckedIn)
                {
                    throw ApiError.BadRequest("You have already checked in for this order.");
                }
                var isManualFire = record.Order.TimeMode == TimeMode.ManualFire;
                if (!isManualFire && record.Order.DeliveryMode != DeliveryMode.Curbside)
                {
                    throw ApiError.BadRequest("This order does not need a check-in.");
                }
                var mode = isManualFire && request != null ? request.DeliveryMode : record.Order.DeliveryMode;
                if (!record.Restaurant.SupportedDeliveryModes.Contains(mode) || mode == DeliveryMode.Delivery || mode == DeliveryMode.Dispatch)
                {
                    throw ApiError.BadRequest("This location does not offer " + Describe(mode) + ".");
                }
                var fields = request?.Fields ?? new List<CustomFieldValue>();
                foreach (var field in record.Restaurant.CheckInFields.Where(f => f.Required && (f.Modes.Count == 0 || f.Modes.Contains(mode))))
                {
                    if (!fields.Any(v => v.FieldId == field.Id && !string.IsNullOrWhiteSpace(v.Value)))
                    {
                        throw ApiError.BadRequest($"Please fill in \"{field.Label}\".");
                    }
                }
                record.Order.DeliveryMode = mode;
                record.Order.IsCheckedIn = true;
                record.CheckInFields = Clone(fields);
                if (isManualFire)
                {
                    record.ReadyTime = Now.AddMinutes(record.LeadMinutes);
                }
                return Refresh(record);
            }
        }

        public Basket Reorder(string id)
        {
            lock (_lock)
            {
                var record = FindOrder(id);
                return BasketFromLines(record.Restaurant.Id, record.Lines, record.Order.DeliveryMode);
            }
        }

        public User CreateAccountFromOrder(string id, string password)
        {
            lock (_lock)
            {
                var record = FindOrder(id);
                if (record.UserId.HasValue || record.Guest == null)
                {
                    throw ApiError.BadRequest("This order already belongs to an account.");
                }
                var guest = record.Guest;
                var user = AddUser(guest.FirstName, guest.LastName, guest.EmailAddress, password, guest.PhoneNumber, null);
                record.UserId = user.Id;
                record.Order.IsGuestOrder = false;
                user.OrderIds.Add(record.Order.Id);
                return ToUser(user, IssueToken(user));
            }
        }
    }
}
