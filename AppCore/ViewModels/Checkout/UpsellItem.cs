/*
 * Wraps one suggested product for a list row. It passes through the product's name and cost,
 * formats the cost as US currency, and keeps a notifying IsAdded flag that the upsell screen sets
 * once the product is in the basket.
 */
using System.Globalization;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// A suggested product and whether it has been added.
    /// </summary>
    public class UpsellItem : MvxNotifyPropertyChanged
    {
        private bool _isAdded;

        public UpsellItem(Product product) => Product = product;

        public Product Product { get; }
        public string Name => Product.Name;
        public decimal Cost => Product.Cost;
        public string CostText => Product.Cost.ToString("C", CultureInfo.GetCultureInfo("en-US"));
        public bool IsAdded
        {
            get { return _isAdded; }
            set { SetProperty(ref _isAdded, value); }
        }
        public override string ToString() => Name;
    }
}
