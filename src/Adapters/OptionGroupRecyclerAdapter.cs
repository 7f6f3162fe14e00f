/*
 * Flattens menu option groups into one RecyclerView list of header, section-header, option,
 * option-group, custom-field and footer rows. Options are wrapped in DisplayTypeOption so each
 * carries its group's display style. While flattening, SetItemsSource records each option's row
 * position in _optionIdIndices, so NotifyOptionChanged can later refresh a single row.
 * GetItemViewType picks one of ten layouts, OnCreateViewHolder pairs each with one of three holder
 * types, and SpanSizeForPosition, through ISpannableAdapter, lets grid-style options share a
 * two-column row. Row taps are routed to the adapter's command properties, and the header's
 * Incrementer is surfaced through IncrementerValueChangeRequested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using AppCore.Configuration;
using AppCore.Extensions;
using AppCore.ViewModels.Adapters;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Square.Picasso;
using Resource = AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid.Adapters
{
    public class OptionGroupRecyclerAdapter : OptionGroupRecyclerAdapterBase, ISpannableAdapter
    {
        /// <summary>
        /// The grid has two columns: full-width rows span both, and ImageList or TextGrid options
        /// span one.
        /// </summary>
        private const int MaximumColumnCount = 2;
        private const int SingleColumnSpan = 1;

        private const int LayoutTypeHeader = 1;
        private const int LayoutTypeFooter = 2;
        private const int LayoutTypeSelectableOption = 3;
        private const int LayoutTypeSelectableOptionTextGrid = 4;
        private const int LayoutTypeSelectableOptionImageGrid = 5;
        private const int LayoutTypeSelectableOptionGroup = 6;
        private const int LayoutTypeCustomField = 7;
        private const int LayoutTypeSectionHeader = 8;
        private const int LayoutTypeSelectableOptionInlineTwoItems = 9;
        private const int LayoutTypeSelectableOptionInlineThreeItems = 10;

        private readonly int? _headerLayoutId;
        private readonly int? _footerLayoutId;
        private readonly IMvxLanguageBinder _language;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Maps an option Id to its row index in the flattened list. It is rebuilt on each
        /// SetItemsSource and is null until the first one.
        /// </summary>
        private Dictionary<long, int> _optionIdIndices;

        /// <summary>
        /// Raised with the header's Incrementer as sender and the value it asks for; the adapter
        /// only forwards the request.
        /// </summary>
        public event EventHandler<int> IncrementerValueChangeRequested;

        public OptionGroupRecyclerAdapter(IMvxAndroidBindingContext bindingContext, int? headerLayoutId = null, int? footerLayoutId = null)
            : base(bindingContext)
        {
            _headerLayoutId = headerLayoutId;
            _footerLayoutId = footerLayoutId;
            _language = Mvx.Resolve<IMvxLanguageBinder>();
            _messenger = Mvx.Resolve<IMvxMessenger>();
        }

        public int? SpecialInstructionsMaxLength { get; set; }

        public override long GetItemId(int position)
        {
            // Ids equal positions, so a row's id changes when rows are inserted or removed above
            // it.
            return position;
        }

        protected override void SetItemsSource(System.Collections.IEnumerable value)
        {
            var flattenedList = new List<object>();
            // Recreated here so indices from an earlier source never point into the new list.
            _optionIdIndices = new Dictionary<long, int>();

            if (HasHeader)
            {
                // The header row holds the layout id itself and is not registered in
                // _optionIdIndices.
                flattenedList.Add(_headerLayoutId);
            }

            var menuOptionGroups = (IEnumerable<IMenuOptionGroup>)value;

            // A null source yields only the header and footer rows.
            foreach (var item in menuOptionGroups ?? Enumerable.Empty<IMenuOptionGroup>())
            {
                var displayStyle = item.GetDisplayStyle();
                // HeaderItem is not a DisplayTypeOption, so GetItemViewType gives it the section
                // header layout.
                AddItemToSourceList(flattenedList, new HeaderItem(item));

                // A group that supports choice quantities shows as a single option-group row
                // wrapping the group itself; its individual options and custom fields are not
                // listed.
                if (item.SupportsChoiceQuantities)
                {
                    AddItemToSourceList(flattenedList, new DisplayTypeOption(item, displayStyle));
                }
                else
                {
                    // Only visible options are listed. A display group with a non-blank name gets
                    // a string row holding that name, which also renders as a section header.
                    foreach (var optionGrouping in
                        item.Options.Where(option => option.IsVisible)
                            .GroupWithEmptyKeysFirst(o => o.DisplayGroupName))
                    {
                        if (!string.IsNullOrWhiteSpace(optionGrouping.Key))
                        {
                            AddItemToSourceList(flattenedList, optionGrouping.Key);
                        }

                        foreach (var option in optionGrouping.Select(grouping =>
                            new DisplayTypeOption(grouping, displayStyle)))
                        {
                                    // Registering the index lets NotifyOptionChanged find this
                                    // row; Dictionary.Add throws if two listed options share an Id
                                    // within one source.
                                    AddItemToSourceList(flattenedList, option,
                                option.Item as IMenuOption);
                        }
                    }

                    // Custom fields come after all of the group's options. They are taken from
                    // every option in item.Options, visible or not, and a null Fields list adds
                    // nothing.
                    foreach (var customField in item.Options.SelectMany(option =>
                        option.Fields ?? new List<BindableOptionCustomField>()))
                    {
                        AddItemToSourceList(flattenedList, customField);
                    }
                }
            }

            if (HasFooter)
            {
                AddItemToSourceList(flattenedList, _footerLayoutId);
            }

            // Worked example: a header, one group with visible options X and Y (no display group
            // names, no fields) and a footer give the rows header, HeaderItem, X, Y, footer. X is
            // at index 2 and Y at index 3.
            base.SetItemsSource(flattenedList);
        }

        private void AddItemToSourceList(List<object> flattenedList, object item, IMenuOption bindableOption = null)
        {
            if (bindableOption != null)
            {
                // Count before the Add is the index the item is about to take.
                _optionIdIndices.Add(bindableOption.Id, flattenedList.Count);
            }

            flattenedList.Add(item);
        }

        public override int GetItemViewType(int position)
        {
            // Checks run in this order: header and footer by position, then custom fields, then
            // anything that is not a DisplayTypeOption over an option or group (group headers and
            // display group names), then option groups, inline options, and finally the group's
            // style.
            var lastIndex = ItemCount - 1;

            if (position == 0 && HasHeader)
            {
                return LayoutTypeHeader;
            }
            if (position == lastIndex && HasFooter)
            {
                return LayoutTypeFooter;
            }

            var item = GetItem(position);
            if (item is BindableOptionCustomField)
            {
                return LayoutTypeCustomField;
            }

            if (!(item is DisplayTypeOption displayTypeOption) || (!(displayTypeOption.Item is IMenuOption)
                              && !(displayTypeOption.Item is IMenuOptionGroup)))
            {
                return LayoutTypeSectionHeader;
            }

            if (displayTypeOption.Item is IMenuOptionGroup)
            {
                return LayoutTypeSelectableOptionGroup;
            }

            // Inline options take their layout from HasThirdOption before the style is looked at,
            // so an inline option in an ImageList or TextGrid group still gets an inline layout.
            if (displayTypeOption.Item is IMenuOptionInline inline)
            {
                return inline.HasThirdOption
                    ? LayoutTypeSelectableOptionInlineThreeItems
                    : LayoutTypeSelectableOptionInlineTwoItems;
            }

            // Styles other than ImageList and TextGrid fall back to the plain list layout.
            switch (displayTypeOption.Style)
            {
                case DisplayStyle.ImageList:
                    return LayoutTypeSelectableOptionImageGrid;
                case DisplayStyle.TextGrid:
                    return LayoutTypeSelectableOptionTextGrid;
                default:
                    return LayoutTypeSelectableOption;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder gets its own binding context, which shares the adapter's
            // LayoutInflaterHolder.
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            // Only the selectable option and option-group layouts react to a row tap; header,
            // footer, custom field and section header rows do not.
            var clickable = viewType == LayoutTypeSelectableOption
                            || viewType == LayoutTypeSelectableOptionGroup
                            || viewType == LayoutTypeSelectableOptionInlineTwoItems
                            || viewType == LayoutTypeSelectableOptionInlineThreeItems
                            || viewType == LayoutTypeSelectableOptionTextGrid
                            || viewType == LayoutTypeSelectableOptionImageGrid;

            var view = InflateViewForHolder(parent, viewType, bindingContext);
            if (viewType == LayoutTypeSelectableOptionInlineTwoItems
                || viewType == LayoutTypeSelectableOptionInlineThreeItems)
            {
                // Both inline sizes share one layout and one holder type.
                return new InlineViewHolder(view, bindingContext, this, clickable, _language);
            }

            if (viewType == LayoutTypeHeader)
            {
                return new HeaderViewHolder(view, bindingContext, this);
            }

            // All remaining types, the footer included, use the general ViewHolder. It receives
            // viewType so it can wire the sub-options tap for plain list options only.
            return new ViewHolder(view, bindingContext, this, clickable, viewType);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            
            if (holder is ViewHolder viewHolder)
            {
                // After the base binds new data, the holder asks the views it collected from
                // _contentWrappedViewIds to lay out again.
                viewHolder.RequestLayout();
            }

            // Passes the section header and footer as the row types the base treats specially
            // when placing dividers.
            SetOptionDivider(holder, position, LayoutTypeSectionHeader, LayoutTypeFooter);
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType,
            IMvxAndroidBindingContext bindingContext)
        {
            switch (viewType)
            {
                case LayoutTypeHeader:
                {
                    // Only reached when HasHeader is true, so Value is set; the header is inflated
                    // with the adapter's BindingContext rather than the per-holder one.
                    return BindingContext.BindingInflate(_headerLayoutId.Value, parent, false);
                }
                case LayoutTypeFooter:
                {
                    return InflateFooterView(parent);
                }
                case LayoutTypeSelectableOption:
                {
                    return bindingContext.BindingInflate(Resource.Layout.Vendor_OptionGroup_SelectableOptionItem_List,
                        parent, false);
                }
                case LayoutTypeSelectableOptionTextGrid:
                {
                    return bindingContext.BindingInflate(
                        Resource.Layout.Vendor_OptionGroup_SelectableOptionItem_TextGrid, parent, false);
                }
                case LayoutTypeSelectableOptionImageGrid:
                {
                    return InflateImageGridView(parent, bindingContext);
                }
                case LayoutTypeSelectableOptionGroup:
                {
                    return bindingContext.BindingInflate(Resource.Layout.Vendor_OptionGroup_SelectableOptionGroupItem,
                        parent, false);
                }
                case LayoutTypeCustomField:
                {
                    return bindingContext.BindingInflate(Resource.Layout.Vendor_OptionGroup_CustomFieldItem, parent,
                        false);
                }
                case LayoutTypeSectionHeader:
                {
                    return bindingContext.BindingInflate(Resource.Layout.Vendor_OptionGroup_Header, parent, false);
                }
                case LayoutTypeSelectableOptionInlineTwoItems:
                case LayoutTypeSelectableOptionInlineThreeItems:
                {
                    return bindingContext.BindingInflate(Resource.Layout.Vendor_OptionGroup_SelectableOptionItem_Inline_List, parent,
                        false);
                }
                default:
                {
                    return base.InflateViewForHolder(parent, viewType, bindingContext);
                }
            }
        }
        
        private View InflateFooterView(ViewGroup parent)
        {
            // Called only for LayoutTypeFooter, which GetItemViewType returns only when HasFooter
            // is true, so Value is set.
            return BindingContext.BindingInflate(_footerLayoutId.Value, parent, false);
        }

        private static View InflateImageGridView(ViewGroup parent, IMvxAndroidBindingContext bindingContext)
        {
            var inflatedView = bindingContext.BindingInflate(Resource.Layout.Vendor_OptionGroup_SelectableOptionItem_ImageGrid, parent, false);
            // The SelectedOverlay background is the theme's olo_color_body_accent color combined
            // with alpha 0.7 through ColorWithAlpha; layouts without that view are left untouched.
            var themeColor = inflatedView.Context.GetThemeColor(Resource.Attribute.olo_color_body_accent);
            var overlayView = inflatedView.FindViewById<ImageView>(Resource.Id.SelectedOverlay);
            
            overlayView?.SetBackgroundColor(new Color(((int)themeColor).ColorWithAlpha(0.7f)));

            return inflatedView;
        }

        #region ISpannableAdapter Members

        public int MaxColumnCount
        {
            get { return MaximumColumnCount; }
        }

        /// <summary>
        /// Full-width rows return 2 and ImageList or TextGrid options return 1, so two such options
        /// sit side by side. For example, image options at rows 2 and 3 after the header and a
        /// HeaderItem share one grid row.
        /// </summary>
        public int SpanSizeForPosition(int position)
        {
            var lastIndex = ItemCount - 1;

            if ((position == 0 && HasHeader) || (position == lastIndex && HasFooter))
            {
                return MaximumColumnCount;
            }

            // The span follows the wrapped item's style alone, so an option-group row in an
            // ImageList or TextGrid group also takes one column.
            if (GetItem(position) is DisplayTypeOption displayTypeOption)
            {
                if (displayTypeOption.Style == DisplayStyle.ImageList || displayTypeOption.Style == DisplayStyle.TextGrid)
                {
                    return SingleColumnSpan;
                }
            }

	        // Full width.
	        return MaximumColumnCount;
        }

        #endregion

        /// <summary>
        /// Header and footer presence is fixed at construction by whether a layout id was given.
        /// </summary>
        public bool HasHeader => _headerLayoutId.HasValue;
        public bool HasFooter => _footerLayoutId.HasValue;

        /// <summary>
        /// Does nothing before the first SetItemsSource, or for an Id that is not among the listed
        /// options, such as a hidden option or one inside a choice-quantity group.
        /// </summary>
        public void NotifyOptionChanged(long optionId)
        {
            if (_optionIdIndices != null && _optionIdIndices.TryGetValue(optionId, out var index))
            {
                NotifyItemChanged(index);
            }
        }

        /// <summary>
        /// Assigned by the owner. ItemClickCommand runs for option rows, ChoiceQuantityClickCommand
        /// for option-group rows, and ItemEditCommand when the sub-options area is tapped while the
        /// edit image is shown. Inline rows and the edit path execute their commands without a null
        /// check, so those commands must be set before such rows are tapped.
        /// </summary>
        public ICommand ItemClickCommand { get; set; }
        public ICommand ChoiceQuantityClickCommand { get; set; }
        public ICommand ItemEditCommand { get; set; }

        /// <summary>
        /// Pairs an option or option group with the display style of the group it came from, so
        /// every row of a group is laid out the same way.
        /// </summary>
        private class DisplayTypeOption
        {
            public DisplayTypeOption(IMvxNotifyPropertyChanged item, DisplayStyle style)
            {
                Item = item;
                Style = style;
            }

            public DisplayStyle Style { get; private set; }
            public IMvxNotifyPropertyChanged Item { get; private set; }
        }

        /// <summary>
        /// General holder for list, grid, option-group, custom-field, section-header and footer
        /// rows.
        /// </summary>
        private class ViewHolder : MvxRecyclerViewHolder
        {
            private readonly OptionGroupRecyclerAdapter _adapter;
            private List<View> _contentWrappedViews = new List<View>();
            /// <summary>
            /// Ids of views that may appear in the inflated layout; those found are kept in
            /// _contentWrappedViews for RequestLayout.
            /// </summary>
            private int[] _contentWrappedViewIds = new[]
            {
                Resource.Id.DisplayGroupOptionName,
                Resource.Id.OptionGroupDescription,
                Resource.Id.SectionHeader
            };

            private RelativeLayout _subOptionsDescription;
            private ImageView _imageButton;

            public ViewHolder(
                View view, IMvxAndroidBindingContext bindingContext,
                OptionGroupRecyclerAdapter adapter, bool clickable, int viewType)
                : base(view, bindingContext)
            {
                _adapter = adapter;
                _subOptionsDescription = view.FindViewById<RelativeLayout>(Resource.Id.SubOptionsDescription);
                _imageButton = view.FindViewById<ImageView>(Resource.Id.Edit);

                // Only the plain list option layout has its sub-options area wired. For that type
                // the area must exist, because the handler is attached without a null check.
                if (viewType == LayoutTypeSelectableOption)
                {
                    _subOptionsDescription.Click += OnSubOptionsDescriptionClick;
                }

                if (clickable)
                {
                    view.Click += ViewClicked;
                }

                foreach (var id in _contentWrappedViewIds)
                {
                    var viewWithId = view.FindViewById(id);
                    if (viewWithId != null)
                    {
                        _contentWrappedViews.Add(viewWithId);
                    }
                }
            }

            public void RequestLayout()
            {                
                foreach (var view in _contentWrappedViews)
                {
                    view.RequestLayout();
                }
            }

            private void OnSubOptionsDescriptionClick(object sender, EventArgs e)
            {
                var menuOption = (DataContext as DisplayTypeOption)?.Item;
                
                // If the edit image is anything but Gone, including Invisible, the tap edits the
                // option; otherwise it acts as a tap on the whole row.
                if (_imageButton.Visibility != ViewStates.Gone)
                {
                    _adapter.ItemEditCommand.Execute(menuOption);
                    return;
                }

                ViewClicked(sender, e);
            }

            private void ViewClicked(object sender, EventArgs eventArgs)
            {
                if (!(DataContext is DisplayTypeOption menuOptionDisplayTypeContainer))
                {
                    return;
                }

                var menuOption = menuOptionDisplayTypeContainer.Item;

                // Options run ItemClickCommand only when it is set, option groups run
                // ChoiceQuantityClickCommand if set, and other items do nothing.
                if (menuOption is IMenuOption && _adapter.ItemClickCommand != null)
                {
                    _adapter.ItemClickCommand.Execute(menuOption);
                }
                else if (menuOption is IMenuOptionGroup)
                {
                    _adapter.ChoiceQuantityClickCommand?.Execute(menuOption);
                }
            }

            /// <summary>
            /// Unhooks the handlers attached in the constructor so the views stop calling into this
            /// holder.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (ItemView != null)
                    {
                        ItemView.Click -= ViewClicked;
                    }

                    if (_subOptionsDescription != null)
                    {
                        _subOptionsDescription.Click -= OnSubOptionsDescriptionClick;
                    }
                }
                
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Holder for inline option rows with two or three buttons.
        /// </summary>
        private class InlineViewHolder : MvxRecyclerViewHolder
        {
            private readonly string _adaSelected;
            private readonly Button _firstButton;
            private readonly Button _secondButton;
            private readonly Button _thirdButton;
            private readonly OptionGroupRecyclerAdapter _adapter;
            
            public InlineViewHolder(View view, IMvxAndroidBindingContext bindingContext,
                OptionGroupRecyclerAdapter adapter, bool clickable, IMvxLanguageBinder language) : base(view, bindingContext)
            {
                // Localized phrase appended to a button's text when that text is announced to
                // accessibility services.
                _adaSelected = language.GetText("Accessibility_Selected");

                _adapter = adapter;
                _firstButton = view.FindViewById<Button>(Resource.Id.FirstInlineButton);
                _secondButton = view.FindViewById<Button>(Resource.Id.SecondInlineButton);
                _thirdButton = view.FindViewById<Button>(Resource.Id.ThirdInlineButton);

                // Every button, including the third one in two-item rows, announces its own text
                // followed by the selected phrase when clicked.
                _firstButton.Click += Button_AnnounceSelectedOption_Click;
                _secondButton.Click += Button_AnnounceSelectedOption_Click;
                _thirdButton.Click += Button_AnnounceSelectedOption_Click;

                if (clickable)
                {
                    view.Click += ViewOnClick;
                }
            }

            private void ViewOnClick(object sender, EventArgs e)
            {
                if (!(DataContext is DisplayTypeOption menuOptionDisplayTypeContainer))
                {
                    return;
                }

                var item = menuOptionDisplayTypeContainer.Item;

                if (item is IMenuOptionInline menuOptionInline)
                {
                    // The command runs first; if the option then reports IsSelected, SelectDefault
                    // is called on it.
                    _adapter.ItemClickCommand.Execute(item);

                    if (menuOptionInline.IsSelected)
                    {
                        menuOptionInline.SelectDefault();
                    }
                }
            }

            private void Button_AnnounceSelectedOption_Click(object sender, EventArgs e)
            {
                (sender as Button)?.AnnounceForAccessibility(
                    (sender as Button)?.Text + " " + _adaSelected);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (ItemView != null)
                    {
                        ItemView.Click -= ViewOnClick;
                    }

                    if (_firstButton != null)
                    {
                        _firstButton.Click -= Button_AnnounceSelectedOption_Click;
                    }

                    if (_secondButton != null)
                    {
                        _secondButton.Click -= Button_AnnounceSelectedOption_Click;
                    }

                    if (_thirdButton != null)
                    {
                        _thirdButton.Click -= Button_AnnounceSelectedOption_Click;
                    }
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Holder for the optional header row. The header layout may contain an Incrementer;
        /// without one, this holder adds no behavior.
        /// </summary>
        private class HeaderViewHolder : MvxRecyclerViewHolder
        {
            private readonly OptionGroupRecyclerAdapter _adapter;
            private Incrementer _incrementer;

            public HeaderViewHolder(View view, IMvxAndroidBindingContext bindingContext,
                OptionGroupRecyclerAdapter adapter)
                : base(view, bindingContext)
            {
                _adapter = adapter;
                _incrementer = view.FindViewById<Incrementer>(Resource.Id.Incrementer);

                if (_incrementer != null)
                {
                    _incrementer.ValueChangeRequested += OnIncrementerValueChangeRequested;
                }
            }

            private void OnIncrementerValueChangeRequested(object sender, int requestedValue)
            {
                // Forwards the request with the Incrementer as sender; the requested value is not
                // applied here.
                _adapter.IncrementerValueChangeRequested?.Invoke(_incrementer, requestedValue);
            }

            private void OnImageViewSet(object sender, EventArgs eargs)
            {
                _adapter.NotifyDataSetChanged();
            }

            protected override void Dispose(bool disposing)
            {
                if (_incrementer != null)
                {
                    _incrementer.ValueChangeRequested -= OnIncrementerValueChangeRequested;
                }

                base.Dispose(disposing);
            }
        }
    }
}
