/*
 * A ConstraintLayout bar that inflates a title, two info lines and two icons, and exposes each as
 * a property that reads or writes the child view directly. The text and drawable setters also
 * switch the child between Visible and Gone, so empty parts collapse out of the layout. Init must
 * run in each constructor before any property is touched, because the getters dereference the
 * child fields without null checks.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.Constraints;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Controls
{
    public class InfoBar : ConstraintLayout
    {
        private TextView _title;
        private TextView _infoLine1;
        private TextView _infoLine2;
        private ImageView _infoIcon;
        private ImageView _actionIcon;

        public InfoBar(Context context) : base(context)
        {
            Init(context);
        }

        public InfoBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        public InfoBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context);
        }

        public string Title
        {
            get => _title.Text;
            set
            {
                _title.Text = value;
                // Gone rather than Invisible removes the row's space. For example, Title = "" or
                // null hides the title and lets the constraints close the gap.
                _title.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public string InfoLine1
        {
            get => _infoLine1.Text;
            set
            {
                _infoLine1.Text = value;
                _infoLine1.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public string InfoLine2
        {
            get => _infoLine2.Text;
            set
            {
                _infoLine2.Text = value;
                _infoLine2.Visibility = string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public Drawable InfoIcon
        {
            get => _infoIcon.Drawable;
            set
            {
                _infoIcon.SetImageDrawable(value);
                // A null drawable hides the icon. Its content description is a separate property
                // and does not affect visibility.
                _infoIcon.Visibility = value == null ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public string InfoIconContentDescription
        {
            get => _infoIcon.ContentDescription;
            set
            {
                // Only the accessibility label changes here; the icon's visibility still depends
                // on InfoIcon.
                _infoIcon.ContentDescription = value;
            }
        }

        public Drawable ActionIcon
        {
            get => _actionIcon.Drawable;
            set
            {
                _actionIcon.SetImageDrawable(value);
                _actionIcon.Visibility = value == null ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        public string ActionIconContentDescription
        {
            get => _actionIcon.ContentDescription;
            set
            {
                _actionIcon.ContentDescription = value;
            }
        }

        private void Init(Context context)
        {
            // The background comes from a theme attribute, so it follows the theme of the context
            // the bar was created with.
            var backgroundColor = context.GetThemeColor(Resource.Attribute.olo_color_infobar_background);
            SetBackgroundColor(backgroundColor);

            // Because attachToRoot is true, the returned view is this bar itself, and the children
            // below are found within it.
            var view = LayoutInflater.From(context).Inflate(Resource.Layout.Control_InfoBar, this, true);

            _title = view.FindViewById<TextView>(Resource.Id.Title);
            _infoLine1 = view.FindViewById<TextView>(Resource.Id.InfoLine1);
            _infoLine2 = view.FindViewById<TextView>(Resource.Id.InfoLine2);
            _infoIcon = view.FindViewById<ImageView>(Resource.Id.InfoIcon);
            _actionIcon = view.FindViewById<ImageView>(Resource.Id.ActionIcon);

            // Because view is this layout, the delegate is installed on the bar itself rather than
            // on any single child.
            var buttonDelegate = new ViewAccessibilityDelegate(new ButtonTypeDecorator(null));
            view.SetAccessibilityDelegate(buttonDelegate);
        }
    }
}
