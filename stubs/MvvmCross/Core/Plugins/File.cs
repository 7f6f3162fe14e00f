// Stand-in for MvvmCross 5's File plugin, portable part (MvvmCross.Plugins.File): IMvxFileStore over a root folder the platform gives.
using System.IO;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.File;

public interface IMvxFileStore
{
    bool TryReadTextFile(string path, out string contents);

    void WriteFile(string path, string contents);

    bool Exists(string path);

    void DeleteFile(string path);
}

public class MvxIoFileStore : IMvxFileStore
{
    private readonly string _root;

    public MvxIoFileStore(string rootFolder) => _root = rootFolder;

    public bool TryReadTextFile(string path, out string contents)
    {
        contents = Exists(path) ? System.IO.File.ReadAllText(Full(path)) : null;
        return contents != null;
    }

    public void WriteFile(string path, string contents)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
        System.IO.File.WriteAllText(Full(path), contents);
    }

    public bool Exists(string path) => System.IO.File.Exists(Full(path));

    public void DeleteFile(string path) => System.IO.File.Delete(Full(path));

    private string Full(string path) => Path.Combine(_root, path);
}

public class PluginLoader : IMvxPluginLoader
{
    public static readonly PluginLoader Instance = new PluginLoader();

    public void EnsureLoaded() => Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
}
