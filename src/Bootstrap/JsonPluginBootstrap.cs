/*
 * Lets MvvmCross load the Json plugin through its PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Json;

namespace AppCoreUI.Droid.Bootstrap
{
    public class JsonPluginBootstrap
    : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
