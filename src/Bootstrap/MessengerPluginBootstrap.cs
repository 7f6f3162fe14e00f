/*
 * Lets MvvmCross load the Messenger plugin through its PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Messenger;

namespace AppCoreUI.Droid.Bootstrap
{
    public class MessengerPluginBootstrap
    : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
