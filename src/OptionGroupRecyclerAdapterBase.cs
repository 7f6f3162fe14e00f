using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using AppCore.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid
{
    public class OptionGroupRecyclerAdapterBase : MvxRecyclerAdapter
    {
        public OptionGroupRecyclerAdapterBase(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {

        }

        /// <summary>
        /// Hides the divider under a row when the next row is a section header or a visible
        /// non-empty footer; the last row is left untouched.
        /// </summary>
        protected virtual void SetOptionDivider(RecyclerView.ViewHolder holder, int position, int layoutTypeSectionHeader, int layoutTypeFooter)
        {
            // The divider depends on the row after this one, so the next index is checked. With 5
            // items, position 4 gives index 5, beyond the last index 4, and returns early.
            int itemIndex = position + 1;
            if (this.ItemCount - 1 < itemIndex)
            {
                return;
            }

            var view = holder.ItemView;
            var divider = view.FindViewById<View>(Resource.Id.OptionDivider);

            if (divider == null)
            {
                return;
            }

            // Reset to visible first because recycled holders may keep an earlier invisible state.
            divider.Visibility = ViewStates.Visible;

            var viewType = GetItemViewType(itemIndex);

            // Layout type for the section header
            if (viewType == layoutTypeSectionHeader)
            {
                divider.Visibility = ViewStates.Invisible;
            }
            // Layout type for the footer
            else if (viewType == layoutTypeFooter)
            {
                // Check if the footer is the vendor product footer
                // This is the only layout that actually contains a footer view to denote the separation, the rest of are just empty ghosts
                if (GetItem(itemIndex) is int itemLayout && itemLayout == Resource.Layout.Vendor_Product_Footer)
                {
                    var footer = view.FindViewById<View>(Resource.Id.VendorProductFooter);
                    if (footer != null && !footer.Visibility.In(ViewStates.Invisible, ViewStates.Gone))
                    {
                        divider.Visibility = ViewStates.Invisible;
                    }
                }
                else if (GetItem(itemIndex) is int footerLayout && footerLayout != Resource.Layout.EmptyFooter)
                {
                    divider.Visibility = ViewStates.Invisible;
                }
            }
        }
    }
}
