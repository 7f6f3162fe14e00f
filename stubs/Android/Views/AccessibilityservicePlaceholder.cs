// Stand-in for the Android.Accessibilityservice namespace the app imports (one placeholder type).
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Java.Lang;
namespace Android.Accessibilityservice
{
    public static class NamespacePlaceholder { }
}
