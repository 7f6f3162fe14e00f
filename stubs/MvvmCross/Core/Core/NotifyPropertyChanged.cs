// Stand-in for MvvmCross 5's MvxNotifyPropertyChanged (MvvmCross.Core.ViewModels): property-change notification raised on the main thread.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels;

public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged
{
    Task RaisePropertyChanged(string whichProperty);
}

public abstract class MvxNotifyPropertyChanged : IMvxNotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public Task RaisePropertyChanged<T>(Expression<Func<T>> property)
    {
        var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
        return RaisePropertyChanged(((MemberExpression)body).Member.Name);
    }

    public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "") => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

    public virtual Task RaiseAllPropertiesChanged() => RaisePropertyChanged(string.Empty);

    public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
    {
        MvxMainThreadDispatcher.Current.RequestMainThreadAction(() => PropertyChanged?.Invoke(this, changedArgs));
        return Task.CompletedTask;
    }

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
