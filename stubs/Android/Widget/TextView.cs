// Stand-in for Mono.Android's android.widget.TextView family (TextView, EditText, Button, CompoundButton, CheckBox, RadioButton, ToggleButton, CheckedTextView): keeps text and raises text-changed events.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.Accessibility;
using Android.Views.InputMethods;
using Java.Lang;
namespace Android.Widget
{
    public class TextView : View
    {
        private ICharSequence _text = new Java.Lang.String(string.Empty);
        private ICharSequence _hint;
        /// <summary>
        /// Fixed black here; Android takes the default text color from the theme.
        /// </summary>
        private ColorStateList _textColors = ColorStateList.ValueOf(Color.Black);
        private IInputFilter[] _filters = new IInputFilter[0];
        private readonly Drawable[] _compoundDrawables = new Drawable[4];
        private int _selectionStart;
        private int _selectionEnd;
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null) { ApplyTextAttributes(attrs); }
        }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string Text
        {
            get { return _text?.ToString() ?? string.Empty; }
            set { SetText(value == null ? null : new Java.Lang.String(value), BufferType.Normal); }
        }
        public ICharSequence TextFormatted
        {
            get { return _text; }
            set { SetText(value, BufferType.Normal); }
        }
        public string Hint
        {
            get { return _hint?.ToString(); }
            set { HintFormatted = value == null ? null : new Java.Lang.String(value); }
        }
        public virtual ICharSequence HintFormatted
        {
            get { return _hint; }
            set { _hint = value; }
        }
        public ColorStateList TextColors => _textColors;
        public Typeface Typeface { get; set; } = Typeface.Default;
        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
        public InputTypes InputType { get; set; }
        public ImeAction ImeOptions { get; set; }
        public ITransformationMethod TransformationMethod { get; set; }
        public bool IsAllCaps { get; private set; }
        public int SelectionEnd => Math.Min(_selectionEnd, Length());
        public int Length() => _text?.Length() ?? 0;
        public void SetText(string text) => Text = text;
        public void SetText(int resid) => Text = Resources.GetString(resid);
        public void SetText(ICharSequence text, BufferType type)
        {
            var old = _text ?? new Java.Lang.String(string.Empty);
            var newText = text ?? new Java.Lang.String(string.Empty);
            newText = ApplyFilters(newText, old);
            if (IsAllCaps) { newText = new Java.Lang.String(newText.ToString().ToUpperInvariant()); }
            var oldLength = old.Length();
            var newLength = newText.Length();
            var beforeArgs = new TextChangedEventArgs(old, 0, oldLength, newLength);
            BeforeTextChanged?.Invoke(this, beforeArgs);
            if (this is EditText && !(newText is IEditable)) { newText = new SpannableStringBuilder(newText); }
            _text = newText;
            _selectionStart = _selectionEnd = this is EditText ? newLength : 0;
            OnTextChanged(newText, 0, oldLength, newLength);
            TextChanged?.Invoke(this, new TextChangedEventArgs(newText, 0, oldLength, newLength));
            var editable = newText as IEditable ?? new SpannableStringBuilder(newText);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
        }
        public void SetText(char[] text, int start, int len) => Text = new string(text, start, len);
        protected virtual void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter) { }
        public void SetTextColor(Color color) => _textColors = ColorStateList.ValueOf(color);
        public void SetTextColor(ColorStateList colors) => _textColors = colors ?? throw new Java.Lang.NullPointerException("colors");
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? throw new IllegalArgumentException("filters");
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            if (EditorAction != null)
            {
                var args = new EditorActionEventArgs(true, actionCode, null);
                EditorAction(this, args);
                if (args.Handled) { return; }
            }
            // Only an explicit next-focus id is followed here, and Done does nothing; Android
            // otherwise searches for the next focusable view, and Done hides the soft keyboard.
            if (actionCode == ImeAction.Next && NextFocusForwardId != NoId) { RootView.FindViewById(NextFocusForwardId)?.RequestFocus(); }
        }
        public Drawable[] GetCompoundDrawables() => (Drawable[])_compoundDrawables.Clone();
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            _compoundDrawables[0] = left;
            _compoundDrawables[1] = top;
            _compoundDrawables[2] = right;
            _compoundDrawables[3] = bottom;
        }
        /// <summary>
        /// Bounds are left as they are here; Android first sets each drawable's bounds to its
        /// intrinsic size.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) => SetCompoundDrawables(left, top, right, bottom);
        /// <summary>
        /// Only stored in this stub; Android also shows an error icon and popup on the view.
        /// </summary>
        public string Error { get; set; }
        internal override void InitializeAccessibilityNodeInfoInternal(AccessibilityNodeInfo info)
        {
            base.InitializeAccessibilityNodeInfoInternal(info);
            info.Text = Text;
        }
        private ICharSequence ApplyFilters(ICharSequence text, ICharSequence old)
        {
            foreach (var filter in _filters)
            {
                var replaced = filter.FilterFormatted(text, 0, text.Length(), new SpannableStringBuilder(), 0, 0);
                if (replaced != null) { text = replaced; }
            }
            return text;
        }
        private void ApplyTextAttributes(IAttributeSet attrs)
        {
            var text = AttrString(attrs, "text");
            if (text != null) { _text = new Java.Lang.String(text); }
            var hint = AttrString(attrs, "hint");
            if (hint != null) { _hint = new Java.Lang.String(hint); }
            var inputType = AttrString(attrs, "inputType");
            if (inputType != null) { InputType = ParseInputType(inputType); }
            if (int.TryParse(AttrString(attrs, "maxLength"), out var max)) { _filters = new IInputFilter[] { new InputFilterLengthFilter(max) }; }
            var ime = AttrString(attrs, "imeOptions");
            if (ime != null) { ImeOptions = ParseImeOptions(ime); }
        }
        internal static InputTypes ParseInputType(string value)
        {
            var map = new Dictionary<string, InputTypes> { ["text"] = InputTypes.ClassText, ["textMultiLine"] = InputTypes.ClassText | InputTypes.TextFlagMultiLine, ["textEmailAddress"] = InputTypes.ClassText | InputTypes.TextVariationEmailAddress, ["textPersonName"] = InputTypes.ClassText | InputTypes.TextVariationPersonName, ["textPostalAddress"] = InputTypes.ClassText | InputTypes.TextVariationPostalAddress, ["textPassword"] = InputTypes.ClassText | InputTypes.TextVariationPassword, ["number"] = InputTypes.ClassNumber, ["numberDecimal"] = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal, ["phone"] = InputTypes.ClassPhone };
            return value.Split('|').Aggregate(InputTypes.Null, (r, p) => r | (map.TryGetValue(p.Trim(), out var t) ? t : InputTypes.Null));
        }
        private static ImeAction ParseImeOptions(string value) => value.Contains("actionDone") ? ImeAction.Done : value.Contains("actionNext") ? ImeAction.Next : value.Contains("actionSearch") ? ImeAction.Search : value.Contains("actionGo") ? ImeAction.Go : ImeAction.Unspecified;
        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
        public enum BufferType
        {
            Normal = 0,
        }
        internal void SetSelectionInternal(int start, int end)
        {
            _selectionStart = start;
            _selectionEnd = end;
        }
    }
    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
            Init();
        }
        public EditText(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(attrs);
        }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }
        public void SetSelection(int index) => SetSelection(index, index);
        public void SetSelection(int start, int stop)
        {
            if (start < 0 || start > Length() || stop < 0 || stop > Length())
            {
                throw new IndexOutOfBoundsException("setSpan (" + start + " ... " + stop + ") ends beyond length " + Length());
            }
            SetSelectionInternal(start, stop);
        }
        private void Init(IAttributeSet attrs = null)
        {
            var focusableSet = attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "focusable") != null;
            if (!focusableSet)
            {
                Focusable = true;
                FocusableInTouchMode = true;
            }
            Clickable = true;
            LongClickable = true;
            if (InputType == InputTypes.Null && attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "inputType") == null)
            {
                InputType = InputTypes.ClassText;
            }
            if (!(TextFormatted is IEditable)) { TextFormatted = new SpannableStringBuilder(TextFormatted); }
        }
    }
    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
            Init(null);
        }
        public Button(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(attrs);
        }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init(null);
        }
        private void Init(IAttributeSet attrs)
        {
            if (attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "focusable") == null) { Focusable = true; }
            if (attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "clickable") == null) { Clickable = true; }
        }
    }
    public abstract class CompoundButton : Button, ICheckable
    {
        private bool _checked;
        private bool _broadcasting;
        private EventHandler<CheckedChangeEventArgs> _checkedChange;
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }
        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs != null)
            {
                _checked = AttrString(attrs, "checked") == "true";
                var button = attrs.GetAttributeValue(ResourceStore.AndroidNamespace, "button");
                if (button != null) { ButtonDrawable = LayoutInflater.DrawableFromAttribute(Context, button); }
            }
        }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value) { return; }
                _checked = value;
                RefreshDrawableState();
                if (_broadcasting) { return; }
                _broadcasting = true;
                try
                {
                    _checkedChange?.Invoke(this, new CheckedChangeEventArgs(this, value));
                }
                finally
                {
                    _broadcasting = false;
                }
            }
        }
        public Drawable ButtonDrawable { get; private set; }
        public virtual void Toggle() => Checked = !Checked;
        public override bool PerformClick()
        {
            Toggle();
            var handled = base.PerformClick();
            return handled;
        }
        public void SetButtonDrawable(Drawable drawable) => ButtonDrawable = drawable;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange
        {
            add => _checkedChange += value;
            remove => _checkedChange -= value;
        }
        internal override void AddDrawableStates(List<int> states)
        {
            if (_checked) { states.Add(Android.Resource.Attribute.StateChecked); }
        }
        internal override void InitializeAccessibilityNodeInfoInternal(AccessibilityNodeInfo info)
        {
            base.InitializeAccessibilityNodeInfoInternal(info);
            info.Checkable = true;
            info.Checked = _checked;
        }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(CompoundButton buttonView, bool isChecked)
            {
                ButtonView = buttonView;
                IsChecked = isChecked;
            }
            public CompoundButton ButtonView { get; }
            public bool IsChecked { get; }
        }
    }
    public interface ICheckable : IJavaObject
    {
        bool Checked { get; set; }
    }
    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
    /// <summary>
    /// Changing Checked never updates Text here; Android switches the displayed text to TextOn or
    /// TextOff whenever the state changes.
    /// </summary>
    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            TextOn = AttrString(attrs, "textOn");
            TextOff = AttrString(attrs, "textOff");
        }
        protected ToggleButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }
    public class CheckedTextView : TextView, ICheckable
    {
        private bool _checked;
        public CheckedTextView(Context context) : base(context) { }
        public CheckedTextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public CheckedTextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            if (attrs != null) { _checked = AttrString(attrs, "checked") == "true"; }
        }
        protected CheckedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                RefreshDrawableState();
            }
        }
        public Drawable CheckMarkDrawable { get; private set; }
        public void SetCheckMarkDrawable(int resId) => CheckMarkDrawable = resId == 0 ? null : Resources.GetDrawable(resId);
        internal override void AddDrawableStates(List<int> states)
        {
            if (_checked) { states.Add(Android.Resource.Attribute.StateChecked); }
        }
        internal override void InitializeAccessibilityNodeInfoInternal(AccessibilityNodeInfo info)
        {
            base.InitializeAccessibilityNodeInfoInternal(info);
            info.Checkable = true;
            info.Checked = _checked;
        }
    }
}
