namespace AppCore.Services
{
    /// <summary>
    /// Title, message and button texts of a dialog; a null button is not shown.
    /// </summary>
    public class DialogParameters
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string PositiveButton { get; set; }
        public string NegativeButton { get; set; }
        public string NeutralButton { get; set; }
    }
}
