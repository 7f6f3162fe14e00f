/*
 * Shows menu option groups as one flat RecyclerView list without ordering controls. SetItemsSource
 * turns the groups into a mixed list: an optional header layout id, each group's description,
 * non-blank display group names, the visible options and an optional footer layout id.
 * GetItemViewType maps each row to one of four layouts, by position for header and footer and by
 * item type otherwise. InflateViewForHolder then inflates the matching layout.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using AppCore.Extensions;
using AppCore.ViewModels.Adapters;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.Droid.BindingContext;
using Resource = AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid.Adapters
{
    public class NonOrderingOptionGroupRecyclerAdapter : OptionGroupRecyclerAdapterBase
    {
        /// <summary>
        /// View type codes shared by GetItemViewType and InflateViewForHolder; the section header
        /// and footer codes are also handed to SetOptionDivider.
        /// </summary>
        private const int LAYOUT_TYPE_HEADER = 1;
        private const int LAYOUT_TYPE_OPTION = 2;
        private const int LAYOUT_TYPE_SECTION_HEADER = 3;
        private const int LAYOUT_TYPE_FOOTER = 4;

        /// <summary>
        /// Optional layout resource ids. When one is set, the id itself is stored as the first or
        /// last row, and that row is inflated from it.
        /// </summary>
        private readonly int? _headerLayoutId;
        private readonly int? _footerLayoutId;

        public NonOrderingOptionGroupRecyclerAdapter(IMvxAndroidBindingContext bindingContext, 
            int? headerLayoutId = null, int? footerLayoutId = null) : base(bindingContext)
        {
            _headerLayoutId = headerLayoutId;
            _footerLayoutId = footerLayoutId;
        }

        protected override void SetItemsSource(System.Collections.IEnumerable value)
        {
            // A null source gives an empty body, while a non-null source that is not a sequence of
            // IMenuOptionGroup makes this cast throw.
            var menuOptionGroups = (IEnumerable<IMenuOptionGroup>)value;

            var flattenedList = new List<object>();

            if (_headerLayoutId.HasValue)
            {
                flattenedList.Add(_headerLayoutId.Value);
            }

            foreach (var item in menuOptionGroups ?? Enumerable.Empty<IMenuOptionGroup>())
            {
                // Each group's description becomes a section-header row, even when the group has
                // no visible options.
                flattenedList.Add(item.Description);

                // Only visible options are listed. A grouping with a non-blank DisplayGroupName
                // gets a row holding that name before its options, and blank names add no row.
                foreach (var optionGrouping in 
                    item.Options.Where(option => option.IsVisible).GroupWithEmptyKeysFirst(o => o.DisplayGroupName))
                {
                    if (!string.IsNullOrWhiteSpace(optionGrouping.Key))
                    {
                        flattenedList.Add(optionGrouping.Key);
                    }

                    flattenedList.AddRange(optionGrouping);
                }
            }

            if (_footerLayoutId.HasValue)
            {
                flattenedList.Add(_footerLayoutId.Value);
            }

            base.SetItemsSource(flattenedList);
        }

        public override int GetItemViewType(int position)
        {
            // Header and footer are found by position rather than by item type, because their rows
            // hold plain layout ids; if the list holds only the header, the header check wins.
            if (position == 0 && _headerLayoutId.HasValue)
            {
                return LAYOUT_TYPE_HEADER;
            }

            if (position == ItemCount - 1 && _footerLayoutId.HasValue)
            {
                return LAYOUT_TYPE_FOOTER;
            }

            // Every other row that is not an IMenuOption, meaning a group description or display
            // group name, uses the section header layout.
            return GetItem(position) is IMenuOption ? LAYOUT_TYPE_OPTION : LAYOUT_TYPE_SECTION_HEADER;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            SetOptionDivider(holder, position, LAYOUT_TYPE_SECTION_HEADER, LAYOUT_TYPE_FOOTER);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, 
            IMvxAndroidBindingContext bindingContext)
        {
            switch (viewType)
            {
                case LAYOUT_TYPE_HEADER:
                {
                    // Reached only when a header id is set, so Value is present; the header is
                    // inflated with the adapter's own BindingContext rather than the per-holder
                    // one.
                    return BindingContext.BindingInflate(_headerLayoutId.Value, parent, false);
                }
                case LAYOUT_TYPE_OPTION:
                {
                    return bindingContext.BindingInflate(
                        Resource.Layout.Vendor_OptionGroup_NonOrderingOptionItem, parent, false);
                }
                case LAYOUT_TYPE_SECTION_HEADER:
                {
                    return bindingContext.BindingInflate(
                        Resource.Layout.Vendor_OptionGroup_Header, parent, false);
                }
                case LAYOUT_TYPE_FOOTER:
                {
                    return bindingContext.BindingInflate(_footerLayoutId.Value, parent, false);
                }
                default:
                {
                    return base.InflateViewForHolder(parent, viewType, bindingContext);
                }
            }
        }
    }
}
