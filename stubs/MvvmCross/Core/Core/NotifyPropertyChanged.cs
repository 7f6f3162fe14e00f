// Stand-in for MvvmCross 5's MvxNotifyPropertyChanged (MvvmCross.Core.ViewModels): property-change notification raised on the main thread.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged
    {
    }

    public abstract class MvxNotifyPropertyChanged : IMvxNotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual Task RaisePropertyChanged([CallerMemberName] string whichProperty = "") => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        public virtual Task RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            // This stub always goes through the main-thread dispatcher, whereas MvvmCross 5 raises
            // the event inline when ShouldAlwaysRaiseInpcOnUserInterfaceThread returns false, a
            // switch this stub lacks.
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
}
