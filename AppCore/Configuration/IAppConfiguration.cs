using System;
using System.Collections.Generic;
using OloApiClient.Entities;

namespace AppCore.Configuration
{
    /// <summary>The brand's settings (implemented by the platform's AppConfigBase).</summary>
    public interface IAppConfiguration
    {
        Environment CurrentEnvironment { get; }
        EnvironmentKeys Keys { get; }
        string ApplicationName { get; }
        string StoreNamePrefix { get; }
        string FBApplicationId { get; }
        string FBApplicationDisplayName { get; }
        bool ForceWebViewLogin { get; }
        string ApplicationVersion { get; }
        string DeviceId { get; }
        IList<IMenuItem> MainMenuItems { get; }
        IList<IMenuItem> HomeMenuItems { get; }
        LevelUpConfiguration LevelUpConfiguration { get; }
        List<AuthenticationProvider> AuthenticationProviders { get; }
        IList<string> ErrorTags { get; }
        List<OrderMode> OrderModes { get; }
        bool PrimarilyOrderingEnabled { get; }
        string FeedbackUrl { get; }
        string ExternalLoyaltySiteUrl { get; }
        string AccountUrl { get; }
        bool DisableContactPreferences { get; }
        bool ShowLegend { get; }
        bool SupportsOffersInbox { get; }
        bool SupportsQRCode { get; }
        string OnDemandUrl { get; }
        string VersionLabel { get; }
        string UrlScheme { get; }
        string CurbsideToken { get; }
        string CurbsideAccountName { get; }
        List<DeliveryMode> CurbsideSupportedHandoffModes { get; }
        bool DisplayRewardPoints { get; }
        bool EnableFirebaseAnalytics { get; }
        string DisplayGroupStyle { get; }
        CurbsideTrackingProvider CurbsideTrackingProvider { get; }
        string AppLinks { get; }

        Uri ApiBaseAddress => ApiSettings.BaseAddress;
    }
}
