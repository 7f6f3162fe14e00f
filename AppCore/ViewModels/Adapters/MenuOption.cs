/*
 * A MenuOption and its MenuOptionGroup build each other in their constructors, so one OptionGroup
 * yields the whole nested choice tree, each node holding its parent. Selection is stored per
 * option, while the group's Toggle enforces a single choice. SubOptionsDescription names the
 * selected choices below a selected option.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Adapters
{
    /// <summary>
    /// One choice of a menu option group, chosen or not, with its nested groups.
    /// </summary>
    public class MenuOption : MvxNotifyPropertyChanged, IMenuOption
    {
        private readonly ProductOption _option;
        private bool _isSelected;

        public MenuOption(ProductOption option, MenuOptionGroup group)
        {
            _option = option;
            Group = group;
            // The recursion ends at product options that have no option groups.
            OptionGroups = option.OptionGroups.Select(g => (IMenuOptionGroup)new MenuOptionGroup(g, this)).ToList();
        }

        public MenuOptionGroup Group { get; }
        public long Id => _option.Id;
        public string Name => _option.Name;
        public decimal Cost => _option.Cost;
        public string CostText => Cost > 0 ? "+" + Cost.ToString("C", CultureInfo.GetCultureInfo("en-US")) : string.Empty;
        public bool IsDefaultChoice => _option.IsDefault;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Only an actual change refreshes the edit button and the summary text.
                if (SetProperty(ref _isSelected, value))
                {
                    RaisePropertyChanged(nameof(ShowsEdit));
                    RaisePropertyChanged(nameof(SubOptionsDescription));
                }
            }
        }

        public bool IsVisible => true;
        public string DisplayGroupName => _option.DisplayGroupName;
        public string ImageUrl => _option.ImageName;
        public SelectionStyle SelectionStyle => Group?.SelectionStyle ?? SelectionStyle.Ticked;
        public bool HasSubOptions => OptionGroups.Count > 0;
        public bool ShowsEdit => IsSelected && HasSubOptions;

        /// <summary>
        /// An unselected option shows no summary; a selected one lists every selected choice at all
        /// depths below it, joined by commas.
        /// </summary>
        public string SubOptionsDescription => !IsSelected ? string.Empty :
            string.Join(", ", OptionGroups.OfType<MenuOptionGroup>().SelectMany(g => g.SelectedOptions()).Select(o => o.Name));

        public IList<IMenuOptionGroup> OptionGroups { get; }
        public IEnumerable<BindableOptionCustomField> Fields { get; } = new List<BindableOptionCustomField>();

        /// <summary>
        /// Selections deeper in the tree do not raise this property themselves, so besides this
        /// option's own selection change, calling this is what refreshes it.
        /// </summary>
        public void NotifySubOptionsChanged() => RaisePropertyChanged(nameof(SubOptionsDescription));

        public override string ToString() => Name;
    }
}
