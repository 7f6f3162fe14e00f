/*
 * Lets MvvmCross load the ResourceLoader plugin through its PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.ResourceLoader;

namespace AppCoreUI.Droid.Bootstrap
{
    public class ResourceLoaderPluginBootstrap
    : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
