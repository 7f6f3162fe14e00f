// Stand-in for MvvmCross 5's ResourceLoader plugin, portable part (MvvmCross.Plugins.ResourceLoader): reading the app's bundled text resources.
using System;
using System.IO;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.ResourceLoader
{
    public interface IMvxResourceLoader
    {
        bool ResourceExists(string resourcePath);

        string GetTextResource(string resourcePath);

        void GetResourceStream(string resourcePath, Action<Stream> streamAction);
    }

    /// <summary>
    /// Base of resource loaders: text is read through GetResourceStream (the Droid half reads the app's assets).
    /// </summary>
    public abstract class MvxResourceLoader : IMvxResourceLoader
    {
        public virtual bool ResourceExists(string resourcePath)
        {
            try
            {
                var exists = false;
                GetResourceStream(resourcePath, _ => exists = true);
                return exists;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual string GetTextResource(string resourcePath)
        {
            string text = null;
            GetResourceStream(resourcePath, stream =>
            {
                using (var reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
            });
            return text;
        }

        public abstract void GetResourceStream(string resourcePath, Action<Stream> streamAction);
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
