// Stand-in for MvvmCross 5's MvvmCross.Platform.UI.MvxVisibility.
namespace MvvmCross.Platform.UI
{
    public enum MvxVisibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
