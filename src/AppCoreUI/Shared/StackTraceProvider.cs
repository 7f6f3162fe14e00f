/*
 * Hides System.Diagnostics stack traces behind the IStackTrace and IStackFrame interfaces. The
 * provider captures a trace, and each adapter forwards frame count, frame lookup and method lookup
 * to the object it wraps.
 */
using AppCore.Instrumentation.Diagnostics;
using System.Reflection;

using ImplStackTrace = System.Diagnostics.StackTrace;
using ImplStackFrame = System.Diagnostics.StackFrame;

namespace AppCoreUI.Shared
{
    public class StackTraceProvider : IStackTraceProvider
    {
        public IStackTrace GetStackTrace()
        {
            // The parameterless constructor captures the current thread's stack at this point, so
            // frame zero is this method.
            return new StackTraceAdapter(new ImplStackTrace());
        }
    }

    public class StackTraceAdapter : IStackTrace
    {
        private readonly ImplStackTrace _stackTrace;

        public StackTraceAdapter(ImplStackTrace stackTrace)
        {
            _stackTrace = stackTrace;
        }

        public int FrameCount => _stackTrace.FrameCount;

        public IStackFrame GetFrame(int index)
        {
            // Every call builds a fresh adapter around whatever frame the wrapped trace returns
            // for this index.
            return new StackFrameAdapter(_stackTrace.GetFrame(index));
        }
    }

    public class StackFrameAdapter : IStackFrame
    {
        private readonly ImplStackFrame _frame;

        public StackFrameAdapter(ImplStackFrame frame)
        {
            _frame = frame;
        }

        public MethodBase GetMethod()
        {
            return _frame.GetMethod();
        }
    }
}
