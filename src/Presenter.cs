/*
 * Routes MvvmCross view-model requests to Android support fragments held in two stacks: a
 * non-modal stack in the activity's ContentFrame, and a modal stack in the child fragment manager
 * of a tagged ModalContainerFragment shown in a popup overlay. Show passes each request through
 * the ViewModelRequestBroker and reads presentation-value flags to clear stacks, pop back to an
 * existing entry, or start a modal stack. It then loads the view model and binds it to a new
 * fragment once loading has finished. RegisterFragmentManager must run first, because it stores
 * the fragment manager and the drawer, toolbar and modal views that the other methods use.
 * IsDismissingModal is set while the modal exit animation runs, so that fragments bound in that
 * window go to the non-modal stack.
 */
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Transitions;
using Android.Views;
using AppCore;
using AppCore.Messaging.Messages;
using AppCore.Presentation;
using AppCore.ViewModels;
using AppCore.ViewModels.Base;
using AppCoreUI.Droid.Animations;
using AppCoreUI.Droid.Views;
using static AppCoreUI.Droid.Views.HomeView;
using Mindscape.Raygun4Net;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Views;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DrawerLayout = Android.Support.V4.Widget.DrawerLayout;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using Resource = AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid
{
    public class Presenter : MvxAndroidViewPresenter, IPresenter
    {
        /// <summary>
        /// The modal stack exists only while a fragment with this tag is in _fragmentManager, so
        /// ModalFragmentManager being non-null is how every method here tells that a modal is open.
        /// </summary>
        private const string ModalContainerFragmentTag = "ModalContainerFragment";
        private const int DrawerGravity = (int)GravityFlags.Start;

        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly IFragmentTypeLookup _fragmentTypeLookup;
        private readonly ViewModelRequestBroker _viewModelRequestBroker;

        /// <summary>
        /// Null until RegisterFragmentManager runs; until then Show hands requests to the base
        /// presenter.
        /// </summary>
        private FragmentManager _fragmentManager;
        private DrawerLayout _drawer;
        private ViewGroup _toolbarContainer;
        private LoadingIndicator _loadingIndicator;
        private IAnimatedToolbar _toolbar;
        private ViewGroup _modalPopupRoot;
        private ViewGroup _modalContainer;
        private ViewGroup _modalScrim;
        private IMvxMessenger _messenger;

        /// <summary>
        /// The top modal fragment wins over the non-modal one whenever the modal container holds a
        /// fragment.
        /// </summary>
        public FragmentBase CurrentFragment => CurrentModalFragment ?? CurrentNonModalFragment;

        public FragmentBase CurrentNonModalFragment => _fragmentManager.FindFragmentById(Resource.Id.ContentFrame) as FragmentBase;

        /// <summary>
        /// Null both when no container is registered and when the container's stack is empty.
        /// </summary>
        public FragmentBase CurrentModalFragment => ModalFragmentManager?.FindFragmentById(Resource.Id.ContentFrame) as FragmentBase;

        /// <summary>
        /// Reads only the non-modal stack, even while a modal is open.
        /// </summary>
        public IMvxViewModel CurrentViewModel => (CurrentNonModalFragment as MvxFragment)?.ViewModel;

        /// <summary>
        /// Set by DismissModalContainerFragment and cleared only at the end of
        /// OnModalExitAnimationEnd. While it is true, BindViewModel ignores the still-present
        /// container and shows fragments on the non-modal stack.
        /// </summary>
        public bool IsDismissingModal { get; set; }
        protected FragmentManager ModalFragmentManager => ModalFragmentContainer?.ChildFragmentManager;

        protected ModalContainerFragment ModalFragmentContainer => _fragmentManager.FindFragmentByTag(ModalContainerFragmentTag) as ModalContainerFragment;

        /// <summary>
        /// False when the layout has no DrawerLayout, so the drawer helpers do nothing in that
        /// case.
        /// </summary>
        protected bool DrawerIsOpen => _drawer != null && _drawer.IsDrawerOpen(DrawerGravity);

        public Presenter(IMvxViewModelLoader viewModelLoader,
            IFragmentTypeLookup fragmentTypeLookup,
            ViewModelRequestBroker viewModelRequestBroker)
        {
            _viewModelLoader = viewModelLoader;
            _fragmentTypeLookup = fragmentTypeLookup;
            _viewModelRequestBroker = viewModelRequestBroker;

            // Resolved from the Mvx container at construction, so IMvxMessenger must already be
            // registered when the presenter is created.
            _messenger = Mvx.Resolve<IMvxMessenger>();
        }

        /// <summary>
        /// Captures the fragment manager and the views found in rootView for later use. The layout
        /// must contain ModalPopupRoot, because its children are looked up without a null check.
        /// </summary>
        public void RegisterFragmentManager(FragmentManager fragmentManager, FragmentBase initialFragment, ViewGroup rootView)
        {
            _fragmentManager = fragmentManager;
            _drawer = rootView.FindViewById<DrawerLayout>(Resource.Id.DrawerLayout);
            _modalPopupRoot = rootView.FindViewById<ViewGroup>(Resource.Id.ModalPopupRoot);
            _modalContainer = _modalPopupRoot.FindViewById<ViewGroup>(Resource.Id.ModalFragmentContainer);
            _modalScrim = _modalPopupRoot.FindViewById<ViewGroup>(Resource.Id.ModalScrim);
            _toolbarContainer = rootView.FindViewById<ViewGroup>(Resource.Id.ToolbarContainer);
            _toolbar = rootView.FindViewById(Resource.Id.Toolbar) as IAnimatedToolbar;

            if (initialFragment != null)
            {
                var inflater = TransitionInflater.From(OloApp.AppContext);
                initialFragment.EnterTransition = inflater.InflateTransition(Resource.Transition.Fade);
                // The initial fragment is shown without a back-stack entry. Popping every entry
                // therefore returns to it, and back navigation at that point finds nothing to pop.
                ShowNonModalFragment(initialFragment, false, inflater, TransitionNavigationHint.Initial);
            }
        }

        public override void Show(MvxViewModelRequest request)
        {
            // Any navigation closes an open drawer first, including requests that end up handled
            // by the base presenter.
            CloseDrawer();

            // All work happens in the callback given to the broker, which receives the request to
            // present.
            _viewModelRequestBroker.ShowViewModel(request, vmRequest =>
            {
                var presentationValues = vmRequest.PresentationValues;

                TransitionInflater inflater = TransitionInflater.From(OloApp.AppContext);

                // Returning home creates no fragment: the modal is dismissed and every non-modal
                // entry is popped, leaving only the fragment that was shown without a back-stack
                // entry.
                if (vmRequest.ViewModelType == typeof(HomeViewModel) && _fragmentManager != null)
                {
                    DismissModalContainerFragment(inflater);
                    ClearNonModalBackStack();
                    return;
                }

                // A request with no registered fragment type is logged through the current view
                // model's logger and then passed to the base presenter.
                if (_fragmentManager == null || !_fragmentTypeLookup.TryGetFragmentType(vmRequest.ViewModelType, out var fragmentType))
                {
                    var exception = new ArgumentException("Unable to handle viewmodel request");
                    var data = new Dictionary<string, string>
                    {
                        { "View Model Type", vmRequest.ViewModelType.ToString() },
                        { "Requested By", vmRequest.RequestedBy.Type.ToString() }
                    };

                    (CurrentViewModel as ViewModelBase)?.Logger.Error(exception, data);

                    base.Show(vmRequest);
                    return;
                }

                // Set default transition
                var navigationHint = TransitionNavigationHint.Forward;
                // Set only by the __START_MODAL_STACK__ flag. It makes PrepareFragmentForDisplay
                // create the modal container before binding.
                var initializeModalContainer = false;

                if (presentationValues != null)
                {
                    // The stacks are cleared and execution continues, so the new fragment is
                    // pushed onto an emptied non-modal stack. The dismissal sets
                    // IsDismissingModal, so BindViewModel does not reuse the container while it
                    // animates out.
                    if (presentationValues.ContainsKey("__CLEAR_STACK__"))
                    {
                        DismissModalContainerFragment(inflater);
                        ClearNonModalBackStack();
                    }
                    else if (presentationValues.ContainsKey("__IN_PLACE__"))
                    {
                        // An in-place request first tries to pop back to an older entry of the
                        // same type, first in the modal stack and then in the non-modal one. If it
                        // finds one, that entry is shown and no fragment is created. Otherwise one
                        // non-modal entry is popped and the new fragment replaces it. For example,
                        // with entries A, B, C and a request for D, C is popped and D is pushed,
                        // giving A, B, D.
                        navigationHint = TransitionNavigationHint.Reverse;

                        if (ModalFragmentManager != null)
                        {
                            ModalFragmentContainer.Toolbar.TransitionHint = navigationHint;

                            if (NavigateBackTo(ModalFragmentManager, fragmentType.Name))
                            {
                                return;
                            }

                            DismissModalContainerFragment(inflater);
                        }

                        _toolbar.TransitionHint = navigationHint;

                        if (NavigateBackTo(_fragmentManager, fragmentType.Name))
                        {
                            return;
                        }

                        // Reached only when no older entry matches; the top entry is removed so
                        // the fragment pushed below takes its place.
                        _fragmentManager.PopBackStackImmediate();
                    }
                    else if (presentationValues.ContainsKey("_NAVIGATE_BACK_CLEAR_STACK_"))
                    {
                        // This flag only pops back and never creates a fragment, even when no
                        // matching entry exists.
                        navigationHint = TransitionNavigationHint.Reverse;

                        if (ModalFragmentManager != null)
                        {
                            ModalFragmentContainer.Toolbar.TransitionHint = navigationHint;

                            if (NavigateBackTo(ModalFragmentManager, fragmentType.Name))
                            {
                                return;
                            }

                            // The non-modal search is deferred to the end of the exit animation,
                            // so it runs before OnModalExitAnimationEnd removes the container.
                            DismissModalContainerFragment(inflater, () =>
                            {
                                _toolbar.TransitionHint = navigationHint;
                                NavigateBackTo(_fragmentManager, fragmentType.Name);
                            });
                            return;
                        }

                        _toolbar.TransitionHint = navigationHint;
                        NavigateBackTo(_fragmentManager, fragmentType.Name);
                        return;
                    }
                    else if (presentationValues.ContainsKey("__CLEAR_MODAL_STACK__"))
                    {
                        // Dismisses the modal without showing anything new.
                        DismissModalContainerFragment(inflater);
                        return;
                    }
                    else if (presentationValues.ContainsKey("_CLEAR_MODAL_STACK_AND_CONTINUE_"))
                    {
                        // A new modal stack must not reuse the container while it animates out,
                        // so the open modal is then removed at once.
                        if (presentationValues.ContainsKey("__START_MODAL_STACK__"))
                        {
                            OnModalExitAnimationEnd();
                        }
                        else
                        {
                            // An animated dismissal; the fragment shown afterwards goes to the
                            // non-modal stack because IsDismissingModal is now set.
                            DismissModalContainerFragment(inflater);
                        }
                    }

                    // This check sits outside the else-if chain, so it also combines with
                    // __CLEAR_STACK__, with _CLEAR_MODAL_STACK_AND_CONTINUE_, and with
                    // __IN_PLACE__ when no existing entry was found.
                    if (presentationValues.ContainsKey("__START_MODAL_STACK__"))
                    {
                        initializeModalContainer = true;
                    }
                }

                // The view model is loaded with no saved state. The fragment comes from the
                // parameterless constructor of the looked-up type.
                var viewModel = _viewModelLoader.LoadViewModel(vmRequest, null) as ViewModelBase;
                var fragment = (FragmentBase)Activator.CreateInstance(fragmentType);
                // While the view model is still loading, the loading indicator is shown and
                // display waits until IsLoading turns false.
                if (viewModel != null && viewModel.IsLoading)
                {
                    ShowLoadingIndicator();

                    PropertyChangedEventHandler propertyChangedHandler = null;
                    // The handler ignores other properties and any change that leaves IsLoading
                    // true. It removes itself before preparing the fragment, so the fragment is
                    // displayed once.
                    propertyChangedHandler = (sender, e) =>
                    {
                        if (viewModel.IsLoading || e.PropertyName != nameof(ViewModelBase.IsLoading))
                        {
                            return;
                        }

                        viewModel.PropertyChanged -= propertyChangedHandler;

                        PrepareFragmentForDisplay(initializeModalContainer, fragment, viewModel, inflater, navigationHint);
                    };
                    viewModel.PropertyChanged += propertyChangedHandler;
                }
                else
                {
                    PrepareFragmentForDisplay(initializeModalContainer, fragment, viewModel, inflater, navigationHint);
                }
            });
        }

        /// <summary>
        /// A view model whose loading failed hides the indicator and shows nothing. For a new modal
        /// stack, the container is created first and binding waits until the indicator has finished
        /// hiding; otherwise the fragment is bound first and the indicator hidden after.
        /// </summary>
        private void PrepareFragmentForDisplay(bool initializeModalContainer, FragmentBase fragment, ViewModelBase viewModel, TransitionInflater inflater, TransitionNavigationHint navigationHint)
        {
            if (!viewModel.LoadingSuccessful)
            {
                HideLoadingIndicator();
                return;
            }

            if (initializeModalContainer)
            {
                // The container is committed synchronously, so ModalFragmentManager is non-null by
                // the time BindViewModel checks it.
                InitializeModalContainerFragment();
                HideLoadingIndicator(() =>
                {
                    BindViewModel(fragment, viewModel, inflater, navigationHint);
                });
                return;
            }

            BindViewModel(fragment, viewModel, inflater, navigationHint);
            HideLoadingIndicator();
        }

        /// <summary>
        /// Closing the view model of either top fragment becomes an ordinary back step that skips
        /// the fragment's own back-button handler. That step pops the modal stack first whenever it
        /// has entries, even if the match was on the non-modal fragment.
        /// </summary>
        public override void Close(IMvxViewModel viewModel)
        {
            var modalFragment = CurrentModalFragment;
            var modalViewModelMatch = ModalFragmentManager != null &&
                                      modalFragment != null &&
                                      modalFragment.ViewModel == viewModel;

            var nonModalFragment = CurrentNonModalFragment;
            if (modalViewModelMatch || (nonModalFragment != null && nonModalFragment.ViewModel == viewModel))
            {
                NavigateBack(false);
            }
            else
            {
                base.Close(viewModel);
            }
        }

        /// <summary>
        /// Back navigation is tried in this order: modal stack, drawer, then non-modal stack. The
        /// result is true when one of them consumed the step.
        /// </summary>
        public bool NavigateBack(bool checkBackButtonHandler = true)
        {
            var inflater = TransitionInflater.From(OloApp.AppContext);

            if (ModalFragmentManager != null && ModalFragmentManager.BackStackEntryCount >= 1)
            {
                // When only one modal entry remains, the whole container is dismissed rather than
                // left empty. With two entries, one is popped; with one, the popup closes.
                if (ModalFragmentManager.BackStackEntryCount == 1)
                {
                    DismissModalContainerFragment(inflater);
                    return true;
                }

                NavigateBack(ModalFragmentManager, ModalFragmentContainer?.Toolbar, checkBackButtonHandler);
                return true;
            }

            if (DrawerIsOpen)
            {
                CloseDrawer();
                return true;
            }

            // False means neither the open drawer nor either stack had anything to consume.
            return NavigateBack(_fragmentManager, _toolbar, checkBackButtonHandler);
        }

        /// <summary>
        /// Pushes a plain fragment under the caller's tag. It sets no transitions and does not
        /// update the toolbar, and because pending transactions are not executed, the commit is not
        /// immediate.
        /// </summary>
        public void ShowPlatformFragment(Fragment fragment, string fragmentTag)
        {
            CloseDrawer();

            var transaction = _fragmentManager.BeginTransaction()
                .AddToBackStack(fragmentTag)
                .Replace(Resource.Id.ContentFrame, fragment);
            transaction.Commit();
        }

        /// <summary>
        /// Pops back to an earlier entry whose name matches a fragment type name, which works
        /// because ShowFragment names each entry after its fragment type. The result is false for a
        /// null manager, an empty stack or no match.
        /// </summary>
        bool NavigateBackTo(FragmentManager fragmentManager, string fragmentTypeName)
        {
            if (fragmentManager == null)
            {
                return false;
            }

            var result = false;

            if (fragmentManager.BackStackEntryCount != 0)
            {
                // The range stops one short of the count, so the top entry is never matched. With
                // entries A, B, C the count is 3, so indices 1 then 0 (B, then A) are checked.
                // With a single entry the range is empty and the result is false.
                result = Enumerable.Range(0, fragmentManager.BackStackEntryCount - 1).Reverse().Any(index => fragmentManager.GetBackStackEntryAt(index).Name == fragmentTypeName);

                if (result)
                {
                    // Flag 0 keeps the matched entry, so it becomes the visible one.
                    fragmentManager.PopBackStackImmediate(fragmentTypeName, 0);
                }
            }

            return result;
        }

        /// <summary>
        /// The view model is assigned before the fragment is shown. The modal stack is used only
        /// while a container exists and is not being dismissed.
        /// </summary>
        void BindViewModel(FragmentBase fragment, ViewModelBase viewModel, TransitionInflater inflater, TransitionNavigationHint navigationHint)
        {
            fragment.ViewModel = viewModel;
            if (ModalFragmentManager != null && !IsDismissingModal)
            {
                ShowModalFragment(fragment, inflater, navigationHint);
            }
            else
            {
                ShowNonModalFragment(fragment, true, inflater, navigationHint);
            }
        }

        void ShowNonModalFragment(FragmentBase fragment, bool addToBackStack, TransitionInflater inflater, TransitionNavigationHint navigationHint)
        {
            CloseDrawer();
            // With an empty content frame the toolbar gets the Initial hint instead of the
            // requested one.
            _toolbar.TransitionHint = CurrentNonModalFragment == null ? TransitionNavigationHint.Initial : navigationHint;

            // Only non-modal fragments request the toolbar fragment swap after their enter
            // transition.
            ShowFragment(_fragmentManager, CurrentNonModalFragment, fragment, addToBackStack, true, inflater, navigationHint);
        }

        void ShowModalFragment(FragmentBase fragment, TransitionInflater inflater, TransitionNavigationHint navigationHint)
        {
            // The first modal fragment opens the popup. BeginDelayedTransition records the current
            // state, so the visibility changes that follow are animated by the modal enter
            // transition. ModalViewChangedMessage is published with true here and with false in
            // OnModalExitAnimationEnd.
            if (CurrentModalFragment == null)
            {
                ModalFragmentContainer.Toolbar.TransitionHint = TransitionNavigationHint.Initial;
                ShowFragment(ModalFragmentManager, CurrentModalFragment, fragment, true, false, inflater, navigationHint);

                TransitionManager.BeginDelayedTransition(_modalPopupRoot, GetModalEnterTransition(inflater));
                _modalScrim.Visibility = ViewStates.Visible;
                _modalContainer.Visibility = ViewStates.Visible;
                _modalPopupRoot.Visibility = ViewStates.Visible;
                _messenger.Publish(new ModalViewChangedMessage(this, false, true));
            }
            else
            {
                ModalFragmentContainer.Toolbar.TransitionHint = navigationHint;
                ShowFragment(ModalFragmentManager, CurrentModalFragment, fragment, true, false, inflater, navigationHint);
            }
        }

        void ShowFragment(FragmentManager fragmentManager, Fragment currentFragment, Fragment newFragment, bool addToBackStack, bool supportsToolbarFragment, TransitionInflater inflater, TransitionNavigationHint navigationHint, Transition enterTransition = null)
        {
            // When going back, the outgoing fragment's exit transition is replaced with
            // SlideRight.
            if (currentFragment != null && navigationHint == TransitionNavigationHint.Reverse)
            {
                currentFragment.ExitTransition = inflater.InflateTransition(Resource.Transition.SlideRight);
            }

            if (enterTransition == null)
            {
                // With no current fragment the enter transition is a fade; otherwise
                // GetFragmentEnterTransition picks a slide from the hint.
                var firstFragment = currentFragment == null;
                enterTransition = GetFragmentEnterTransition(firstFragment, inflater, navigationHint);
            }

            if (currentFragment == null)
            {
                // A ReturnTransition is set only on the first fragment of a stack.
                newFragment.ReturnTransition = inflater.InflateTransition(Resource.Transition.SlideLeft);
            }

            if (supportsToolbarFragment)
            {
                // After the enter transition ends, the toolbar fragment is matched to the new top
                // non-modal fragment.
                var transitionListener = new OloTransitionListener();

                transitionListener.TransitionEnd = () =>
                {
                    ReplaceToolbarFragment(inflater);
                };
                enterTransition.AddListener(transitionListener);
            }

            newFragment.EnterTransition = enterTransition;

            // The exit transition stored on the new fragment is used when it later leaves:
            // SlideRight when it arrived on a reverse step, SlideLeft otherwise.
            var exitTransitionId = navigationHint == TransitionNavigationHint.Reverse ? Resource.Transition.SlideRight : Resource.Transition.SlideLeft;
            newFragment.ExitTransition = inflater.InflateTransition(exitTransitionId);

            var fragmentTransaction = fragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.ContentFrame, newFragment);
            // Reports a view-loaded pulse event named after the fragment type, with a timing of 0.
            RaygunClient.Current?.SendPulseTimingEvent(RaygunPulseEventType.ViewLoaded, newFragment.GetType().Name, 0);

            if (addToBackStack)
            {
                // The entry name is the type name that NavigateBackTo compares against
                // fragmentType.Name in Show.
                fragmentTransaction.AddToBackStack(newFragment.GetType().Name);
            }

            fragmentTransaction.Commit();
            // Running the transaction at once means CurrentModalFragment and
            // CurrentNonModalFragment already return the new fragment when this method returns.
            fragmentManager.ExecutePendingTransactions();
        }

        /// <summary>
        /// Does nothing if a container already exists. Otherwise it adds one under the tag, runs
        /// the transaction at once so it can be found immediately, and gives it the view model of
        /// the top non-modal fragment.
        /// </summary>
        void InitializeModalContainerFragment()
        {
            if (ModalFragmentContainer != null)
            {
                return;
            }

            var transaction = _fragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.ModalFragmentContainer, new ModalContainerFragment(), ModalContainerFragmentTag);
            transaction.Commit();
            _fragmentManager.ExecutePendingTransactions();

            ModalFragmentContainer.ViewModel = (CurrentNonModalFragment as MvxFragment)?.ViewModel;
        }

        /// <summary>
        /// Does nothing without a container. It sets IsDismissingModal, then hides the container
        /// view and scrim under the exit transition. When that transition ends, dismissFinishAction
        /// runs before OnModalExitAnimationEnd removes the container.
        /// </summary>
        void DismissModalContainerFragment(TransitionInflater inflater, System.Action dismissFinishAction = null)
        {
            if (ModalFragmentManager == null)
            {
                return;
            }

            IsDismissingModal = true;

            var transitionListener = new OloTransitionListener
            {
                TransitionEnd = () =>
                {
                    dismissFinishAction?.Invoke();
                    OnModalExitAnimationEnd();
                }
            };

            var transition = GetModalExitTransition(inflater);
            transition.AddListener(transitionListener);

            TransitionManager.BeginDelayedTransition(_modalPopupRoot, transition);
            ModalFragmentContainer.View.Visibility = ViewStates.Gone;
            _modalScrim.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Tears the modal down without animation. It is called after the exit transition and also
        /// directly when a new modal stack must start at once. IsDismissingModal is cleared only
        /// when a container was found.
        /// </summary>
        void OnModalExitAnimationEnd()
        {
            if (CurrentModalFragment != null)
            {
                // The exit transition is cleared so the popped fragment does not run its own slide
                // while the whole stack is popped.
                CurrentModalFragment.ExitTransition = null;
                // A null name with the inclusive flag pops every entry of the modal stack.
                ModalFragmentManager.PopBackStackImmediate(null, FragmentManager.PopBackStackInclusive);
            }

            if (ModalFragmentContainer == null)
            {
                return;
            }

            _fragmentManager.BeginTransaction().Remove(ModalFragmentContainer).Commit();
            _fragmentManager.ExecutePendingTransactions();

            _modalContainer.Visibility = ViewStates.Gone;
            _modalPopupRoot.Visibility = ViewStates.Gone;

            _messenger.Publish(new ModalViewChangedMessage(this, false, false));

            IsDismissingModal = false;
        }

        /// <summary>
        /// Puts the top non-modal fragment's toolbar fragment in ExtendedToolbarContentFrame. A
        /// fragment found by its tag is reused; otherwise a new one is created.
        /// </summary>
        void ReplaceToolbarFragment(TransitionInflater inflater)
        {
            var fragment = CurrentNonModalFragment;
            if (fragment == null)
            {
                return;
            }

            var toolbarFragment = _fragmentManager.FindFragmentByTag(fragment.ToolbarFragmentTag) as OloFragmentBase;
            if (toolbarFragment == null)
            {
                toolbarFragment = fragment.CreateToolbarFragment();
            }

            // The view model is assigned even to a reused fragment that is already added, so the
            // toolbar always follows the current content fragment.
            toolbarFragment.ViewModel = fragment?.ViewModel;

            // Bail out early if the toolbar fragment hasn't changed since the toolbar has already been set up for it.
            if (toolbarFragment.IsAdded)
            {
                return;
            }

            var transition = inflater.InflateTransition(Resource.Transition.ReplaceToolbar);
            // The Toolbar view itself is excluded, so only the surrounding content animates during
            // the swap.
            transition.ExcludeTarget(Resource.Id.Toolbar, true);
            TransitionManager.BeginDelayedTransition(_toolbarContainer, transition);
            TransitionManager.BeginDelayedTransition(_drawer, transition);
            // CommitAllowingStateLoss lets this run from the transition-end callback even after
            // the activity's state has been saved; the change may then be lost on restore.
            _fragmentManager.BeginTransaction()
                .Replace(Resource.Id.ExtendedToolbarContentFrame, toolbarFragment, fragment?.ToolbarFragmentTag)
                .CommitAllowingStateLoss();
            _fragmentManager.ExecutePendingTransactions();
        }

        /// <summary>
        /// Fades the scrim and scales the container view with an overshoot of tension 1.
        /// </summary>
        Transition GetModalEnterTransition(TransitionInflater inflater)
        {
            var scrimTransition = inflater.InflateTransition(Resource.Transition.Fade);
            scrimTransition.AddTarget(Resource.Id.ModalScrim);

            var transitionSet = new TransitionSet();
            transitionSet.AddTransition(scrimTransition);

            var scaleTransition = inflater.InflateTransition(Resource.Transition.ScaleFade);
            scaleTransition.AddTarget(Resource.Id.ModalFragmentContainer);
            scaleTransition.SetInterpolator(new Android.Views.Animations.OvershootInterpolator(1f));

            transitionSet.AddTransition(scaleTransition);

            return transitionSet;
        }

        /// <summary>
        /// Mirrors the enter transition but targets ModalFragmentRoot with an anticipate-overshoot
        /// interpolator.
        /// </summary>
        Transition GetModalExitTransition(TransitionInflater inflater)
        {
            var scrimTransition = inflater.InflateTransition(Resource.Transition.Fade);
            scrimTransition.AddTarget(Resource.Id.ModalScrim);

            var transitionSet = new TransitionSet();
            transitionSet.AddTransition(scrimTransition);

            var scaleTransition = inflater.InflateTransition(Resource.Transition.ScaleFade);
            scaleTransition.AddTarget(Resource.Id.ModalFragmentRoot);
            scaleTransition.SetInterpolator(new Android.Views.Animations.AnticipateOvershootInterpolator(1f));

            transitionSet.AddTransition(scaleTransition);

            return transitionSet;
        }

        /// <summary>
        /// The first fragment of a stack fades in. Later fragments use SlideRight going forward and
        /// SlideLeft on a reverse hint.
        /// </summary>
        Transition GetFragmentEnterTransition(bool firstFragmentInStack, TransitionInflater inflater, TransitionNavigationHint navigationHint)
        {
            var transitionId = Resource.Transition.SlideRight;
            if (firstFragmentInStack)
            {
                transitionId = Resource.Transition.Fade;
            }
            else
            {
                if (navigationHint == TransitionNavigationHint.Reverse)
                {
                    transitionId = Resource.Transition.SlideLeft;
                }
            }

            return inflater.InflateTransition(transitionId);
        }

        /// <summary>
        /// The top fragment, if it is an IBackButtonHandler, may consume the step first. Otherwise
        /// one entry is popped with the toolbar set to Reverse. The result is false only when
        /// nothing handled the step and the stack is empty.
        /// </summary>
        bool NavigateBack(FragmentManager fragmentManager, IAnimatedToolbar toolbar, bool checkBackButtonHandler)
        {
            if (fragmentManager == null)
            {
                return false;
            }

            if (checkBackButtonHandler)
            {
                var consumed = fragmentManager.FindFragmentById(Resource.Id.ContentFrame) is IBackButtonHandler handler && handler.HandleBackKey();

                if (consumed)
                {
                    return true;
                }
            }

            if (fragmentManager.BackStackEntryCount > 0)
            {
                if (toolbar != null)
                {
                    toolbar.TransitionHint = TransitionNavigationHint.Reverse;
                }
                fragmentManager.PopBackStackImmediate();
                return true;
            }

            return false;
        }

        void CloseDrawer()
        {
            if (DrawerIsOpen)
            {
                _drawer.CloseDrawer(DrawerGravity);
            }
        }

        /// <summary>
        /// The indicator is resolved lazily on first use. Without a registration this does nothing.
        /// </summary>
        void ShowLoadingIndicator()
        {
            if (_loadingIndicator == null && Mvx.CanResolve<LoadingIndicator>())
            {
                _loadingIndicator = Mvx.Resolve<LoadingIndicator>();
            }

            _loadingIndicator?.Show();
        }

        void HideLoadingIndicator(System.Action afterHideFinished = null)
        {
            if (_loadingIndicator == null && Mvx.CanResolve<LoadingIndicator>())
            {
                _loadingIndicator = Mvx.Resolve<LoadingIndicator>();
            }

            // Without a resolvable indicator there is nothing to hide, so afterHideFinished runs at
            // once.
            if (_loadingIndicator == null)
            {
                afterHideFinished?.Invoke();
                return;
            }

            // An indicator that is not showing needs no hide, so the callback runs at once.
            if (!_loadingIndicator.IsShowing)
            {
                afterHideFinished?.Invoke();
                return;
            }

            // The callback waits for LoadingDismissed, and the handler removes itself so it runs
            // once per hide.
            EventHandler eventHandler = null;
            eventHandler = (sender, e) =>
            {
                afterHideFinished?.Invoke();
                _loadingIndicator.LoadingDismissed -= eventHandler;
            };

            _loadingIndicator.LoadingDismissed += eventHandler;
            _loadingIndicator.Hide();
        }

        /// <summary>
        /// Pops every non-modal entry with a reverse hint, leaving only a fragment shown without a
        /// back-stack entry.
        /// </summary>
        void ClearNonModalBackStack()
        {
            _toolbar.TransitionHint = TransitionNavigationHint.Reverse;
            _fragmentManager.PopBackStackImmediate(null, FragmentManager.PopBackStackInclusive);
        }
    }
}
