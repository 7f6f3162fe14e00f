// Stand-in for MvvmCross 5's MvvmCross.Platform.Mvx (MvvmCross.Platform): static access to the IoC container and trace.
using System;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;

namespace MvvmCross
{
    /// <summary>
    /// Holds the version of MvvmCross this replacement follows; the namespace MvvmCross must exist for the app's imports.
    /// </summary>
    public static class MvxVersionInfo
    {
        public const string Version = "5.1.1";
    }
}

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        private static IMvxIoCProvider Provider => MvxSimpleIoCContainer.Instance ?? MvxSimpleIoCContainer.Initialize();

        public static bool CanResolve<TService>() where TService : class => Provider.CanResolve<TService>();

        public static bool CanResolve(Type serviceType) => Provider.CanResolve(serviceType);

        public static TService Resolve<TService>() where TService : class => Provider.Resolve<TService>();

        public static object Resolve(Type serviceType) => Provider.Resolve(serviceType);

        public static bool TryResolve<TService>(out TService service) where TService : class => Provider.TryResolve(out service);

        public static bool TryResolve(Type serviceType, out object service) => Provider.TryResolve(serviceType, out service);

        public static TService Create<TService>() where TService : class => Provider.Create<TService>();

        public static TService GetSingleton<TService>() where TService : class => Provider.GetSingleton<TService>();

        public static void RegisterSingleton<TInterface>(TInterface service) where TInterface : class => Provider.RegisterSingleton(service);

        public static void RegisterSingleton<TInterface>(Func<TInterface> serviceConstructor) where TInterface : class => Provider.RegisterSingleton(serviceConstructor);

        public static void RegisterSingleton(Type serviceType, object service) => Provider.RegisterSingleton(serviceType, service);

        public static void RegisterSingleton(Type serviceType, Func<object> serviceConstructor) => Provider.RegisterSingleton(serviceType, serviceConstructor);

        public static void ConstructAndRegisterSingleton<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            var instance = (TInterface)Provider.IoCConstruct(typeof(TType));
            Provider.RegisterSingleton(instance);
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            Provider.RegisterSingleton<TInterface>(() => (TInterface)Provider.IoCConstruct(typeof(TType)));
        }

        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Provider.RegisterSingleton(constructor);

        public static void LazyConstructAndRegisterSingleton(Type interfaceType, Type implementationType)
            => Provider.RegisterSingleton(interfaceType, () => Provider.IoCConstruct(implementationType));

        public static void ConstructAndRegisterSingleton(Type interfaceType, Type implementationType)
            => Provider.RegisterSingleton(interfaceType, Provider.IoCConstruct(implementationType));

        public static void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom
            => Provider.RegisterType<TFrom, TTo>();

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class => Provider.RegisterType(constructor);

        public static void RegisterType(Type interfaceType, Type implementationType) => Provider.RegisterType(interfaceType, implementationType);

        public static void RegisterType(Type interfaceType, Func<object> constructor) => Provider.RegisterType(interfaceType, constructor);

        public static T IocConstruct<T>() where T : class => (T)Provider.IoCConstruct(typeof(T));

        public static object IocConstruct(Type type) => Provider.IoCConstruct(type);

        public static void CallbackWhenRegistered<T>(Action<T> action) where T : class => Provider.CallbackWhenRegistered(action);

        public static void CallbackWhenRegistered<T>(Action action) where T : class => Provider.CallbackWhenRegistered<T>(_ => action());

        public static void Trace(string message, params object[] args) => MvxTrace.Trace(MvxTraceLevel.Diagnostic, null, message, args);

        public static void Trace(MvxTraceLevel level, string message, params object[] args) => MvxTrace.Trace(level, null, message, args);

        public static void Warning(string message, params object[] args) => MvxTrace.Trace(MvxTraceLevel.Warning, null, message, args);

        public static void Error(string message, params object[] args) => MvxTrace.Trace(MvxTraceLevel.Error, null, message, args);

        public static void TaggedTrace(string tag, string message, params object[] args) => MvxTrace.Trace(MvxTraceLevel.Diagnostic, tag, message, args);

        public static void TaggedWarning(string tag, string message, params object[] args) => MvxTrace.Trace(MvxTraceLevel.Warning, tag, message, args);

        public static void TaggedError(string tag, string message, params object[] args) => MvxTrace.Trace(MvxTraceLevel.Error, tag, message, args);
    }
}
