// Stand-in for MvvmCross 5's MvxNotifyPropertyChanged family (MvvmCross.Core.ViewModels): property-change notification marshalled to the main thread.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value);

        Task RaisePropertyChanged<T>(Expression<Func<T>> property);

        Task RaisePropertyChanged(string whichProperty);

        Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs);

        Task RaiseAllPropertiesChanged();
    }

    public abstract class MvxMainThreadDispatchingObject
    {
        protected IMvxMainThreadDispatcher Dispatcher => MvxMainThreadDispatcher.Current;

        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            Dispatcher.RequestMainThreadAction(action, maskExceptions);
        }
    }

    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, IMvxNotifyPropertyChanged
    {
        private bool _shouldAlwaysRaiseInpcOnUserInterfaceThread = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread() => _shouldAlwaysRaiseInpcOnUserInterfaceThread;

        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value)
        {
            _shouldAlwaysRaiseInpcOnUserInterfaceThread = value;
        }

        public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(MvxPropertyNameExtensions.GetPropertyNameFromExpression(property));

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public virtual Task RaiseAllPropertiesChanged() => RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));

        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            if (InterceptRaisePropertyChanged(changedArgs) == MvxInpcInterceptionResult.DoNotRaisePropertyChanged)
            {
                return Task.CompletedTask;
            }

            void Raise() => PropertyChanged?.Invoke(this, changedArgs);

            if (_shouldAlwaysRaiseInpcOnUserInterfaceThread)
            {
                InvokeOnMainThread(Raise);
            }
            else
            {
                Raise();
            }

            return Task.CompletedTask;
        }

        protected virtual MvxInpcInterceptionResult InterceptRaisePropertyChanged(PropertyChangedEventArgs changedArgs)
            => MvxInpcInterceptionResult.RaisePropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public enum MvxInpcInterceptionResult
    {
        NotIntercepted,
        RaisePropertyChanged,
        DoNotRaisePropertyChanged
    }

    public static class MvxPropertyNameExtensions
    {
        public static string GetPropertyNameFromExpression<T>(this Expression<Func<T>> expression)
            => GetMemberName(expression?.Body);

        public static string GetPropertyNameFromExpression<TTarget, T>(this Expression<Func<TTarget, T>> expression)
            => GetMemberName(expression?.Body);

        public static string GetPropertyNameFromExpression<T>(this object target, Expression<Func<T>> expression)
            => GetMemberName(expression?.Body);

        private static string GetMemberName(Expression body)
        {
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member && member.Member is PropertyInfo)
            {
                return member.Member.Name;
            }

            if (body is MemberExpression field)
            {
                return field.Member.Name;
            }

            throw new ArgumentException("Expression must be a property access", nameof(body));
        }
    }
}
