/*
 * Dialog settings for picking one string from a list, optionally with one preselected.
 */
using System.Collections.Generic;

namespace AppCore.Services
{
    public class ChoiceListDialogParameters : DialogParameters
    {
        public IList<string> Choices { get; set; } = new List<string>();
        public int? SelectedIndex { get; set; }
    }
}
