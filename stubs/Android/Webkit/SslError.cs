// Stand-in for Mono.Android's android.net.http.SslError.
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
namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
        /// <summary>
        /// Settable here; Android's Url is read-only.
        /// </summary>
        public string Url { get; set; }
    }
}
