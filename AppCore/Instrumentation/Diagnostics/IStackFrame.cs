using System.Reflection;

namespace AppCore.Instrumentation.Diagnostics
{
    public interface IStackFrame
    {
        MethodBase GetMethod();
    }
}
