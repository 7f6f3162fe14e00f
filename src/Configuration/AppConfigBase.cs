/*
 * Android base for the app configuration. Subclasses supply the brand-specific settings as
 * abstract members. The base builds the menus and error tags lazily on first read, then caches
 * them. It reads the version and device id live from the Android Context on every access.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Provider;
using Android.Content;
using Android.Content.PM;
using OloApiClient.Entities;
using AppCore.Configuration;

namespace AppCoreUI.Droid.Configuration
{
    public abstract class AppConfigBase : IAppConfiguration
    {
        /// <summary>
        /// The Lazy wrappers build each list once, on first read, and return the same instance
        /// afterwards.
        /// </summary>
        private readonly Lazy<IList<IMenuItem>> _mainMenu;
        private readonly Lazy<IList<IMenuItem>> _homeMenu;
        private readonly Lazy<IList<string>> _errorTags;

        private readonly Context _context;

        protected AppConfigBase(Context context)
        {
            // Deferring these calls keeps abstract overrides from running inside the base
            // constructor, before the subclass constructor body has set its own fields.
            _mainMenu = new Lazy<IList<IMenuItem>>(() => { return CreateMainMenu(); });
            _homeMenu = new Lazy<IList<IMenuItem>>(() => { return CreateHomeMenu(); });
            // ErrorTags caches the result, while a direct call to GetErrorTags builds it again.
            _errorTags = new Lazy<IList<string>>(GetErrorTags);
            _context = context;
        }

        /// <summary>
        /// Always Production; subclasses cannot override it.
        /// </summary>
        public AppCore.Configuration.Environment CurrentEnvironment { get { return AppCore.Configuration.Environment.Production; } }

        internal EnvironmentKeys PlatformKeys => Keys;
        public abstract EnvironmentKeys Keys { get; }
        public abstract string ApplicationName { get; }
        public abstract string StoreNamePrefix { get; }
        public abstract string FBApplicationId { get; }
        public abstract string FBApplicationDisplayName { get; }
        public abstract bool ForceWebViewLogin { get; }

        /// <summary>
        /// Queries the PackageManager for the installed package's VersionName on every access.
        /// </summary>
        public string ApplicationVersion { get { return _context.PackageManager.GetPackageInfo(_context.PackageName, PackageInfoFlags.MatchDefaultOnly).VersionName; } }
        /// <summary>
        /// Reads the Settings.Secure Android ID through the content resolver on each access.
        /// </summary>
        public string DeviceId { get { return Settings.Secure.GetString(_context.ContentResolver, Settings.Secure.AndroidId); } }

        public IList<IMenuItem> MainMenuItems { get { return _mainMenu.Value; } }
        public IList<IMenuItem> HomeMenuItems { get { return _homeMenu.Value; } }
        protected abstract IList<IMenuItem> CreateMainMenu();
        protected abstract IList<IMenuItem> CreateHomeMenu();

        public abstract LevelUpConfiguration LevelUpConfiguration { get; }

        /// <summary>
        /// Returns a new list on each read, so changes a caller makes to it are not kept; the
        /// default allows only native sign-in.
        /// </summary>
        public virtual List<AuthenticationProvider> AuthenticationProviders => new List<AuthenticationProvider>() { AuthenticationProvider.Native };

        public IList<string> ErrorTags { get { return _errorTags.Value; } }
        public abstract IList<string> GetErrorTags();

        /// <summary>
        /// Likewise a fresh list on each read, with Delivery as the default and only mode.
        /// </summary>
        public virtual List<OrderMode> OrderModes => new List<OrderMode>() { OrderMode.Delivery };

        public abstract bool PrimarilyOrderingEnabled { get; }
        public abstract string FeedbackUrl { get; }
        public abstract string ExternalLoyaltySiteUrl { get; }
        public abstract string AccountUrl { get; }
        public abstract bool DisableContactPreferences { get; }
        public abstract bool ShowLegend { get; }
        public abstract bool SupportsOffersInbox { get; }
        public abstract bool SupportsQRCode { get; }

        public abstract string OnDemandUrl { get; }
        public abstract string VersionLabel { get; }
        public abstract string UrlScheme { get; }
        public abstract string CurbsideToken { get; }
        public abstract string CurbsideAccountName { get; }
        public abstract List<DeliveryMode> CurbsideSupportedHandoffModes { get; }
        public abstract bool DisplayRewardPoints { get; }
        public abstract bool EnableFirebaseAnalytics { get; }
        public abstract string DisplayGroupStyle { get; }
        public abstract CurbsideTrackingProvider CurbsideTrackingProvider { get; }
        public abstract string AppLinks { get; }
    }
}
