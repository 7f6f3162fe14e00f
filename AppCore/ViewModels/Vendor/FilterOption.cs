using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// A restaurant attribute (e.g. "Wi-Fi") the location results can be narrowed to.
    /// </summary>
    public class FilterOption : MvxNotifyPropertyChanged
    {
        private bool _isSelected;

        public FilterOption(string name) => Name = name;

        public string Name { get; }
        public string Label => Name;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        public override string ToString() => Name;
    }
}
