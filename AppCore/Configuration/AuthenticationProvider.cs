namespace AppCore.Configuration
{
    /// <summary>
    /// Sign-in providers; the lower-case name picks the provider's colour and icon ("login_&lt;name&gt;").
    /// </summary>
    public enum AuthenticationProvider
    {
        Native,
        Default
    }
}
