// Stand-in for Mono.Android's java.io.File and java.io.Serializable (a path on the local disk).
using System;
using Android.Runtime;

namespace Java.IO
{
    public interface ISerializable : IJavaObject
    {
    }

    /// <summary>A file or folder path; operations go to the local file system.</summary>
    public class File : Java.Lang.Object, ISerializable
    {
        public File(string path)
        {
            Path = path ?? string.Empty;
        }

        public File(File parent, string child)
            : this(System.IO.Path.Combine(parent?.Path ?? string.Empty, child ?? string.Empty))
        {
        }

        public File(string parent, string child)
            : this(System.IO.Path.Combine(parent ?? string.Empty, child ?? string.Empty))
        {
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string CanonicalPath => AbsolutePath;

        public string Name => System.IO.Path.GetFileName(Path);

        public string Parent => System.IO.Path.GetDirectoryName(Path);

        public File ParentFile => Parent == null ? null : new File(Parent);

        public bool IsDirectory => System.IO.Directory.Exists(Path);

        public bool IsFile => System.IO.File.Exists(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public long Length() => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;

        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(Path))
            {
                return false;
            }
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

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

        public File[] ListFiles()
        {
            if (!System.IO.Directory.Exists(Path))
            {
                return null;
            }
            return Array.ConvertAll(System.IO.Directory.GetFileSystemEntries(Path), p => new File(p));
        }

        public override string ToString() => Path;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException()
        {
        }

        public IOException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Util
{
    /// <summary>java.util.Locale: a language and country.</summary>
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language)
            : this(language, string.Empty)
        {
        }

        public Locale(string language, string country)
        {
            Language = language ?? string.Empty;
            Country = country ?? string.Empty;
        }

        public string Language { get; }

        public string Country { get; }

        public static Locale Default { get; set; } = new Locale("en", "US");

        public static Locale Us { get; } = new Locale("en", "US");

        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }
}

namespace Java.Security
{
    /// <summary>java.security.KeyStore placeholder (the namespace is imported by the app).</summary>
    public class KeyStore : Java.Lang.Object
    {
    }
}
