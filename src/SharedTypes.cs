using System;
using AppCoreUI.Droid;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Adapters;
using AppCoreUI.Droid.Views;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.Accessibility;
using static Android.Views.ViewGroup;

namespace AppCoreUI.Droid
{
    /// <summary>
    /// The order Left, Top, Right, Bottom gives 0 to 3, matching the array Android returns for a
    /// view's compound drawables.
    /// </summary>
    public enum CompoundDrawableIndex
    {
        Left,
        Top,
        Right,
        Bottom
    }

    public interface IFragmentTypeLookup
    {
        /// <summary>
        /// Returns false when no screen is mapped for the view model type; fragmentType is then not
        /// meant to be used.
        /// </summary>
        bool TryGetFragmentType(Type viewModelType, out Type fragmentType);
    }

    public static class PlatformUtils
    {
        /// <summary>
        /// Each flag listed here means the activity gets the change in OnConfigurationChanged and
        /// is not destroyed and recreated, so screens must handle these changes themselves.
        /// </summary>
        public const ConfigChanges AllConfigChanges =
            ConfigChanges.FontScale |
            ConfigChanges.Keyboard |
            ConfigChanges.KeyboardHidden |
            ConfigChanges.Locale |
            ConfigChanges.Mcc |
            ConfigChanges.Mnc |
            ConfigChanges.Navigation |
            ConfigChanges.Orientation |
            ConfigChanges.ScreenLayout |
            ConfigChanges.ScreenSize |
            ConfigChanges.SmallestScreenSize |
            ConfigChanges.Touchscreen |
            ConfigChanges.UiMode;
    }

    public enum TransitionNavigationHint
    {
        Initial,
        Forward,
        Reverse,
        None
    }
}

namespace AppCoreUI.Droid.Adapters
{
    public interface ILayoutMapper
    {
        /// <summary>
        /// Returns a layout resource id for the item at an adapter position.
        /// </summary>
        int LayoutForPosition(int position);
    }

    public interface ISpannableAdapter
    {
        int MaxColumnCount { get; }

        /// <summary>
        /// A span is expected to lie between 1 and MaxColumnCount; a span of MaxColumnCount fills a
        /// whole row.
        /// </summary>
        int SpanSizeForPosition(int position);
    }
}

namespace AppCoreUI.Droid.Views
{
    public interface ITitleBar
    {
        /// <summary>
        /// Current visible title
        /// </summary>
        string CurrentTitle { get; set; }

        /// <summary>
        /// Set focus on the title for accessibility purposes.
        /// </summary>
        void SetAdaFocusOnTitle();
    }

    /// <summary>
    /// Interface for AnimatedToolbar.cs to expose public methods and properties
    /// </summary>
    public interface IAnimatedToolbar : ITitleBar
    {
        /// <summary>
        /// Determines if we need to play an animation when transitioning to a new title (and if that animation is forward or reverse).
        /// </summary>
        TransitionNavigationHint TransitionHint { get; set; }

        /// <summary>
        /// Set a new title on the toolbar, if animate is true, do a slide up and in animation.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="navigationIcon">Navigation icon.</param>
        /// <param name="navigationContentDescription">Navigation content description.</param>
        void TransitionTo(string title, Drawable navigationIcon = null, string navigationContentDescription = null);
    }

    public delegate void SetAdaFocusOnTitleDelegate();
    public delegate void UpdateTitleDelegate(string title);
}

namespace AppCoreUI.Droid.Views.Generic
{
    /// <summary>
    /// Declared separately from the Views namespace delegate of the same name, so the two types
    /// cannot be swapped for each other.
    /// </summary>
    public delegate void SetAdaFocusOnTitleDelegate();
}
