/*
 * Sends shopping analytics to Firebase Analytics: items added to the basket, custom category
 * events, screen views and completed purchases. Each method returns silently when the Firebase
 * instance is missing, then builds an Android Bundle of Firebase parameters and logs it under an
 * event name. One shared helper turns basket products into bundles, so an add-to-cart event and
 * each item of a purchase carry the same fields. Screen hits find the current top activity through
 * MvvmCross at the time of the call, not at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AppCore.Logging;
using Firebase.Analytics;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using OloApiClient.Entities;

namespace AppCoreUI.Droid.Logging
{
    public class FirebaseEngine : IAnalyticsEngine
    {
        private readonly FirebaseAnalytics _firebaseAnalytics;
        private IMvxAndroidCurrentTopActivity _context;

        public FirebaseEngine(Context context)
        {
            _firebaseAnalytics = FirebaseAnalytics.GetInstance(context);
        }

        public void LogAddItemToBasket(Basket currentBasket, long productId)
        {
            if (_firebaseAnalytics == null)
                return;

            // Only the first basket line with this product ID is reported, and if the product is
            // not in the basket, no event is sent.
            var basketProduct = currentBasket.Products.FirstOrDefault(product => product.ProductId == productId);
            if (basketProduct == null)
                return;

            _firebaseAnalytics.LogEvent(FirebaseAnalytics.Event.AddToCart, CreateProductBundle(basketProduct));
        }

        public void LogEvent(string category, string action, string label, decimal? value = null)
        {
            if (_firebaseAnalytics == null)
                return;

            var bundle = new Bundle();
            // The action becomes the parameter key and the label its value, while the category is
            // used as the Firebase event name.
            bundle.PutString(action, label);

            _firebaseAnalytics.LogEvent(category, bundle);
        }

        public void LogScreenHit(string name)
        {
            if (_firebaseAnalytics == null)
                return;

            // The top activity changes as the user moves between screens, so it is resolved on
            // every call, and the field keeps only the latest one.
            _context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            _firebaseAnalytics.SetCurrentScreen(_context.Activity, name, name);
        }

        public void LogTransaction(OrderStatus order, Basket basket, Restaurant restaurant)
        {
            if (_firebaseAnalytics == null)
                return;

            var items = new List<IParcelable>();

            foreach (var product in basket.Products)
            {
                items.Add(CreateProductBundle(product));
            }

            var bundle = new Bundle();
            bundle.PutParcelableArrayList(FirebaseAnalytics.Param.Items, items);
            bundle.PutString(FirebaseAnalytics.Param.TransactionId, order.OloId);
            // Amounts are decimals converted to doubles because a Bundle has no decimal type, and
            // the currency is always reported as US dollars.
            bundle.PutDouble(FirebaseAnalytics.Param.Value, decimal.ToDouble(order.Total));
            bundle.PutDouble(FirebaseAnalytics.Param.Tax, decimal.ToDouble(basket.SalesTax));
            bundle.PutString(FirebaseAnalytics.Param.Currency, "USD");
            bundle.PutString(FirebaseAnalytics.Param.Coupon, basket.Coupon?.CouponCode);

            _firebaseAnalytics.LogEvent(FirebaseAnalytics.Event.EcommercePurchase, bundle);
        }

        private Bundle CreateProductBundle(BasketProduct basketProduct)
        {
            var productBundle = new Bundle();
            productBundle.PutString(FirebaseAnalytics.Param.ItemId, basketProduct.ProductId.ToString());
            productBundle.PutString(FirebaseAnalytics.Param.ItemName, basketProduct.Name);
            productBundle.PutString(FirebaseAnalytics.Param.ItemCategory, string.Empty);
            productBundle.PutDouble(FirebaseAnalytics.Param.Price, decimal.ToDouble(basketProduct.BaseCost));
            productBundle.PutString(FirebaseAnalytics.Param.Currency, "USD");
            productBundle.PutLong(FirebaseAnalytics.Param.Quantity, basketProduct.Quantity);

            return productBundle;
        }
    }
}
