/*
 * A quantity stepper view made of minus and plus buttons and an editable number field, bounded by
 * minimum and maximum values read from XML attributes. A tap changes the value by one and
 * announces the new value to accessibility services. A long press starts a repeating timer that
 * steps on the UI thread until the finger lifts, the gesture is cancelled or a bound is reached,
 * then announces once. Every change goes through SetValue, which rejects out-of-range values,
 * updates the field and the buttons' enabled states, and raises ValueChanged. Reaching a bound
 * disables the matching button, and that ends any repeat in progress.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.InputMethods;
using Android.Widget;
using AppCore;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.Droid.Helpers;
using Action = System.Action;
using MvvmCross.Localization;
using MvvmCross.Platform;
using Resource = AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid.Controls
{
    public sealed class Incrementer : LinearLayout
    {
        /// <summary>
        /// Default interval, in milliseconds, that RunTask passes to the repeat timer.
        /// </summary>
        private const int MillisecondsToWait = 200;
        private readonly EditText _quantityField;
        private readonly ImageButton _minusButton;
        private readonly ImageButton _plusButton;
        private readonly TextView _quantityLabel;
        /// <summary>
        /// The minimum is fixed once the attributes are read, while the maximum can later be
        /// changed through MaxValue.
        /// </summary>
        private readonly int _minValue;
        private int _maxValue;
        private Timer _timer;
        private IMvxLanguageBinder _language;
        /// <summary>
        /// Set when a long press starts the repeat timer, so the release handler and the bound
        /// handler announce the final value once, because the individual repeated steps are not
        /// announced; it is cleared only in StopTimer.
        /// </summary>
        private bool _isLongPress;
        private int _value;

        /// <summary>
        /// Raised by SetValue for each button that becomes disabled at a bound; its handler ends a
        /// long-press repeat.
        /// </summary>
        private event EventHandler<ImageButton> OnDisabledButton;

        public Incrementer(Context context, IAttributeSet attrs)
			: base(context, attrs)
        {
			using (TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.Incrementer, 0, 0))
            {
	            // Both attributes go through int.Parse, so the layout must supply them as integer
	            // strings; a missing or non-numeric attribute throws while the view is inflated.
	            _minValue = int.Parse(a.GetString(Resource.Styleable.Incrementer_minValue));
	            _maxValue = int.Parse(a.GetString(Resource.Styleable.Incrementer_maxValue));
            }

			_language = Mvx.Resolve<IMvxLanguageBinder>();
            View inflate = ((LayoutInflater)context.GetSystemService("layout_inflater")).Inflate(Resource.Layout.Incrementer, this, true);

            _minusButton = inflate.FindViewById<ImageButton>(Resource.Id.MinusButton);
	        _plusButton = inflate.FindViewById<ImageButton>(Resource.Id.PlusButton);

            _quantityField = inflate.FindViewById<EditText>(Resource.Id.Quantity);
            _quantityLabel = inflate.FindViewById<TextView>(Resource.Id.QuantityLabel);

            _minusButton.Click += OnClick;
            _minusButton.LongClick += OnLongTouch;
            _minusButton.Touch += OnTouch;
            _minusButton.ContentDescription = _language.GetText("IncrementerControl_Ada_DecrementLabel");

            _plusButton.Click += OnClick;
            _plusButton.LongClick += OnLongTouch;
            _plusButton.Touch += OnTouch;
            _plusButton.ContentDescription = _language.GetText("IncrementerControl_Ada_IncrementLabel");

            _quantityField.EditorAction += OnEditorAction;
            _quantityField.Hint = _language.GetText("IncrementerControl_Ada_EditTextLabel");
            _quantityLabel.ContentDescription = _language.GetText("IncrementerControl_Ada_EditTextLabel");

            _minusButton.SetImageDrawableColors(base.Context.GetCompatDrawable(Resource.Drawable.minus), GetColors());
            _plusButton.SetImageDrawableColors(base.Context.GetCompatDrawable(Resource.Drawable.plus), GetColors());

            _minusButton.SetBackgroundResource(Resource.Drawable.MinusButtonRipple);
            _plusButton.SetBackgroundResource(Resource.Drawable.PlusButtonRipple);
            _quantityField.SetBackgroundResource(Resource.Drawable.Border);

            // The start value is set directly instead of through SetValue, so construction raises
            // neither ValueChanged nor ValueChangeRequested and leaves both buttons in the enabled
            // state they were inflated with.
            _value = _minValue;
            _quantityField.Text = _value.ToString();

            OnDisabledButton += Incrementer_OnDisabledButton;
        }

        /// <summary>
        /// When a bound is reached during a long press, the final value is announced through the
        /// button that was just disabled and the repeat is stopped; after a tap _isLongPress is
        /// false, so only StopTimer runs, and it does nothing when no timer is running.
        /// </summary>
        private void Incrementer_OnDisabledButton(object sender, ImageButton e)
        {
            if (_isLongPress)
            {
                AnnounceValueChanged(e);
            }

            StopTimer();
        }

        private void OnTouch(object sender, View.TouchEventArgs e)
        {
            // The finger lifting, or the gesture being cancelled, ends a repeat; Handled stays false
            // so the button still gets its normal click and long-click processing.
            if (e.Event.Action == MotionEventActions.Up || e.Event.Action == MotionEventActions.Cancel)
            {
                if (_isLongPress)
                {
                    AnnounceValueChanged(sender as ImageButton);
                }

                StopTimer();
            }
            e.Handled = false;
        }

        private void RunTask(Action action, int milliseconds = MillisecondsToWait)
        {
            // The timer callback goes through Task.Run and then back onto the UI thread with
            // RunOnUiThread, because RunButtonAction changes views; the view's Context must be an
            // Activity or the cast throws.
            _timer = new Timer(milliseconds, () => Task.Run(() => ((Activity)Context).RunOnUiThread(action)), true, true);
            _timer.Start();
        }

        private void AnnounceValueChanged(ImageButton button)
        {
            if (button == null)
            {
                return;
            }

            // Value is passed as the format argument of the localized message, and the
            // announcement is the button's own label, then ". ", then that message.
            var text = _language.GetText("IncrementerControl_Ada_ValueChangedLabel", Value);
            button.AnnounceForAccessibility(button.ContentDescription + ". " + text);
        }

        private void RunButtonAction(ImageButton button)
        {
            // The sender is compared with the two known buttons, so any other sender, including
            // null from a failed cast, changes nothing.
            if (Equals(button, _minusButton))
            {
                Value--;
            }

            if (Equals(button, _plusButton))
            {
                Value++;
            }
        }

        private void OnLongTouch(object sender, View.LongClickEventArgs e)
        {
            var button = sender as ImageButton;
            // Nothing changes at the moment of the long press: the steps come from the timer until
            // StopTimer stops it.
            _isLongPress = true;
            RunTask(() => RunButtonAction(button));
        }

        private void OnClick(object sender, EventArgs e)
        {
            var button = sender as ImageButton;

            // A tap steps once and announces straight away, even when the step was rejected at a
            // bound, in which case it announces the unchanged value.
            RunButtonAction(button);
            AnnounceValueChanged(button);
        }

        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Only the Done action commits the typed text; other editor actions leave the field as
            // it is.
            if (e.ActionId == ImeAction.Done)
            {
                if (!string.IsNullOrWhiteSpace(_quantityField.Text))
                {
                    try
                    {
                        // Convert.ToInt32 throws on text such as "12a" or on numbers beyond the
                        // int range, and the catch then shows the last accepted value again; a
                        // parsed number outside the min and max is rejected by SetValue without
                        // changing the value, so the field shows the kept value again too.
                        Value = Convert.ToInt32(_quantityField.Text);
                        _quantityField.Text = _value.ToString();
                    }
                    catch (Exception)
                    {
                        _quantityField.Text = _value.ToString();
                    }
                }
                else
                {
                    // Blank input is replaced with the current value instead of being taken as
                    // zero.
                    _quantityField.Text = _value.ToString();

                }
                // Hide softkeyboard after text change
                var inputManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
                // The keyboard is hidden whether or not the typed text was accepted.
                inputManager.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
            }
        }

        private Android.Content.Res.ColorStateList GetColors()
        {
            var color = base.Context.GetThemeColor(Resource.Attribute.olo_color_action_button_text);
            // The two colors pair with the two state lists in order: the theme color while
            // enabled, and the same color with alpha factor 0.7 for the empty state list, which
            // matches every other state, such as disabled.
            var colors = new[] { (int)color, ((int)color).ColorWithAlpha(0.7f) };
            return new Android.Content.Res.ColorStateList(new[]
                                                          {
                                                              new[] { Android.Resource.Attribute.StateEnabled},
                                                              new int[] { }
                                                          }, colors);
        }

        public int Value
        {
            get { return _value; }
            set { SetValue(value); }
        }

        /// <summary>
        /// Assigning null is ignored and the current maximum is kept; a new maximum only affects
        /// later SetValue calls and does not re-check the current value or the plus button.
        /// </summary>
        public int? MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (value != null)
                {
                    _maxValue = value.Value;
                }
            }
        }

        public event EventHandler ValueChanged;

        /// <summary>
        /// Raised with every requested value before the range check, so subscribers also see values
        /// that are then rejected.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Local", Justification = "It's a valid public interface")]
#pragma warning disable RCS1163 // Remove unused parameter.
        public event EventHandler<int> ValueChangeRequested;
#pragma warning restore RCS1163 // Remove unused parameter.

        private void SetValue(int newValue)
        {
            ValueChangeRequested?.Invoke(this, newValue);

            // Out-of-range requests are dropped after ValueChangeRequested, with no other effect;
            // for example, with min 1 and max 10, setting 11 leaves the value, the text and the
            // buttons unchanged.
            if (newValue < _minValue || newValue > _maxValue)
            {
                return;
            }
            _value = newValue;
            _quantityField.Text = _value.ToString();

            // The enabled states are recomputed on every accepted change: with min 1 and max 10, a
            // value of 1 disables minus, 10 disables plus, and 5 enables both.
            _minusButton.Enabled = _value > _minValue;
            _plusButton.Enabled = _value < _maxValue;

            // Each disabled button raises OnDisabledButton, so when min equals max both buttons
            // raise it for the same change.
            if (!_minusButton.Enabled)
            {
                OnDisabledButton?.Invoke(this, _minusButton);
            }

            if (!_plusButton.Enabled)
            {
                OnDisabledButton?.Invoke(this, _plusButton);
            }

            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// _isLongPress is reset only when a running timer is stopped; a null or already stopped
        /// timer leaves the flag unchanged.
        /// </summary>
        private void StopTimer()
        {
            if (_timer != null && _timer.IsRunning)
            {
                _timer.Stop();
                _timer = null;
                _isLongPress = false;
            }
        }

        /// <summary>
        /// Removes the button handlers attached in the constructor and stops any repeat, so no
        /// timer callback goes on stepping a disposed view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_plusButton != null)
                {
                    _plusButton.Click -= OnClick;
                    _plusButton.LongClick -= OnLongTouch;
                    _plusButton.Touch -= OnTouch;
                }

                if (_minusButton != null)
                {
                    _minusButton.Click -= OnClick;
                    _minusButton.LongClick -= OnLongTouch;
                    _minusButton.Touch -= OnTouch;
                }

                _timer?.Stop();
                _timer = null;

                OnDisabledButton -= Incrementer_OnDisabledButton;
            }
            base.Dispose(disposing);
        }

        private class DoubleTapListener : GestureDetector.SimpleOnGestureListener
        {
            public override bool OnDown(MotionEvent e)
            {
                return true;
            }

            public override void OnLongPress(MotionEvent e)
            {

            }

            public override bool OnSingleTapConfirmed(MotionEvent e)
            {
                return true;
            }
        }
    }
}
