using System.Threading.Tasks;
using AppCore.ViewModels.Generic;

namespace AppCore.ViewModels.Checkout
{
    /// <summary>
    /// The brand's loyalty site, to link a loyalty account; nothing shows where the brand sets none.
    /// </summary>
    public class LinkLoyaltyWebViewModel : WebViewModel
    {
        protected override Task<bool> LoadAsync()
        {
            Url = Configuration?.ExternalLoyaltySiteUrl;
            Title = GetText("LinkLoyalty_Title");
            HideActions = true;
            return base.LoadAsync();
        }
    }
}
