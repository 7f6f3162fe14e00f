// Stand-in for Mono.Android's android.database.DataSetObserver.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;
namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        protected DataSetObserver() { }
        protected DataSetObserver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}
