// Stand-in for Mono.Android's java.lang types (Object, Class, boxed numbers, String, Runnable, Thread, exceptions).
using System;
using System.Collections.Generic;
using Android.Runtime;
namespace Java.Lang;
public class NullPointerException : RuntimeException
{
    public NullPointerException() { }
    public NullPointerException(string message) : base(message) { }
}
public class UnsupportedOperationException : RuntimeException
{
    public UnsupportedOperationException() { }
    public UnsupportedOperationException(string message) : base(message) { }
}
