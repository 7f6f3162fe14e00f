/*
 * Wraps a single inflated Button in a FrameLayout and exposes its text, a click command, an
 * enabled flag and an "appear disabled" flag. Each setter stores its value in a field and then
 * pushes it to the button through a Bind method; those methods do nothing until InflateView has
 * found the button. ActionEnabled and AppearDisabled depend on each other: appearing disabled
 * forces the button to stay enabled, and enabling it clears the disabled look. The look itself is
 * an extra drawable state that OnCreateDrawableState merges in whenever BindButtonState refreshes
 * the drawable state.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Controls
{
    public class FloatingCallToActionButton : FrameLayout
    {
        private Button _actionButton;
        private string _actionText;
        private ICommand _actionClick;
        private bool _actionEnabled;
        private bool _appearDisabled;

        /// <summary>
        /// This custom state is added to this layout's drawable state while AppearDisabled is true,
        /// so selectors can make a button that still takes clicks look disabled.
        /// </summary>
        private static readonly int[] APPEAR_DISABLED_STATE = new int[] { Resource.Attribute.state_appear_disabled };

        public string ActionText
        {
            get => _actionText;
            set
            {
                _actionText = value;
                BindButtonText();
            }
        }

        public ICommand ActionClick
        {
            get => _actionClick;
            set { _actionClick = value; }
        }

        public bool ActionEnabled
        {
            get => _actionEnabled;

            set
            {
                _actionEnabled = value;

                // Turning the action on also drops the disabled look, so the two flags never both
                // say "off but looks on".
                if (_actionEnabled)
                {
                    _appearDisabled = false;
                }

                BindButtonState();
            }
        }

        public bool AppearDisabled
        {
            get => _appearDisabled;

            set
            {
                _appearDisabled = value;

                // Appearing disabled keeps the button enabled, so clicks still reach ActionClick
                // and only the drawable state changes.
                if (_appearDisabled)
                {
                    _actionEnabled = true;
                }

                BindButtonState();
            }
        }

        public FloatingCallToActionButton(Context context)
            : this(context, null, Resource.Attribute.floating_call_to_action_button_style)
        {
        }

        public FloatingCallToActionButton(Context context, IAttributeSet attrs)
            : this(context, attrs, Resource.Attribute.floating_call_to_action_button_style)
        {
        }

        public FloatingCallToActionButton(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            // The field defaults to enabled before inflation; InflateView does not push it to the
            // button, so the button keeps its layout state until ActionEnabled or AppearDisabled
            // is set.
            _actionEnabled = true;

            InflateView(context, attrs);
        }

        protected FloatingCallToActionButton(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        { }

        protected override int[] OnCreateDrawableState(int extraSpace)
        {
            // Drawables have already got a plus 1 added, we need to request one more plus one, since we add a new state of our own
            var drawableState = base.OnCreateDrawableState(extraSpace + 1);

            // The framework calls this after RefreshDrawableState in BindButtonState, so flipping
            // AppearDisabled re-runs this merge.
            if (AppearDisabled)
            {
                MergeDrawableStates(drawableState, APPEAR_DISABLED_STATE);
            }

            return drawableState;
        }

        private void InflateView(Context context, IAttributeSet attrs)
        {
            // With this layout passed as root, Inflate attaches the layout and returns the root,
            // so the lookup below searches this control.
            var view = Inflate(context, Resource.Layout.Control_FloatingCallToAction, this);

            _actionButton = view.FindViewById<Button>(Resource.Id.ActionButton);
            _actionButton.Click += ActionButtonClicked;

            // Instances created in code have no attrs, and their text comes only from ActionText.
            if (attrs == null)
            {
                return;
            }

            var attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.FloatingCallToActionButton, 0, 0);
            var actionText = attributes.GetString(Resource.Styleable.FloatingCallToActionButton_actionText);
            // A missing or empty attribute leaves ActionText unset, so it stays null.
            if (!string.IsNullOrEmpty(actionText))
            {
                ActionText = actionText;
            }
            // Recycle hands the TypedArray back to the system, so it must not be read after this
            // line.
            attributes.Recycle();
        }

        private void BindButtonText()
        {
            // The button is null until InflateView runs. Setting ActionText from the attribute
            // inside InflateView works because it happens after the button is found.
            if (_actionButton == null)
            {
                return;
            }

            _actionButton.Text = _actionText;
        }

        private void BindButtonState()
        {
            if (_actionButton == null)
            {
                return;
            }

            _actionButton.Enabled = _actionEnabled;
            RefreshDrawableState();
        }

        private void ActionButtonClicked(object sender, EventArgs e)
        {
            // The command gets a null parameter, and CanExecute is not consulted before Execute.
            if (_actionButton != null
                && _actionClick != null)
            {
                _actionClick.Execute(null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removing the handler drops the button's reference to this control's delegate.
            if (disposing && _actionButton != null)
            {
                _actionButton.Click -= ActionButtonClicked;
            }

            base.Dispose(disposing);
        }
    }
}
