using System;
using System.Threading.Tasks;

namespace AppCore.Services
{
    /// <summary>
    /// Asks the user for input in a dialog; each task ends when the dialog closes.
    /// </summary>
    public interface IDialogInputService
    {
        /// <summary>
        /// The entered text, or null when cancelled. validateHandler keeps the dialog open while it
        /// returns false.
        /// </summary>
        Task<string> GetStringAsync(InputDialogParameters parameters, Func<string, bool> validateHandler = null);
        Task<ButtonType> GetChoiceAsync(DialogParameters parameters);

        /// <summary>
        /// The index of the chosen entry, or null when cancelled.
        /// </summary>
        Task<int?> GetChoiceListAsync(ChoiceListDialogParameters parameters);
        Task<DateTime?> GetDateTimeAsync(DateTimeDialogParameters parameters);
    }
}
