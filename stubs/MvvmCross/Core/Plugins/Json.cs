// Stand-in for MvvmCross 5's Json plugin (MvvmCross.Plugins.Json): the app loads it at start and takes nothing from it.
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Json
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() { }
    }
}
