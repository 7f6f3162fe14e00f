using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Adapters
{
    /// <summary>
    /// A text field to fill in: an option's (e.g. a name to print), the basket's or a check-in's custom field.
    /// </summary>
    public class BindableOptionCustomField : MvxNotifyPropertyChanged
    {
        private string _value;
        public long Id { get; set; }
        public string Label { get; set; }
        public int? MaxLength { get; set; }
        public bool Required { get; set; }
        public string Hint => Required ? Label + " *" : Label;
        public string Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }
    }
}
