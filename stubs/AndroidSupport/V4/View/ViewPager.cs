// Stand-in for the support library's android.support.v4.view.ViewPager, PagerAdapter and ViewCompat: pages are created for every position, only the current one is visible.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    /// <summary>Static helpers over View.</summary>
    public class ViewCompat : Java.Lang.Object
    {
        public static bool IsLaidOut(Android.Views.View view)
        {
            return view.IsLaidOut;
        }

        public static bool IsAttachedToWindow(Android.Views.View view)
        {
            return view.IsAttachedToWindow;
        }
    }

    /// <summary>Supplies the pages of a ViewPager.</summary>
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal event Action Changed;

        protected PagerAdapter()
        {
        }

        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public abstract int Count { get; }

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            throw new NotSupportedException("Required method InstantiateItem was not overridden");
        }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new NotSupportedException("Required method DestroyItem was not overridden");
        }

        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionUnchanged;
        }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return null;
        }

        public string GetPageTitle(int position)
        {
            return GetPageTitleFormatted(position)?.ToString();
        }

        public virtual float GetPageWidth(int position)
        {
            return 1f;
        }

        public virtual void NotifyDataSetChanged()
        {
            Changed?.Invoke();
        }
    }

    /// <summary>Shows one page of its adapter at a time; all pages are instantiated at once.</summary>
    public class ViewPager : ViewGroup
    {
        private readonly List<KeyValuePair<int, Java.Lang.Object>> _items = new List<KeyValuePair<int, Java.Lang.Object>>();
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private IOnPageChangeListener _onPageChangeListener;
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context)
            : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public event EventHandler<PageScrolledEventArgs> PageScrolled;

        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        public int OffscreenPageLimit { get; set; } = 1;

        public int PageMargin { get; set; }

        public PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                if (_adapter != null)
                {
                    _adapter.Changed -= Populate;
                    DestroyItems();
                }
                _adapter = value;
                _currentItem = 0;
                if (_adapter != null)
                {
                    _adapter.Changed += Populate;
                    Populate();
                }
            }
        }

        public int CurrentItem
        {
            get { return _currentItem; }
            set { SetCurrentItem(value, true); }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count <= 0)
            {
                return;
            }
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            bool changed = item != _currentItem;
            _currentItem = item;
            UpdateVisibility();
            if (changed)
            {
                DispatchPageSelected(item);
            }
        }

        [Obsolete]
        public void SetOnPageChangeListener(IOnPageChangeListener listener)
        {
            _onPageChangeListener = listener;
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            _listeners.Add(listener);
        }

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener)
        {
            _listeners.Remove(listener);
        }

        public void ClearOnPageChangeListeners()
        {
            _listeners.Clear();
        }

        private void DispatchPageSelected(int position)
        {
            _onPageChangeListener?.OnPageSelected(position);
            foreach (var listener in _listeners.ToArray())
            {
                listener.OnPageSelected(position);
            }
            PageSelected?.Invoke(this, new PageSelectedEventArgs(position));
        }

        private void DestroyItems()
        {
            _adapter.StartUpdate(this);
            foreach (var item in _items)
            {
                _adapter.DestroyItem(this, item.Key, item.Value);
            }
            _adapter.FinishUpdate(this);
            _items.Clear();
        }

        private void Populate()
        {
            if (_items.Count > 0)
            {
                DestroyItems();
            }
            int count = _adapter.Count;
            _adapter.StartUpdate(this);
            for (int i = 0; i < count; i++)
            {
                _items.Add(new KeyValuePair<int, Java.Lang.Object>(i, _adapter.InstantiateItem(this, i)));
            }
            if (_currentItem >= count)
            {
                _currentItem = Math.Max(0, count - 1);
            }
            if (count > 0)
            {
                _adapter.SetPrimaryItem(this, _currentItem, _items[_currentItem].Value);
            }
            _adapter.FinishUpdate(this);
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            if (_adapter == null)
            {
                return;
            }
            Java.Lang.Object current = _currentItem < _items.Count ? _items[_currentItem].Value : null;
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                bool isCurrent = current != null && _adapter.IsViewFromObject(child, current);
                child.Visibility = isCurrent ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageScrollStateChanged(int state);

            void OnPageSelected(int position);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
                PositionOffsetPixels = positionOffsetPixels;
            }

            public int Position { get; }

            public float PositionOffset { get; }

            public int PositionOffsetPixels { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state)
            {
                State = state;
            }

            public int State { get; }
        }
    }
}
