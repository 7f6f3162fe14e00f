/*
 * Lets MvvmCross load the Visibility plugin through its PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Visibility;

namespace AppCoreUI.Droid.Bootstrap
{
    public class VisibilityPluginBootstrap
    : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
