/*
 * Horizontal callout box around an EditText for a decimal payment amount. Text changes and editor
 * actions are parsed into Amount, and AmountChanged is raised on each parse or programmatic set.
 * Programmatic sets show two decimals, while typed input shows up to two. init inflates the
 * layout, and OnFinishInflate wires the field.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Controls
{
    public class PaymentAmount : LinearLayout
    {
        private EditText _paymentAmount;
        private decimal _amount;

        public event EventHandler AmountChanged;

        public PaymentAmount(Context context) : base(context)
        {
            init(context);
            // Built from code, so no inflater calls OnFinishInflate to look up the field.
            OnFinishInflate();
        }

        public PaymentAmount(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context);
        }

        public PaymentAmount(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            init(context);
        }

        public PaymentAmount(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            init(context);
        }

        protected PaymentAmount(IntPtr javaRef, Android.Runtime.JniHandleOwnership transfer) : base(javaRef, transfer)
        {
        }

        private void init(Context context)
        {
            // The dimension resource is converted to whole pixels by truncation.
            var paddingSize = (int)Resources.GetDimension(Resource.Dimension.widget_spacing);
            SetPadding(paddingSize, paddingSize, paddingSize, paddingSize);

            Orientation = Orientation.Horizontal;
            SetBackgroundColor(context.GetThemeColor(Resource.Attribute.olo_color_callout_box_background));
            
            // Inflate attaches the layout to this view. The EditText is looked up in
            // OnFinishInflate, which the constructor for code calls itself.
            Inflate(context, Resource.Layout.Control_PaymentAmount, this);
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            _paymentAmount = FindViewById<EditText>(Resource.Id.PaymentAmount);

            // Text written by setAmount also lands here. The reparse finds the value unchanged, so
            // it only raises AmountChanged again and does not rewrite the text.
            _paymentAmount.AfterTextChanged += (sender, e) => parseAmount(_paymentAmount.Text);
            
            // On an editor action such as Done, the text is parsed before the keyboard is hidden.
            _paymentAmount.EditorAction += (sender, e) =>
            {
                parseAmount(_paymentAmount.Text);
                var imm = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(_paymentAmount.WindowToken, HideSoftInputFlags.None);
            };
        }

        public decimal Amount
        {
            get { return _amount; }
            set { setAmount(value, false); }
        }

        private void parseAmount(string amountText)
        {
            decimal amount;
            // Parses with the current culture. Empty or unparseable text sets the amount to zero
            // without rewriting the field, so the user can keep typing.
            if (decimal.TryParse(amountText, out amount))
                setAmount(amount, true);
            else
                setAmount(null, true);
        }

        private void setAmount(decimal? newValue, bool editing)
        {
            if (!newValue.HasValue)
            {
                _amount = 0;
            }
            else if (newValue != _amount)
            {
                _amount = newValue.Value;
                var selectionEnd = _paymentAmount.SelectionEnd;

                // "#.##" drops trailing zeros while typing: 12.50 shows as "12.5". "0.00" always
                // shows two places: 12.5 shows as "12.50". Typing 1.234 shows "1.23", but _amount
                // keeps 1.234.
                var formatString = editing ? "#.##" : "0.00";
                _paymentAmount.Text = _amount.ToString(formatString);

                var maxSelection = _paymentAmount.Text.Length;
                // Keeps the cursor within the new text. A cursor at 5 after typing "1.234" is
                // clamped to 4 once the text becomes "1.23".
                if (selectionEnd >= maxSelection)
                {
                    selectionEnd = maxSelection;
                }
                if (selectionEnd > 0)
                    _paymentAmount.SetSelection(selectionEnd);
            }

            AmountChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
