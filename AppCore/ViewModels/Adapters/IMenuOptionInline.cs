using AppCore.Configuration;

namespace AppCore.ViewModels.Adapters
{
    /// <summary>
    /// An option shown as a row of two or three inline buttons (e.g. left half, whole, right half).
    /// </summary>
    public interface IMenuOptionInline : IMenuOption
    {
        bool HasThirdOption { get; }

        InlineOptionSelection InlineSelection { get; set; }

        void SelectDefault();
    }
}
