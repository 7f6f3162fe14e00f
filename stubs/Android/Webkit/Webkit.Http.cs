// Stand-in for Mono.Android's Android.Webkit: a WebView that renders nothing but keeps its URL and history and calls its clients' callbacks for each load.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
namespace Android.Net.Http;
public class SslError : Java.Lang.Object
{
    public string Url { get; set; }
}
