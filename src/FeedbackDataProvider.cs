/*
 * Supplies feedback data as a new, empty dictionary on every call.
 */
using System.Collections.Generic;
using AppCore.Services;

namespace AppCoreUI.Droid
{
    public class FeedbackDataProvider : IFeedbackDataProvider
    {
        public IDictionary<string, string> GetData()
        {
            return new Dictionary<string, string>();
        }
    }
}
