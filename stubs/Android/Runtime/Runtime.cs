// Stand-in for Mono.Android's Android.Runtime (IJavaObject, JniHandleOwnership, JavaCast, binding attributes).
using System;
using System.IO;
using System.Reflection;
namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
    }
    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance)
            where TResult : class, IJavaObject
        {
            if (instance == null) { return null; }
            if (instance is TResult result) { return result; }
            var ctor = typeof(TResult).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            // Any non-abstract type with this constructor gets a new wrapper around the same
            // handle; Mono.Android throws when the Java object does not implement the target type.
            if (ctor != null && !typeof(TResult).IsAbstract)
            {
                return (TResult)ctor.Invoke(new object[] { instance.Handle, JniHandleOwnership.DoNotTransfer });
            }
            throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
        }
    }
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
    }
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}
