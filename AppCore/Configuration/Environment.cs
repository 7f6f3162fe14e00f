/*
 * Lists server environments; Production is the only member and the default.
 */
namespace AppCore.Configuration
{
    public enum Environment
    {
        Production
    }
}
