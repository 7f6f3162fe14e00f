namespace AppCore.ViewModels.Adapters
{
    /// <summary>
    /// How a choice row shows its state: a tick (several may be chosen) or a radio button (one).
    /// </summary>
    public enum SelectionStyle
    {
        Ticked,
        Radio
    }
}
