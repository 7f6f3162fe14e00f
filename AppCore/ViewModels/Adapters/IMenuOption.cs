/*
 * What a row of the option-group adapter binds to: display text and cost, a settable selection,
 * and the nested groups and text fields an option can open; implementations raise property changes
 * so bound rows update.
 */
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

        string CostText { get; }

        decimal Cost { get; }

        bool IsSelected { get; set; }

        bool IsVisible { get; }

        string DisplayGroupName { get; }

        string ImageUrl { get; }

        SelectionStyle SelectionStyle { get; }

        string SubOptionsDescription { get; }

        IList<IMenuOptionGroup> OptionGroups { get; }

        IEnumerable<BindableOptionCustomField> Fields { get; }
    }
}
