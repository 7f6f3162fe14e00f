namespace AppCoreUI.Droid.Views
{
    using AppCore.Logging;
    using AppCore.ViewModels;
    using AppCoreUI.DroidResources;

    public class SubMenuView : FragmentBase
    {
        protected override int LayoutId
        {
            get { return Resource.Layout.SubMenu; }
        }

        /// <inheritdoc />
        protected override void OnLoadingComplete()
        {
            base.OnLoadingComplete();

            // update the title because sometimes we are loading a new/additional submenu onto the stack with a different title.
            this.Title = this.ViewModel.Title;
        }

        private SubMenuViewModel ViewModel => (SubMenuViewModel)base.ViewModel;
    }
}
