// Stand-in for MvvmCross 5's ResourceLoader plugin (MvvmCross.Plugins.ResourceLoader): the app loads it at start and takes nothing from it.
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.ResourceLoader
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() { }
    }
}
