/*
 * Text span that applies a typeface loaded from app assets, and an optional pixel text size, to
 * the paint used for both measuring and drawing, so layout and rendering agree.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using AppCoreUI.Droid.Extensions;

namespace AppCoreUI.Droid.Style {
    public class TypefaceSpan : MetricAffectingSpan {

        public static readonly int DEFAULT_FONT_SIZE = -1;

        private string _fontPath;
        private int _fontSize;

        public TypefaceSpan(string fontPath) {
            this._fontPath = fontPath;
            this._fontSize = DEFAULT_FONT_SIZE;
        }

        public TypefaceSpan(string fontPath, int fontSizePx) {
            this._fontPath = fontPath;
            // Sizes of zero or less become the sentinel, which keeps the paint's current size; 18
            // sets an 18 px size.
            this._fontSize = fontSizePx > 0 ? fontSizePx : DEFAULT_FONT_SIZE;
        }

        public override void UpdateMeasureState(TextPaint paint) {
            SetTypeFace(paint);
        }

        public override void UpdateDrawState(TextPaint paint) {
            SetTypeFace(paint);
        }

        private void SetTypeFace(TextPaint paint) {
            // A blank path or "default" keeps the paint's typeface, while the subpixel flag below
            // is always added.
            if(!string.IsNullOrWhiteSpace(_fontPath) && _fontPath != "default")
                paint.SetTypeface(OloApp.AppContext.Assets.GetTypefaceWithCaching(_fontPath));

            if(_fontSize != DEFAULT_FONT_SIZE)
                paint.TextSize = _fontSize;

            paint.Flags = paint.Flags | PaintFlags.SubpixelText;
        }
    }
}
