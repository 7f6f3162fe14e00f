using System.Collections.Generic;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Adapters
{
    /// <summary>
    /// One choice of an option group, as the option-group adapter shows it.
    /// </summary>
    public interface IMenuOption : IMvxNotifyPropertyChanged
    {
        long Id { get; }

        string Name { get; }

        /// <summary>
        /// The price shown beside the name ("+$0.50"), empty when the option costs nothing.
        /// </summary>
        string CostText { get; }

        decimal Cost { get; }

        bool IsSelected { get; set; }

        bool IsVisible { get; }

        string DisplayGroupName { get; }

        string ImageUrl { get; }

        SelectionStyle SelectionStyle { get; }

        /// <summary>
        /// Whether the option has nested option groups of its own (edited with EditOptionCommand).
        /// </summary>
        bool HasSubOptions { get; }

        /// <summary>
        /// The chosen nested options in one line, e.g. "Cheddar, Bacon".
        /// </summary>
        string SubOptionsDescription { get; }

        IList<IMenuOptionGroup> OptionGroups { get; }

        IEnumerable<BindableOptionCustomField> Fields { get; }
    }
}
