// Stand-in for the design library's android.support.design.widget.TabLayout and TabItem: tabs are clickable views in a strip; selection raises the tab events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    /// <summary>
    /// A row of tabs. Each tab is shown by a clickable TabView (a LinearLayout holding the tab's custom
    /// view, or a TextView with its text) in a horizontal strip, the TabLayout's only child; a click on
    /// a TabView selects its tab. TabItem children from a layout become tabs.
    /// </summary>
    public class TabLayout : HorizontalScrollView
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;
        public const int GravityFill = 0;
        public const int GravityCenter = 1;

        private readonly List<Tab> _tabs = new List<Tab>();
        private readonly List<IOnTabSelectedListener> _listeners = new List<IOnTabSelectedListener>();
        private LinearLayout _strip;
        private Tab _selected;

        public TabLayout(Context context)
            : base(context)
        {
            CreateStrip();
        }

        public TabLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            CreateStrip();
        }

        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            CreateStrip();
        }

        protected TabLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public event EventHandler<TabUnselectedEventArgs> TabUnselected;

        public event EventHandler<TabReselectedEventArgs> TabReselected;

        public int TabCount => _tabs.Count;

        public int SelectedTabPosition => _selected?.Position ?? -1;

        public int TabMode { get; set; } = ModeFixed;

        public int TabGravity { get; set; } = GravityFill;

        private LinearLayout Strip
        {
            get
            {
                if (_strip == null)
                {
                    CreateStrip();
                }
                return _strip;
            }
        }

        private void CreateStrip()
        {
            if (_strip != null)
            {
                return;
            }
            _strip = new LinearLayout(Context) { Orientation = Orientation.Horizontal };
            base.AddView(_strip, -1, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            if (child is TabItem item)
            {
                var tab = NewTab();
                if (item.Text != null)
                {
                    tab.SetText(item.Text);
                }
                if (item.Icon != null)
                {
                    tab.SetIcon(item.Icon);
                }
                if (item.CustomLayout != 0)
                {
                    tab.SetCustomView(item.CustomLayout);
                }
                if (!string.IsNullOrEmpty(item.ContentDescription))
                {
                    tab.SetContentDescription(item.ContentDescription);
                }
                AddTab(tab);
                return;
            }
            base.AddView(child, index, @params);
        }

        public Tab NewTab()
        {
            var tab = new Tab();
            tab.Parent = this;
            tab.View = new TabView(Context, tab);
            return tab;
        }

        public void AddTab(Tab tab)
        {
            AddTab(tab, _tabs.Count == 0);
        }

        public void AddTab(Tab tab, bool setSelected)
        {
            AddTab(tab, _tabs.Count, setSelected);
        }

        public void AddTab(Tab tab, int position)
        {
            AddTab(tab, position, _tabs.Count == 0);
        }

        public virtual void AddTab(Tab tab, int position, bool setSelected)
        {
            if (tab.Parent != this)
            {
                throw new ArgumentException("Tab belongs to a different TabLayout.");
            }
            _tabs.Insert(position, tab);
            Renumber();
            Strip.AddView(tab.View, position);
            if (setSelected)
            {
                tab.Select();
            }
        }

        public virtual void RemoveTab(Tab tab)
        {
            if (tab.Parent != this)
            {
                throw new ArgumentException("Tab does not belong to this TabLayout.");
            }
            RemoveTabAt(tab.Position);
        }

        public virtual void RemoveTabAt(int position)
        {
            var tab = _tabs[position];
            bool wasSelected = tab == _selected;
            _tabs.RemoveAt(position);
            Strip.RemoveView(tab.View);
            tab.Position = -1;
            Renumber();
            if (wasSelected)
            {
                _selected = null;
                if (_tabs.Count > 0)
                {
                    SelectTab(_tabs[Math.Max(0, position - 1)]);
                }
            }
        }

        public virtual void RemoveAllTabs()
        {
            for (int i = _tabs.Count - 1; i >= 0; i--)
            {
                _tabs[i].Position = -1;
                Strip.RemoveView(_tabs[i].View);
            }
            _tabs.Clear();
            _selected = null;
        }

        public Tab GetTabAt(int index)
        {
            return index < 0 || index >= _tabs.Count ? null : _tabs[index];
        }

        public void AddOnTabSelectedListener(IOnTabSelectedListener listener)
        {
            _listeners.Add(listener);
        }

        public void RemoveOnTabSelectedListener(IOnTabSelectedListener listener)
        {
            _listeners.Remove(listener);
        }

        public void ClearOnTabSelectedListeners()
        {
            _listeners.Clear();
        }

        public void SetTabTextColors(int normalColor, int selectedColor)
        {
        }

        public void SetSelectedTabIndicatorColor(int color)
        {
        }

        public void SetSelectedTabIndicatorHeight(int height)
        {
        }

        public void SetScrollPosition(int position, float positionOffset, bool updateSelectedText)
        {
        }

        internal void SelectTab(Tab tab)
        {
            var current = _selected;
            if (current == tab)
            {
                if (current != null)
                {
                    foreach (var listener in _listeners.ToArray())
                    {
                        listener.OnTabReselected(tab);
                    }
                    TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                }
                return;
            }
            _selected = tab;
            foreach (var t in _tabs)
            {
                t.View.Selected = t == tab;
            }
            if (current != null)
            {
                foreach (var listener in _listeners.ToArray())
                {
                    listener.OnTabUnselected(current);
                }
                TabUnselected?.Invoke(this, new TabUnselectedEventArgs(current));
            }
            if (tab != null)
            {
                foreach (var listener in _listeners.ToArray())
                {
                    listener.OnTabSelected(tab);
                }
                TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            }
        }

        internal bool IsSelectedTab(Tab tab)
        {
            return _selected == tab;
        }

        private void Renumber()
        {
            for (int i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].Position = i;
            }
        }

        /// <summary>One tab: text, icon or custom view, tag and position.</summary>
        public sealed class Tab : Java.Lang.Object
        {
            public const int InvalidPosition = -1;

            private View _customView;

            internal Tab()
            {
            }

            internal TabLayout Parent { get; set; }

            internal TabView View { get; set; }

            public int Position { get; internal set; } = InvalidPosition;

            public Java.Lang.Object Tag { get; private set; }

            public string Text { get; private set; }

            public Drawable Icon { get; private set; }

            public string ContentDescription { get; private set; }

            public View CustomView
            {
                get { return _customView; }
            }

            public bool IsSelected => Parent != null && Parent.IsSelectedTab(this);

            public Tab SetTag(Java.Lang.Object tag)
            {
                Tag = tag;
                return this;
            }

            public Tab SetText(string text)
            {
                Text = text;
                View?.Update();
                return this;
            }

            public Tab SetText(int resId)
            {
                return SetText(Parent.Context.GetString(resId));
            }

            public Tab SetIcon(Drawable icon)
            {
                Icon = icon;
                View?.Update();
                return this;
            }

            public Tab SetIcon(int resId)
            {
                return SetIcon(Parent.Context.Resources.GetDrawable(resId));
            }

            public Tab SetContentDescription(string contentDescription)
            {
                ContentDescription = contentDescription;
                View?.Update();
                return this;
            }

            public Tab SetCustomView(View view)
            {
                _customView = view;
                View?.Update();
                return this;
            }

            public Tab SetCustomView(int resId)
            {
                var inflater = LayoutInflater.From(Parent.Context);
                return SetCustomView(inflater.Inflate(resId, View, false));
            }

            public void Select()
            {
                if (Parent == null)
                {
                    throw new ArgumentException("Tab not attached to a TabLayout");
                }
                Parent.SelectTab(this);
            }
        }

        /// <summary>The clickable view of a tab.</summary>
        public sealed class TabView : LinearLayout
        {
            private readonly Tab _tab;
            private TextView _textView;

            internal TabView(Context context, Tab tab)
                : base(context)
            {
                _tab = tab;
                Orientation = Orientation.Vertical;
                Clickable = true;
                Click += (sender, e) => _tab.Select();
                Update();
            }

            public Tab Tab => _tab;

            internal void Update()
            {
                var custom = _tab.CustomView;
                if (custom != null)
                {
                    if (custom.Parent != this)
                    {
                        if (custom.Parent is ViewGroup oldParent)
                        {
                            oldParent.RemoveView(custom);
                        }
                        RemoveAllViews();
                        _textView = null;
                        AddView(custom);
                    }
                    if (_tab.Text != null && custom.FindViewById(Android.Resource.Id.Text1) is TextView customText)
                    {
                        customText.Text = _tab.Text;
                    }
                }
                else
                {
                    if (_textView == null)
                    {
                        RemoveAllViews();
                        _textView = new TextView(Context) { Id = Android.Resource.Id.Text1 };
                        AddView(_textView);
                    }
                    _textView.Text = _tab.Text ?? string.Empty;
                }
                ContentDescription = _tab.ContentDescription;
            }
        }

        public interface IOnTabSelectedListener : IJavaObject
        {
            void OnTabReselected(Tab tab);

            void OnTabSelected(Tab tab);

            void OnTabUnselected(Tab tab);
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }

        public class TabUnselectedEventArgs : EventArgs
        {
            public TabUnselectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }

        public class TabReselectedEventArgs : EventArgs
        {
            public TabReselectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }
    }

    /// <summary>A tab declared in a layout; its TabLayout turns it into a Tab.</summary>
    public sealed class TabItem : View
    {
        private const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

        public TabItem(Context context)
            : base(context)
        {
        }

        public TabItem(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            if (attrs == null)
            {
                return;
            }
            Text = ResolveText(context, attrs.GetAttributeValue(AndroidNamespace, "text"));
            int iconId = attrs.GetAttributeResourceValue(AndroidNamespace, "icon", 0);
            if (iconId != 0)
            {
                Icon = context.Resources.GetDrawable(iconId);
            }
            CustomLayout = attrs.GetAttributeResourceValue(AndroidNamespace, "layout", 0);
            ContentDescription = attrs.GetAttributeValue(AndroidNamespace, "contentDescription");
        }

        public string Text { get; }

        public Drawable Icon { get; }

        public int CustomLayout { get; }

        private static string ResolveText(Context context, string value)
        {
            if (value != null && value.StartsWith("@", StringComparison.Ordinal))
            {
                int slash = value.IndexOf('/');
                int id = slash > 0 ? AndroidHost.GetResourceId("String", value.Substring(slash + 1)) : 0;
                return id != 0 ? context.GetString(id) : value;
            }
            return value;
        }
    }
}
