using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.InputMethods;
using Android.Widget;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Controls;
using AppCoreUI.Droid.Dialogs;
using AppCoreUI.Droid.Views;
using MvvmCross.Localization;
using MvvmCross.Platform;
using OloApiClient.Entities;

using AndroidResourceId = AppCoreUI.DroidResources.Resource.Id;

namespace AppCoreUI.Droid.Extensions
{
    //
    // We could also write this inside the Extensions classes for each specific type,
    // but then we have to do "InputMaskField.cs", "EditTextField.cs", "TextViewField.cs" ... and so on for every Android class
    // So i decided to move it here
    //
    public static class ViewExtensions
    {
        /// <summary>
        /// Default delay for SetAdaFocus and the delay before a hidden description is restored.
        /// </summary>
        const int FocusDelayMs = 360;

        /// <summary>
        /// Applies the standard 30% opacity for disabled Views
        /// </summary>
        /// <param name="imageView">Image view.</param>
        public static void DrawEnabledState(this ImageView imageView)
        {
            // 76 of 255 is about 30% opacity; 255 is fully opaque.
            imageView.SetAlpha(imageView.Enabled ? 255 : 76);
        }

        /// <summary>
        /// Updates the Title in the Header of the Activity
        /// </summary>
        /// <param name="activity">Activity.</param>
        /// <param name="title">Title.</param>
        public static void UpdateTitleBar(this Activity activity, string title)
        {
            // Activities that do not implement ITitleBar are left unchanged.
            if (!(activity is ITitleBar titleBarActivity))
            {
                return;
            }

            titleBarActivity.CurrentTitle = title;
        }

        public static void SetAdaFocusOnTitle(this Activity activity)
        {
            (activity as ITitleBar)?.SetAdaFocusOnTitle();
        }

        /// <summary>
        /// Sets the background color of this view, but preserves the padding.
        /// </summary>
        /// <param name="view">This view</param>
        /// <param name="newBackground">New background theme.</param>
        public static void SetBackgroundAndPreservePadding(this View view, Drawable newBackground)
        {
            // Read the padding before assigning the background, because a drawable with its own
            // padding replaces these values.
            var paddingTop    = view.PaddingTop;
            var paddingBottom = view.PaddingBottom;
            var paddingLeft   = view.PaddingLeft;
            var paddingRight  = view.PaddingRight;

            view.Background = newBackground;

            // If the new drawable has padding, this call to set the background makes the padding change, which is annoying sometimes.
            // So we manually preserve the padding values if the paddingChanged.

            bool paddingChanged = paddingTop != view.PaddingTop || 
                paddingLeft != view.PaddingLeft || 
                paddingRight != view.PaddingRight || 
                paddingBottom != view.PaddingBottom;

            // Only reapply padding when the new background actually changed it, so an unchanged
            // view is not laid out again.
            if (paddingChanged)
            {
                view.SetPadding(paddingLeft, paddingTop, paddingRight, paddingBottom);
            }
        }

        /// <summary>
        /// Sets the height of this View by accessing its LayoutParameters and setting the height attribute directly.
        /// </summary>
        /// <param name="view">This View.</param>
        /// <param name="height">Desired Height.</param>
        public static void SetViewHeight(this View view, int height)
        {
            // A view that has not been attached to a parent may have no LayoutParameters yet; the
            // height is then silently ignored.
            ViewGroup.LayoutParams lp = view.LayoutParameters;
            if (lp != null)
            {
                // Setting the params back requests the layout pass that applies the new height.
                lp.Height = height;
                view.LayoutParameters = lp;
            }
        }

        /// <summary>
        /// Set the Accessibility Focus on this view.
        /// Only call this in response to a user action! (e.g.: Clicked another control)
        /// </summary>
        /// <remarks>
        /// We are posting with a delay (FocusDelay at the time this cs file was created was 360ms)
        /// because there is a bug with the transition between two fragments when trying to set the focus in the fragment we are exiting.
        /// </remarks>
        /// <param name="view">View receiving focus</param>
        /// <param name="focusDelayMs">Delay before setting the focus</param>
        public static void SetAdaFocus(
            this View view,
            int focusDelayMs = FocusDelayMs,
            bool announce = true
        )
        {
            // A null view is ignored, so callers can pass a FindViewById result directly.
            if (view == null)
            {
                return;
            }

            view.PostDelayed(
                () =>
                {
                    // Captured before any change so it can be restored after the silent focus
                    // event.
                    var contentDescription = view.ContentDescription;
                    if (!announce)
                    {
                        // A non-breaking space moves the screen-reader focus without reading the
                        // label aloud; an empty description would make it fall back to other text.
                        view.ContentDescription = '\u00A0'.ToString();
                    }
                    view.SendAccessibilityEvent(EventTypes.ViewFocused);
                    if (!announce)
                    {
                        // The original description is put back FocusDelayMs later, after the focus
                        // event has been handled.
                        view.PostDelayed(
                            () =>
                            {
                                // restore the description
                                view.ContentDescription = contentDescription;
                            },
                            FocusDelayMs);
                    }
                },
                focusDelayMs);
        }

        /// <summary>
        /// Accomplishes putting focus on a view seemingly twice, though only one
        /// event is actually getting generated and posted. Still works and is
        /// needed for a few very particular circumstances.
        /// In contrast, calling SetAdaFocus generates 2 separate focus events, but
        /// the init event gets ignored. Weird quirk in Android!
        /// </summary>
        /// <param name="viewToFocus">View to focus.</param>
        public static void DoubleSetAdaFocus(this View viewToFocus) 
        {
            if (viewToFocus == null)
            {
                return;
            }

            // Both calls use no delay and announce, so the two posts run back to back on the
            // view's queue.
            viewToFocus.SetAdaFocus(0, true);
            viewToFocus.SetAdaFocus(0, true);
        }

        public static void SetLegendAndDisclaimers(
            this View view,
            bool hasDisclaimers,
            bool showLegend,
            IReadOnlyList<MenuItemLabelDisclaimer> disclaimers,
            string disclaimerHeaderText
        )
        {
            // Nothing is set unless the disclaimers view exists and hasDisclaimers is true; when
            // hasDisclaimers is false the view keeps its previous legend and disclaimers.
            if (view?.FindViewById<LegendAndDisclaimersTextView>(AndroidResourceId.Disclaimers) is LegendAndDisclaimersTextView disclaimersView && hasDisclaimers)
            {
                disclaimersView.ShowLegend = showLegend;
                disclaimersView.Disclaimers = disclaimers;

                var header = view.FindViewById<TextView>(AndroidResourceId.DisclaimerHeader);
                // Assumes every layout that has the disclaimers view also contains the header
                // view.
                header.Text = disclaimerHeaderText;
            }
        }

        /// <summary>
        /// which is 1-based: 1 returns the first NumberPicker found in a depth-first walk, and 0 or
        /// a value above the count returns null.
        /// </summary>
        public static NumberPicker FindNumberPicker(this ViewGroup item, int which)
        {
            int currentCount = 0;
            return FindNumberPickerRecursive(item, which, ref currentCount);
        }

        private static NumberPicker FindNumberPickerRecursive(ViewGroup group, int which, ref int currentCount)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (child is NumberPicker picker)
                {
                    // The count is shared by reference across recursion, so pickers in nested
                    // groups are numbered in document order.
                    currentCount++;
                    if (currentCount == which)
                    {
                        return picker;
                    }
                }

                // A NumberPicker is itself a ViewGroup, so its children are searched too, but no
                // picker nested inside it is counted before it.
                if (child is ViewGroup subgroup)
                {
                    var result = FindNumberPickerRecursive(subgroup, which, ref currentCount);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }

        public static Android.Support.V4.App.FragmentManager.IBackStackEntry GetLastBackStackEntry(this Android.Support.V4.App.FragmentManager fragmentManager)
        {
            // With an empty back stack the index is -1, which fails; call only when
            // BackStackEntryCount is above 0.
            return fragmentManager.GetBackStackEntryAt(fragmentManager.BackStackEntryCount - 1);
        }

        public static void EnableHardwareRendering(this View view, bool enabled)
        {
            if (enabled)
                view.SetLayerType(LayerType.Hardware, null);
            else
                view.SetLayerType(LayerType.None, null);

            // The drawing cache follows the same flag, so turning hardware rendering off also
            // drops the cache.
            view.DrawingCacheEnabled = enabled;
        }

        /// <summary>
        /// Hides the soft input from the current view (e.g. the soft keyboard,
        /// the emoji picker, etc.)
        /// </summary>
        /// <param name="view"></param>
        public static void HideSoftInput(this View view)
        {
            if (view == null)
                return;
            
            // Uses the view's own context and window token, so the view must be attached to a
            // window for the hide to apply.
            InputMethodManager inputManager = (InputMethodManager)view.Context.GetSystemService(Context.InputMethodService);
            
            inputManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Shows the soft input: soft keyboard.
        /// </summary>
        /// <param name="textField"></param>
        public static void ShowSoftInput(this EditText textField)
        {
            if (textField == null)
            {
                return;
            }

            // The application context is used here, unlike HideSoftInput, so this does not depend
            // on the field's activity.
            var imm = Application.Context.GetSystemService(Context.InputMethodService) as InputMethodManager;

            // The field must hold focus before the keyboard is requested, or ShowSoftInput has no
            // target.
            textField.RequestFocus();
            imm.ShowSoftInput(textField, ShowFlags.Forced);
            // Toggling after the forced show is a second attempt for cases where the first request
            // does not open the keyboard.
            imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        /// <summary>
        /// Setups the menu accessibility.
        /// 
        /// Adds an accessibility delegate to the all the buttons in a menu.
        /// </summary>
        /// <param name="root">Root.</param>
        /// <param name="menu">Menu.</param>
        public static void SetupMenuAccessibility(this View root, IMenu menu)
        {
            if (root == null || menu == null)
                return;

            // The 500 ms delay gives the toolbar time to create the menu item views; items still
            // without a view are skipped.
            root.PostDelayed(
                () =>
                {
                    for (int i = 0; i < menu.Size(); i++)
                    {
                        var menuItem = menu.GetItem(i);
                        var itemView = root.FindViewById(menuItem.ItemId);
                        if (itemView != null)
                        {
                            // Each menu item view gets a delegate built with ButtonTypeDecorator,
                            // replacing any delegate it had.
                            itemView.SetAccessibilityDelegate(new ViewAccessibilityDelegate(new ButtonTypeDecorator(null)));
                        }
                    }
                },
            500);
        }

        /// <summary>
        /// General helper method. Returns the view for a listview at some position
        /// (if one exists), or null if none exist, or if the list argument is null.
        /// </summary>
        public static View GetViewForPosition(this ListView list, int position)
        {
            if (list == null)
            {
                return null;
            }

            // ListView only keeps child views for visible rows; children are indexed from the
            // first visible row, not from the adapter start.
            int firstPosition = list.FirstVisiblePosition;

            // Rows scrolled out of view have no child view, so null is returned for them.
            if (position < firstPosition || position > list.LastVisiblePosition)
            {
                return null;
            }

            // Example: with rows 10 to 15 visible, position 12 returns child 2.
            return list.GetChildAt(position - firstPosition);
        }
    }
}
