using System.Collections.Generic;
using AppCore.Configuration;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Adapters
{
    /// <summary>
    /// A group of choices of a product or of an option, as the option-group adapter shows it.
    /// </summary>
    public interface IMenuOptionGroup : IMvxNotifyPropertyChanged
    {
        long Id { get; }

        string Description { get; }

        string SelectionDescription { get; }

        IList<IMenuOption> Options { get; }

        bool SupportsChoiceQuantities { get; }

        SelectionStyle SelectionStyle { get; }

        DisplayStyle GetDisplayStyle();
    }
}
