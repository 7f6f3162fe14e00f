
namespace AppCore.ViewModels.Behaviors.Interfaces
{
    /// <summary>
    /// A view model that tells its view when its main action succeeded (the view then shows its confirmation).
    /// </summary>
    public interface INotifySuccess
    {
    }
}
