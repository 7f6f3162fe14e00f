// Stand-in for the Java.Util namespace the app imports (one placeholder type).
namespace Java.Util
{
    public static class NamespacePlaceholder { }
}
