namespace AppCore.Services
{
    /// <summary>
    /// The button that closed a choice dialog.
    /// </summary>
    public enum ButtonType
    {
        Positive,
        Negative,
        Neutral
    }
}
