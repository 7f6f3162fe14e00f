using System.Collections.Generic;

namespace AppCore.Services
{
    /// <summary>
    /// Device details sent along with user feedback.
    /// </summary>
    public interface IFeedbackDataProvider
    {
        IDictionary<string, string> GetData();
    }
}
