// Stand-in for MvvmCross 5's support fragments (MvvmCross.Droid.Support.V4, MvvmCross.Droid.Shared): MvxFragment with its view model and binding context.
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Shared.Fragments;
using Fragment = Android.Support.V4.App.Fragment;

namespace MvvmCross.Droid.Shared.Fragments
{
    /// <summary>
    /// Support fragment with a data context, a view model and a lazily created Android binding
    /// context. The context is set from the inflater in OnCreateView, or from the activity's
    /// inflater when BindingInflate runs first. The binding context's bindings are cleared when the
    /// view is destroyed.
    /// </summary>
    public interface IMvxFragmentView : IMvxBindingContextOwner
    {
        object DataContext { get; set; }

        IMvxViewModel ViewModel { get; set; }
    }
}

namespace MvvmCross.Droid.Shared.Attributes
{
    /// <summary>
    /// Keeps the namespace, which the app imports, in existence; the app takes no type from it.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace MvvmCross.Droid.Support.V4
{
    public class MvxFragment : Fragment, IMvxFragmentView
    {
        private object _dataContext;

        public MvxFragment() { }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get { return BindingContext; }
            set { BindingContext = (IMvxAndroidBindingContext)value; }
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                if (BindingContext != null)
                {
                    BindingContext.DataContext = value;
                }
            }
        }

        public virtual IMvxViewModel ViewModel
        {
            get { return DataContext as IMvxViewModel; }
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet() { }

        /// <summary>
        /// These lifecycle overrides call the view model directly. The library's fragment attaches
        /// event listeners to an event-source base fragment instead.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ViewModel?.ViewCreated();
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        public override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        public override void OnDestroy()
        {
            ViewModel?.ViewDestroy();
            base.OnDestroy();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.EnsureBindingContextIsSet(inflater);
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            BindingContext?.ClearAllBindings();
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            if (BindingContext == null)
            {
                this.EnsureBindingContextIsSet((Bundle)null);
            }

            return BindingContext.BindingInflate(resourceId, viewGroup, attachToRoot);
        }
    }

    public static class MvxFragmentExtensions
    {
        public static void EnsureBindingContextIsSet(this IMvxFragmentView fragment, Bundle savedInstanceState)
        {
            var androidFragment = (Fragment)fragment;
            SetInflater(fragment, androidFragment.Activity.LayoutInflater);
        }

        public static void EnsureBindingContextIsSet(this IMvxFragmentView fragment, LayoutInflater inflater) => SetInflater(fragment, inflater);

        private static void SetInflater(IMvxFragmentView fragment, LayoutInflater inflater)
        {
            var holder = new MvxSimpleLayoutInflaterHolder(inflater);
            if (fragment.BindingContext is IMvxAndroidBindingContext androidContext)
            {
                androidContext.LayoutInflaterHolder = holder;
                return;
            }

            var androidFragment = (Fragment)fragment;
            fragment.BindingContext = new MvxAndroidBindingContext(androidFragment.Activity, holder, fragment.DataContext);
        }
    }
}
