// Stand-in for Mono.Android's Android.OS: Bundle (typed key/value store), Handler/Looper on the host's main queue, Build.VERSION.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.IO;
namespace Android.OS;
public interface IParcelable : IJavaObject { }
public interface IBinder : IJavaObject { }
public class Binder : Java.Lang.Object, IBinder { }
public enum BuildVersionCodes
{
    Kitkat = 19,
    Lollipop = 21,
    M = 23,
    N = 24,
    O = 26,
    P = 28,
    Q = 29,
}
public class Build : Java.Lang.Object
{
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
    public bool IsEmpty => Values.Count == 0;
    public int Size() => Values.Count;
    public void Clear() => Values.Clear();
    public void Remove(string key) => Values.Remove(key);
    public object Get(string key) => key != null && Values.TryGetValue(key, out var v) ? v : null;
    public void PutString(string key, string value) => Values[key] = value;
    public void PutInt(string key, int value) => Values[key] = value;
    public void PutLong(string key, long value) => Values[key] = value;
    public void PutDouble(string key, double value) => Values[key] = value;
    public void PutBoolean(string key, bool value) => Values[key] = value;
    public void PutStringArray(string key, string[] value) => Values[key] = value;
    public string GetString(string key) => Get(key) as string;
    public string GetString(string key, string defaultValue) => Get(key) as string ?? defaultValue;
    public int GetInt(string key) => GetInt(key, 0);
    public int GetInt(string key, int defaultValue) => Get(key) is int v ? v : defaultValue;
    public long GetLong(string key) => GetLong(key, 0L);
    public long GetLong(string key, long defaultValue) => Get(key) is long v ? v : defaultValue;
    public float GetFloat(string key) => GetFloat(key, 0f);
    public float GetFloat(string key, float defaultValue) => Get(key) is float v ? v : defaultValue;
    public bool GetBoolean(string key) => GetBoolean(key, false);
    public bool GetBoolean(string key, bool defaultValue) => Get(key) is bool v ? v : defaultValue;
    public string[] GetStringArray(string key) => Get(key) as string[];
}
public sealed class Bundle : BaseBundle, IParcelable
{
    public Bundle() { }
    public Bundle(Bundle other)
    {
        if (other != null)
        {
            foreach (var pair in other.Values) { Values[pair.Key] = pair.Value; }
        }
    }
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
    public static void Prepare() { }
}
public class Handler : Java.Lang.Object
{
    private readonly Dictionary<Java.Lang.IRunnable, Action> _runnables = new Dictionary<Java.Lang.IRunnable, Action>();
    public Handler() : this(Looper.MainLooper) { }
    public Handler(Looper looper) => Looper = looper ?? Looper.MainLooper;
    public Handler(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
        Looper = Looper.MainLooper;
    }
    public Looper Looper { get; }
    public bool Post(Action action)
    {
        AndroidHost.Post(action);
        return true;
    }
    public bool Post(Java.Lang.IRunnable runnable) => PostDelayed(runnable, 0);
    public bool PostDelayed(Action action, long delayMillis)
    {
        AndroidHost.PostDelayed(action, delayMillis);
        return true;
    }
    public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis)
    {
        Action action;
        lock (_runnables)
        {
            if (!_runnables.TryGetValue(runnable, out action))
            {
                action = runnable.Run;
                _runnables[runnable] = action;
            }
        }
        AndroidHost.PostDelayed(action, delayMillis);
        return true;
    }
    public void RemoveCallbacks(Action action) => AndroidHost.RemoveCallbacks(action);
    public void RemoveCallbacks(Java.Lang.IRunnable runnable)
    {
        lock (_runnables)
        {
            if (_runnables.TryGetValue(runnable, out var action)) { AndroidHost.RemoveCallbacks(action); }
        }
    }
}
public sealed class Message : Java.Lang.Object
{
    public int What { get; set; }
}
