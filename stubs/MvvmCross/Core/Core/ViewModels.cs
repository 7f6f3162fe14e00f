// Stand-in for MvvmCross 5's view models (MvvmCross.Core.ViewModels): IMvxViewModel, MvxViewModel with Init by reflection, requests, bundles and presentation hints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        MvxRequestedBy RequestedBy { get; set; }

        void ViewCreated();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();

        void ViewDestroy();

        /// <summary>
        /// This interface has no SaveState or ReloadState, which MvvmCross 5's IMvxViewModel has,
        /// so view models cannot take part in state saving through it.
        /// </summary>
        void Init(IMvxBundle parameters);

        void Start();

        Task Initialize();
    }

    public enum MvxRequestedByType
    {
        Unknown,
        Bookmark,
        UserAction
    }

    public class MvxRequestedBy
    {
        public static readonly MvxRequestedBy Unknown = new MvxRequestedBy(MvxRequestedByType.Unknown);
        public static readonly MvxRequestedBy UserAction = new MvxRequestedBy(MvxRequestedByType.UserAction);

        public MvxRequestedBy(MvxRequestedByType type, string additionalInfo = null)
        {
            Type = type;
            AdditionalInfo = additionalInfo;
        }

        public MvxRequestedByType Type { get; set; }

        public string AdditionalInfo { get; set; }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null) => Data = data ?? new Dictionary<string, string>();

        public IDictionary<string, string> Data { get; }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data ?? ParameterValues;
            PresentationValues = presentationBundle?.Data;
            RequestedBy = requestedBy ?? MvxRequestedBy.UserAction;
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; } = new Dictionary<string, string>();

        public IDictionary<string, string> PresentationValues { get; set; }

        public MvxRequestedBy RequestedBy { get; set; } = MvxRequestedBy.Unknown;

        public static MvxViewModelRequest GetDefaultRequest(Type viewModelType) => new MvxViewModelRequest(viewModelType, null, null, MvxRequestedBy.Unknown);
    }

    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base(viewModelInstance.GetType()) => ViewModelInstance = viewModelInstance;

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public abstract class MvxPresentationHint
    {
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose) => ViewModelToClose = viewModelToClose;

        public IMvxViewModel ViewModelToClose { get; }
    }

    // Reflection helpers: an object's properties as strings, and calling public Init methods with bundle values matched by parameter name.
    public static class MvxBundleExtensions
    {
        public static IDictionary<string, string> ToSimplePropertyDictionary(this object input)
            => input as IDictionary<string, string> ?? input?.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(input) is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : p.GetValue(input)?.ToString())
                ?? new Dictionary<string, string>();

        public static object Parse(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                return text == null || type == typeof(string) || type == typeof(object) ? text
                    : type.IsEnum ? Enum.Parse(type, text, true)
                    : type == typeof(Guid) ? Guid.Parse(text)
                    : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
            {
                return null;
            }
        }

        public static void CallBundleMethods(this object target, string methodName, IMvxBundle bundle)
        {
            var data = new Dictionary<string, string>(bundle.Data, StringComparer.OrdinalIgnoreCase);
            object Value(string name, Type type, object fallback)
                => (data.TryGetValue(name, out var text) ? Parse(text, type) : null) ?? fallback ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            foreach (var method in target.GetType().GetMethods().Where(m => m.Name == methodName && !m.IsGenericMethodDefinition))
            {
                var parameters = method.GetParameters();
                var single = parameters.Length == 1 ? parameters[0].ParameterType : null;
                object[] arguments;
                if (single != null && (single.IsClass && single != typeof(string)) && single.GetConstructor(Type.EmptyTypes) != null)
                {
                    var argument = Activator.CreateInstance(single);
                    foreach (var property in single.GetProperties().Where(p => p.CanWrite && data.ContainsKey(p.Name)))
                    {
                        property.SetValue(argument, Value(property.Name, property.PropertyType, null));
                    }

                    arguments = new[] { argument };
                }
                else
                {
                    arguments = parameters.Select(p => Value(p.Name, p.ParameterType, p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
                }

                try
                {
                    (method.Invoke(target, arguments) as Task)?.ContinueWith(t => Mvx.Error("{0} failed: {1}", methodName, t.Exception), TaskContinuationOptions.OnlyOnFaulted);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        private static IMvxViewDispatcher Dispatcher => Mvx.TryResolve<IMvxViewDispatcher>(out var dispatcher) ? dispatcher : null;

        protected bool ChangePresentation(MvxPresentationHint hint) => Dispatcher?.ChangePresentation(hint) ?? false;

        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
            => ShowViewModel(typeof(TViewModel), parameterValuesObject, presentationBundle, requestedBy);

        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            => ShowViewModel(new MvxViewModelRequest(viewModelType, new MvxBundle(parameterValuesObject.ToSimplePropertyDictionary()), presentationBundle, requestedBy));

        protected bool ShowViewModel(MvxViewModelRequest request) => Dispatcher?.ShowViewModel(request) ?? false;
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public MvxRequestedBy RequestedBy { get; set; } = MvxRequestedBy.Unknown;

        public virtual void ViewCreated()
        {
        }

        public virtual void ViewAppearing()
        {
        }

        public virtual void ViewAppeared()
        {
        }

        public virtual void ViewDisappearing()
        {
        }

        public virtual void ViewDisappeared()
        {
        }

        public virtual void ViewDestroy()
        {
        }

        /// <summary>
        /// This stub calls the Init methods directly, whereas MvvmCross 5 goes through an
        /// overridable InitFromBundle, so a subclass here cannot take over how Init is dispatched.
        /// </summary>
        void IMvxViewModel.Init(IMvxBundle parameters) => this.CallBundleMethods("Init", parameters);

        public virtual void Start()
        {
        }

        public virtual Task Initialize() => Task.CompletedTask;

        protected bool Close(IMvxViewModel viewModel) => ChangePresentation(new MvxClosePresentationHint(viewModel));
    }
}
