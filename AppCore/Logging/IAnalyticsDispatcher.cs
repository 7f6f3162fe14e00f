namespace AppCore.Logging
{
    /// <summary>
    /// What the app logs analytics to: hands every event to each registered analytics engine.
    /// </summary>
    public interface IAnalyticsDispatcher : IAnalyticsEngine
    {
    }
}
