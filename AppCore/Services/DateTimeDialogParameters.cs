/*
 * Dialog settings for picking a date, with optional bounds and a starting value.
 */
using System;

namespace AppCore.Services
{
    public class DateTimeDialogParameters : DialogParameters
    {
        public DateTime? MinimumDate { get; set; }
        public DateTime? MaximumDate { get; set; }
        public DateTime? InitialDate { get; set; }
    }
}
