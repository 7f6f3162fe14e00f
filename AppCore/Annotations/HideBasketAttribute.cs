using System;

namespace AppCore.Annotations
{
    /// <summary>
    /// Marks a screen on which the toolbar's basket shortcut is hidden.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class HideBasketAttribute : Attribute
    {
    }
}
