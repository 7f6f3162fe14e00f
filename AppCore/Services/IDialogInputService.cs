using System;
using System.Threading.Tasks;

namespace AppCore.Services
{
    /// <summary>
    /// Asks the user for input in a dialog; each task ends when the dialog closes.
    /// </summary>
    public interface IDialogInputService
    {
        Task<ButtonType> GetChoiceAsync(DialogParameters parameters);

        Task<int?> GetChoiceListAsync(ChoiceListDialogParameters parameters);
        Task<DateTime?> GetDateTimeAsync(DateTimeDialogParameters parameters);
    }
}
