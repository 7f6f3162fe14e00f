namespace AppCore.Configuration
{
    /// <summary>
    /// The brand's key for the ordering API.
    /// </summary>
    public class EnvironmentKeys
    {
        public EnvironmentKeys(string apiKey) => ApiKey = apiKey;
        public string ApiKey { get; }
    }
}
