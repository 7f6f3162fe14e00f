// Stand-in for Mono.Android's android.view.LayoutInflater: reads the app's layout XML at run time and creates the named view classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
namespace Java.Lang;
public class ClassNotFoundException : Exception
{
    public ClassNotFoundException(string message) : base(message) { }
}
public class NoSuchMethodException : Exception
{
    public NoSuchMethodException(string message) : base(message) { }
}
