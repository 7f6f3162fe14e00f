namespace AppCore.Configuration
{
    /// <summary>
    /// Which button of an inline (two- or three-way) option is selected.
    /// </summary>
    public enum InlineOptionSelection
    {
        No,
        Left,
        Center,
        Right,
        FirstInlineOption,
        SecondInlineOption,
        ThirdInlineOption
    }
}
