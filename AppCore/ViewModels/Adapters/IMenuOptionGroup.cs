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

        /// <summary>
        /// "Choose up to 2", "Required" and the like.
        /// </summary>
        string SelectionDescription { get; }

        IList<IMenuOption> Options { get; }

        int MinSelects { get; }

        int? MaxSelects { get; }

        bool IsMandatory { get; }

        bool SupportsChoiceQuantities { get; }

        SelectionStyle SelectionStyle { get; }

        /// <summary>
        /// Whether the chosen options satisfy the group's limits.
        /// </summary>
        bool IsValid { get; }

        DisplayStyle GetDisplayStyle();
    }
}
