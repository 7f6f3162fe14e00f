/*
 * Lists products in an MvvmCross list view, every row inflated from one product-item layout, and
 * runs the supplied command with the tapped row's product. The source is copied into an object
 * list for the base adapter, and each bindable view carries one click handler that reads its data
 * context back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Views;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using OloApiClient.Entities;

namespace AppCoreUI.Droid.Adapters
{
    public class CategoryListAdapter : MvxAdapter
    {
        private readonly ICommand _itemClickCommand;

        public CategoryListAdapter(Context context, IMvxAndroidBindingContext bindingContext, ICommand itemClickCommand, int? attributeIconHeight) 
            : base(context, bindingContext)
        {
            _itemClickCommand = itemClickCommand;
        }

        protected override void SetItemsSource(IEnumerable value)
        {
            // A source that is not a Product sequence makes the cast throw; null yields an empty
            // list.
            var items = (IEnumerable<Product>)value ?? Enumerable.Empty<Product>();
            
            var newList = new List<object>();
            newList.AddRange(items);

            base.SetItemsSource(newList);
        }

        protected override View GetBindableView(View convertView, object dataContext, int templateId)
        {
            // The templateId passed in is ignored, so every row uses the product-item layout.
            var view = base.GetBindableView(convertView, dataContext, Resource.Layout.Vendor_Category_ProductItem);
                
            // Removing first keeps a recycled view to one handler, so a tap runs the command once.
            view.Click -= ViewClicked;
            view.Click += ViewClicked;
            
            return view;
        }

        private void ViewClicked(object sender, System.EventArgs eventArgs)
        {
            var dataContext = ((MvxBaseListItemView)sender).DataContext;
            _itemClickCommand.Execute(dataContext);
        }
    }
}
