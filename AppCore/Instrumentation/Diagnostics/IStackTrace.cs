namespace AppCore.Instrumentation.Diagnostics
{
    public interface IStackTrace
    {
        int FrameCount { get; }
        IStackFrame GetFrame(int index);
    }
}
