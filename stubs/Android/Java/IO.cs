// Stand-in for Mono.Android's java.io.File and java.io.Serializable (a path on the local disk).
using System;
using Android.Runtime;
namespace Java.IO
{
    public interface ISerializable : IJavaObject { }
    public class File : Java.Lang.Object, ISerializable
    {
        /// <summary>
        /// A null path becomes an empty path here, while java.io.File throws NullPointerException.
        /// </summary>
        public File(string path) => Path = path ?? string.Empty;
        public File(File parent, string child) : this(System.IO.Path.Combine(parent?.Path ?? string.Empty, child ?? string.Empty)) { }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public string Parent => System.IO.Path.GetDirectoryName(Path);
        public bool Delete()
        {
            if (System.IO.File.Exists(Path))
            {
                System.IO.File.Delete(Path);
                return true;
            }
            if (System.IO.Directory.Exists(Path) && System.IO.Directory.GetFileSystemEntries(Path).Length == 0)
            {
                System.IO.Directory.Delete(Path);
                return true;
            }
            return false;
        }
        public override string ToString() => Path;
    }
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }
}
