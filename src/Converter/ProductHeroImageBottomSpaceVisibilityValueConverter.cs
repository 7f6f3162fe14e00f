/*
 * Visibility converter that shows the product detail bottom space unless the product has no
 * description, no calorie values and zero cost.
 */
using System;
using AppCore.Converters;
using OloApiClient.Entities;

namespace AppCoreUI.Droid.Converter {

    /// <summary>
    /// Shows or Hides the Bottom Space within the Default Product Details page.
    /// When Product Description, Calories, and Cost (kind of a Catch-all at the moment) are present, the space should be present.
    /// </summary>
    public class ProductHeroImageBottomSpaceVisibilityValueConverter : VisibilityValueConverter {
        protected override bool IsATrueValue(object value, object parameter, bool defaultValue) {
            var product = value as Product;

            // Returning default on this one means Hide, but should be consistent with Version 1
            if (product == null)
                return base.IsATrueValue(value, parameter, defaultValue);

            // Any one of these being present keeps the space: a product with a blank description
            // and no calories but a cost of 4.99 returns true.
            if (string.IsNullOrWhiteSpace(product.Description) && product.BaseCalories == null &&
                product.MaxCalories == null && product.Cost == 0.0M)
                return false;

            return true;
        }
    }
}
