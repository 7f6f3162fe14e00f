namespace AppCore.Accessibility
{
    /// <summary>
    /// What a screen reader says about a view: the text of BaseMessageKey followed by the current state message.
    /// </summary>
    public sealed class AccessibilityPayload
    {
        private readonly string _message;

        public AccessibilityPayload(string baseMessageKey, string message, bool initialized = true)
        {
            BaseMessageKey = baseMessageKey;
            _message = message;
            Initialized = initialized;
        }

        public string BaseMessageKey { get; }
        public bool Initialized { get; }
        public string GetMessage() => _message;
    }
}
