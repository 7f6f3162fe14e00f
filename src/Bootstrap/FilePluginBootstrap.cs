/*
 * Lets MvvmCross load the File plugin through its PluginLoader at startup.
 */
using MvvmCross.Plugins.File;
using MvvmCross.Platform.Plugins;

namespace AppCoreUI.Droid.Bootstrap
{
    public class FilePluginBootstrap
        : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
