namespace AppCore.Database.Tables
{
    /// <summary>
    /// Keeps the namespace, which the platform code imports, in existence; it holds no type yet.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
