/*
 * Dialog settings for typing text: a hint, starting text, a length limit and the input kind.
 */
namespace AppCore.Services
{
    public class InputDialogParameters : DialogParameters
    {
        public string Hint { get; set; }
        public string InitialInput { get; set; }
        public int? MaxLength { get; set; }
        public InputType Type { get; set; }
    }
}
