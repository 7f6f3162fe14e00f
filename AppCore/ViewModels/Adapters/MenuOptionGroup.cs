/*
 * Wraps a menu OptionGroup and builds a MenuOption for each choice, which in turn builds its own
 * groups. The group's limits give its instruction text and selection style: exactly one allowed
 * choice means radio buttons, anything else ticks. Toggle is where a single-choice group clears
 * its other choices, and SelectedOptions and FindOption walk the whole tree beneath the group
 * depth first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore.Configuration;
using MvvmCross.Core.ViewModels;
using OloApiClient.Entities;

namespace AppCore.ViewModels.Adapters
{
    /// <summary>
    /// An option group of the menu with the choices the customer made in it.
    /// </summary>
    public class MenuOptionGroup : MvxNotifyPropertyChanged, IMenuOptionGroup
    {
        private readonly OptionGroup _group;

        public MenuOptionGroup(OptionGroup group, MenuOption parent = null)
        {
            _group = group;
            Parent = parent;
            Options = group.Options.Select(option => (IMenuOption)new MenuOption(option, this)).ToList();
        }

        public MenuOption Parent { get; }
        public long Id => _group.Id;
        public string Description => _group.Description;

        public string SelectionDescription
        {
            get
            {
                // E.g. a mandatory group with MaxSelects 1 shows "Required: choose 1"; with
                // MinSelects 1 and MaxSelects 3 it shows "Required: choose at least 1, choose up
                // to 3"; an optional group with no maximum shows "Optional: choose any".
                if (MaxSelects == 1)
                {
                    return IsMandatory ? "Required: choose 1" : "Optional: choose up to 1";
                }

                var limit = MaxSelects.HasValue ? "choose up to " + MaxSelects.Value : "choose any";
                return IsMandatory ? "Required: choose at least " + MinSelects + ", " + limit : "Optional: " + limit;
            }
        }

        public IList<IMenuOption> Options { get; }
        public int MinSelects => _group.MinSelects;
        public int? MaxSelects => _group.MaxSelects;
        public bool IsMandatory => _group.Mandatory;
        public bool SupportsChoiceQuantities => _group.SupportsChoiceQuantities;
        public SelectionStyle SelectionStyle => MaxSelects == 1 ? SelectionStyle.Radio : SelectionStyle.Ticked;

        /// <summary>
        /// The style text is parsed ignoring case; missing or unknown text falls back to List.
        /// </summary>
        public DisplayStyle GetDisplayStyle() => Enum.TryParse<DisplayStyle>(_group.DisplayStyle, true, out var style) ? style : DisplayStyle.List;

        public void Toggle(MenuOption option)
        {
            var select = !option.IsSelected;
            // Only a group allowing exactly one choice clears the others, and deselecting never
            // touches them.
            if (select && MaxSelects == 1)
            {
                foreach (var other in Options.OfType<MenuOption>().Where(o => o != option && o.IsSelected))
                {
                    other.IsSelected = false;
                }
            }

            option.IsSelected = select;
        }

        public IEnumerable<MenuOption> SelectedOptions()
        {
            foreach (var option in Options.OfType<MenuOption>().Where(o => o.IsSelected))
            {
                yield return option;
                // Choices below an unselected option are skipped even if they are still marked
                // selected.
                foreach (var nested in option.OptionGroups.OfType<MenuOptionGroup>().SelectMany(g => g.SelectedOptions()))
                {
                    yield return nested;
                }
            }
        }

        public MenuOption FindOption(long optionId)
        {
            foreach (var option in Options.OfType<MenuOption>())
            {
                if (option.Id == optionId)
                {
                    return option;
                }

                // Returns the first match depth first, an option before its descendants; null when
                // no option at any depth has the id.
                var nested = option.OptionGroups.OfType<MenuOptionGroup>().Select(g => g.FindOption(optionId)).FirstOrDefault(o => o != null);
                if (nested != null)
                {
                    return nested;
                }
            }

            return null;
        }
    }
}
