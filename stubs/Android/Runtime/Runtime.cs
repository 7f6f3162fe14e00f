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
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
        DoNotRegister = 16,
    }

    public static class Extensions
    {
        /// <summary>A plain cast; when the object is not of that type, a detached wrapper of the asked type (as a fresh Java peer would be).</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance)
            where TResult : class, IJavaObject
        {
            if (instance == null)
            {
                return null;
            }
            if (instance is TResult result)
            {
                return result;
            }
            var ctor = typeof(TResult).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            if (ctor != null && !typeof(TResult).IsAbstract)
            {
                return (TResult)ctor.Invoke(new object[] { instance.Handle, JniHandleOwnership.DoNotTransfer });
            }
            throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>A .NET stream over a Java input stream; here it wraps a .NET stream.</summary>
    public class InputStreamInvoker : Stream
    {
        public InputStreamInvoker(Stream baseStream)
        {
            BaseInputStream = baseStream;
        }

        public Stream BaseInputStream { get; }

        public override bool CanRead => true;
        public override bool CanSeek => BaseInputStream.CanSeek;
        public override bool CanWrite => false;
        public override long Length => BaseInputStream.Length;
        public override long Position { get => BaseInputStream.Position; set => BaseInputStream.Position = value; }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => BaseInputStream.Read(buffer, offset, count);
        public override long Seek(long offset, SeekOrigin origin) => BaseInputStream.Seek(offset, origin);
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                BaseInputStream.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public static class JNIEnv
    {
        public static void Exit()
        {
        }
    }
}
