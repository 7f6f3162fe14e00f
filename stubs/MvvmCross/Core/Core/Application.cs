// Stand-in for MvvmCross 5's view-model loading and application classes (MvvmCross.Core.ViewModels): MvxViewModelLoader, MvxApplication, MvxAppStart.
using System;
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    /// <summary>
    /// Builds a view model through the IoC container, then runs its lifecycle: Init (with the request's parameters),
    /// ReloadState (when a saved state is given), Start, Prepare, and Initialize (not awaited).
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public virtual IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
            {
                return instanceRequest.ViewModelInstance;
            }

            if (request?.ViewModelType == null)
            {
                throw new ArgumentException("The request names no view model type", nameof(request));
            }

            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            RunViewModelLifecycle(viewModel, request, savedState);
            return viewModel;
        }

        protected virtual void RunViewModelLifecycle(IMvxViewModel viewModel, MvxViewModelRequest request, IMvxBundle savedState)
        {
            viewModel.RequestedBy = request.RequestedBy ?? MvxRequestedBy.Unknown;
            viewModel.Init(new MvxBundle(request.ParameterValues ?? new Dictionary<string, string>()));
            if (savedState != null)
            {
                viewModel.ReloadState(savedState);
            }

            viewModel.Start();
            viewModel.Prepare();
            var initialize = viewModel.Initialize();
            initialize?.ContinueWith(t => Mvx.Error("{0}.Initialize failed: {1}", viewModel.GetType().Name, t.Exception),
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxAppStart<TViewModel> : MvxNavigatingObject, IMvxAppStart
        where TViewModel : IMvxViewModel
    {
        public virtual void Start(object hint = null)
        {
            if (hint != null)
            {
                ShowViewModel<TViewModel>(hint);
            }
            else
            {
                ShowViewModel<TViewModel>();
            }
        }
    }

    public interface IMvxApplication
    {
        void LoadPlugins(IMvxPluginManager pluginManager);

        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
        }

        public virtual void Initialize()
        {
        }

        protected void RegisterAppStart<TViewModel>()
            where TViewModel : IMvxViewModel
        {
            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }

        protected void RegisterNavigationServiceAppStart<TViewModel>()
            where TViewModel : IMvxViewModel
        {
            RegisterAppStart<TViewModel>();
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton(appStart);
        }

        protected IEnumerable<Type> CreatableTypes() => CreatableTypes(GetType().GetTypeInfo().Assembly);

        protected IEnumerable<Type> CreatableTypes(Assembly assembly) => assembly.CreatableTypes();
    }
}
