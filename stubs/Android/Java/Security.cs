// Stand-in for Mono.Android's Java.Security namespace (imported by the app; one placeholder type).
using System;
using Android.Runtime;
namespace Java.Security
{
    public class KeyStore : Java.Lang.Object { }
}
