/*
 * Lets MvvmCross load the Location plugin through its PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Location;

namespace AppCoreUI.Droid.Bootstrap
{
    public class LocationPluginBootstrap
        : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
