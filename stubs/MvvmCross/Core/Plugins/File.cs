// Stand-in for MvvmCross 5's File plugin (MvvmCross.Plugins.File): the app loads it at start and takes nothing from it.
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.File
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() { }
    }
}
