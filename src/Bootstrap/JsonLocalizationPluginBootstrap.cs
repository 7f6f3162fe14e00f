/*
 * Lets MvvmCross load the JsonLocalization plugin through its PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.JsonLocalization;

namespace AppCoreUI.Droid.Bootstrap
{
    public class JsonLocalizationPluginBootstrap
    : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
