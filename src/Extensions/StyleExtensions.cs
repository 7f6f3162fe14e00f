using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V7.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCoreUI.DroidResources;
using Plugin.CurrentActivity;


namespace AppCoreUI.Droid.Extensions
{
	public static class StyleExtensions
	{
		#region Text View Support

		/// <summary>
		/// Loads a text view style from an AttributeSet in a view XML file (*.axml)
		/// </summary>
		/// <param name="textView">Text view.</param>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attrs.</param>
		public static void SetupTextViewFromStyle(this TextView textView, Context context, IAttributeSet attrs)
        {
            // The TypedArray must be recycled once both colours are read; transparent doubles as
            // "attribute not set".
            var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.LegacySupport);

            Color backgroundTint = a.GetColor(Resource.Styleable.LegacySupport_legacy_background_tint, (int)Color.Transparent);
            Color backgroundDisabledTint = a.GetColor(Resource.Styleable.LegacySupport_legacy_background_disabled_tint, (int)Color.Transparent);

            a.Recycle();

            // A colour that is really transparent cannot be requested, since it is the same as no
            // tint.
            if (backgroundTint != Color.Transparent)
            {
                if (backgroundDisabledTint == Color.Transparent)
                {
                    textView.AddPressedBackgroundState((int)backgroundTint);
                }
                else
                {
                    textView.AddPressedBackgroundState((int)backgroundTint, (int)backgroundDisabledTint);
                }
            }
            
            // The left drawable is always tinted with the text's default colour, whether or not a
            // background tint was set.
            textView.TintDrawable(CompoundDrawableIndex.Left);
        }

        /// <summary>
        /// Adds tintColor to the drawable on the side indicated by drawablePosition 
        /// </summary>
        /// <param name="button">This Text View</param>
        /// <param name="drawablePosition">Drawable (side) to tint.</param>
        public static void TintDrawable(this TextView button, CompoundDrawableIndex drawablePosition = CompoundDrawableIndex.Left)
        {
            // Only the default text colour is used, so the icon does not follow pressed or
            // disabled text colours.
            Color tintColor  = new Color(button.TextColors.DefaultColor);
            // Index 0 to 3 is left, top, right, bottom; a missing drawable on that side is
            // skipped.
            var   drawable   = button.GetCompoundDrawables()?[(int)drawablePosition];

            if (drawable != null)
            {
                drawable.SetLegacyTint(tintColor);
            }
        }

        public static void SetFontFromStyle(this TextView textView, Context context, IAttributeSet attrs)
        {
            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.FontSupport);

            var fontFace = a.GetString(Resource.Styleable.FontSupport_olo_font_override);

            a.Recycle();

            // A missing, blank or "default" font leaves the typeface as set by the theme.
            if (string.IsNullOrWhiteSpace(fontFace) || fontFace == "default")
            {
                // Make sure to use the system default values
                return;
            }

            // The current bold or italic style is kept when the font face is swapped.
            var style = textView.Typeface?.Style ?? TypefaceStyle.Normal;
            textView.SetTypeface(context.Assets.GetTypefaceWithCaching(fontFace), style);
        }

        #endregion

        #region Image View Support

        /// <summary>
        /// Loads a image view style from an AttributeSet in a view XML file (*.axml)
        /// </summary>
        /// <param name="image">The image view.</param>
        /// <param name="context">Context.</param>
        /// <param name="attrs">Attrs.</param>
        public static void TintImageFromStyle(this ImageView image, Context context, IAttributeSet attrs)
        {
            var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.LegacySupport);

            Color backgroundTint = a.GetColor(Resource.Styleable.LegacySupport_legacy_tint_color, (int)Color.Transparent);

            a.Recycle();


            // Transparent means the tint attribute was absent, so the image keeps its own colours.
            if (backgroundTint == Color.Transparent)
            {
                return;
            }

            // This relies on the image already having a drawable when the style is applied.
            image.Drawable.SetLegacyTint(backgroundTint);

        }


        public static void LoadImageFromStyle(this ImageView image, Context context, IAttributeSet attrs)
        {
            var a = context.ObtainStyledAttributes(attrs, Resource.Styleable.LegacySupport);

            var drawable = a.GetDrawable(Resource.Styleable.LegacySupport_legacy_src);

            a.Recycle();

            // Without the attribute the image set by other means is left as it is.
            if (drawable == null)
            {
                return;
            }

            image.SetImageDrawable(drawable);
        }

        #endregion

        #region Drawable Tinting

        /// <summary>
        /// Uses PorterDuff rules to tint the drawable with a specific color (legacy)
        /// </summary>
        /// <param name="drawable">Drawable.</param>
        /// <param name="color">Color.</param>
        public static void SetLegacyTint(this Drawable drawable, Color color)
        {
            // Mutate keeps the filter off other views sharing the same drawable state; SrcIn keeps
            // the drawable's shape and alpha and replaces its colour.
            drawable?.Mutate().SetColorFilter(color, PorterDuff.Mode.SrcIn);
        }

        /// <summary>
        /// Uses PorterDuff rules to tint the drawable with a specific themed color (legacy)
        /// </summary>
        /// <param name="drawable">Drawable.</param>
        /// <param name="themeColor">ID of themed color.</param>
        public static void SetLegacyTint(this Drawable drawable, int themeColor)
        {
			// themeColor is a theme attribute id resolved against the application context, not a
			// colour value.
			drawable.SetLegacyTint(OloApp.AppContext.GetThemeColor(themeColor));
		}

		#endregion

		#region Button Colouring Support

		/// <summary>
		/// Sets the enabled and disabled colors in an Android Button.
		/// This will actually set a ColorState list
		/// </summary>
		/// <param name="button">Button.</param>
		/// <param name="buttonColor">Button color.</param>
		public static void SetLegacyButtonColorStates(this Button button, int buttonColor)
        {
            // Pressed colour is each RGB channel times 0.85, e.g. red 200 becomes 170; alpha is
            // unchanged.
            var buttonClickedColor = darkenColor(buttonColor, 0.85f);

            int[][] states = new[] {
                new[] { global::Android.Resource.Attribute.StatePressed },  
                new int[] { }                                               // Normal
            };

            var colors = new int[] {
                buttonClickedColor, // Button clicked
                buttonColor,        // Normal
            };

            // The tint list is set through the AppCompat button type, so the button must actually
            // be an AppCompatButton.
            button.JavaCast<Android.Support.V7.Widget.AppCompatButton>().SupportBackgroundTintList = new ColorStateList(states, colors);
        }

		public static void SetLegacyButtonColorStates(this Button button, int buttonColor, int disabledColor)
		{
			var buttonClickedColor = darkenColor(buttonColor, 0.85f);

			// Android uses the first matching state, so the disabled entries must stay ahead of
			// pressed, and the empty set must be last.
			int[][] states = new[] {
				new[] { Resource.Attribute.state_appear_disabled },
				new[] { -Android.Resource.Attribute.StateEnabled },
				new[] { Android.Resource.Attribute.StatePressed },
				new int[] { }                                               // Normal
			};

			var colors = new int[] {
				disabledColor,		// Disabled
				disabledColor,		// Disabled
				buttonClickedColor, // Button clicked
				buttonColor,        // Normal
			};

			button.JavaCast<Android.Support.V7.Widget.AppCompatButton>().SupportBackgroundTintList = new ColorStateList(states, colors);
		}

		/// <summary>
        /// Sets the enabled and disabled colors in an Android TextView.
        /// This will actually set a ColorState list
        /// </summary>
        /// <param name="textView">Text view.</param>
        /// <param name="textColor">Text color.</param>
        /// <param name="disabledColor">Disabled color.</param>
        public static void SetLegacyTextColorStates(this TextView textView, int textColor, int disabledColor)
        {
            // The custom appear-disabled state lets the text look disabled while the view stays
            // enabled; the empty set must stay last as the fallback.
            int[][] states = new[] {
                new[] { Resource.Attribute.state_appear_disabled },
                new[] { -Android.Resource.Attribute.StateEnabled },
                new int[] { }                                               // Normal
            };

            var colors = new int[] {
                disabledColor,   // Disabled
                disabledColor,   // Disabled
                textColor,       // Normal
            };

            textView.SetTextColor(new ColorStateList(states, colors));
        }

        /// <summary>
        /// Adds a background state when the Button is pressed.
        /// This will remove already applied backgrounds and might destroy previously set drawables.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="normalColor">Normal color.</param>
        public static void AddPressedBackgroundState(this View view, int normalColor)
        {
            // Pressed colour is each channel times 0.90, e.g. 100 becomes 90.
            var clickedDrawable = new ShapeDrawable(new RectShape());
            clickedDrawable.Paint.Color = new Color(darkenColor(normalColor, 0.90f));

            var unclickedDrawable = new ShapeDrawable(new RectShape());
            unclickedDrawable.Paint.Color = new Color(normalColor);

            // Empty padding on both shapes keeps the state drawable from adding padding of its
            // own.
            clickedDrawable.SetPadding(new Rect());
            unclickedDrawable.SetPadding(new Rect());

            var states = new StateListDrawable();

            states.AddState(new int[] { global::Android.Resource.Attribute.StatePressed }, clickedDrawable);
            states.AddState(new int[] { }, unclickedDrawable);

            view.SetBackgroundAndPreservePadding(states);

        }

        public static void AddPressedBackgroundState(this View view, int normalColor, int disabledColor)
        {
            var disabledDrawable = new ShapeDrawable(new RectShape());
            disabledDrawable.Paint.Color = new Color(disabledColor);

            var clickedDrawable = new ShapeDrawable(new RectShape());
            clickedDrawable.Paint.Color = new Color(darkenColor(normalColor, 0.90f));
 
            var unclickedDrawable = new ShapeDrawable(new RectShape());
            unclickedDrawable.Paint.Color = new Color(normalColor);

            clickedDrawable.SetPadding(new Rect());
            unclickedDrawable.SetPadding(new Rect());

            var states = new StateListDrawable();

            // The disabled entry must come first, or a disabled view being pressed would match the
            // pressed state.
            states.AddState(new int[] { -global::Android.Resource.Attribute.StateEnabled }, disabledDrawable);
            states.AddState(new int[] { global::Android.Resource.Attribute.StatePressed }, clickedDrawable);
            states.AddState(new int[] { }, unclickedDrawable);

            view.SetBackgroundAndPreservePadding(states);

        }

        /// <summary>
        /// Darkens the color with the factor relative to the original color.
        /// </summary>
        /// <returns>The color.</returns>
        /// <param name="color">Color.</param>
        /// <param name="factor">Factor. 0.0-1.0</param>
        static int darkenColor(int color, float factor)
        {
            // Each channel is a product of a 0 to 255 value and a factor; a factor above 1 can go
            // past 255.
            int alpha = Color.GetAlphaComponent(color);
            int red = (int)Math.Max(Color.GetRedComponent(color) * factor, 0f);
            int green = (int)Math.Max(Color.GetGreenComponent(color) * factor, 0f);
            int blue = (int)Math.Max(Color.GetBlueComponent(color) * factor, 0f);

            return (int)Color.Argb(alpha, red, green, blue);
        }

        /// <summary>
        /// Returns the color with changed alpha according to the factor
        /// </summary>
        /// <returns>The color with alpha.</returns>
        /// <param name="color">Color.</param>
        /// <param name="factor">Factor. 0.0-1.0</param>
        public static int ColorWithAlpha(this int color, float factor)
        {
            // Only alpha changes, e.g. alpha 200 with factor 0.5 becomes 100.
            int alpha = (int)(Color.GetAlphaComponent(color) * factor);
            int red = Color.GetRedComponent(color);
            int green = Color.GetGreenComponent(color);
            int blue = Color.GetBlueComponent(color);

            return (int)Color.Argb(alpha, red, green, blue);
        }

        #endregion

        #region Menu and Drawable Support
        public static void SetTintedIconToMenuItem(this IMenu menu, int itemId, Drawable drawable, Context context)
        {
            // Mutate before wrapping so the tint does not change other users of the same drawable;
            // FindItem must return an item for this id.
            var wrappedDrawable = DrawableCompat.Wrap(drawable.Mutate());
            DrawableCompat.SetTint(wrappedDrawable, (int)context.GetThemeColor(Resource.Attribute.olo_color_header_text));

            menu.FindItem(itemId).SetIcon(wrappedDrawable);
        }

        public static void SetImageDrawableColors(this ImageButton button, Drawable drawable, ColorStateList colors)
        {
            // The tint list lets the icon colour follow the button's pressed and enabled states.
            var wrappedDrawable = DrawableCompat.Wrap(drawable.Mutate());
            DrawableCompat.SetTintList(wrappedDrawable, colors);

            button.SetImageDrawable(wrappedDrawable);
        }

        public static Drawable GetCompatDrawable(this Context context, int imageId)
        {
            return ContextCompat.GetDrawable(context, imageId);
        }

        #endregion
    }
}
