// Stand-in for Mono.Android's Android.Views.InputMethods: the soft keyboard is a shown/hidden flag.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Java.Lang;
namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
    }
    [Flags]
    public enum ShowFlags
    {
        Forced = 2,
    }
    [Flags]
    public enum ImeAction
    {
        Unspecified = 0,
        Go = 2,
        Search = 3,
        Next = 5,
        Done = 6,
    }
    public sealed class InputMethodManager : Java.Lang.Object
    {
        public bool IsSoftInputShown { get; private set; }
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var was = IsSoftInputShown;
            IsSoftInputShown = false;
            return was;
        }
        /// <summary>
        /// Always returns true and ignores the view and flags; Android can refuse and return false.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            IsSoftInputShown = true;
            return true;
        }
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsSoftInputShown = !IsSoftInputShown;
    }
}
