namespace AppCore.ViewModels.Vendor
{
    /// <summary>
    /// How found restaurants are shown.
    /// </summary>
    public enum LocationViewType
    {
        List,
        Map
    }
}
