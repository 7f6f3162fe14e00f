// Stand-in for MvvmCross 5's MvvmCross.Droid.Views (MvvmCross.Droid): the Android view contracts, the view presenter and the view/view-model lookup.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidView : IMvxBindingContextOwner, IMvxLayoutInflaterHolder
    {
        IMvxViewModel ViewModel { get; set; }
    }

    public interface IMvxAndroidSplashScreenActivity
    {
    }

    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    // Shows a view model by starting its activity from the top activity; Close finishes the top activity if it shows it.
    public class MvxAndroidViewPresenter : MvxViewPresenter, IMvxAndroidViewPresenter
    {
        protected Activity Activity => Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public override void Show(MvxViewModelRequest request)
        {
            var intent = Mvx.Resolve<MvxAndroidViewsContainer>().GetIntentFor(request);
            if (intent == null)
            {
                MvxTrace.Trace(MvxTraceLevel.Warning, "MvxAndroidViewPresenter", "No view found for {0}", request.ViewModelType);
                return;
            }

            Show(intent);
        }

        protected virtual void Show(Intent intent)
        {
            var activity = Activity;
            if (activity == null)
            {
                MvxTrace.Trace(MvxTraceLevel.Warning, "MvxAndroidViewPresenter", "No top activity to start {0} from", intent.Component?.ClassName);
                return;
            }

            activity.StartActivity(intent);
        }

        public override void Close(IMvxViewModel viewModel)
        {
            var activity = Activity;
            if (activity is IMvxAndroidView view && ReferenceEquals(view.ViewModel, viewModel))
            {
                activity.Finish();
                return;
            }

            MvxTrace.Trace(MvxTraceLevel.Warning, "MvxAndroidViewPresenter", "Close ignored: {0} is not the top activity's view model", viewModel?.GetType().Name);
        }
    }

    // Pairs activities with view models by name (FooView <-> FooViewModel) and carries requests through intents.
    public class MvxAndroidViewsContainer
    {
        public const string ExtrasKey = "MvxLaunchData";

        private static int _nextRequestId;
        private readonly ConcurrentDictionary<string, MvxViewModelRequest> _pendingRequests = new ConcurrentDictionary<string, MvxViewModelRequest>();
        private readonly Dictionary<Type, Type> _viewByViewModel = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, Type> _viewModelByView = new Dictionary<Type, Type>();

        public MvxAndroidViewsContainer(IEnumerable<Assembly> viewAssemblies, IEnumerable<Assembly> viewModelAssemblies)
        {
            var viewModels = viewModelAssemblies.Distinct()
                .SelectMany(a => a.ExceptionSafeGetTypes())
                .Where(t => !t.IsAbstract && typeof(IMvxViewModel).IsAssignableFrom(t))
                .GroupBy(t => t.Name)
                .ToDictionary(g => g.Key, g => g.First());
            var views = viewAssemblies.Distinct()
                .SelectMany(a => a.ExceptionSafeGetTypes())
                .Where(t => !t.IsAbstract && typeof(Activity).IsAssignableFrom(t) && typeof(IMvxAndroidView).IsAssignableFrom(t));
            foreach (var view in views)
            {
                if (viewModels.TryGetValue(view.Name + "Model", out var viewModel))
                {
                    _viewModelByView[view] = viewModel;
                    _viewByViewModel[viewModel] = view;
                }
            }
        }

        public Type GetViewType(Type viewModelType) => viewModelType != null && _viewByViewModel.TryGetValue(viewModelType, out var viewType) ? viewType : null;

        public Type GetViewModelType(Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
            {
                if (_viewModelByView.TryGetValue(type, out var viewModelType))
                {
                    return viewModelType;
                }
            }

            return null;
        }

        public Intent GetIntentFor(MvxViewModelRequest request)
        {
            var viewType = GetViewType(request.ViewModelType);
            if (viewType == null)
            {
                return null;
            }

            var context = (Context)Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity ?? Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
            var intent = new Intent(context, viewType);
            var key = System.Threading.Interlocked.Increment(ref _nextRequestId).ToString();
            // Only a counter key goes into the extra, and the request itself stays in this
            // in-memory dictionary. LoadViewModel removes the key the first time it reads it, so a
            // second load from the same intent, or a load after the process restarts, falls back
            // to a default request. MvvmCross instead puts the whole request, serialized, in this
            // extra.
            _pendingRequests[key] = request;
            intent.PutExtra(ExtrasKey, key);
            if (!(context is Activity))
            {
                intent.AddFlags(ActivityFlags.NewTask);
            }

            return intent;
        }

        public IMvxViewModel LoadViewModel(Intent intent, Type viewType)
        {
            MvxViewModelRequest request = null;
            var key = intent?.GetStringExtra(ExtrasKey);
            if (key != null)
            {
                _pendingRequests.TryRemove(key, out request);
            }

            if (request == null)
            {
                var viewModelType = GetViewModelType(viewType) ?? AppStartViewModelType();
                if (viewModelType == null)
                {
                    return null;
                }

                request = MvxViewModelRequest.GetDefaultRequest(viewModelType);
            }

            return Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
        }

        private static Type AppStartViewModelType()
        {
            if (!Mvx.TryResolve<IMvxAppStart>(out var appStart) || appStart == null)
            {
                return null;
            }

            for (var type = appStart.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType)
                {
                    var argument = type.GetGenericArguments().FirstOrDefault(a => typeof(IMvxViewModel).IsAssignableFrom(a));
                    if (argument != null)
                    {
                        return argument;
                    }
                }
            }

            return null;
        }
    }

    // On create: setup, top activity, then the view model of the intent's request (or named after the activity, or the app start's).
    public static class MvxActivityViewExtensions
    {
        public static void OnViewCreate(this IMvxAndroidView view, Activity activity)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(activity.ApplicationContext).EnsureInitialized();
            TopActivity()?.OnCreate(activity);
            if (view.ViewModel != null)
            {
                return;
            }

            var viewModel = Mvx.Resolve<MvxAndroidViewsContainer>().LoadViewModel(activity.Intent, activity.GetType());
            if (viewModel == null)
            {
                MvxTrace.Trace(MvxTraceLevel.Warning, "MvxActivity", "No view model for {0}", activity.GetType().Name);
                return;
            }

            view.ViewModel = viewModel;
            viewModel.ViewCreated();
        }

        public static void OnViewResume(this IMvxAndroidView view, Activity activity) => TopActivity()?.OnResume(activity);

        public static void OnViewDestroy(this IMvxAndroidView view, Activity activity) => TopActivity()?.OnDestroy(activity);

        private static MvxAndroidCurrentTopActivity TopActivity() => Mvx.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) ? top as MvxAndroidCurrentTopActivity : null;
    }
}
