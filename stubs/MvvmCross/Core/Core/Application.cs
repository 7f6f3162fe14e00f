// Stand-in for MvvmCross 5's view-model loading and application classes (MvvmCross.Core.ViewModels): MvxViewModelLoader, MvxApplication, MvxAppStart.
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    // Builds the view model through IoC, then: Init (with the request's parameters), Start, Initialize (not awaited).
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        /// <summary>
        /// savedState is ignored here. MvvmCross also passes it to the view model's ReloadState
        /// before calling Start.
        /// </summary>
        public virtual IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest)
            {
                return instanceRequest.ViewModelInstance;
            }

            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType ?? throw new ArgumentException("No view model type", nameof(request)));
            viewModel.RequestedBy = request.RequestedBy ?? MvxRequestedBy.Unknown;
            viewModel.Init(new MvxBundle(request.ParameterValues));
            viewModel.Start();
            viewModel.Initialize()?.ContinueWith(t => Mvx.Error("Initialize failed: {0}", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            return viewModel;
        }
    }

    /// <summary>
    /// This interface has no Start method here, and MvxAppStart does nothing. In MvvmCross,
    /// Start(hint) navigates to TViewModel.
    /// </summary>
    public interface IMvxAppStart
    {
    }

    public class MvxAppStart<TViewModel> : MvxNavigatingObject, IMvxAppStart where TViewModel : IMvxViewModel
    {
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

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel => Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
    }
}
