// Stand-in for MvvmCross 5's MvvmCross.Platform.Mvx (MvvmCross.Platform): static access to the IoC container and trace.
using System;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        private static MvxSimpleIoCContainer Ioc => MvxSimpleIoCContainer.Initialize();

        public static bool CanResolve<T>() where T : class => Ioc.CanResolve(typeof(T));

        public static T Resolve<T>() where T : class => (T)Ioc.Resolve(typeof(T));

        public static bool TryResolve<T>(out T service) where T : class
        {
            var ok = Ioc.TryResolve(typeof(T), out var value);
            service = value as T;
            return ok;
        }

        public static void RegisterSingleton<T>(T service) where T : class => Ioc.Register(typeof(T), () => service);

        public static void RegisterSingleton<T>(Func<T> constructor) where T : class => Ioc.RegisterLazy(typeof(T), constructor);

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton<TInterface>(() => IocConstruct<TType>());

        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class => RegisterSingleton(constructor);

        public static T IocConstruct<T>() where T : class => (T)Ioc.IoCConstruct(typeof(T));

        public static object IocConstruct(Type type) => Ioc.IoCConstruct(type);

        public static void CallbackWhenRegistered<T>(Action<T> action) where T : class => Ioc.CallbackWhenRegistered(typeof(T), () => action(Resolve<T>()));

        public static void Warning(string message, params object[] args) => MvxTrace.Trace(MvxTraceLevel.Warning, null, message, args);

        public static void Error(string message, params object[] args) => MvxTrace.Trace(MvxTraceLevel.Error, null, message, args);
    }
}
