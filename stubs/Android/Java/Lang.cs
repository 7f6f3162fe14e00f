// Stand-in for Mono.Android's java.lang types (Object, Class, boxed numbers, String, Runnable, Thread, exceptions).
using System;
using System.Collections.Generic;
using Android.Runtime;
namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        private static long _nextHandle = 1;
        public Object() => Handle = new IntPtr(System.Threading.Interlocked.Increment(ref _nextHandle));
        public Object(IntPtr handle, JniHandleOwnership transfer) => Handle = handle == IntPtr.Zero ? new IntPtr(System.Threading.Interlocked.Increment(ref _nextHandle)) : handle;
        public IntPtr Handle { get; private set; }
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Each access builds a new Class, and Class does not override Equals, so two Class values
        /// for the same type are not equal; in Java, each class has one Class object.
        /// </summary>
        public Class Class => Class.FromType(GetType());
        public void Dispose()
        {
            if (IsDisposed) { return; }
            IsDisposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) { }
        public virtual bool Equals(Object obj) => Equals((object)obj);
        public override string ToString() => Class.Name + "@" + Handle.ToString("x");
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => new Long(value);
        public static implicit operator Object(float value) => new Float(value);
        public static explicit operator int(Object value) => value is Number n ? n.IntValue() : Convert.ToInt32(value?.ToString());
        public static explicit operator long(Object value) => value is Number n ? n.LongValue() : Convert.ToInt64(value?.ToString());
        public static explicit operator float(Object value) => value is Number n ? n.FloatValue() : Convert.ToSingle(value?.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        public static explicit operator string(Object value)
        {
            if (value == null) { return null; }
            if (value is String s) { return s.ToString(); }
            throw new InvalidCastException("java.lang.ClassCastException: " + value.Class.Name + " cannot be cast to java.lang.String");
        }
    }
    public sealed class Class : Object
    {
        private Class(Type type) => Type = type;
        public Type Type { get; }
        public string Name
        {
            get
            {
                var ns = Type.Namespace ?? string.Empty;
                var name = Type.Name;
                var generic = name.IndexOf('`');
                if (generic >= 0) { name = name.Substring(0, generic); }
                if (Type.DeclaringType != null)
                {
                    var outer = Type.DeclaringType;
                    var chain = name;
                    while (outer != null)
                    {
                        chain = outer.Name + "$" + chain;
                        outer = outer.DeclaringType;
                    }
                    name = chain;
                }
                return ns.Length == 0 ? name : ns.ToLowerInvariant() + "." + name;
            }
        }
        public static Class FromType(Type type) => new Class(type);
        public override string ToString() => "class " + Name;
    }
    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }
    public sealed class String : Object, ICharSequence, Java.IO.ISerializable
    {
        private readonly string _value;
        public String(string value) => _value = value ?? string.Empty;
        public int Length() => _value.Length;
        /// <summary>
        /// Out-of-range bounds raise .NET's ArgumentOutOfRangeException from Substring, while
        /// Java's subSequence throws StringIndexOutOfBoundsException.
        /// </summary>
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is String s && s._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _value.GetEnumerator();
    }
    public abstract class Number : Object, Java.IO.ISerializable
    {
        public abstract int IntValue();
        public abstract long LongValue();
        public abstract float FloatValue();
    }
    public sealed class Integer : Number
    {
        private readonly int _value;
        public Integer(int value) { _value = value; }
        public override int IntValue() => _value;
        public override long LongValue() => _value;
        public override float FloatValue() => _value;
        public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// An Integer and a Long with the same value count as equal here, so new Integer(5) equals
        /// new Long(5); in Java, Integer.equals is true only for another Integer.
        /// </summary>
        public override bool Equals(object obj) => obj is Number n && n.LongValue() == _value && (n is Integer || n is Long);
        public override int GetHashCode() => _value;
        public static explicit operator int(Integer value) => value.IntValue();
    }
    public sealed class Long : Number
    {
        private readonly long _value;
        public Long(long value) { _value = value; }
        public override int IntValue() => (int)_value;
        public override long LongValue() => _value;
        public override float FloatValue() => _value;
        public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Number n && n.LongValue() == _value && (n is Integer || n is Long);
        public override int GetHashCode() => _value.GetHashCode();
    }
    public sealed class Float : Number
    {
        private readonly float _value;
        public Float(float value) { _value = value; }
        public override int IntValue() => (int)_value;
        public override long LongValue() => (long)_value;
        public override float FloatValue() => _value;
        public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// Compares with ==, so NaN never equals NaN and 0f equals -0f; Java's Float.equals
        /// compares bit patterns and gives the opposite result in both cases.
        /// </summary>
        public override bool Equals(object obj) => obj is Float f && f._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }
    public sealed class Boolean : Object, Java.IO.ISerializable
    {
        private readonly bool _value;
        public Boolean(bool value) { _value = value; }
        public override string ToString() => _value ? "true" : "false";
        public override bool Equals(object obj) => obj is Boolean b && b._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }
    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        /// <summary>
        /// Handle is always zero and Dispose does nothing, so no Java object backs these
        /// exceptions.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { }
    }
    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }
    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
    public class NullPointerException : RuntimeException
    {
        public NullPointerException(string message) : base(message) { }
    }
    public class UnsupportedOperationException : RuntimeException
    {
        public UnsupportedOperationException(string message) : base(message) { }
    }
    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message) { }
    }
    public class NoSuchMethodException : Exception
    {
        public NoSuchMethodException(string message) : base(message) { }
    }
}
