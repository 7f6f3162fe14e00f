/*
 * Fragment that inflates the empty extended toolbar layout and nothing else.
 */
using Resource = AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid.Views.Toolbars
{
    public class EmptyToolbarFragment : OloFragmentBase
    {
		protected override int LayoutId => Resource.Layout.EmptyExtendedToolbar;
	}
}
