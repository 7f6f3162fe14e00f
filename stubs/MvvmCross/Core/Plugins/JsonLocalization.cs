// Stand-in for MvvmCross 5's JsonLocalization plugin (MvvmCross.Plugins.JsonLocalization): the app brings its own IMvxTextProvider, so loading it only loads Json.
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.JsonLocalization
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() => Mvx.Resolve<IMvxPluginManager>().EnsurePluginLoaded<Json.PluginLoader>();
    }
}
