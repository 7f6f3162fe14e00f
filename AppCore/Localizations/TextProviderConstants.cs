namespace AppCore.Localizations
{
    /// <summary>
    /// The namespace and type keys of the app's language binders; the text provider serves the same texts under any keys.
    /// </summary>
    public static class TextProviderConstants
    {
        public const string GeneralNamespace = "AppCore";
        public const string TypeKey = "Text";
        public const string DefaultLanguage = "en";
    }
}
