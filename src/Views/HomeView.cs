/*
 * Hosts the main activity: once MvvmCross sets the view model it builds the drawer, toolbar and
 * home list. On every resume it subscribes to modal-view messages, hooks the toolbar's navigation
 * click, and either shows the one-time outdated-version dialog or restores screen-reader focus;
 * pause undoes those hooks. Links arriving at launch or through OnNewIntent go to UrlProcessor
 * together with the shared presenter. The options menu is rebuilt whenever the basket, the back
 * stack or the drawer changes. Two modal counters decide whether the main container is hidden from
 * accessibility and whether back presses are swallowed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AppCore;
using AppCore.Annotations;
using AppCore.Configuration;
using AppCore.Extensions;
using AppCore.Logging;
using AppCore.Messaging.Messages;
using AppCore.Services;
using AppCore.ViewModels;
using AppCore.ViewModels.Base;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.Droid.Views.Platform;
using AppCoreUI.DroidResources;
using Mindscape.Raygun4Net;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace AppCoreUI.Droid.Views
{
    /// <summary>
    /// Lets the system open view intents whose URI scheme matches the DataScheme string resource,
    /// including links tapped in a browser; the URI then reaches HandleOutsideIntent.
    /// </summary>
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        DataScheme = "@string/DataScheme")]
    public class HomeView : MvxAppCompatActivity, ITitleBar, IMvxAndroidSplashScreenActivity
    {
        internal static readonly string CHANNEL_ID = "default";
        // The same tag is used when showing the dialog and when looking it up, so a dialog
        // restored after recreation is found again.
        private const string VersionDeprecationWarningDialogTag = "VersionDeprecationWarningDialog";
        // Private preferences file and key that persist whether the outdated-version dialog has
        // already appeared, across launches.
        private const string VersionDeprecationWarningPreferences = "VersionDeprecationPrefs";
        private const string VersionDeprecationShownKey = "LollipopWarningShown";
        private View _drawerContainer;
        private Android.Support.V4.Widget.DrawerLayout _drawer;
        private Drawable _backArrow;
        private Drawable _drawerIcon;
        private OloDrawerToggle _drawerToggle;
        private Presenter _presenter;
        private OloToolbar _toolbar;
        private IAnalyticsDispatcher _analyticsEngine;
        // Only DispatchPopulateAccessibilityEvent reads and sets this, to tell the first
        // window-state event apart from later ones.
        private bool _initialized;
        // True only while the app is deprecated and the stored flag is still false; once
        // SetVersionWarningShown runs, the dialog no longer opens by itself on resume.
        private bool ShowVersionWarningOnStartup => OloApp.IsDeprecated && !HasShownVersionWarning();
        // Counts of started minus ended modal views reported through ModalViewChangedMessage, kept
        // separately for non-blocking and blocking views and never allowed below zero.
        private int _currentModalViewCount;
        private int _currentBlockingModalViewCount;
        // Example: one blocking and zero non-blocking views gives a sum of 1, so the main
        // container is hidden from accessibility and back presses are ignored.
        private bool ModalViewsShowing => _currentModalViewCount + _currentBlockingModalViewCount > 0;
        private bool ShouldBlockBackButton => _currentBlockingModalViewCount > 0;
        // Holding the token in a field keeps the subscription for the time between OnResume and
        // OnPause.
        MvvmCross.Plugins.Messenger.MvxSubscriptionToken _modalViewChangedToken;

        // Window-state-changed events never reach the base implementation, so the activity adds no
        // text to them. The first one reports false and every later one reports true; all other
        // event types get default handling.
        public override bool DispatchPopulateAccessibilityEvent(Android.Views.Accessibility.AccessibilityEvent e)
        {
            if (e.EventType == Android.Views.Accessibility.EventTypes.WindowStateChanged)
            {
                // The first call to this method is triggered by activity creation.
                if (!_initialized)
                {
                    _initialized = true;
                    return false;
                }
                return true;
            }
            return base.DispatchPopulateAccessibilityEvent(e);
        }

        // Every resource and inflation lookup of this activity goes through the wrapped context,
        // because the wrapper is attached before any other activity code runs.
        protected override void AttachBaseContext(Context @base)
        {
            base.AttachBaseContext(MvvmCrossCompat.OloContextWrapper.Wrap(@base, this));
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Started first so the map warm-up runs on a worker thread while the rest of startup
            // continues.
            WarmUpMaps();
            // The MvvmCross setup must be complete before base.OnCreate, which loads the view
            // model and calls OnViewModelSet.
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            Microsoft.AppCenter.AppCenter.Start("APP_CENTER_APP_SECRET", typeof(Microsoft.AppCenter.Analytics.Analytics));
            RaygunClient.Current.AttachPulse(this);

            // Passing null instead of the saved bundle means the framework restores no earlier
            // fragment state; OnViewModelSet rebuilds the home and menu fragments from scratch.
            // Xamarin.Essentials still receives the real bundle.
            base.OnCreate(null);
            Xamarin.Essentials.Platform.Init(this, bundle);

            _analyticsEngine = MvvmCross.Platform.Mvx.Resolve<IAnalyticsDispatcher>();

            // Hands the focus setter both the handling of the launch intent's link and the
            // location service command.
            ViewModel.AccessibilityManager.FocusSetter.AddFocusCommand(_ => HandleOutsideIntent(Intent),
                ViewModel.StartLocationServiceCommand);
            // Runs with false once at creation; OnResume runs the same command with true on every
            // resume.
            ViewModel.StartLocationServiceCommand.Execute(false);
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, including the first, after OnCreate has already run it with
            // false.
            ViewModel.StartLocationServiceCommand.Execute(true);

            // Subscription is paired with the unsubscribe in OnPause, so modal counts only change
            // while the activity is in the foreground.
            _modalViewChangedToken = Mvx.Resolve<MvvmCross.Plugins.Messenger.IMvxMessenger>().Subscribe<ModalViewChangedMessage>(OnModalViewChanged);

            // The toolbar is assigned in OnViewModelSet, which base.OnCreate runs, so it exists by
            // the first resume. The handler is removed in OnPause to avoid double subscription.
            _toolbar.AnimatedNavigationClick += OnNavigationClick;

            // On the first resume of a deprecated build the dialog is shown and the flag stored at
            // once. The early return skips the focus override, and the new dialog already has its
            // dismissed handler.
            if (ShowVersionWarningOnStartup)
            {
                ShowVersionWarningDialog();
                SetVersionWarningShown();
                return;
            }

            // A dialog found here was restored or left open by an earlier pause. OnPause removed
            // its dismissed handler, so it is attached again.
            ConfirmDialogFragment versionWarning = GetVersionWarningDialog();
            if (versionWarning != null)
            {
                versionWarning.DialogDismissed += OnDialogDismissed;
            }

            // Runs only when the startup dialog was not just shown.
            OverrideInitialAdaFocus();
        }

        protected override void OnPause()
        {
            base.OnPause();

            _toolbar.AnimatedNavigationClick -= OnNavigationClick;

            if (_modalViewChangedToken != null)
            {
                Mvx.Resolve<MvvmCross.Plugins.Messenger.IMvxMessenger>().Unsubscribe<ModalViewChangedMessage>(_modalViewChangedToken);
                _modalViewChangedToken = null;
            }

            ConfirmDialogFragment versionWarning = GetVersionWarningDialog();
            if (versionWarning != null)
            {
                versionWarning.DialogDismissed -= OnDialogDismissed;
            }
        }

        public string CurrentTitle
        {
            get { return _toolbar.CurrentTitle; }
            // Example: with no fragments on the back stack the title uses the menu icon; with one
            // or more it uses the back arrow. The spoken label comes from the same icon.
            set
            {
                Drawable titleIcon = SupportFragmentManager.BackStackEntryCount == 0 ? _drawerIcon : _backArrow;
                _toolbar.TransitionTo(value, titleIcon, GetNavigationContentDescription(titleIcon));
            }
        }

        public void SetAdaFocusOnTitle()
        {
            _toolbar.SetAdaFocusOnTitle();
        }

        // Flags the current modal and non-modal fragments so they skip their own initial focus.
        // After one second on a thread-pool task, focus goes to the modal fragment if there is
        // one, otherwise to the non-modal one, and both flags are cleared.
        private void OverrideInitialAdaFocus()
        {
            FragmentBase modalFragment = _presenter.CurrentModalFragment;
            if (modalFragment != null)
            {
                // Use this delay to stop the fragment from automatically
                // shifting focus
                modalFragment.OverrideInitialAdaFocus = true;
            }

            FragmentBase nonModalFragment = _presenter.CurrentNonModalFragment;
            if (nonModalFragment != null)
            {
                // Use this delay to stop the fragment from automatically
                // shifting focus
                nonModalFragment.OverrideInitialAdaFocus = true;
            }

            System.Threading.Tasks.Task.Run(async () =>
            {
                // Wait a while before we put ADA focus back in the fragment
                await System.Threading.Tasks.Task.Delay(1000);

                // Example: with both a modal and a non-modal fragment present, only the modal one
                // receives focus.
                FragmentBase fragment = modalFragment ?? nonModalFragment;
                if (fragment != null)
                {
                    fragment.SetInitialAdaFocus();
                }

                // Flags are cleared only after focus is set, so neither fragment moves focus on
                // its own during the wait.
                if (modalFragment != null)
                {
                    modalFragment.OverrideInitialAdaFocus = false;
                }

                if (nonModalFragment != null)
                {
                    nonModalFragment.OverrideInitialAdaFocus = false;
                }
            });
        }

        // Runs a throwaway MapView through create, pause and destroy on a thread-pool task, using
        // the application context rather than the activity.
        private void WarmUpMaps()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    Android.Gms.Maps.MapView mapView = new Android.Gms.Maps.MapView(Android.App.Application.Context);
                    mapView.OnCreate(null);
                    mapView.OnPause();
                    mapView.OnDestroy();
                }
                catch
                {
                }
            });
        }

        // A running activity receives later links here rather than in OnCreate; both paths go
        // through HandleOutsideIntent.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            HandleOutsideIntent(intent);
        }

        // Only intents carrying a data URI are routed. The presenter is passed so the URL
        // processor can navigate from the link.
        private void HandleOutsideIntent(Intent intent)
        {
            if (intent.Data != null)
            {
                UrlProcessor.HandleNavigationResult(intent.Data.ToString(), _presenter);
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        // Order matters: the content view must be set before any FindViewById call, and the
        // presenter must register the fragment manager before the menu fragment is committed. The
        // drawer callbacks use _toolbar, which is assigned further down but before they can fire.
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            SetContentView(Resource.Layout.AppContainer);

            // Initialize runs only when the registered loading display is this platform's concrete
            // type.
            if (Mvx.Resolve<ILoadingIndicatorDisplay>() is LoadingIndicatorDisplay loadingIndicatorDisplay)
            {
                loadingIndicatorDisplay.Initialize();
            }

            _drawerContainer = FindViewById(Resource.Id.MainMenuFrame);

            // tint the back icon arrow to the header text color
            Android.Graphics.Color headerTextColor = this.GetThemeColor(Resource.Attribute.olo_color_header_text);
            _drawerIcon = Resources.GetDrawable(Resource.Drawable.menu);
            _drawerIcon.SetLegacyTint(headerTextColor);

            // Configure the back button drawable
            _backArrow = Resources.GetDrawable(Resource.Drawable.arrow_back);
            _backArrow.SetLegacyTint(headerTextColor);

            // The registered presenter is assumed to be this Presenter type; any other registered
            // type makes the cast throw.
            _presenter = (Presenter)Mvx.Resolve<IMvxAndroidViewPresenter>();

            // The home list fragment shares this activity's view model instead of creating its
            // own.
            HomeFragment homeFragment = new HomeFragment(ViewModel);
            _presenter.RegisterFragmentManager(SupportFragmentManager, homeFragment, FindViewById<ViewGroup>(Resource.Id.AppRoot));
            // The drawer menu gets its own view model built through the IoC container, and the
            // closed handler below uses it directly.
            var mainMenuViewModel = Mvx.IocConstruct<MainMenuViewModel>();
            MainMenuFragment mainMenuFragment = new MainMenuFragment(mainMenuViewModel);
            _drawer = FindViewById<Android.Support.V4.Widget.DrawerLayout>(Resource.Id.DrawerLayout);
            // The two string resources are the spoken descriptions for opening and closing the
            // drawer.
            _drawerToggle = new OloDrawerToggle(this, _drawer,
                                                            Resource.String.OpenMenu, //nav drawer open - description for accessibility
                                                            Resource.String.CloseMenu //nav drawer close - description for accessibility
            );
            // Opening the drawer turns off the page fragment's options menu and rebuilds the
            // toolbar menu, then moves screen-reader focus to the first drawer row if it exists.
            _drawerToggle.DrawerOpened += (s, a) =>
            {
                // HACK -- invoke AppCore tracking for menu open
                ViewModel.LogEvent("MainMenu", "Opened", "", null);

                // Drawer has been revealed, so hide the page content's options menu
                if (_presenter.CurrentNonModalFragment != null)
                {
                    _presenter.CurrentNonModalFragment.HasOptionsMenu = false;
                }
                InvalidateOptionsMenu();

                // Figure out where the assessibility focus should go.
                View view = mainMenuFragment.View.FindViewById<ViewGroup>(Resource.Id.MainMenuList).GetChildAt(0);
                if (view != null)
                {
                    view.SetAdaFocus(360, true);
                }

                // Refreshed after opening because the menu icon's label depends on IsDrawerOpen.
                _toolbar.AnimatedNavigationContentDescription = GetNavigationContentDescription(_toolbar.AnimatedNavigationIcon);
            };
            // Closing reverses the open handler: it restores the page fragment's options menu,
            // hides the menu's version info and refreshes the navigation label.
            _drawerToggle.DrawerClosed += (sender, e) =>
            {
                if (_presenter.CurrentNonModalFragment != null)
                {
                    _presenter.CurrentNonModalFragment.HasOptionsMenu = true;
                }
                mainMenuViewModel.HideVersionInfoCommand.Execute(null);
                InvalidateOptionsMenu();

                _toolbar.AnimatedNavigationContentDescription = GetNavigationContentDescription(_toolbar.AnimatedNavigationIcon);
            };
            // Registers the toggle so the open and closed handlers above run on drawer movement.
            _drawer.SetDrawerListener(_drawerToggle);

            _toolbar = FindViewById<OloToolbar>(Resource.Id.Toolbar);
            SetSupportActionBar(_toolbar);
            // The default up button and drawer indicator are both turned off; navigation goes
            // through the toolbar's animated icon and OnNavigationClick instead.
            SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            _drawerToggle.DrawerIndicatorEnabled = false;

            // Removing before adding keeps a single back-stack handler even if this method runs
            // again.
            SupportFragmentManager.BackStackChanged -= onFragmentBackStackChanged;
            SupportFragmentManager.BackStackChanged += onFragmentBackStackChanged;

            // A change of basket rebuilds the options menu, so OnCreateOptionsMenu decides again
            // whether the basket button shows.
            ViewModel.PropertyChanged += (s, a) =>
            {
                if (a.PropertyName == nameof(HomeViewModel.CurrentBasket))
                {
                    InvalidateOptionsMenu();
                }
            };

            // Places the main menu fragment inside the drawer's frame.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.MainMenuFrame, mainMenuFragment)
                .Commit();
        }

        // Forwarded to Plugin.Permissions first so its pending permission requests receive their
        // results.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // Narrows the base view model to HomeViewModel; the cast throws if the activity was given
        // another type.
        new private HomeViewModel ViewModel => (HomeViewModel)base.ViewModel;

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // Runs after state restoration so the toggle matches the drawer's current open or
            // closed state.
            _drawerToggle.SyncState();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Pass any configuration change to the drawer toggls
            _drawerToggle.OnConfigurationChanged(newConfig);
        }

        // Rebuilt from scratch on every InvalidateOptionsMenu: the basket item is always inflated
        // and then hidden or shown, and the warning item is added only for deprecated builds.
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Load the current_basket into the action bar.
            MenuInflater.Inflate(Resource.Menu.CurrentBasket, menu);

            // Show button if there's a basket
            bool showBasket = false;
            // Example: with a basket and no presenter or no current fragment the button shows;
            // with a basket and a current fragment marked HideBasketAttribute it is hidden; with
            // no basket it is always hidden.
            if (ViewModel.CurrentBasket != null)
            {
                showBasket = _presenter == null || _presenter.CurrentNonModalFragment == null ||
                         !_presenter.CurrentNonModalFragment.HasAttribute<HideBasketAttribute>();
            }
            menu.FindItem(Resource.Id.ShowCurrentBasket).SetVisible(showBasket);
            if (showBasket)
            {
                // Get the basket menu item, tint it, and replace it with one that's visible.
                // This is necessary because we need a mutable drawable to tint it.
                menu.SetTintedIconToMenuItem(Resource.Id.ShowCurrentBasket, Resources.GetDrawable(Resource.Drawable.basket), this);
            }

            // Animates the toolbar change caused by items appearing or disappearing.
            Android.Transitions.TransitionManager.BeginDelayedTransition(_toolbar);
            if (OloApp.IsDeprecated)
            {
                // The warning item gets its localized title and a tinted alert icon, and selecting
                // it reopens the dialog at any time.
                MenuInflater.Inflate(Resource.Menu.VersionDeprecationWarning, menu);
                Android.Views.IMenuItem versionDeprecationItem = menu.FindItem(Resource.Id.VersionDeprecation);
                if (versionDeprecationItem != null)
                {
                    versionDeprecationItem.SetTitle(ViewModel.Language.GetText("VersionDeprecationWarning_Title_Android"));
                }

                menu.SetTintedIconToMenuItem(Resource.Id.VersionDeprecation, Resources.GetDrawable(Resource.Drawable.alert), this);
            }

            // Returning true makes the menu display.
            return true;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            bool returnValue = base.OnPrepareOptionsMenu(menu);

            // Set ADA tags on all menu items.
            FindViewById(Resource.Id.MainAppContainer).SetupMenuAccessibility(menu);

            return returnValue;
        }

        // Both handled items still fall through to the base call.
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item.ItemId == Resource.Id.ShowCurrentBasket)
            {
                ViewModel.ViewCurrentBasketCommand.Execute(null);
            }
            else if (item.ItemId == Resource.Id.VersionDeprecation)
            {
                ShowVersionWarningDialog();
            }

            return base.OnOptionsItemSelected(item);
        }

        // With fragments on the back stack the icon acts as back, which OnBackPressed may still
        // block. With an empty stack it toggles the drawer, which is the only time the drawer is
        // unlocked.
        private void OnNavigationClick(object sender, EventArgs e)
        {
            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                OnBackPressed();
            }
            else if (_drawerToggle.IsDrawerOpen)
            {
                _drawer.CloseDrawer(_drawerContainer);
            }
            else
            {
                _drawer.OpenDrawer(_drawerContainer);
            }
        }

        public interface IBackButtonHandler
        {
            bool HandleBackKey();
        }

        // Blocking modal views swallow the press entirely. Otherwise the presenter gets the first
        // chance, and the base behaviour runs only when the presenter reports it did not navigate
        // back.
        public override void OnBackPressed()
        {
            if (ShouldBlockBackButton)
            {
                return;
            }

            if (_presenter.NavigateBack(true))
            {
                return;
            }

            // Propagate the event.
            base.OnBackPressed();
        }

        // Fragment showing the home menu list. It shares the activity's view model and replaces
        // the list's items whenever MenuItems is reassigned while the fragment is resumed.
        public class HomeFragment : FragmentBase
        {
            private AppCoreUI.Droid.Adapters.HeaderListAdapter _adapter;

            protected override int LayoutId => Resource.Layout.Home;
            protected override int InitialAdaFocusDelay => 500;

            /// <summary>
            /// The parameterless constructor is kept for the framework to recreate the fragment;
            /// Preserve stops the linker from removing it.
            /// </summary>
            [PreserveAttribute]
            public HomeFragment() { }
            public HomeFragment(HomeViewModel viewModel)
            {
                ViewModel = viewModel;
            }

            /// <summary>
            /// Binds the title to CurrentUser through the "WelcomeText" converter once loading
            /// completes.
            /// </summary>
            protected override void OnLoadingComplete()
            {
                base.OnLoadingComplete();

                this.CreateBindingSet<HomeFragment, ViewModelBase>().Bind(this).For(fragment => fragment.Title)
                .To(vm => vm.CurrentUser).WithConversion("WelcomeText", null).Apply();
            }

            public override void OnViewCreated(View view, Bundle savedInstanceState)
            {
                base.OnViewCreated(view, savedInstanceState);

                MvvmCross.Binding.Droid.Views.MvxListView menuList = View.FindViewById<MvvmCross.Binding.Droid.Views.MvxListView>(Resource.Id.HomeMenuList);

                Android.Graphics.Color backgroundColor = Activity.GetThemeColor(Resource.Attribute.olo_color_background);

                // The adapter draws a hero-image header above rows of Menu_Item, uses the theme
                // background colour and runs MenuItemSelectedCommand when a row is chosen.
                _adapter = new Adapters.HeaderListAdapter(
                    View.Context,
                    (MvvmCross.Binding.Droid.BindingContext.IMvxAndroidBindingContext)BindingContext,
                    Resource.Layout.Menu_Item,
                    Resource.Id.InnerItemContainer,
                    backgroundColor,
                    Resource.Layout.Home_HeroImage,
                    ViewModel,
                    ViewModel.MenuItemSelectedCommand
                );

                menuList.Adapter = _adapter;
                // Set after the adapter is attached; later reassignments of MenuItems arrive
                // through OnPropertyChanged.
                _adapter.ItemsSource = ViewModel.MenuItems;
            }

            public override void OnResume()
            {
                base.OnResume();

                // Subscribed only between resume and pause, so list updates happen only while the
                // fragment is visible.
                ViewModel.PropertyChanged += OnPropertyChanged;
            }

            public override void OnPause()
            {
                base.OnPause();
                
                ViewModel.PropertyChanged -= OnPropertyChanged;
            }

            public override void OnDestroyView()
            {
                base.OnDestroyView();

                // Asks for an optimized generation-1 garbage collection after the view is torn
                // down.
                GC.Collect(1, GCCollectionMode.Optimized);
            }

            private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
            {
                // The null check covers property changes that arrive before OnViewCreated has
                // built the adapter.
                if (propertyChangedEventArgs.PropertyName == nameof(HomeViewModel.MenuItems) && _adapter != null)
                {
                    _adapter.ItemsSource = ViewModel.MenuItems;
                }
            }

            new private HomeViewModel ViewModel
            {
                get => (HomeViewModel)base.ViewModel;
                set => base.ViewModel = value;
            }
        }

        // Fragment inside the drawer. It has no toolbar, shows menu items that its view model
        // leaves unhandled, and hides its bottom image while version info is visible.
        public class MainMenuFragment : FragmentBase
        {
            [PreserveAttribute]
            public MainMenuFragment()
            {
            }

            protected override int LayoutId => Resource.Layout.MainMenu;

            protected override int BottomImageResourceId
            {
                get
                {
                    return Resource.Drawable.mainmenu_bottom;
                }
            }

            public override string ToolbarFragmentTag => "MainMenuHasNoToolbar";

            public MainMenuFragment(MainMenuViewModel viewModel)
            {
                ViewModel = viewModel;
            }

            public override void OnViewCreated(View view, Bundle savedInstanceState)
            {
                base.OnViewCreated(view, savedInstanceState);

                var viewModel = ViewModel;
                // Only ImageFlipperMenuItem is handled here; any other unhandled item type is
                // ignored. The cast assumes the fragment is hosted by HomeView, whose presenter it
                // uses.
                viewModel.UnhandledMenuItem += (sender, menuItem) =>
                {
                    switch (menuItem)
                    {
                        case ImageFlipperMenuItem flipperMenuItem:
                            HomeView homeView = (HomeView)Activity;
                            homeView._presenter.ShowPlatformFragment(ImageFlipperViewFragment.GetInstance(flipperMenuItem), "imageFlipperTag");
                            break;
                    }
                };
                viewModel.PropertyChanged += ViewModelPropertyChanged;
            }

            public override OloFragmentBase CreateToolbarFragment()
            {
                // Main Menu is a special type of fragment that should never have a toolbar
                return null;
            }

            /// <summary>
            /// Left empty so the base does not move focus to a title; the drawer's opened handler
            /// moves focus to the first menu row instead.
            /// </summary>
            public override void SetInitialAdaFocus()
            {
                // Overriding this method to not set focus to Title
            }

            public override void OnDestroyView()
            {
                base.OnDestroyView();
                // Matches the subscription made in OnViewCreated.
                ViewModel.PropertyChanged -= ViewModelPropertyChanged;
            }

            private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Version info visible hides the bottom image; version info hidden shows it again.
                if (e.PropertyName == nameof(MainMenuViewModel.ShowsVersionInfo))
                {
                    if (ViewModel.ShowsVersionInfo)
                    {
                        HideBottomImage();
                    }
                    else
                    {
                        ShowBottomImage();
                    }
                }
            }

            new private MainMenuViewModel ViewModel
            {
                get => (MainMenuViewModel)base.ViewModel;
                set => base.ViewModel = value;
            }
        }

        // Present to satisfy IMvxAndroidSplashScreenActivity; there is nothing to do when
        // initialization completes.
        public void InitializationComplete()
        {
        }

        private void ShowVersionWarningDialog()
        {
            // Shows the dialog under the shared tag, creating it first if none exists.
            GetVersionWarningDialog(createIfNeeded: true)
                    .Show(SupportFragmentManager, VersionDeprecationWarningDialogTag);
        }

        // Looks the dialog up by tag, so one restored after recreation is reused. A new one is
        // built only when createIfNeeded is true, with localized texts and its dismissed handler
        // already attached. Otherwise the result may be null.
        private ConfirmDialogFragment GetVersionWarningDialog(bool createIfNeeded = false)
        {
            ConfirmDialogFragment found = SupportFragmentManager.FindFragmentByTag(VersionDeprecationWarningDialogTag)
                as ConfirmDialogFragment;

            if (found == null && createIfNeeded)
            {
                found = ConfirmDialogFragment.GetInstanceWithTitle(ViewModel.Language.GetText("VersionDeprecationWarning_Title_Android"),
                                                                   ViewModel.Language.GetText("VersionDeprecationWarning_Text_Android"),
                                                                   ViewModel.Language.GetText("Button_Ok"));
                found.DialogDismissed += OnDialogDismissed;
            }

            return found;
        }

        // After the dialog closes, screen-reader focus goes back to the toolbar title.
        private void OnDialogDismissed(object sender, EventArgs args)
        {
            // need to do it twice becuase the first time doesn't seem to set focus right.
            SetAdaFocusOnTitle();
            SetAdaFocusOnTitle();
        }

        private bool HasShownVersionWarning()
        {
            // Defaults to false when the file or key does not exist yet, as on a first launch.
            return GetSharedPreferences(VersionDeprecationWarningPreferences, FileCreationMode.Private)
                .GetBoolean(VersionDeprecationShownKey, false);
        }

        private void SetVersionWarningShown()
        {
            // Commit writes synchronously, so the flag is stored before the method returns.
            GetSharedPreferences(VersionDeprecationWarningPreferences, FileCreationMode.Private)
                .Edit()
                .PutBoolean(VersionDeprecationShownKey, true)
                .Commit();
        }

        // Each message moves one of two counters, and end messages never take a counter below
        // zero. Example: blocking start, non-blocking start, then blocking end leaves blocking at
        // 0 and non-blocking at 1, so back presses work again but the container stays hidden from
        // accessibility.
        private void OnModalViewChanged(ModalViewChangedMessage message)
        {
            if (message.IsBlocking)
            {
                if (message.IsStarted)
                {
                    _currentBlockingModalViewCount++;
                }
                else if (_currentBlockingModalViewCount > 0)
                {
                    _currentBlockingModalViewCount--;
                }
            }
            else
            {
                if (message.IsStarted)
                {
                    _currentModalViewCount++;
                }
                else if (_currentModalViewCount > 0)
                {
                    _currentModalViewCount--;
                }
            }

            // While any modal view shows, the main container and all its descendants are hidden
            // from accessibility services; at zero they return to automatic.
            FindViewById<ViewGroup>(Resource.Id.MainAppContainer).ImportantForAccessibility
                = ModalViewsShowing ? Android.Views.ImportantForAccessibility.NoHideDescendants
                                    : Android.Views.ImportantForAccessibility.Auto;
        }

        // Rebuilds the menu so basket visibility is checked against the new top fragment.
        private void onFragmentBackStackChanged(object sender, EventArgs args)
        {
            InvalidateOptionsMenu();

            // Restrict drawer movement when another fragment is in display.
            int lockMode = (SupportFragmentManager.BackStackEntryCount == 0)
                ? Android.Support.V4.Widget.DrawerLayout.LockModeUnlocked
                : Android.Support.V4.Widget.DrawerLayout.LockModeLockedClosed;
            _drawer.SetDrawerLockMode(lockMode);
        }

        // Compares by reference against the two drawables cached in OnViewModelSet. The menu
        // icon's label follows the drawer state; any other drawable, including null, gives an
        // empty string.
        private string GetNavigationContentDescription(Drawable navigationIcon)
        {
            if (navigationIcon == _backArrow)
            {
                return ViewModel.Language.GetText("Home_Ada_Back");
            }
            else if (navigationIcon == _drawerIcon)
            {
                return ViewModel.Language.GetText(_drawerToggle.IsDrawerOpen ? "Home_Ada_Close_Menu" : "Home_Ada_Menu");
            }
            else
            {
                return string.Empty;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Location updates stop with the activity unless the view model says tracking
            // continues in the background.
            if (!ViewModel.LocationTracksInBackground)
            {
                ViewModel.StopLocationServiceCommand.Execute(null);
            }
        }
    }
}
