/*
 * Shows and hides a full-screen loading indicator using a scrim and a container found in the
 * current top activity's layout. A fragment holding the message label is added into the container
 * under a fixed tag. View references are resolved from the top activity either in Initialize or on
 * the first ShowIndicator. Each show or hide fades both views and publishes a modal-changed
 * message. When hiding, LoadingDismissed is raised only after the fade-out transition ends.
 */
using System;
using Android.Views;
using Android.Transitions;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Droid.Support.V7.AppCompat;
using AppCore.ViewModels.User;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Animations;
using AppCoreUI.DroidResources;
using AppCore.Messaging.Messages;

namespace AppCoreUI.Droid
{
	public class LoadingIndicatorDisplay : AppCore.ILoadingIndicatorDisplay
	{
		public event EventHandler LoadingDismissed;

		const string LoadingIndicatorDialogTag = "LoadingIndicatorDialog";

		MvxAppCompatActivity _activity;
		ViewGroup _loadingRoot;
		ViewGroup _loadingScrim;
		ViewGroup _loadingContainer;

		IMvxMessenger _messenger;

		public bool AutoBindLoading => false;
		/// <summary>
		/// Showing state is read from the scrim's visibility, so it is false until the views have
		/// been resolved.
		/// </summary>
		public bool IsShowing => _loadingScrim?.Visibility == ViewStates.Visible;

		/// <summary>
		/// Resolved from the container on first use and then reused.
		/// </summary>
		IMvxMessenger Messenger
		{
			get
			{
				if (_messenger == null)
				{
					_messenger = Mvx.Resolve<IMvxMessenger>();
				}
				return _messenger;
			}
		}

		public void Initialize()
		{
			ResolveViewDependencies();
			CreateDialog();
		}

		public void ShowIndicator(string message)
		{
			// If the activity is finishing it was put in the background, either due to an app termination or a backgrounding of the app.
			if (_activity != null && _activity.IsFinishing)
			{
				HideIndicator();
				return;
			}

			// Views are resolved lazily here. If no suitable top activity exists, the call does
			// nothing.
			if (_activity == null && !ResolveViewDependencies())
			{
				return;
			}

			// Creates the fragment if Initialize could not; an existing one is kept.
			CreateDialog();
			LoadingIndicatorFragment dialog = GetDialog();
			// The transition begins before the label and visibility change so those changes fade.
			TransitionManager.BeginDelayedTransition(_loadingRoot, GetModalTransition());
			dialog.Label = message;

			// Repeated calls while showing only update the label, so the modal-changed message is
			// published once per show.
			if (!IsShowing)
			{
				// Auto undoes the NoHideDescendants set by HideIndicator, making the indicator
				// readable by accessibility services again.
				_loadingContainer.ImportantForAccessibility = ImportantForAccessibility.Auto;
				_loadingContainer.Visibility = ViewStates.Visible;
				_loadingScrim.ImportantForAccessibility = ImportantForAccessibility.Auto;
				_loadingScrim.Visibility = ViewStates.Visible;
				Messenger.Publish(new ModalViewChangedMessage(this, true, true));
			}

			_loadingContainer.HideSoftInput();
		}

		public void HideIndicator()
		{
			// When nothing is showing, no transition runs and LoadingDismissed is not raised.
			if (!IsShowing)
            {
				return;
            }

			Transition transition = GetModalTransition();
			transition.AddListener(new OloTransitionListener
			{
				TransitionEnd = OnModalExitAnimationEnd
			});

			TransitionManager.BeginDelayedTransition(_loadingRoot, transition);

			_loadingContainer.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
			_loadingContainer.Visibility = ViewStates.Gone;
			_loadingScrim.ImportantForAccessibility = ImportantForAccessibility.NoHideDescendants;
			_loadingScrim.Visibility = ViewStates.Gone;
			Messenger.Publish(new ModalViewChangedMessage(this, true, false));
		}

		Transition GetModalTransition()
		{
			Transition transition = TransitionInflater.From(OloApp.AppContext).InflateTransition(Resource.Transition.Fade);
			transition.AddTarget(Resource.Id.LoadingScrim);
			transition.AddTarget(Resource.Id.LoadingContainer);

			return transition;
		}
		
		void OnModalExitAnimationEnd()
		{
			LoadingDismissed?.Invoke(this, null);
		}

		/// <summary>
		/// Returns false when no top activity is registered or it is not an MvxAppCompatActivity.
		/// In the second case the stored activity becomes null.
		/// </summary>
		bool ResolveViewDependencies()
		{
			if (!Mvx.CanResolve<IMvxAndroidCurrentTopActivity>())
			{
				return false;
			}

			_activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity as MvxAppCompatActivity;
			if (_activity == null)
			{
				return false;
			}
			
			_loadingScrim = _activity.FindViewById<ViewGroup>(Resource.Id.LoadingScrim);
			_loadingContainer = _activity.FindViewById<ViewGroup>(Resource.Id.LoadingContainer);

			// Set the root view as the loading root for all transitions.
			_loadingRoot = _loadingContainer;
			return true;
		}

		LoadingIndicatorFragment GetDialog()
        {
			if (_activity == null)
            {
				return null;
            }

			// Returns null when no activity is known or no fragment carries the tag.
			return _activity.SupportFragmentManager.FindFragmentByTag(LoadingIndicatorDialogTag) as LoadingIndicatorFragment;
        }

		void CreateDialog()
		{
			if (_activity == null)
            {
				return;
            }

			LoadingIndicatorFragment dialog;
			dialog = _activity.SupportFragmentManager.FindFragmentByTag(LoadingIndicatorDialogTag) as LoadingIndicatorFragment;
			if (dialog == null)
			{
				dialog = new LoadingIndicatorFragment();
				var transaction = _activity.SupportFragmentManager.BeginTransaction();
				transaction.Add(Resource.Id.LoadingContainer, dialog, LoadingIndicatorDialogTag);
				transaction.Commit();
				// Runs the commit immediately so GetDialog can find the fragment by its tag
				// straight after CreateDialog returns.
				_activity.SupportFragmentManager.ExecutePendingTransactions();
			}
		}
	}
}
