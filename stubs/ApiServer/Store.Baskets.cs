// Stand-in for the ordering API server's baskets: products with options checked against the menu, handoff, time, coupon, rewards, totals.
using System;
using System.Collections.Generic;
using System.Linq;
using OloApiClient.Entities;

namespace ApiServer
{
    public partial class Store
    {
        private class BasketRecord
        {
            public Basket Basket;
            public Restaurant Restaurant;
            public Dictionary<long, BasketProductRequest> Lines = new Dictionary<long, BasketProductRequest>();
            public CouponSeed Coupon;
            public bool Submitted;
            public bool TipSet;
        }

        private BasketRecord NewBasket(Restaurant restaurant, IEnumerable<BasketProductRequest> lines)
        {
            var record = new BasketRecord
            {
                Restaurant = restaurant,
                Basket = new Basket
                {
                    Id = Guid.NewGuid().ToString("N"),
                    RestaurantId = restaurant.Id,
                    Mode = OrderMode.Online,
                    DeliveryMode = restaurant.SupportedDeliveryModes.FirstOrDefault(),
                    TimeMode = TimeMode.Asap,
                    AllowsTip = restaurant.SupportsTip,
                    SuggestedTipPercentage = restaurant.SuggestedTipPercentage
                }
            };
            if (lines != null)
            {
                foreach (var line in lines)
                {
                    try
                    {
                        AddLine(record, line, NextId());
                    }
                    catch (ApiError)
                    {
                        // A product no longer on the menu (or no longer valid) is left out.
                    }
                }
            }
            Recompute(record);
            _baskets[record.Basket.Id] = record;
            return record;
        }

        private BasketRecord FindBasket(string id, bool forChange = true)
        {
            if (id == null || !_baskets.TryGetValue(id, out var record))
            {
                throw ApiError.NotFound("Basket not found.");
            }
            if (forChange && record.Submitted)
            {
                throw ApiError.BadRequest("This basket has already been submitted.");
            }
            return record;
        }

        private Basket Result(BasketRecord record)
        {
            Recompute(record);
            return Clone(record.Basket);
        }

        private Product FindProduct(Restaurant restaurant, long productId)
        {
            if (!_menus.TryGetValue(restaurant.Id, out var menu))
            {
                throw ApiError.NotFound("This location has no menu.");
            }
            return menu.Categories.SelectMany(c => c.Products).FirstOrDefault(p => p.Id == productId)
                ?? throw ApiError.NotFound("This product is not on the menu of " + restaurant.Name + ".");
        }

        private void AddLine(BasketRecord record, BasketProductRequest request, long lineId)
        {
            var line = BuildLine(record.Restaurant, request, lineId);
            var index = record.Basket.Products.FindIndex(p => p.Id == lineId);
            if (index >= 0)
            {
                record.Basket.Products[index] = line;
            }
            else
            {
                record.Basket.Products.Add(line);
            }
            record.Lines[lineId] = Clone(request);
        }

        private BasketProduct BuildLine(Restaurant restaurant, BasketProductRequest request, long lineId)
        {
            if (request == null)
            {
                throw ApiError.BadRequest("No product given.");
            }
            var product = FindProduct(restaurant, request.ProductId);
            if (request.Quantity < Math.Max(1, product.MinimumQuantity))
            {
                throw ApiError.BadRequest($"Please order at least {Math.Max(1, product.MinimumQuantity)} of {product.Name}.");
            }
            if (product.MaximumQuantity.HasValue && request.Quantity > product.MaximumQuantity.Value)
            {
                throw ApiError.BadRequest($"Please order no more than {product.MaximumQuantity.Value} of {product.Name}.");
            }
            if (restaurant.SpecialInstructionsMaxLength.HasValue && (request.SpecialInstructions?.Length ?? 0) > restaurant.SpecialInstructionsMaxLength.Value)
            {
                throw ApiError.BadRequest($"Special instructions can have at most {restaurant.SpecialInstructionsMaxLength.Value} characters.");
            }

            var chosen = new Dictionary<long, int>();
            foreach (var choice in request.Choices ?? new List<BasketChoiceRequest>())
            {
                chosen[choice.OptionId] = (chosen.TryGetValue(choice.OptionId, out var q) ? q : 0) + Math.Max(1, choice.Quantity);
            }
            var used = new HashSet<long>();
            var choices = new List<BasketChoice>();
            CheckGroups(product.OptionGroups, chosen, used, choices);
            if (chosen.Keys.Any(id => !used.Contains(id)))
            {
                throw ApiError.BadRequest("An option chosen is not available for " + product.Name + ".");
            }

            var unitCost = product.Cost + choices.Sum(c => c.Cost * c.Quantity);
            return new BasketProduct
            {
                Id = lineId,
                ProductId = product.Id,
                Name = product.Name,
                Quantity = request.Quantity,
                BaseCost = product.Cost,
                TotalCost = Round(unitCost * request.Quantity),
                SpecialInstructions = request.SpecialInstructions,
                Choices = choices
            };
        }

        /// <summary>
        /// Each group's choices must be within its limits; the groups of chosen options are checked in turn.
        /// </summary>
        private static void CheckGroups(List<OptionGroup> groups, Dictionary<long, int> chosen, HashSet<long> used, List<BasketChoice> choices)
        {
            foreach (var group in groups ?? new List<OptionGroup>())
            {
                var picked = group.Options.Where(o => chosen.ContainsKey(o.Id)).ToList();
                var count = group.SupportsChoiceQuantities ? picked.Sum(o => chosen[o.Id]) : picked.Count;
                if (count < group.MinSelects)
                {
                    throw ApiError.BadRequest(group.MinSelects == 1
                        ? $"Please make a choice for \"{group.Description}\"."
                        : $"Please choose at least {group.MinSelects} for \"{group.Description}\".");
                }
                if (group.MaxSelects.HasValue && count > group.MaxSelects.Value)
                {
                    throw ApiError.BadRequest(group.MaxSelects.Value == 1
                        ? $"Please choose only one for \"{group.Description}\"."
                        : $"Please choose no more than {group.MaxSelects.Value} for \"{group.Description}\".");
                }
                foreach (var option in picked)
                {
                    used.Add(option.Id);
                    choices.Add(new BasketChoice
                    {
                        OptionId = option.Id,
                        Name = option.Name,
                        Cost = option.Cost,
                        Quantity = group.SupportsChoiceQuantities ? chosen[option.Id] : 1
                    });
                    CheckGroups(option.OptionGroups, chosen, used, choices);
                }
            }
        }

        private void Recompute(BasketRecord record)
        {
            var basket = record.Basket;
            var restaurant = record.Restaurant;
            basket.SubTotal = Round(basket.Products.Sum(p => p.TotalCost));

            decimal couponDiscount = 0;
            if (record.Coupon != null && basket.SubTotal >= record.Coupon.MinimumSubTotal)
            {
                couponDiscount = record.Coupon.PercentOff > 0
                    ? Round(basket.SubTotal * record.Coupon.PercentOff / 100m)
                    : record.Coupon.AmountOff;
            }
            couponDiscount = Math.Min(couponDiscount, basket.SubTotal);
            var rewardDiscount = Math.Min(basket.AppliedRewards.Sum(r => r.Amount), basket.SubTotal - couponDiscount);
            basket.CouponDiscount = couponDiscount;
            basket.Discount = couponDiscount + rewardDiscount;
            basket.CustomerHandoffCharge = basket.DeliveryMode == DeliveryMode.Delivery || basket.DeliveryMode == DeliveryMode.Dispatch
                ? restaurant.DeliveryFee
                : 0m;
            basket.SalesTax = Round((basket.SubTotal - basket.Discount) * restaurant.TaxRate);
            // A tip is suggested only until the app sets one.
            basket.SuggestedTipPercentage = record.TipSet ? 0m : restaurant.SuggestedTipPercentage;
            basket.SuggestedTipAmount = Round(basket.SubTotal * basket.SuggestedTipPercentage / 100m);
            basket.Total = basket.SubTotal - basket.Discount + basket.SalesTax + basket.CustomerHandoffCharge + basket.Tip;
            basket.EarliestReadyTime = EarliestReadyTime(restaurant, basket.DeliveryMode);
        }

        public Basket CreateBasket(long restaurantId)
        {
            lock (_lock)
            {
                var restaurant = FindRestaurant(restaurantId);
                if (!restaurant.IsAvailable)
                {
                    throw ApiError.BadRequest(restaurant.AvailabilityMessage ?? "Online ordering is not available at this location.");
                }
                return Result(NewBasket(restaurant, null));
            }
        }

        public Basket GetBasket(string id)
        {
            lock (_lock)
            {
                return Result(FindBasket(id, forChange: false));
            }
        }

        public Basket AddProduct(string id, BasketProductRequest request)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                AddLine(record, request, NextId());
                return Result(record);
            }
        }

        public Basket UpdateProduct(string id, long lineId, BasketProductRequest request)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                if (!record.Lines.ContainsKey(lineId))
                {
                    throw ApiError.NotFound("This product is not in the basket.");
                }
                AddLine(record, request, lineId);
                return Result(record);
            }
        }

        public Basket RemoveProduct(string id, long lineId)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                if (record.Basket.Products.RemoveAll(p => p.Id == lineId) == 0)
                {
                    throw ApiError.NotFound("This product is not in the basket.");
                }
                record.Lines.Remove(lineId);
                return Result(record);
            }
        }

        public Basket SetDeliveryMode(string id, DeliveryMode mode)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                if (!record.Restaurant.SupportedDeliveryModes.Contains(mode))
                {
                    throw ApiError.BadRequest("This location does not offer " + Describe(mode) + ".");
                }
                record.Basket.DeliveryMode = mode;
                return Result(record);
            }
        }

        private static string Describe(DeliveryMode mode)
        {
            switch (mode)
            {
                case DeliveryMode.Curbside: return "curbside pickup";
                case DeliveryMode.DriveThru: return "drive-thru";
                case DeliveryMode.WaitToBeSeated: return "dine-in";
                case DeliveryMode.Delivery:
                case DeliveryMode.Dispatch: return "delivery";
                default: return "pickup";
            }
        }

        public Basket SetTimeWanted(string id, TimeMode mode, DateTime? timeWanted)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                var restaurant = record.Restaurant;
                if (!restaurant.SupportedTimeModes.Contains(mode))
                {
                    throw ApiError.BadRequest("This location does not take this kind of order time.");
                }
                if (mode == TimeMode.AdvancedOrder)
                {
                    if (!timeWanted.HasValue)
                    {
                        throw ApiError.BadRequest("Please choose a time.");
                    }
                    CheckTimeWanted(record, timeWanted.Value);
                    record.Basket.TimeWanted = timeWanted;
                }
                else
                {
                    record.Basket.TimeWanted = null;
                }
                record.Basket.TimeMode = mode;
                return Result(record);
            }
        }

        private void CheckTimeWanted(BasketRecord record, DateTime time)
        {
            var restaurant = record.Restaurant;
            var earliest = EarliestReadyTime(restaurant, record.Basket.DeliveryMode);
            if (time < earliest.AddMinutes(-1))
            {
                throw ApiError.BadRequest($"The earliest time available is {earliest.ToString("g", Money)}.");
            }
            if (time > Now.AddDays(Math.Max(0, restaurant.AdvanceOrderDays)).Date.AddDays(1))
            {
                throw ApiError.BadRequest($"Orders can be placed at most {restaurant.AdvanceOrderDays} days ahead.");
            }
            if (!IsOpenAt(restaurant, record.Basket.DeliveryMode, time))
            {
                throw ApiError.BadRequest($"{restaurant.Name} is closed for {Describe(record.Basket.DeliveryMode)} at {time.ToString("g", Money)}.");
            }
        }

        public Basket SetDeliveryAddress(string id, DeliveryAddress address)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                CheckAddress(address);
                record.Basket.DeliveryAddress = Clone(address);
                return Result(record);
            }
        }

        public Basket ApplyCoupon(string id, string code)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                if (!record.Restaurant.SupportsCoupons)
                {
                    throw ApiError.BadRequest("Coupons are not accepted at this location.");
                }
                if (string.IsNullOrWhiteSpace(code) || !_coupons.TryGetValue(code.Trim(), out var coupon))
                {
                    throw ApiError.BadRequest($"The coupon code \"{code}\" is not valid.");
                }
                Recompute(record);
                if (record.Basket.SubTotal < coupon.MinimumSubTotal)
                {
                    throw ApiError.BadRequest($"This coupon needs a subtotal of at least {M(coupon.MinimumSubTotal)}.");
                }
                record.Coupon = coupon;
                record.Basket.Coupon = new BasketCoupon { CouponCode = coupon.Code, Description = coupon.Description };
                return Result(record);
            }
        }

        public Basket RemoveCoupon(string id)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                record.Coupon = null;
                record.Basket.Coupon = null;
                return Result(record);
            }
        }

        public Basket SetTip(string id, decimal amount)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                if (!record.Restaurant.SupportsTip)
                {
                    throw ApiError.BadRequest("This location does not take tips.");
                }
                if (amount < 0)
                {
                    throw ApiError.BadRequest("The tip cannot be negative.");
                }
                record.Basket.Tip = Round(amount);
                record.TipSet = true;
                return Result(record);
            }
        }

        public Basket ApplyReward(string token, string id, string reference)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                var record = FindBasket(id);
                var reward = user.Rewards.Concat(user.Offers).FirstOrDefault(r => r.Reference == reference)
                    ?? throw ApiError.NotFound("This reward is not available.");
                if (!reward.IsOffer && !record.Restaurant.SupportsLoyalty)
                {
                    throw ApiError.BadRequest("Rewards cannot be used at this location.");
                }
                if (reward.ExpirationDate.HasValue && reward.ExpirationDate.Value < Now)
                {
                    throw ApiError.BadRequest("This reward has expired.");
                }
                if (record.Basket.AppliedRewards.Any(r => r.Reference == reference))
                {
                    throw ApiError.BadRequest("This reward is already applied.");
                }
                record.Basket.AppliedRewards.Add(new AppliedReward { Reference = reward.Reference, Label = reward.Label, Amount = reward.Amount });
                return Result(record);
            }
        }

        public Basket RemoveReward(string id, string reference)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                if (record.Basket.AppliedRewards.RemoveAll(r => r.Reference == reference) == 0)
                {
                    throw ApiError.NotFound("This reward is not applied to the basket.");
                }
                return Result(record);
            }
        }

        public List<LoyaltyReward> GetBasketRewards(string token, string id)
        {
            lock (_lock)
            {
                var user = RequireUser(token);
                var record = FindBasket(id, forChange: false);
                var rewards = Clone(user.Rewards.Concat(user.Offers).ToList());
                foreach (var reward in rewards)
                {
                    reward.Applied = record.Basket.AppliedRewards.Any(r => r.Reference == reward.Reference);
                }
                return rewards;
            }
        }

        public Basket SetCustomField(string id, long fieldId, string value)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                var field = record.Restaurant.CustomFields.FirstOrDefault(f => f.Id == fieldId)
                    ?? throw ApiError.NotFound("This field is not asked at this location.");
                if (field.MaxLength.HasValue && (value?.Length ?? 0) > field.MaxLength.Value)
                {
                    throw ApiError.BadRequest($"\"{field.Label}\" can have at most {field.MaxLength.Value} characters.");
                }
                record.Basket.CustomFields.RemoveAll(f => f.FieldId == fieldId);
                if (!string.IsNullOrEmpty(value))
                {
                    record.Basket.CustomFields.Add(new CustomFieldValue { FieldId = fieldId, Label = field.Label, Value = value });
                }
                return Result(record);
            }
        }

        public Basket TransferBasket(string id, long restaurantId)
        {
            lock (_lock)
            {
                var record = FindBasket(id);
                if (!record.Restaurant.SupportsBasketTransfers)
                {
                    throw ApiError.BadRequest("This basket cannot be moved to another location.");
                }
                var basket = BasketFromLines(restaurantId, record.Basket.Products.Select(p => record.Lines[p.Id]), record.Basket.DeliveryMode);
                return basket;
            }
        }

        /// <summary>
        /// A new basket at the restaurant with the lines that are still on its menu.
        /// </summary>
        private Basket BasketFromLines(long restaurantId, IEnumerable<BasketProductRequest> lines, DeliveryMode deliveryMode)
        {
            var restaurant = FindRestaurant(restaurantId);
            if (!restaurant.IsAvailable)
            {
                throw ApiError.BadRequest(restaurant.AvailabilityMessage ?? "Online ordering is not available at this location.");
            }
            var record = NewBasket(restaurant, lines);
            if (record.Basket.Products.Count == 0)
            {
                _baskets.Remove(record.Basket.Id);
                throw ApiError.BadRequest("None of these products can be ordered at " + restaurant.Name + " now.");
            }
            if (restaurant.SupportedDeliveryModes.Contains(deliveryMode))
            {
                record.Basket.DeliveryMode = deliveryMode;
            }
            return Result(record);
        }

        public List<Product> GetUpsells(string id)
        {
            lock (_lock)
            {
                var record = FindBasket(id, forChange: false);
                if (!_menus.TryGetValue(record.Restaurant.Id, out var menu))
                {
                    return new List<Product>();
                }
                var inBasket = new HashSet<long>(record.Basket.Products.Select(p => p.ProductId));
                var products = menu.Categories.SelectMany(c => c.Products).ToList();
                return menu.UpsellProductIds.Where(pid => !inBasket.Contains(pid))
                    .Select(pid => products.FirstOrDefault(p => p.Id == pid))
                    .Where(p => p != null)
                    .Select(Clone)
                    .ToList();
            }
        }
    }
}
