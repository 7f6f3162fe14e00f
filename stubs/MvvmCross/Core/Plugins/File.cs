// Stand-in for MvvmCross 5's File plugin, portable part (MvvmCross.Plugins.File): IMvxFileStore over a root folder the platform gives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.File
{
    public interface IMvxFileStore
    {
        bool TryReadTextFile(string path, out string contents);

        bool TryReadBinaryFile(string path, out byte[] contents);

        bool TryReadBinaryFile(string path, Func<Stream, bool> readMethod);

        void WriteFile(string path, string contents);

        void WriteFile(string path, IEnumerable<byte> contents);

        void WriteFile(string path, Action<Stream> writeMethod);

        bool TryMove(string from, string to, bool overwrite);

        bool TryCopy(string from, string to, bool overwrite);

        bool Exists(string path);

        bool FolderExists(string folderPath);

        string PathCombine(string items0, string items1);

        string NativePath(string path);

        void EnsureFolderExists(string folderPath);

        IEnumerable<string> GetFilesIn(string folderPath);

        IEnumerable<string> GetFoldersIn(string folderPath);

        void DeleteFile(string path);

        void DeleteFolder(string folderPath, bool recursive);

        Stream OpenRead(string path);

        Stream OpenWrite(string path);

        long GetSize(string path);

        DateTime GetLastWriteTimeUtc(string path);
    }

    /// <summary>
    /// File store whose relative paths live under a root folder (the Droid half gives the app's files folder).
    /// </summary>
    public class MvxIoFileStore : IMvxFileStore
    {
        private readonly string _rootFolder;

        public MvxIoFileStore(string rootFolder)
        {
            _rootFolder = rootFolder;
            Directory.CreateDirectory(rootFolder);
        }

        public string NativePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return _rootFolder;
            }

            return Path.IsPathRooted(path) ? path : Path.Combine(_rootFolder, path.Replace('\\', Path.DirectorySeparatorChar));
        }

        public bool TryReadTextFile(string path, out string contents)
        {
            var full = NativePath(path);
            contents = System.IO.File.Exists(full) ? System.IO.File.ReadAllText(full) : null;
            return contents != null;
        }

        public bool TryReadBinaryFile(string path, out byte[] contents)
        {
            var full = NativePath(path);
            contents = System.IO.File.Exists(full) ? System.IO.File.ReadAllBytes(full) : null;
            return contents != null;
        }

        public bool TryReadBinaryFile(string path, Func<Stream, bool> readMethod)
        {
            var full = NativePath(path);
            if (!System.IO.File.Exists(full))
            {
                return false;
            }

            using (var stream = System.IO.File.OpenRead(full))
            {
                return readMethod(stream);
            }
        }

        public void WriteFile(string path, string contents)
        {
            var full = NativePath(path);
            EnsureParent(full);
            System.IO.File.WriteAllText(full, contents ?? string.Empty);
        }

        public void WriteFile(string path, IEnumerable<byte> contents)
        {
            var full = NativePath(path);
            EnsureParent(full);
            System.IO.File.WriteAllBytes(full, contents?.ToArray() ?? Array.Empty<byte>());
        }

        public void WriteFile(string path, Action<Stream> writeMethod)
        {
            var full = NativePath(path);
            EnsureParent(full);
            using (var stream = System.IO.File.Create(full))
            {
                writeMethod(stream);
            }
        }

        public bool TryMove(string from, string to, bool overwrite)
        {
            try
            {
                var target = NativePath(to);
                EnsureParent(target);
                System.IO.File.Move(NativePath(from), target, overwrite);
                return true;
            }
            catch (IOException ex)
            {
                Mvx.Warning("Move {0} to {1} failed: {2}", from, to, ex.Message);
                return false;
            }
        }

        public bool TryCopy(string from, string to, bool overwrite)
        {
            try
            {
                var target = NativePath(to);
                EnsureParent(target);
                System.IO.File.Copy(NativePath(from), target, overwrite);
                return true;
            }
            catch (IOException ex)
            {
                Mvx.Warning("Copy {0} to {1} failed: {2}", from, to, ex.Message);
                return false;
            }
        }

        public bool Exists(string path) => System.IO.File.Exists(NativePath(path));

        public bool FolderExists(string folderPath) => Directory.Exists(NativePath(folderPath));

        public string PathCombine(string items0, string items1) => Path.Combine(items0, items1);

        public void EnsureFolderExists(string folderPath) => Directory.CreateDirectory(NativePath(folderPath));

        public IEnumerable<string> GetFilesIn(string folderPath) => Directory.GetFiles(NativePath(folderPath));

        public IEnumerable<string> GetFoldersIn(string folderPath) => Directory.GetDirectories(NativePath(folderPath));

        public void DeleteFile(string path)
        {
            var full = NativePath(path);
            if (System.IO.File.Exists(full))
            {
                System.IO.File.Delete(full);
            }
        }

        public void DeleteFolder(string folderPath, bool recursive)
        {
            var full = NativePath(folderPath);
            if (Directory.Exists(full))
            {
                Directory.Delete(full, recursive);
            }
        }

        public Stream OpenRead(string path)
        {
            var full = NativePath(path);
            return System.IO.File.Exists(full) ? System.IO.File.OpenRead(full) : null;
        }

        public Stream OpenWrite(string path)
        {
            var full = NativePath(path);
            EnsureParent(full);
            return System.IO.File.Open(full, FileMode.OpenOrCreate, FileAccess.Write);
        }

        public long GetSize(string path) => new FileInfo(NativePath(path)).Length;

        public DateTime GetLastWriteTimeUtc(string path) => System.IO.File.GetLastWriteTimeUtc(NativePath(path));

        private static void EnsureParent(string fullPath)
        {
            var folder = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded()
        {
            if (Mvx.TryResolve<IMvxPluginManager>(out var manager))
            {
                manager.EnsurePlatformAdaptionLoaded<PluginLoader>();
            }
        }
    }
}
