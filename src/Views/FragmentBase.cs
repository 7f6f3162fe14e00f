namespace AppCoreUI.Droid.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Support.Constraint;
    using Android.Support.V4.App;
    using Android.Support.V7.Widget;
    using Android.Views;
    using AppCore.Logging;
    using AppCore.Messaging.Messages;
    using AppCore.ViewModels.Base;
    using AppCoreUI.Droid.Configuration;
    using AppCoreUI.Droid.Extensions;
    using AppCoreUI.Droid.Views.Toolbars;
    using MvvmCross.Binding.BindingContext;
    using MvvmCross.Platform;

    public abstract class FragmentBase : OloFragmentBase
    {
        public UpdateTitleDelegate UpdateTitleDelegate { get; set; }

        public SetAdaFocusOnTitleDelegate SetAdaFocusOnTitleDelegate { get; set; }

        /// <summary>
        /// The initial set accessibility focus delay.
        /// Override this is if you want a longer or shorter delay (especially for screens with longer update times).
        /// </summary>
        protected virtual int InitialAdaFocusDelay => 350;

        protected const int NativeAdaFocusDelayMilliseconds = 360;

        private MvvmCross.Plugins.Messenger.MvxSubscriptionToken _modalChangeToken;
        private int _modalViewCount;
        private bool _loaded;
        private bool _resumed;
        private string _title;
        private bool _viewShouldRegisterLoadingComplete;
        private bool _isVisible;

        // needed for when a fragment is added
        // to an activity after a LoadingComplete event has been fired
        protected AppCore.ILoadingIndicatorDisplay LoadingIndicator = Mvx.Resolve<AppCore.ILoadingIndicatorDisplay>();
        public FragmentBase()
        {
            _loaded = false;
            _resumed = false;
            OverrideInitialAdaFocus = false;
        }

        /// <summary>
        /// Gets a <see cref="ToolbarFragmentTag"/> used to identify the toolbar fragment.
        /// </summary>
        public virtual string ToolbarFragmentTag => "EmptyToolbarFragment";

        protected bool IsAdaEnabled => ((Android.Views.Accessibility.AccessibilityManager)this.Context.GetSystemService("accessibility")).IsEnabled;

        /// <summary>
        /// The title to display in the Action Bar for this fragment.
        /// Mark as "new" so we can call update title from the child class with the same name as the parent.
        /// </summary>
        public new string Title
        {
            get
            {
                return this._title;
            }

            set
            {
                this._title = value;

                // We can't call update title until we are added/visible because it might be a fragment.
                // and we might not be attached to an activity yet. This case should be handled when we
                // are added/started.
                if (!_isVisible)
                {
                    return;
                }

                if (this.UpdateTitleDelegate != null)
                {
                    this.UpdateTitleDelegate(this._title);
                    return;
                }

                this.Activity.UpdateTitleBar(this._title);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether we should use our default implementation for accessibility focus on page load.
        /// This defaults to false and we can just call <see cref="SetInitialAdaFocus"/> when we are ready.
        /// </summary>
        /// `<value><c>true</c> if we should prevent the automatic initial focus; otherwise, <c>false</c>.</value>
        public bool OverrideInitialAdaFocus { get; set; }

        /// <summary>
        /// Gets the resource id of an image drawn at the bottom of the view, or 0 for none.
        /// </summary>
        protected virtual int BottomImageResourceId => 0;

        /// <inheritdoc />
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _title = this.DefaultTitle;
        }

        /// <inheritdoc />
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // The whole root view is hidden while the view model reports IsLoading.
            this.CreateBindingSet<FragmentBase, ViewModelBase>()
                .Bind(view.RootView)
                .For(v => v.Visibility)
                .To(vm => vm.IsLoading)
                .WithConversion("InvertedVisibility", null)
                .Apply();
            if (view.Background == null)
            {
                Color backgroundColor = this.Activity.GetThemeColor(AppCoreUI.DroidResources.Resource.Attribute.olo_color_background);
                view.SetBackgroundColor(backgroundColor);
            }

            // A value of 0 means there is no image, and no layout listener is added.
            if (BottomImageResourceId > 0)
            {
                view.ViewTreeObserver.AddOnGlobalLayoutListener(new OnGlobalLayoutListener(this, view));
            }

            return view;
        }

        private BitmapDrawable _bottomBackgroundImage;
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // The bitmap is released along with the view, and clearing the field stops a later
            // call from disposing of it twice.
            if (_bottomBackgroundImage != null)
            {
                _bottomBackgroundImage.Bitmap.Dispose();
                _bottomBackgroundImage.Dispose();
                _bottomBackgroundImage = null;
            }
        }

        /// <inheritdoc />
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            _viewShouldRegisterLoadingComplete = true;
            _loaded = false;
        }

        /// <inheritdoc />
        public override void OnResume()
        {
            base.OnResume();
            this.ViewModel.OnResume();
            this._isVisible = true;

            // Update the title again because some view models are hard to set the title in OnLoadingComplete if they are also loading data
            if (!string.IsNullOrWhiteSpace(Title))
            {
                // This self-assignment reruns the setter now that _isVisible is true.
                Title = this.Title;
            }

            // We subscribe here because we aren't "ready" to receive messages
            // at this view until OnResume gets called
            this._modalChangeToken = this.ViewModel.Messenger.Subscribe<ModalViewChangedMessage>(this.OnModalViewChange);

            this.Activity?.RunOnUiThread(() =>
            {
                // the name of the method is a bit misleading, but it is just able to log if we leave an screen and come back to it.
                this.ViewModel.AnalyticsEngine.LogScreenHit(this.GetType().Name);
            });

            this._resumed = true;
            this.OnLoadedAndResumed();
        }

        private void OnLoadingComplete(object s, EventArgs e)
        {
            this.Activity?.RunOnUiThread(() =>
            {
                this.OnLoadingComplete();
                this._loaded = true;
                this.OnLoadedAndResumed();
            });

        }

        /// <summary>
        /// Calls SetInitialAdaFocus after the correct delay but only if loading is complete and the view is resumed.
        /// </summary>
        private void OnLoadedAndResumed()
        {
            // Focus is set only once loading has completed and the fragment has resumed. Whichever
            // of the two happens second triggers it, and OverrideInitialAdaFocus suppresses it
            // entirely.
            if (!_loaded || !_resumed || this.OverrideInitialAdaFocus)
            {
                return;
            }

            this.OverrideInitialAdaFocus = false; // reset our default so we can allow this to be called more than once.
            // This delay runs on a thread-pool thread, so SetInitialAdaFocus and its overrides are
            // not called on the UI thread.
            Task.Run(async () =>
            {
                await Task.Delay(this.InitialAdaFocusDelay);
                this.SetInitialAdaFocus();
            });
        }

        private void OnLoadingDismissed(object s, EventArgs eArgs)
        {
            this.Activity?.RunOnUiThread(() => OnLoadingDismissed());
        }

        /// <inheritdoc />
        public override void OnStart()
        {
            base.OnStart();

            // Delay because each time we sidebar backward it freezes. Currently believe this is caused by length of
            // validators applied to a particular set of view models. 
            Task.Delay(50).ContinueWith(_ =>
            {
                // If 'Start' gets called again there could be an occasional race condition where the activity is been set to null for some odd reason.
                if (this.IsAdded && this.Activity != null && !this.Activity.IsFinishing)
                // Activity may be null if added to a fragment that is then removed.
                {
                    this.Activity.RunOnUiThread(() =>
                    {
                        try
                        {
                            this.ViewModel.BindLoadingIndicator();
                        }
                        catch (Exception ex)
                        {
                            this.ViewModel?.Logger?.Error(ex);
                        }
                    });
                }
            });

            // Registration happens once per created view, and again after a stop that came before
            // loading finished. If loading has already finished, the completion path runs
            // immediately instead of waiting for an event that has already fired.
            if (this._viewShouldRegisterLoadingComplete)
            {
                if (!this.ViewModel.IsLoading)
                {
                    this.OnLoadingComplete(this, null);
                }
                else
                {
                    this.ViewModel.LoadingComplete += this.OnLoadingComplete;
                    this.LoadingIndicator.LoadingDismissed += this.OnLoadingDismissed;
                }

                this._viewShouldRegisterLoadingComplete = false;
            }

            // continue to allow custom inherited classes to do any additional work
        }

        /// <inheritdoc />
        public override void OnStop()
        {
            base.OnStop();
            // Removing the handlers here balances the += in OnStart, so a restarted fragment does
            // not receive duplicate callbacks.
            this.ViewModel.LoadingComplete -= this.OnLoadingComplete;
            this.LoadingIndicator.LoadingDismissed -= this.OnLoadingDismissed;
            this._isVisible = false;
            // A fragment stopped before its loading finished registers again at the next start; a
            // loaded one keeps _loaded, so the next resume sets initial focus again.
            _viewShouldRegisterLoadingComplete = !_loaded;
        }

        public void SetAdaFocusOnTitle()
        {
            // the reason for using the delegate vs. an absctract method is to avoid the subclasses from having to remember to implement the method
            if (this.SetAdaFocusOnTitleDelegate != null)
            {
                this.SetAdaFocusOnTitleDelegate();
                return;
            }

            this.Activity.SetAdaFocusOnTitle();
        }

        public virtual OloFragmentBase CreateToolbarFragment()
        {
            return new EmptyToolbarFragment();
        }

        /// <inheritdoc />
        public override void OnPause()
        {
            base.OnPause();
            this._resumed = false;

            if (this._modalChangeToken != null)
            {
                this.ViewModel.Messenger.Unsubscribe<ModalViewChangedMessage>(this._modalChangeToken);
                this._modalChangeToken = null;
            }

            // The keyboard can only be hidden through a window token belonging to a live view.
            if (this.View == null)
            {
                return;
            }

            // hide keyboard if its showing
            var imm = (Android.Views.InputMethods.InputMethodManager)this.View.Context.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(this.View.WindowToken, 0);
        }

        /// <inheritdoc />
        public override void OnDestroy()
        {
            base.OnDestroy();

            // The view model is disposed of and cleared here, so any access to it after OnDestroy
            // fails.
            this.ViewModel.Dispose();
            this.ViewModel = null;
        }

        /// <summary>
        /// Implement this to run any code that occurs after our LoadingComplete event has fired
        /// of the view model for this fragment. Typically we override this method to set the title
        /// of the page but only after the data has been loaded for this view model.
        /// </summary>
        protected virtual void OnLoadingComplete()
        {
        }

        private void OnModalViewChange(ModalViewChangedMessage message)
        {
            // Blocking modals leave the count unchanged. The count never drops below zero, so an
            // unmatched close message cannot skew later opens.
            if (message.IsBlocking)
            {
                return;
            }

            if (message.IsStarted)
            {
                this._modalViewCount++;
            }
            else
            {
                if (this._modalViewCount > 0)
                {
                    this._modalViewCount--;
                }
            }

            // Focus is restored only after every non-blocking modal has closed.
            if (this._modalViewCount == 0)
            {
                SetInitialAdaFocus();
            }
        }

        /// <summary>
        /// Implement this to run any code that occurs after our LoadingIndicator LoadingComplete event has fired
        /// We should not need this but it is here because we don't specify what can trigger a LoadingComplete indirectly.
        /// </summary>
        protected virtual void OnLoadingDismissed()
        {
        }

        public virtual void SetInitialAdaFocus()
        {
            SetAdaFocusOnTitle();
        }

        protected void AddFocusCommand(Action<int> focusAction, params ICommand[] commands)
        {
            ViewModel.AccessibilityManager.FocusSetter.AddFocusCommand(focusAction, commands);
        }

        protected void AddFocusCommand(View view, params ICommand[] commands)
        {
            // A null view captured here makes the focus action do nothing.
            AddFocusCommand(_ =>
            {
                if (view == null) return;
                view.SetAdaFocus();
            }, commands);
        }

        protected void AddFocusCommand(int viewId, params ICommand[] commands)
        {
            AddFocusCommand(_ =>
            {
                var targetView = View?.FindViewById(viewId);
                if (targetView == null) return;
                targetView.SetAdaFocus();
            }, commands);
        }
        protected void AddFocusCommand(IEnumerable<Tuple<int, int>> viewPairs, ICommand command)
        {
            AddFocusCommand(errorCode =>
            {
                // Every pair whose error code matches gets focus, so duplicate codes set focus
                // more than once.
                foreach (var errorAndFocusViewId in viewPairs)
                {
                    if (errorAndFocusViewId.Item1 == errorCode)
                    {
                        SetFocusOn(errorAndFocusViewId.Item2);
                    }
                }
            }, command);
        }

        protected void AddFocusCommand(View view, int focusDelay, params ICommand[] commands)
        {
            AddFocusCommand(_ =>
            {
                if (view == null) return;
                view.SetAdaFocus(focusDelay);
            }, commands);
        }

        protected void AddFocusCommand(int viewId, int focusDelay, params ICommand[] commands)
        {
            AddFocusCommand(_ =>
            {
                SetFocusOn(viewId, focusDelay);
            }, commands);
        }
        protected void SetFocusOn(int viewId, int focusDelay = 350)
        {
            var view = View;
            if (view == null) return;
            var targetView = view.FindViewById(viewId);
            if (targetView == null) return;
            targetView.SetAdaFocus(focusDelay);
        }


        private AppConfigBase Configuration => this.ViewModel.Configuration as AppConfigBase;

        private String DefaultTitle
        {
            get
            {
                //Get the title from the fragment class.
                return this.GetType()
                    .GetCustomAttributes(true) // does our fragment have a Title Attribute?
                    .OfType<TitleAttribute>()
                    .SingleOrDefault()
                    ?.Title ?? string.Empty;
            }
        }

        private static Bitmap resizeBitmap(Bitmap bitmap, int maxWidth, int maxHeight)
        {
            // The using block disposes of the source bitmap after CreateScaledBitmap has copied
            // it, so callers must not touch the bitmap they passed in.
            using (bitmap)
            {
                var ratio = (double)bitmap.Width / bitmap.Height;

                var width = maxWidth;
                var height = maxHeight;

                // When the image is at least as wide as the box, width is pinned to maxWidth and
                // height follows the ratio. Otherwise height is pinned and width follows it. For
                // example, 1000x800 into 600x900 gives a ratio of 1.25 against 0.67, so the result
                // is 600x480.
                if (ratio >= (double)maxWidth / maxHeight)
                {
                    height = (int)(width / ratio);
                }
                else
                {
                    width = (int)(height * ratio);
                }

                return Bitmap.CreateScaledBitmap(bitmap, width, height, true);
            }
        }

        private class OnGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            private readonly View _view;
            private readonly FragmentBase _fragment;

            public OnGlobalLayoutListener(FragmentBase fragment, View view)
            {
                _view = view;
                _fragment = fragment;
            }

            public void OnGlobalLayout()
            {
                // Layout can run before the view has a width. The listener removes itself only
                // once the width is positive, so the image is drawn a single time.
                if (_view != null && _view.Width > 0)
                {
                    _view.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
                    _fragment.ShowBottomImage();
                }
            }
        }

        protected void ShowBottomImage()
        {
            // A view that has not yet been laid out has no size to scale the image against.
            if (this.View == null || this.View.Width <= 0 || this.View.Height <= 0)
            {
                return;
            }

            // Here maxWidth is derived from the view width and maxHeight from its height, and they
            // are passed in that order to resizeBitmap.
            var maxWidth = this.View.Width - Activity.DpToPx(32f); // Add some padding for larger phones.
            var maxHeight = this.View.Height;

            var options = new BitmapFactory.Options();
            // Decoding with InJustDecodeBounds fills only OutWidth and OutHeight, so the full
            // bitmap is not allocated just to measure it.
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeResource(Resources, BottomImageResourceId, options);

            options.InSampleSize = 1;
            while (true)
            {
                var sampleSize = options.InSampleSize * 2;
                if (maxWidth >= options.OutWidth / sampleSize &&
                    maxHeight >= options.OutHeight / sampleSize)
                {
                    break;
                }

                options.InSampleSize *= 2;
            }

            options.InJustDecodeBounds = false;
            var bitmap = BitmapFactory.DecodeResource(Resources, BottomImageResourceId, options);

            bitmap = resizeBitmap(bitmap, maxWidth, maxHeight);

            _bottomBackgroundImage = new BitmapDrawable(Resources, bitmap);
            _bottomBackgroundImage.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;

            // This keeps the current background, such as the theme color set in OnCreateView,
            // underneath the image layer.
            var layerDrawable = new LayerDrawable(new[] { this.View.Background, _bottomBackgroundImage });
            this.View.SetBackgroundAndPreservePadding(layerDrawable);
        }

        protected void HideBottomImage()
        {
            if (this.View == null)
            {
                return;
            }
            Color backgroundColor = this.Activity.GetThemeColor(AppCoreUI.DroidResources.Resource.Attribute.olo_color_menu_background);
            this.View.SetBackgroundColor(backgroundColor);
        }
    }
}
