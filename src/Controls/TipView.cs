/*
 * A tip picker view with three preset buttons for 15, 20 and 25 percent of the subtotal and an
 * editable amount field. Choosing a preset sets the tip and disables that button to mark it as
 * active, while a typed amount enables all presets again. When a suggested percentage is set
 * before SubTotal, assigning SubTotal shows the suggested label and selects the matching preset,
 * using SuggestedTipAmount for that preset instead of the computed percentage. Every assignment
 * goes through SetValue, which raises ValueChangeRequested and ValueChanged and formats the field
 * with ToMoney.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Accessibility;
using AppCoreUI.Droid.Extensions;
using MvvmCross.Localization;
using MvvmCross.Platform;
using AppCore.Extensions;
using Resource = AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid.Controls
{
	public class TipView : LinearLayout
	{
		private static readonly decimal FifteenPercent = 15m;
		private static readonly decimal TwentyPercent = 20m;
		private static readonly decimal TwentyFivePercent = 25m;
		
		private Button _25PercentButton;
		private Button _15PercentButton;
		private Button _20PercentButton;
		/// <summary>
		/// Holds the three presets in one list so DisableActivePercentageButton can enable them all
		/// before disabling the chosen one.
		/// </summary>
		private readonly List<Button> _percentageButtons = new List<Button>();
		private TextView _tipField;
		private TextView _suggestedLabel;
		private readonly IMvxLanguageBinder _language;
		/// <summary>
		/// The last amount that was set; the Value getter instead parses the text currently in the
		/// field.
		/// </summary>
		private decimal _value;
		private decimal _subTotal;

		//derived Properties
		private bool SuggestedTipExist => SuggestedTipPercentage > 0;
		/// <summary>
		/// When the suggested percentage matches this preset, the supplied SuggestedTipAmount is
		/// used as it is; otherwise the amount is computed from SubTotal. For example, with a
		/// suggestion of 20 and an amount of 4.50, the 20% button gives 4.50.
		/// </summary>
		private decimal FifteenPercentTip => SuggestedTipPercentage == FifteenPercent ? SuggestedTipAmount : SubTotal.FifteenPercent();
		private decimal TwentyPercentTip => SuggestedTipPercentage == TwentyPercent ? SuggestedTipAmount : SubTotal.TwentyPercent();
		private decimal TwentyFivePercentTip => SuggestedTipPercentage == TwentyFivePercent ? SuggestedTipAmount : SubTotal.TwentyFivePercent();

		//public Properties
		public decimal Value
		{
			// Returns 0 whenever the displayed text does not parse as a decimal in the current
			// culture.
			get => decimal.TryParse(_tipField.Text, out var tipValue) ? tipValue : 0;
			set => SetValue(value);
		}

		public decimal SubTotal
		{
			get => _subTotal;
			set => SetSubtotal(value);
		}

		/// <summary>
		/// Both values are read only when SubTotal is set, so assign them first, because changing
		/// them later does not select a preset again.
		/// </summary>
		public decimal SuggestedTipPercentage { get; set; }
		public decimal SuggestedTipAmount { get; set; }

		public TipView(Context context, IAttributeSet attrs) : base(context, attrs, 0)
		{
			_language = Mvx.Resolve<IMvxLanguageBinder>();
			SetupView(context);
		}

		private void SetupView(Context context)
		{
			var v = ((LayoutInflater) context.GetSystemService("layout_inflater")).Inflate(Resource.Layout.TipView, this, true);

			this._15PercentButton = v.FindViewById<Button>(Resource.Id.PercentButton15);
			this._20PercentButton = v.FindViewById<Button>(Resource.Id.PercentButton20);
			this._25PercentButton = v.FindViewById<Button>(Resource.Id.PercentButton25);

			this._tipField = v.FindViewById<TextView>(Resource.Id.TipAmount);
			this._suggestedLabel = v.FindViewById<TextView>(Resource.Id.SuggestedTipLabel);

			//setup the accessibility for the buttons
			_15PercentButton.SetAccessibilityDelegate(new ViewAccessibilityDelegate(new DisabledToSelectedConverterDecorator(null)));
			_20PercentButton.SetAccessibilityDelegate(new ViewAccessibilityDelegate(new DisabledToSelectedConverterDecorator(null)));
			_25PercentButton.SetAccessibilityDelegate(new ViewAccessibilityDelegate(new DisabledToSelectedConverterDecorator(null)));

			_percentageButtons.Add(_15PercentButton);
			_percentageButtons.Add(_20PercentButton);
			_percentageButtons.Add(_25PercentButton);

			// The field's accessibility delegate gets the localized Tip_DollarLabel text through
			// PrependDecorator.
			this._tipField.SetAccessibilityDelegate(new ViewAccessibilityDelegate(new PrependDecorator(_language.GetText("Tip_DollarLabel"))));
			this._15PercentButton.Click += (sender, e) =>
			                     {
				                     // Assigning Value goes through SetValue and raises both
				                     // events before the button is marked as active.
				                     Value = FifteenPercentTip;
				                     DisableActivePercentageButton(this._15PercentButton);
			                     };

			this._20PercentButton.Click += (sender, e) =>
			                     {
				                     Value = TwentyPercentTip;
				                     DisableActivePercentageButton(this._20PercentButton);
			                     };

			this._25PercentButton.Click += (sender, e) =>
			                     {
				                     Value = TwentyFivePercentTip;
				                     DisableActivePercentageButton(this._25PercentButton);
			                     };

			SetupButtonStates(context);

			// Shows the starting amount of zero, formatted with ToMoney, before any subtotal
			// arrives.
			SetTipFieldText();
			this._tipField.EditorAction += (sender, e) =>
			                               {
				                               // This handler runs for every editor action, not
				                               // only Done, and blank text is ignored, leaving the
				                               // presets as they are.
				                               if (!string.IsNullOrWhiteSpace(_tipField.Text))
				                               {
					                               // A parsable amount becomes the tip, and unparsable
					                               // text is replaced with the last accepted amount.
					                               if (decimal.TryParse(_tipField.Text, out var result))
					                               {
						                               Value = result;
					                               }
					                               else
					                               {
						                               SetTipFieldText();
					                               }

					                               // Called without a button, so all presets are
					                               // enabled again, because a typed amount is not tied
					                               // to any preset.
					                               DisableActivePercentageButton();
				                               }
			                               };
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Local", Justification = "It's a valid public interface")]
		public event EventHandler ValueChanged;

		/// <summary>
		/// Raised with the requested amount before it is stored.
		/// </summary>
		public event EventHandler<decimal> ValueChangeRequested;

		private void SetupButtonStates(Context context)
		{
			var backgroundColor = context.GetThemeColor(Resource.Attribute.olo_color_action_button_background);
			// Two shades of the theme's action-button background, with alpha factors 1.0 and 0.85,
			// passed to SetLegacyButtonColorStates in that order.
			var activeColor = ((int)backgroundColor).ColorWithAlpha(1.0f);
			var nonActiveColor = ((int)backgroundColor).ColorWithAlpha(0.85f);

			var textColor = context.GetThemeColor(Resource.Attribute.olo_color_action_button_text);

			this._25PercentButton.SetLegacyButtonColorStates(activeColor, nonActiveColor);
			this._25PercentButton.SetTextColor(textColor);

			this._15PercentButton.SetLegacyButtonColorStates(activeColor, nonActiveColor);
			this._15PercentButton.SetTextColor(textColor);

			this._20PercentButton.SetLegacyButtonColorStates(activeColor, nonActiveColor);
			this._20PercentButton.SetTextColor(textColor);
		}

		private void SetSubtotal(decimal value)
		{
			this._subTotal = value;
			// Without a positive suggested percentage the new subtotal is only stored, so the
			// displayed tip and the presets are not recalculated.
			if (!SuggestedTipExist)
				return;

			_suggestedLabel.Visibility = ViewStates.Visible;
			
			// Only exactly 15, 20 or 25 selects a preset; a suggestion of 18, for example, shows
			// the label but leaves the tip unchanged.
			switch (SuggestedTipPercentage)
			{
				case 15:
					SetValue(FifteenPercentTip);
					DisableActivePercentageButton(_15PercentButton);
					break;
				case 20:
					SetValue(TwentyPercentTip);
					DisableActivePercentageButton(_20PercentButton);
					break;
				case 25:
					SetValue(TwentyFivePercentTip);
					DisableActivePercentageButton(_25PercentButton);
					break;
			}
		}

#pragma warning disable RCS1163 // Remove unused parameter.
		/// <summary>
		/// The field is always reformatted and ValueChanged is always raised, even when the amount
		/// equals the current one; null leaves _value unchanged but still refreshes the field.
		/// </summary>
		private void SetValue(decimal? newValue)
		{
			if (ValueChangeRequested != null && newValue.HasValue)
				ValueChangeRequested(this, newValue.Value);

			if (newValue.HasValue && newValue.Value != _value)
			{
				_value = newValue.Value;
			}

			SetTipFieldText();

			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}
#pragma warning restore RCS1163 // Remove unused parameter.

		private void SetTipFieldText()
		{
			// The formatted amount replaces whatever the user typed, so a typed "5" is shown again
			// as the ToMoney text of 5.
			_tipField.Text = _value.ToMoney();
		}

		/// <summary>
		/// With no argument every preset is enabled, which means none is selected.
		/// </summary>
		private void DisableActivePercentageButton(Button activeButton = null)
		{
			foreach (var button in _percentageButtons)
			{
				button.Enabled = true;
			}

			if (activeButton != null)
				activeButton.Enabled = false;
		}
	}
}
