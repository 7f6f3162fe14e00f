/*
 * Relays Android data set change and invalidation notifications to optional callbacks assigned by
 * the caller.
 */
using System;
using Android.Database;

namespace AppCoreUI.Droid.Adapters
{
    public class OloDataSetObserver : DataSetObserver
    {
        public Action OnDataSetChanged { get; set; }
        public Action OnDataSetInvalidated { get; set; }

        public override void OnChanged()
        {
            base.OnChanged();
            // The null-conditional call means an unassigned callback silently drops the
            // notification.
            OnDataSetChanged?.Invoke();
        }

        public override void OnInvalidated()
        {
            base.OnInvalidated();
            OnDataSetInvalidated?.Invoke();
        }
    }
}
