// Stand-in for the ordering API client library's menu entities (OloApiClient.Entities).
using System.Collections.Generic;

namespace OloApiClient.Entities
{
    public class Menu
    {
        public long RestaurantId { get; set; }
        public List<Category> Categories { get; set; } = new List<Category>();
        public List<MenuItemLabelDisclaimer> Disclaimers { get; set; } = new List<MenuItemLabelDisclaimer>();
        /// <summary>
        /// Products suggested before checkout.
        /// </summary>
        public List<long> UpsellProductIds { get; set; } = new List<long>();
    }

    public class Category
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<Product> Products { get; set; } = new List<Product>();
    }

    public class Product
    {
        public long Id { get; set; }
        public long CategoryId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Cost { get; set; }
        public int? BaseCalories { get; set; }
        public int? MaxCalories { get; set; }
        public string ImageName { get; set; }
        public int MinimumQuantity { get; set; } = 1;
        public int? MaximumQuantity { get; set; }
        public List<OptionGroup> OptionGroups { get; set; } = new List<OptionGroup>();
        public List<MenuItemLabel> MenuItemLabels { get; set; } = new List<MenuItemLabel>();
    }

    /// <summary>
    /// Choices of a product or of an option; between MinSelects and MaxSelects options may be chosen.
    /// </summary>
    public class OptionGroup
    {
        public long Id { get; set; }
        public string Description { get; set; }
        public int MinSelects { get; set; }
        /// <summary>
        /// Null: no upper limit.
        /// </summary>
        public int? MaxSelects { get; set; }
        public bool Mandatory => MinSelects > 0;
        public bool SupportsChoiceQuantities { get; set; }
        /// <summary>
        /// "List", "ImageList" or "TextGrid".
        /// </summary>
        public string DisplayStyle { get; set; }
        public List<ProductOption> Options { get; set; } = new List<ProductOption>();
    }

    public class ProductOption
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public decimal Cost { get; set; }
        public bool IsDefault { get; set; }
        public string DisplayGroupName { get; set; }
        public string ImageName { get; set; }
        public List<OptionGroup> OptionGroups { get; set; } = new List<OptionGroup>();
    }

    public class MenuItemLabel
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public List<MenuImage> Images { get; set; } = new List<MenuImage>();
    }

    public class MenuItemLabelDisclaimer
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Disclaimer { get; set; }
        public List<MenuImage> Images { get; set; } = new List<MenuImage>();
    }

    public class MenuImage
    {
        public string GroupName { get; set; }
        public string Url { get; set; }
    }
}
