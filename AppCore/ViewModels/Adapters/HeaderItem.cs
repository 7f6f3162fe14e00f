namespace AppCore.ViewModels.Adapters
{
    /// <summary>
    /// The header row of an option group in the option-group adapter.
    /// </summary>
    public class HeaderItem
    {
        public HeaderItem(IMenuOptionGroup group) => Group = group;

        public IMenuOptionGroup Group { get; }
        public string Description => Group?.Description;
        public string SelectionDescription => Group?.SelectionDescription;
        public override string ToString() => Description;
    }
}
