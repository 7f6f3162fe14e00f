namespace AppCore.Services
{
    /// <summary>
    /// What kind of text an input dialog takes.
    /// </summary>
    public enum InputType
    {
        Text,
        Number,
        Secure
    }
}
