using System.Windows.Input;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Adapters.Checkout
{
    /// <summary>
    /// An item of a list with its selected state (e.g. a saved delivery address).
    /// </summary>
    public class SelectableObject<T> : MvxNotifyPropertyChanged
    {
        private bool _isSelected;

        public SelectableObject(T item, bool isSelected = false)
        {
            Item = item;
            _isSelected = isSelected;
        }

        public T Item { get; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        public ICommand DeleteCommand { get; set; }
        public override string ToString() => Item?.ToString();
    }
}
