/*
 * Lets MvvmCross load the PhoneCall plugin through its PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.PhoneCall;

namespace AppCoreUI.Droid.Bootstrap
{
    public class PhoneCallPluginBootstrap
        : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
