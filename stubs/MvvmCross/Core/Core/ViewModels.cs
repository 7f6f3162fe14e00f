// Stand-in for MvvmCross 5's view models (MvvmCross.Core.ViewModels): IMvxViewModel, MvxViewModel with Init by reflection, navigation from view models, requests and bundles.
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
        void ViewCreated();

        void ViewAppearing();

        void ViewAppeared();

        void ViewDisappearing();

        void ViewDisappeared();

        void ViewDestroy();

        void Init(IMvxBundle parameters);

        void ReloadState(IMvxBundle state);

        void Start();

        void SaveState(IMvxBundle state);

        void Prepare();

        Task Initialize();

        MvxRequestedBy RequestedBy { get; set; }
    }

    public enum MvxRequestedByType
    {
        Unknown,
        Bookmark,
        UserAction,
        Other,
        AutomatedService
    }

    public class MvxRequestedBy
    {
        public static readonly MvxRequestedBy Unknown = new MvxRequestedBy(MvxRequestedByType.Unknown);
        public static readonly MvxRequestedBy Bookmark = new MvxRequestedBy(MvxRequestedByType.Bookmark);
        public static readonly MvxRequestedBy UserAction = new MvxRequestedBy(MvxRequestedByType.UserAction);
        public static readonly MvxRequestedBy AutomatedService = new MvxRequestedBy(MvxRequestedByType.AutomatedService);

        public MvxRequestedBy()
            : this(MvxRequestedByType.Unknown)
        {
        }

        public MvxRequestedBy(MvxRequestedByType requestedByType, string additionalInfo = null)
        {
            Type = requestedByType;
            AdditionalInfo = additionalInfo;
        }

        public MvxRequestedByType Type { get; set; }

        public string AdditionalInfo { get; set; }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }

        void Write(object toStore);

        T Read<T>() where T : new();

        object Read(Type type);

        IEnumerable<object> CreateArgumentList(IEnumerable<ParameterInfo> requiredParameters, string debugText);
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle()
            : this(new Dictionary<string, string>())
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }

        public void Write(object toStore)
        {
            foreach (var pair in toStore.ToSimplePropertyDictionary())
            {
                Data[pair.Key] = pair.Value;
            }
        }

        public T Read<T>() where T : new() => (T)Read(typeof(T));

        public object Read(Type type) => Data.Read(type);

        public IEnumerable<object> CreateArgumentList(IEnumerable<ParameterInfo> requiredParameters, string debugText)
            => requiredParameters.Select(p => Data.ReadParameter(p)).ToList();
    }

    /// <summary>
    /// Reflection helpers: objects to string dictionaries, strings back to typed values, and calling a view model's
    /// Init/ReloadState methods with a bundle's values matched by parameter name (or a parameter object's properties).
    /// </summary>
    public static class MvxBundleExtensions
    {
        public static IDictionary<string, string> ToSimplePropertyDictionary(this object input)
        {
            if (input == null)
            {
                return new Dictionary<string, string>();
            }

            if (input is IDictionary<string, string> dictionary)
            {
                return new Dictionary<string, string>(dictionary);
            }

            if (input is IMvxBundle bundle)
            {
                return new Dictionary<string, string>(bundle.Data);
            }

            var result = new Dictionary<string, string>();
            foreach (var property in input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                result[property.Name] = ToInvariantString(property.GetValue(input));
            }

            return result;
        }

        public static string ToInvariantString(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case DateTime dateTime:
                    return dateTime.ToString("o", CultureInfo.InvariantCulture);
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        public static bool IsSimpleType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan);
        }

        public static object ParseString(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }

                type = underlying;
            }

            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }

            if (text == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            try
            {
                if (type.IsEnum)
                {
                    return Enum.Parse(type, text, true);
                }

                if (type == typeof(bool))
                {
                    return text == "1" || bool.Parse(text);
                }

                if (type == typeof(Guid))
                {
                    return Guid.Parse(text);
                }

                if (type == typeof(DateTime))
                {
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }

                if (type == typeof(DateTimeOffset))
                {
                    return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
                }

                if (type == typeof(TimeSpan))
                {
                    return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }

                if (type.IsPrimitive || type == typeof(decimal))
                {
                    return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                Mvx.Warning("Could not parse '{0}' as {1}", text, type.Name);
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        public static object Read(this IDictionary<string, string> data, Type type)
        {
            var result = Activator.CreateInstance(type);
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanWrite || property.GetIndexParameters().Length > 0 || !IsSimpleType(property.PropertyType))
                {
                    continue;
                }

                if (TryGetValue(data, property.Name, out var text))
                {
                    property.SetValue(result, ParseString(text, property.PropertyType));
                }
            }

            return result;
        }

        public static object ReadParameter(this IDictionary<string, string> data, ParameterInfo parameter)
        {
            if (TryGetValue(data, parameter.Name, out var text))
            {
                return ParseString(text, parameter.ParameterType);
            }

            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }

            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }

        /// <summary>
        /// Calls every public method of the given name declared below MvxViewModel, filling its parameters from the
        /// bundle. A single non-simple parameter is filled as an object from the bundle's values (or gets the bundle).
        /// </summary>
        public static void CallBundleMethods(this object target, string methodName, IMvxBundle bundle)
        {
            bundle ??= new MvxBundle();
            var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == methodName && !m.IsAbstract && !m.IsGenericMethodDefinition)
                .Where(m => m.DeclaringType != typeof(MvxViewModel) && m.DeclaringType != typeof(object))
                .ToList();
            foreach (var method in methods)
            {
                var parameters = method.GetParameters();
                object[] arguments;
                if (parameters.Length == 1 && typeof(IMvxBundle).IsAssignableFrom(parameters[0].ParameterType))
                {
                    arguments = new object[] { bundle };
                }
                else if (parameters.Length == 1 && !IsSimpleType(parameters[0].ParameterType))
                {
                    var type = parameters[0].ParameterType;
                    if (type.IsAbstract || type.IsInterface || type.GetConstructor(Type.EmptyTypes) == null)
                    {
                        continue;
                    }

                    arguments = new[] { bundle.Data.Read(type) };
                }
                else
                {
                    arguments = parameters.Select(p => bundle.Data.ReadParameter(p)).ToArray();
                }

                object result;
                try
                {
                    result = method.Invoke(target, arguments);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }

                if (result is Task task)
                {
                    task.ContinueWith(t => Mvx.Error("{0}.{1} failed: {2}", target.GetType().Name, methodName, t.Exception),
                        TaskContinuationOptions.OnlyOnFaulted);
                }
            }
        }

        private static bool TryGetValue(IDictionary<string, string> data, string key, out string value)
        {
            if (data.TryGetValue(key, out value))
            {
                return true;
            }

            foreach (var pair in data)
            {
                if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    value = pair.Value;
                    return true;
                }
            }

            value = null;
            return false;
        }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data ?? new Dictionary<string, string>();
            PresentationValues = presentationBundle?.Data;
            RequestedBy = requestedBy ?? MvxRequestedBy.UserAction;
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; } = new Dictionary<string, string>();

        public IDictionary<string, string> PresentationValues { get; set; }

        public MvxRequestedBy RequestedBy { get; set; } = MvxRequestedBy.Unknown;

        public static MvxViewModelRequest GetDefaultRequest(Type viewModelType)
            => new MvxViewModelRequest(viewModelType, null, null, MvxRequestedBy.Unknown);
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest
        where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            : base(typeof(TViewModel), parameterBundle, presentationBundle, requestedBy)
        {
        }

        public static MvxViewModelRequest GetDefaultRequest() => GetDefaultRequest(typeof(TViewModel));
    }

    /// <summary>
    /// A request for an existing view model instance; the loader hands the instance back as it is.
    /// </summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint()
            : this(new MvxBundle())
        {
        }

        protected MvxPresentationHint(IMvxBundle body)
        {
            Body = body;
        }

        public IMvxBundle Body { get; }
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }

    /// <summary>
    /// Navigation from view models and app starts: requests go to the registered IMvxViewDispatcher.
    /// </summary>
    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected IMvxViewDispatcher ViewDispatcher => Mvx.TryResolve<IMvxViewDispatcher>(out var dispatcher) ? dispatcher : null;

        protected bool ChangePresentation(MvxPresentationHint hint)
        {
            var dispatcher = ViewDispatcher;
            if (dispatcher == null)
            {
                Mvx.Warning("No view dispatcher for presentation hint {0}", hint.GetType().Name);
                return false;
            }

            return dispatcher.ChangePresentation(hint);
        }

        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
            => ShowViewModel(typeof(TViewModel), parameterValuesObject, presentationBundle, requestedBy);

        protected bool ShowViewModel<TViewModel>(IDictionary<string, string> parameterValues, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
            => ShowViewModel(typeof(TViewModel), parameterValues, presentationBundle, requestedBy);

        protected bool ShowViewModel<TViewModel>(IMvxBundle parameterBundle, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
            => ShowViewModel(typeof(TViewModel), parameterBundle, presentationBundle, requestedBy);

        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
        {
            var request = new MvxViewModelRequest(viewModelType, new MvxBundle(parameterValuesObject.ToSimplePropertyDictionary()),
                presentationBundle, requestedBy ?? MvxRequestedBy.UserAction);
            return ShowViewModel(request);
        }

        protected bool ShowViewModel(MvxViewModelRequest request)
        {
            var dispatcher = ViewDispatcher;
            if (dispatcher == null)
            {
                Mvx.Warning("No view dispatcher to show {0}", request.ViewModelType?.Name);
                return false;
            }

            return dispatcher.ShowViewModel(request);
        }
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

        void IMvxViewModel.Init(IMvxBundle parameters)
        {
            InitFromBundle(parameters);
            this.CallBundleMethods("Init", parameters);
        }

        void IMvxViewModel.ReloadState(IMvxBundle state)
        {
            ReloadFromBundle(state);
            this.CallBundleMethods("ReloadState", state);
        }

        void IMvxViewModel.SaveState(IMvxBundle state)
        {
            SaveStateToBundle(state);
        }

        public virtual void Start()
        {
        }

        public virtual void Prepare()
        {
        }

        public virtual Task Initialize() => Task.CompletedTask;

        protected virtual void InitFromBundle(IMvxBundle parameters)
        {
        }

        protected virtual void ReloadFromBundle(IMvxBundle state)
        {
        }

        protected virtual void SaveStateToBundle(IMvxBundle bundle)
        {
        }

        protected bool Close(IMvxViewModel viewModel) => ChangePresentation(new MvxClosePresentationHint(viewModel));
    }
}
