// Stand-in for Mono.Android's Android.Views.Accessibility and Android.Views.InputMethods: accessibility is off (node infos still built), the soft keyboard is a shown/hidden flag.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Java.Lang;
namespace Android.Accessibilityservice;
public static class NamespacePlaceholder { }
