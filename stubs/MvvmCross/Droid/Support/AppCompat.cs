// Stand-in for MvvmCross 5's MvvmCross.Droid.Support.V7.AppCompat.MvxAppCompatActivity: an AppCompat activity with a view model and binding-inflated content.
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    /// <summary>
    /// AppCompat activity that owns an Android binding context, inflates its content through
    /// binding and relays lifecycle events to its view model.
    /// </summary>
    public class MvxAppCompatActivity : AppCompatActivity, IMvxAndroidView
    {
        protected MvxAppCompatActivity() => BindingContext = new MvxAndroidBindingContext(this, this);

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }

        public IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet() { }

        protected override void AttachBaseContext(Context @base) => base.AttachBaseContext(this is IMvxAndroidSplashScreenActivity ? @base : MvxContextWrapper.Wrap(@base, this));

        /// <summary>
        /// These lifecycle overrides call the view model and the view extensions directly. The
        /// library routes them through an event-source base activity and its adapter.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.OnViewCreate(this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.OnViewResume(this);
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            ViewModel?.ViewDestroy();
            base.OnDestroy();
            this.OnViewDestroy(this);
            BindingContext.ClearAllBindings();
        }

        public override void SetContentView(int layoutResId) => SetContentView(((IMvxAndroidBindingContext)BindingContext).BindingInflate(layoutResId, null));
    }
}
