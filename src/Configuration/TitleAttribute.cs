/*
 * Marks a class with a single title string, at most once per class, which cannot be changed after
 * construction.
 */
using System;

namespace AppCoreUI.Droid.Configuration
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TitleAttribute : Attribute
    {
        public string Title { get; private set; }
        public TitleAttribute(string title)
        {
            Title = title;
        }
    }
}
