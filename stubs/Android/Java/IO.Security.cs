// Stand-in for Mono.Android's java.io.File and java.io.Serializable (a path on the local disk).
using System;
using Android.Runtime;
namespace Java.Security;
public class KeyStore : Java.Lang.Object { }
