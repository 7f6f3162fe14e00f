// Stand-in for Mono.Android's java.util.Locale.
using System;
using Android.Runtime;
namespace Java.Util;
public sealed class Locale : Java.Lang.Object
{
    public Locale(string language) : this(language, string.Empty) { }
    public Locale(string language, string country)
    {
        Language = language ?? string.Empty;
        Country = country ?? string.Empty;
    }
    public string Language { get; }
    public string Country { get; }
    public static Locale Default { get; set; } = new Locale("en", "US");
    public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
}
