namespace AppCore.Accessibility
{
    /// <summary>
    /// What a screen reader says about a view: the text of BaseMessageKey followed by the current
    /// state message (e.g. "Favorite, selected"). Announced when Initialized.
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

        /// <summary>
        /// False for the payload a view model holds before its first real state change, so the
        /// first binding does not make the screen reader speak.
        /// </summary>
        public bool Initialized { get; }

        public string GetMessage()
        {
            return _message;
        }
    }
}
