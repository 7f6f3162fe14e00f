namespace AppCore.Configuration
{
    /// <summary>
    /// An entry of the home or main (drawer) menu; the menu's view model opens the screen the item's type stands for.
    /// </summary>
    public interface IMenuItem
    {
        string Title { get; }
        string Icon { get; }
    }
}
