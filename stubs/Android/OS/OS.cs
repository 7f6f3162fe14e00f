// Stand-in for Mono.Android's Android.OS: Bundle (typed key/value store), Handler/Looper on the host's main queue, Build.VERSION.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.IO;
namespace Android.OS
{
    public interface IParcelable : IJavaObject { }
    public interface IBinder : IJavaObject { }
    public class Binder : Java.Lang.Object, IBinder { }
    public enum BuildVersionCodes
    {
        M = 23,
    }
    public class Build : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed emulator-style values; on a device they come from the system build
        /// properties.
        /// </summary>
        public static string Model { get; } = "Android SDK built for x86";
        public static string Device { get; } = "generic";
        public static string Product { get; } = "sdk";
        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)AndroidHost.SdkInt;
        }
    }
    public class BaseBundle : Java.Lang.Object
    {
        protected readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.Ordinal);
        public ICollection<string> KeySet() => Values.Keys;
        public bool ContainsKey(string key) => key != null && Values.ContainsKey(key);
        public object Get(string key) => key != null && Values.TryGetValue(key, out var v) ? v : null;
        public void PutString(string key, string value) => Values[key] = value;
        public void PutInt(string key, int value) => Values[key] = value;
        public void PutLong(string key, long value) => Values[key] = value;
        public void PutDouble(string key, double value) => Values[key] = value;
        public void PutBoolean(string key, bool value) => Values[key] = value;
        public void PutStringArray(string key, string[] value) => Values[key] = value;
        public string GetString(string key) => Get(key) as string;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key) is int v ? v : defaultValue;
        public long GetLong(string key) => GetLong(key, 0L);
        public long GetLong(string key, long defaultValue) => Get(key) is long v ? v : defaultValue;
        public string[] GetStringArray(string key) => Get(key) as string[];
    }
    public sealed class Bundle : BaseBundle, IParcelable
    {
        public Bundle() { }
        public void PutParcelable(string key, IParcelable value) => Values[key] = value;
        public IParcelable GetParcelable(string key) => Get(key) as IParcelable;
        public void PutSerializable(string key, ISerializable value) => Values[key] = value;
        public void PutParcelableArrayList(string key, IList<IParcelable> value) => Values[key] = value;
        public void PutStringArrayList(string key, IList<string> value) => Values[key] = value;
        public ISerializable GetSerializable(string key) => Get(key) as ISerializable;
        public IList<string> GetStringArrayList(string key) => Get(key) as IList<string>;
        public override string ToString() => "Bundle[" + string.Join(", ", Values.Keys) + "]";
    }
    public sealed class Looper : Java.Lang.Object
    {
        private Looper() { }
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => AndroidHost.IsMainThread ? MainLooper : null;
    }
    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MainLooper) { }
        /// <summary>
        /// A null looper falls back to the main one here; the real constructor throws on null.
        /// </summary>
        public Handler(Looper looper) => Looper = looper ?? Looper.MainLooper;
        public Handler(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Looper = Looper.MainLooper;
        }
        public Looper Looper { get; }
        /// <summary>
        /// This always returns true and queues on the host's one main queue whatever Looper was
        /// given; a real Handler posts to its own looper and returns false once that looper is
        /// quitting.
        /// </summary>
        public bool Post(Action action)
        {
            AndroidHost.Post(action);
            return true;
        }
    }
    public sealed class Message : Java.Lang.Object
    {
    }
}
