/*
 * Supplies this app's fixed settings to the shared configuration base: name, menus, error tags,
 * authentication providers, feature flags and keys. Nearly every member is a constant override.
 * The two protected Create methods build the main and home menu item lists. The two Lazy fields
 * build their objects on first read and then return that one instance.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using AppCore.Configuration;
using AppCore.ViewModels.Feedback;
using AppCoreUI.Droid.Configuration;
using OloApiClient.Entities;

namespace WhiteLabelApp
{
    public class AppConfiguration : AppConfigBase
    {
        public AppConfiguration(Context context) : base(context)
        {

        }

        public override string ApplicationName => "DalveDex";

        public override string StoreNamePrefix => "DalveDex";

        public override string FBApplicationId => "";

        public override string FBApplicationDisplayName => "";

        public override bool ForceWebViewLogin => false;

        /// <summary>
        /// Main menu: a location search that starts in carryout mode, a feedback entry that opens
        /// the feedback view model, and a submenu of web pages whose last entry uses a local scheme
        /// instead of a web address.
        /// </summary>
        protected override IList<IMenuItem> CreateMainMenu()
        {
            return new List<IMenuItem>
            {
                new StartOrderMenuItem("Find Locations", "menu_search.png", OrderMode.Carryout),
                new StandardMenuItem("Feedback", "menu_feedback.png", typeof(FeedbackTargetViewModel)),
                new SubMenuItem("Privacy & Agreements", "menu_info.png", new List<IMenuItem>
                {
                    new WebViewMenuItem("User Agreement", "", "https://orders.example/user-agreement?restrictedFlow=true"),
                    new WebViewMenuItem("Privacy Policy", "", "https://orders.example/privacy-policy?restrictedFlow=true"),
                    new WebViewMenuItem("Online Tracking Opt Out Guide", "", "https://www.platform.example/on-line-tracking-opt-out-guide/"),
                    new WebViewMenuItem("Open Source Licenses", "", "local://LicenseInfo.txt"),
                })
            };
        }

        /// <summary>
        /// The recent-orders and most-recent-guest-order entries share a title and icon but are
        /// different item types.
        /// </summary>
        protected override IList<IMenuItem> CreateHomeMenu()
        {
            return new List<IMenuItem>
            {
                new StartOrderMenuItem("Start new order", "menu_startorder.png", OrderMode.Carryout),
                new RecentOrdersMenuItem("Your recent orders", "menu_recentorders.png"),
                new ViewMostRecentGuestOrderMenuItem("Your recent orders", "menu_recentorders.png"),
                new FavoritesMenuItem("Your favorites", "menu_favorites.png")
            };
        }

        /// <summary>
        /// Tags attached to error reports name the app, its release number and its source commit.
        /// They carry the same release and commit as VersionLabel.
        /// </summary>
        public override IList<string> GetErrorTags()
        {
            return new List<string>
            {
                "app:DalveDex",
                "release:57",
                "commit:dc86407a8",
            };
        }

        /// <summary>
        /// A new list is built on every read, so a caller that changes the returned list does not
        /// affect later reads.
        /// </summary>
        public override List<AuthenticationProvider> AuthenticationProviders => new List<AuthenticationProvider>
        {
            AuthenticationProvider.Default
        };

        /// <summary>
        /// Built once, on the first read of LevelUpConfiguration. Lazy's default mode is
        /// thread-safe, so concurrent first reads still share one instance.
        /// </summary>
        private readonly Lazy<LevelUpConfiguration> _levelUpConfig = new Lazy<LevelUpConfiguration>(
            () => new LevelUpConfiguration(
                "",
                "",
                "",
                true
            )
        );

        public override LevelUpConfiguration LevelUpConfiguration => _levelUpConfig.Value;

        public override bool PrimarilyOrderingEnabled => true;

        public override string FeedbackUrl => "";

        public override string ExternalLoyaltySiteUrl => "";

        public override string UrlScheme => "dalvedex";

        public override string AccountUrl => "";

        public override bool DisableContactPreferences => false;

        public override bool ShowLegend => true;

        public override bool SupportsOffersInbox => false;

        public override bool SupportsQRCode => false;

        /// <summary>
        /// Created on the first read of Keys and reused after that.
        /// </summary>
        private readonly Lazy<EnvironmentKeys> _keys =
            new Lazy<EnvironmentKeys>(() => new EnvironmentKeys("YOUR_ENVIRONMENT_KEY"));

        public override EnvironmentKeys Keys => _keys.Value;

        public override string OnDemandUrl => "";

        /// <summary>
        /// Shows the same release and commit as the error tags.
        /// </summary>
        public override string VersionLabel => "v57 #dc86407a8";

        public override string CurbsideToken => "";

        public override string CurbsideAccountName => "";

        /// <summary>
        /// An empty list, newly built on each read.
        /// </summary>
        public override List<DeliveryMode> CurbsideSupportedHandoffModes => new List<DeliveryMode>();

        public override CurbsideTrackingProvider CurbsideTrackingProvider => CurbsideTrackingProvider.None;

        public override string AppLinks => "";

        public override bool DisplayRewardPoints { get { return true; } }

        public override bool EnableFirebaseAnalytics { get { return true; } }

        public override string DisplayGroupStyle { get { return "default"; } }
    }
}
