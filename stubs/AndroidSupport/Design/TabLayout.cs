// Stand-in for the design library's android.support.design.widget.TabLayout and TabItem: tabs are clickable views in a strip; selection raises the tab events.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    /// <summary>
    /// Each tab is a clickable TabView (holding its custom view, or a TextView with its text) in a horizontal strip, the only child; a click selects the tab. TabItem children become tabs.
    /// </summary>
    public class TabLayout : HorizontalScrollView
    {
        private readonly List<Tab> _tabs = new List<Tab>();
        private LinearLayout _strip;
        private Tab _selected;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TabLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;

        public int TabCount => _tabs.Count;
        public int SelectedTabPosition => _selected?.Position ?? -1;
        public Tab GetTabAt(int index) => index < 0 || index >= _tabs.Count ? null : _tabs[index];
        public Tab NewTab() => new Tab(this);
        public void AddTab(Tab tab) => AddTab(tab, _tabs.Count, _tabs.Count == 0);

        private LinearLayout Strip
        {
            get
            {
                if (_strip == null)
                {
                    _strip = new LinearLayout(Context) { Orientation = Orientation.Horizontal };
                    base.AddView(_strip, -1, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
                }
                return _strip;
            }
        }

        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            // Any other child is added as an ordinary view here, while the library throws when a
            // child is not a TabItem.
            if (!(child is TabItem item))
            {
                base.AddView(child, index, @params);
                return;
            }
            var tab = NewTab().SetText(item.Text);
            if (item.CustomLayout != 0)
            {
                tab.SetCustomView(item.CustomLayout);
            }
            AddTab(tab);
        }

        public virtual void AddTab(Tab tab, int position, bool setSelected)
        {
            _tabs.Insert(position, tab);
            Renumber();
            Strip.AddView(tab.View, position);
            if (setSelected)
            {
                tab.Select();
            }
        }

        public virtual void RemoveTab(Tab tab) => RemoveTabAt(tab.Position);

        public virtual void RemoveTabAt(int position)
        {
            var tab = _tabs[position];
            _tabs.RemoveAt(position);
            Strip.RemoveView(tab.View);
            tab.Position = -1;
            Renumber();
            // Because _selected is cleared before the neighbour is selected, no TabUnselected is
            // raised for the removed tab here, while the library reports the removed tab as
            // unselected when it moves the selection.
            if (tab == _selected)
            {
                _selected = null;
                GetTabAt(Math.Max(0, position - 1))?.Select();
            }
        }

        public virtual void RemoveAllTabs()
        {
            while (_tabs.Count > 0)
            {
                _tabs[0].Position = -1;
                Strip.RemoveView(_tabs[0].View);
                _tabs.RemoveAt(0);
            }
            _selected = null;
        }

        private void Renumber()
        {
            for (int i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].Position = i;
            }
        }

        internal void SelectTab(Tab tab)
        {
            var current = _selected;
            if (current == tab)
            {
                // Selecting the current tab again raises nothing here, while the library raises a
                // reselected event to its listeners.
                return;
            }
            _selected = tab;
            _tabs.ForEach(t => t.View.Selected = t == tab);
            if (current != null)
            {
                TabUnselected?.Invoke(this, new TabUnselectedEventArgs(current));
            }
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }

        public sealed class Tab : Java.Lang.Object
        {
            private readonly TabLayout _parent;
            private string _text;

            internal Tab(TabLayout parent)
            {
                _parent = parent;
                View = new LinearLayout(parent.Context) { Orientation = Orientation.Vertical, Clickable = true };
                View.Click += (sender, e) => Select();
                Update();
            }

            internal LinearLayout View { get; }
            public int Position { get; internal set; } = -1;
            public Java.Lang.Object Tag { get; private set; }
            public View CustomView { get; private set; }
            public bool IsSelected => _parent._selected == this;
            public void Select() => _parent.SelectTab(this);
            public Tab SetCustomView(int resId) => SetCustomView(LayoutInflater.From(_parent.Context).Inflate(resId, View, false));

            public Tab SetTag(Java.Lang.Object tag)
            {
                Tag = tag;
                return this;
            }

            public Tab SetText(string text)
            {
                _text = text;
                Update();
                return this;
            }

            public Tab SetCustomView(View view)
            {
                CustomView = view;
                Update();
                return this;
            }

            /// <summary>
            /// Shows the custom view (with the text in its android:id/text1, as Android does) or a TextView with the text.
            /// </summary>
            private void Update()
            {
                if (CustomView != null && CustomView.Parent != View)
                {
                    (CustomView.Parent as ViewGroup)?.RemoveView(CustomView);
                    View.RemoveAllViews();
                    View.AddView(CustomView);
                }
                if (View.ChildCount == 0)
                {
                    View.AddView(new TextView(_parent.Context) { Id = Android.Resource.Id.Text1 });
                }
                if (_text != null && View.FindViewById(Android.Resource.Id.Text1) is TextView textView)
                {
                    textView.Text = _text;
                }
            }
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) => Tab = tab;
            public Tab Tab { get; }
        }

        public class TabUnselectedEventArgs : EventArgs
        {
            public TabUnselectedEventArgs(Tab tab) => Tab = tab;
            public Tab Tab { get; }
        }
    }

    /// <summary>
    /// A tab declared in a layout (android:text, android:layout); its TabLayout turns it into a Tab.
    /// </summary>
    public sealed class TabItem : View
    {
        private const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public TabItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Text = attrs.GetAttributeValue(AndroidNs, "text");
            int textId = Text != null && Text.StartsWith("@", StringComparison.Ordinal) ? attrs.GetAttributeResourceValue(AndroidNs, "text", 0) : 0;
            Text = textId != 0 ? context.GetString(textId) : Text;
            // android:icon is not read here, while the library's TabItem passes its icon on to the
            // tab it becomes.
            CustomLayout = attrs.GetAttributeResourceValue(AndroidNs, "layout", 0);
        }

        public string Text { get; }
        public int CustomLayout { get; }
    }
}
