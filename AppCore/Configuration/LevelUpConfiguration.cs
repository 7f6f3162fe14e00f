/*
 * Holds the LevelUp integration's identifiers, secret and enabled flag. Each is fixed at
 * construction with no setter, so a changed setting needs a new instance.
 */
namespace AppCore.Configuration
{
    /// <summary>
    /// Settings of the LevelUp loyalty integration.
    /// </summary>
    public class LevelUpConfiguration
    {
        public LevelUpConfiguration(string appId, string clientId, string clientSecret, bool isEnabled)
        {
            AppId = appId;
            ClientId = clientId;
            ClientSecret = clientSecret;
            IsEnabled = isEnabled;
        }

        public string AppId { get; }
        public string ClientId { get; }
        public string ClientSecret { get; }
        public bool IsEnabled { get; }
    }
}
