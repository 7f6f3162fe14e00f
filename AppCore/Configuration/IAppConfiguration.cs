/*
 * Declares the brand's settings as getters only, so core code reads them through this interface
 * but cannot set them. The two menus come as IMenuItem lists, and the concrete type of each item
 * decides what that entry opens.
 */
using System.Collections.Generic;

namespace AppCore.Configuration
{
    /// <summary>
    /// The brand's settings (implemented by the platform's AppConfigBase).
    /// </summary>
    public interface IAppConfiguration
    {
        bool ForceWebViewLogin { get; }
        IList<string> ErrorTags { get; }
        IList<IMenuItem> MainMenuItems { get; }
        IList<IMenuItem> HomeMenuItems { get; }
        List<AuthenticationProvider> AuthenticationProviders { get; }
        bool PrimarilyOrderingEnabled { get; }
        string ExternalLoyaltySiteUrl { get; }
        bool ShowLegend { get; }
        bool SupportsOffersInbox { get; }
        string VersionLabel { get; }
        string UrlScheme { get; }
        string DisplayGroupStyle { get; }
    }
}
