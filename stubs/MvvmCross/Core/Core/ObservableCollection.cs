// Stand-in for MvvmCross 5's MvxObservableCollection<T> (MvvmCross.Core.ViewModels): an observable collection with range operations raising one Reset.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MvvmCross.Core.ViewModels
{
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        private bool _suppress;

        public MvxObservableCollection()
        {
        }

        /// <summary>
        /// ReplaceWith is the only range method here. MvvmCross's collection also has AddRange,
        /// RemoveRange and similar batch operations, and none of them exist in this stub.
        /// </summary>
        public void ReplaceWith(IEnumerable<T> items) => Batch(items.ToList(), true);

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suppress)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_suppress)
            {
                base.OnPropertyChanged(e);
            }
        }

        private void Batch(List<T> items, bool clear)
        {
            _suppress = true;
            if (clear)
            {
                Clear();
            }

            items.ForEach(Add);
            _suppress = false;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
