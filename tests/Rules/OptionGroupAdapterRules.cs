/*
 * Checks how OptionGroupRecyclerAdapter flattens option groups into rows. For each position the
 * test reads the view type and span size, joins them as "type:span" and compares the result with
 * the expected string. Option, Inline and Group are minimal implementations of the menu
 * interfaces. Their settable members let each case choose visibility, display group name, custom
 * fields, choice quantities, display style and the third-choice flag. All other members return
 * fixed empty or default values.
 */
using System.Collections.Generic;
using System.Linq;
using AppCore.Configuration;
using AppCore.ViewModels.Adapters;
using AppCoreUI.Droid.Adapters;
using AppCoreUI.DroidResources;
using MvvmCross.Core.ViewModels;
using Tests.Harness;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 8: how OptionGroupRecyclerAdapter flattens option groups into rows and lays them out.
    /// </summary>
    public class OptionGroupAdapterRules
    {
        /// <summary>
        /// Options are visible unless a case sets IsVisible to false; Fields stays null unless set.
        /// </summary>
        private class Option : MvxNotifyPropertyChanged, IMenuOption
        {
            public long Id { get; set; }
            public string Name { get; set; }
            public string CostText => "";
            public decimal Cost => 0;
            public bool IsSelected { get; set; }
            public bool IsVisible { get; set; } = true;
            public string DisplayGroupName { get; set; }
            public string ImageUrl => null;
            public SelectionStyle SelectionStyle => default;
            public bool HasSubOptions => false;
            public string SubOptionsDescription => null;
            public IList<IMenuOptionGroup> OptionGroups => new List<IMenuOptionGroup>();
            public IEnumerable<BindableOptionCustomField> Fields { get; set; }
        }

        /// <summary>
        /// HasThirdOption picks between the two-choice row type 9 and the three-choice row type 10.
        /// </summary>
        private class Inline : Option, IMenuOptionInline
        {
            public bool HasThirdOption { get; set; }
            public InlineOptionSelection InlineSelection { get; set; }
            public void SelectDefault() { }
        }

        /// <summary>
        /// GetDisplayStyle returns the settable Style, so a case can choose TextGrid or ImageList;
        /// otherwise it stays the enum default.
        /// </summary>
        private class Group : MvxNotifyPropertyChanged, IMenuOptionGroup
        {
            public long Id { get; set; }
            public string Description => "";
            public string SelectionDescription => "";
            public IList<IMenuOption> Options { get; set; } = new List<IMenuOption>();
            public int MinSelects => 0;
            public int? MaxSelects => null;
            public bool IsMandatory => false;
            public bool SupportsChoiceQuantities { get; set; }
            public SelectionStyle SelectionStyle => default;
            public DisplayStyle Style { get; set; }
            public DisplayStyle GetDisplayStyle() => Style;
        }

        // Row types: 1 header, 2 footer, 3 option, 4 text grid, 5 image grid, 6 quantity group,
        // 7 custom field, 8 section header, 9/10 inline with two/three choices.
        [Theory]
        [InlineData(true, "1:2 8:2 3:2 3:2 8:2 3:2 7:2 8:2 6:1 8:2 5:1 10:1 9:1 2:2")]
        [InlineData(false, "8:2 3:2 3:2 8:2 3:2 7:2 8:2 6:1 8:2 5:1 10:1 9:1")]
        public void GroupsFlattenIntoTypedRowsWithTheirSpans(bool headerAndFooter, string rows)
        {
            using var app = App.Start();
            var groups = new List<IMenuOptionGroup>
            {
                new Group
                {
                    Options =
                    {
                        new Option { Id = 1 },
                        new Option { Id = 2, DisplayGroupName = "Sauces" },
                        new Option { Id = 3, IsVisible = false, Fields = new[] { new BindableOptionCustomField { Label = "Name" } } },
                        new Option { Id = 4 },
                    },
                },
                new Group { SupportsChoiceQuantities = true, Style = DisplayStyle.TextGrid, Options = { new Option { Id = 5 } } },
                new Group { Style = DisplayStyle.ImageList, Options = { new Option { Id = 6 }, new Inline { Id = 7, HasThirdOption = true }, new Inline { Id = 8 } } },
            };
            // With header and footer layouts, rows 1 and 2 wrap the same twelve rows, giving
            // fourteen, both spanning 2.
            var adapter = headerAndFooter
                ? new OptionGroupRecyclerAdapter(null, Resource.Layout.Vendor_Product_Header, Resource.Layout.Vendor_Product_Footer)
                : new OptionGroupRecyclerAdapter(null);
            // Setting ItemsSource builds the rows, so ItemCount and the row lookups are read only
            // after it.
            adapter.ItemsSource = groups;

            // Span 2 marks full-width rows and span 1 marks grid-cell rows.
            var actual = Enumerable.Range(0, adapter.ItemCount).Select(i => adapter.GetItemViewType(i) + ":" + adapter.SpanSizeForPosition(i));
            Assert.Equal(rows, string.Join(" ", actual));
        }
    }
}
