namespace AppCore.Localizations
{
    /// <summary>
    /// Keys of the language texts that code (rather than a layout) looks up.
    /// </summary>
    public static class TranslationKey
    {
        public const string Alert_Title = "Alert_Title";
        public const string Alert_Ok = "Button_Ok";
        public const string NotifyOrderingAvailable_Title = "NotifyOrderingAvailable_Title";
        public const string NotifyOrderingAvailable_AlertMessageTitle = "NotifyOrderingAvailable_AlertMessageTitle";
        public const string NotifyOrderingAvailable_AlertMessage = "NotifyOrderingAvailable_AlertMessage";
    }
}
