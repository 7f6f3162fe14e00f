namespace AppCore.Instrumentation.Diagnostics
{
    /// <summary>
    /// The current call stack, used to name the caller in log entries.
    /// </summary>
    public interface IStackTraceProvider
    {
    }
}
