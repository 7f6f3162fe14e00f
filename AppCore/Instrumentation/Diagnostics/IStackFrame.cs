
/*
 * Interface with no members, so any type can implement it.
 */
namespace AppCore.Instrumentation.Diagnostics
{
    public interface IStackFrame
    {
    }
}
