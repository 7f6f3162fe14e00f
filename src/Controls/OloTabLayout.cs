/*
 * A TabLayout that gives each tab a default item layout, shared selected and unselected colors,
 * and accessibility decorators that announce each tab's position, total count and selection. Every
 * added tab gets a numeric tag that keys a TabInfo entry. Each add or remove then renumbers all
 * entries, and the selection events flip the selected flag on the matching entry. Colors come from
 * theme attributes, which XML attributes on the view may override.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Extensions;
using MvvmCross.Platform;
using MvvmCross.Localization;
using Resource = AppCoreUI.DroidResources.Resource;
using ViewAccessibilityDelegate = AppCoreUI.Droid.Accessibility.ViewAccessibilityDelegate;
using TabSelectedEventArgs = Android.Support.Design.Widget.TabLayout.TabSelectedEventArgs;

namespace AppCoreUI.Droid.Controls
{
    public class OloTabLayout : TabLayout
    {
        /// <summary>
        /// Tag ids start at 1 and only increase; RemoveAllTabs does not reset them, so ids are
        /// never reused within one layout.
        /// </summary>
        private int _nextTabId;
        /// <summary>
        /// Keyed by each tab's tag id; holds only the tabs that have gone through AddTabInternal.
        /// </summary>
        private Dictionary<int, TabInfo> _tabs;
        private string _tabPrefix;

        private Color _unselectedColor;
        private Color _selectedColor;

        public OloTabLayout(Context context) : base(context)
        {
            Init(context, null);
        }

        public OloTabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public OloTabLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context, attrs);
        }

        protected OloTabLayout(IntPtr javaRef, JniHandleOwnership transfer) : base(javaRef, transfer)
        {
        }

        /// <summary>
        /// Custom views must contain views with the text1 and icon ids, because AddTabInternal
        /// calls methods on both without a null check.
        /// </summary>
        public override void AddTab(Tab tab, int position, bool setSelected)
        {
            if (tab.CustomView == null)
            {
                tab.SetCustomView(Resource.Layout.Control_OloTabLayout_Item);
            }

            // Runs after base insertion, so the tab's Position and TabCount already include it.
            base.AddTab(tab, position, setSelected);
            AddTabInternal(tab);
        }

        public override void RemoveAllTabs()
        {
            base.RemoveAllTabs();
            // Clearing the map leaves no decorators to update, so there is no renumbering pass
            // here.
            _tabs.Clear();
        }

        public override void RemoveTab(Tab tab)
        {
            base.RemoveTab(tab);
            RemoveTabInternal(tab);
        }

        public override void RemoveTabAt(int position)
        {
            // The tab is fetched before removal because its index no longer identifies it
            // afterwards.
            Tab tab = GetTabAt(position);
            base.RemoveTabAt(position);
            RemoveTabInternal(tab);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            SetMeasuredDimension(widthMeasureSpec, View.MeasureSpec.MakeMeasureSpec(View.MeasureSpec.GetSize(heightMeasureSpec), MeasureSpecMode.Exactly));
        }

        private void Init(Context context, IAttributeSet attrs)
        {
            _nextTabId = 1;
            // Resolves IMvxLanguageBinder from the MvvmCross container, so the binder must be
            // registered before any instance is built.
            _tabPrefix = Mvx.Resolve<IMvxLanguageBinder>().GetText("Android_ADA_CollectionItemDecorator_TabPrefix");
            _tabs = new Dictionary<int, OloTabLayout.TabInfo>();

            TabSelected += OnTabSelected;
            TabUnselected += OnTabUnselected;

            // Theme colors serve as defaults that the XML attributes below may override.
            _selectedColor = context.GetThemeColor(Resource.Attribute.olo_color_body_accent);
            _unselectedColor = context.GetThemeColor(Resource.Attribute.olo_color_body_subtle_text);

            if (context == null || attrs == null)
            {
                return;
            }

            // The existing colors are passed as fallbacks, so an attribute missing from the XML
            // keeps the theme value.
            TypedArray array = context.ObtainStyledAttributes(attrs, Resource.Styleable.OloTabLayout, 0, 0);
            _selectedColor = array.GetColor(Resource.Styleable.OloTabLayout_customTabSelectedTextColor, (int)_selectedColor);
            _unselectedColor = array.GetColor(Resource.Styleable.OloTabLayout_customTabTextColor, (int)_unselectedColor);
            // Returns the TypedArray to the system once the two colors are read.
            array.Recycle();
        }

        private void OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            UpdateTabSelectionState(e.Tab, true);
        }

        private void OnTabUnselected(object sender, TabLayout.TabUnselectedEventArgs e)
        {
            UpdateTabSelectionState(e.Tab, false);
        }

        /// <summary>
        /// Untagged tabs were never tracked and are skipped. The rest are renumbered because
        /// removal shifts the positions that follow.
        /// </summary>
        private void RemoveTabInternal(Tab tab)
        {
            if (tab == null || tab.Tag == null)
            {
                return;
            }

            _tabs.Remove((int)tab.Tag);
            UpdateTabAccessibilityInfo();
        }

        private void AddTabInternal(Tab tab)
        {
            if (tab.Tag == null)
            {
                // Tags are Java Integers so they can be stored on the Java tab and cast back to
                // int as the map key.
                tab.SetTag(new Java.Lang.Integer(_nextTabId++));
            }

            int id = (int)tab.Tag;
            // A tab re-added with an existing tag keeps its original decorators and colors; only
            // the renumbering below runs.
            if (!_tabs.ContainsKey(id))
            {
                // The decorators wrap one another in a chain. The raw 0-based position given here
                // is overwritten straight away by the 1-based one from UpdateTabAccessibilityInfo.
                CollectionItemDecorator itemDecorator = new CollectionItemDecorator(tab.Position, TabCount, _tabPrefix);
                SelectedDecorator selectedDecorator = new SelectedDecorator(tab.IsSelected, itemDecorator);
                TabButtonTypeDecorator tabButtonTypeDecorator = new TabButtonTypeDecorator(selectedDecorator);

                tab.CustomView.SetAccessibilityDelegate(new ViewAccessibilityDelegate(tabButtonTypeDecorator));

                ColorStateList tabColors = GetTabColors();

                TextView textView = tab.CustomView.FindViewById<TextView>(Android.Resource.Id.Text1);
                textView.SetTextColor(tabColors);

                ImageView imageView = tab.CustomView.FindViewById<ImageView>(Android.Resource.Id.Icon);
                imageView.ImageTintList = tabColors;

                TabInfo tabInfo = new TabInfo()
                {
                    Tab = tab,
                    ItemDecorator = itemDecorator,
                    SelectedDecorator = selectedDecorator
                };
                // TabInfo keeps references to the decorators so that later position and selection
                // changes can update them in place.
                _tabs.Add(id, tabInfo);
            }

            UpdateTabAccessibilityInfo();
        }

        /// <summary>
        /// Tabs with no tag, or whose tag is not in the map, are ignored.
        /// </summary>
        private void UpdateTabSelectionState(Tab tab, bool selected)
        {
            if (tab?.Tag == null)
            {
                return;
            }

            int id = (int)tab.Tag;
            if (!_tabs.ContainsKey(id))
            {
                return;
            }

            _tabs[id].SelectedDecorator.IsSelected = selected;
        }

        /// <summary>
        /// Recomputes every entry from the live tabs. With three tabs, removing the first turns the
        /// former second tab into position 1 of 2.
        /// </summary>
        private void UpdateTabAccessibilityInfo()
        {
            foreach (KeyValuePair<int, TabInfo> tab in _tabs)
            {
                TabInfo tabInfo = tab.Value;
                tabInfo.ItemDecorator.Position = tabInfo.Tab.Position + 1;
                tabInfo.ItemDecorator.Total = TabCount;
                tabInfo.SelectedDecorator.IsSelected = tabInfo.Tab.IsSelected;
            }
        }

        /// <summary>
        /// The state sets are matched in order and the first match wins. The selected set comes
        /// first, and the empty set then matches every other state, giving the unselected color.
        /// </summary>
        private ColorStateList GetTabColors()
        {
            int[] colors = new[]
            {
                (int)_selectedColor,
                (int)_unselectedColor,
            };

            return new ColorStateList(new int[][]
            {
                new int[] { Android.Resource.Attribute.StateSelected },
                new int[] { }
            },
                colors
            );
        }

        protected override void Dispose(bool disposing)
        {
            // Event handlers are only detached on an explicit dispose, not from the finalizer, and
            // before the base releases the peer they are removed through.
            if (disposing)
            {
                TabSelected -= OnTabSelected;
                TabUnselected -= OnTabUnselected;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// One per tracked tab, pairing the tab with the decorators to mutate when its position or
        /// selection changes.
        /// </summary>
        private class TabInfo
        {
            public Tab Tab { get; set; }
            public CollectionItemDecorator ItemDecorator { get; set; }
            public SelectedDecorator SelectedDecorator { get; set; }
        }
    }
}
