using AppCore.ViewModels.Base;

namespace AppCore.ViewModels.User
{
    /// <summary>
    /// A past order with the same actions as the confirmation.
    /// </summary>
    public class OrderDetailsViewModel : OrderDisplayViewModelBase
    {
    }
}
