/*
 * Lists curbside tracking providers; None is the only member and the default.
 */
namespace AppCore.Configuration
{
    public enum CurbsideTrackingProvider
    {
        None
    }
}
