// Stand-in for MvvmCross 5's MvxObservableCollection<T> (MvvmCross.Core.ViewModels): an observable collection with range operations.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// ObservableCollection with AddRange / RemoveRange / ReplaceWith, each raising one Reset notification.
    /// </summary>
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppressEvents;

        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            RunSuppressed(() =>
            {
                foreach (var item in items.ToList())
                {
                    Add(item);
                }
            });
        }

        public void RemoveItems(IEnumerable<T> items)
        {
            RunSuppressed(() =>
            {
                foreach (var item in items.ToList())
                {
                    Remove(item);
                }
            });
        }

        public void RemoveRange(int start, int count)
        {
            RunSuppressed(() =>
            {
                for (var i = 0; i < count && start < Count; i++)
                {
                    RemoveAt(start);
                }
            });
        }

        public void ReplaceWith(IEnumerable<T> items)
        {
            RunSuppressed(() =>
            {
                var list = items.ToList();
                Clear();
                foreach (var item in list)
                {
                    Add(item);
                }
            });
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressEvents)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_suppressEvents)
            {
                base.OnPropertyChanged(e);
            }
        }

        private void RunSuppressed(System.Action action)
        {
            _suppressEvents = true;
            try
            {
                action();
            }
            finally
            {
                _suppressEvents = false;
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
