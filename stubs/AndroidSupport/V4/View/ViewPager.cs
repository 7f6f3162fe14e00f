// Stand-in for the support library's android.support.v4.view.ViewPager, PagerAdapter and ViewCompat: every page is instantiated, only the current one is visible.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public class ViewCompat : Java.Lang.Object
    {
        public static bool IsLaidOut(Android.Views.View view) => view.IsLaidOut;
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);
        public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object);
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
    }

    public class ViewPager : ViewGroup
    {
        private readonly List<Java.Lang.Object> _items = new List<Java.Lang.Object>();
        private IOnPageChangeListener _listener;
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        [Obsolete]
        public void SetOnPageChangeListener(IOnPageChangeListener listener) => _listener = listener;

        public PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    _adapter.DestroyItem(this, i, _items[i]);
                }
                _items.Clear();
                _adapter = value;
                _currentItem = 0;
                // Every page is instantiated at once, unlike the support library, which keeps only
                // the current page and its offscreen neighbours.
                for (int i = 0; i < (value?.Count ?? 0); i++)
                {
                    _items.Add(value.InstantiateItem(this, i));
                }
                UpdateVisibility();
            }
        }

        public int CurrentItem
        {
            get { return _currentItem; }
            set
            {
                value = Math.Max(0, Math.Min(value, _items.Count - 1));
                if (value != _currentItem)
                {
                    _currentItem = value;
                    UpdateVisibility();
                    _listener?.OnPageSelected(value);
                }
            }
        }

        private void UpdateVisibility()
        {
            var current = _items.ElementAtOrDefault(_currentItem);
            for (int i = 0; i < ChildCount; i++)
            {
                // Other pages are Gone here rather than laid out side by side and scrolled.
                GetChildAt(i).Visibility = current != null && _adapter.IsViewFromObject(GetChildAt(i), current) ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Only OnPageSelected exists here; the support library's listener also has OnPageScrolled
        /// and OnPageScrollStateChanged.
        /// </summary>
        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageSelected(int position);
        }
    }
}
