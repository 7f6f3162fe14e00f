// Stand-in for MvvmCross 5's ResourceLoader plugin, portable part (MvvmCross.Plugins.ResourceLoader): reading the app's bundled resources.
using System;
using System.IO;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.ResourceLoader;

public interface IMvxResourceLoader
{
    string GetTextResource(string resourcePath);

    void GetResourceStream(string resourcePath, Action<Stream> streamAction);
}

public abstract class MvxResourceLoader : IMvxResourceLoader
{
    public virtual string GetTextResource(string resourcePath)
    {
        string text = null;
        GetResourceStream(resourcePath, stream => text = new StreamReader(stream).ReadToEnd());
        return text;
    }

    public abstract void GetResourceStream(string resourcePath, Action<Stream> streamAction);
}

public class PluginLoader : IMvxPluginLoader
{
    public static readonly PluginLoader Instance = new PluginLoader();

    public void EnsureLoaded() => Mvx.Resolve<IMvxPluginManager>().EnsurePlatformAdaptionLoaded<PluginLoader>();
}
