namespace AppCore.Configuration
{
    /// <summary>
    /// How a menu's categories or an option group's options are laid out.
    /// </summary>
    public enum DisplayStyle
    {
        List,
        Tile,
        ImageList,
        TextGrid
    }
}
