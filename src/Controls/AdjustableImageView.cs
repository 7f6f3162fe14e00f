/*
 * Measures an image view so that, when bounds adjustment is on and exactly one dimension is fixed
 * by the parent, the other dimension follows the drawable's intrinsic aspect ratio. OnMeasure
 * falls back to the base ImageView measurement when there is no drawable, when adjustment is off,
 * or when both or neither dimensions are exact. Inside a scrolling ancestor the computed size is
 * used as is; elsewhere it is clamped to the sizes the parent offered.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AppCoreUI.Droid.Controls
{
    public class AdjustableImageView : ImageView
    {
        public AdjustableImageView(Context context) : base(context)
        {
        }

        public AdjustableImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AdjustableImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public AdjustableImageView(Context context, IAttributeSet attrs, int defStyle, int defStyleRes) : base(context, attrs, defStyle, defStyleRes)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (Drawable == null)
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                return;
            }

            if (AdjustViewBounds)
            {
                var w = Drawable.IntrinsicWidth;
                var h = Drawable.IntrinsicHeight;
                var heightSize = MeasureSpec.GetSize(heightMeasureSpec);
                var widthSize = MeasureSpec.GetSize(widthMeasureSpec);
                var heightMode = MeasureSpec.GetMode(heightMeasureSpec);
                var widthMode = MeasureSpec.GetMode(widthMeasureSpec);

                if (heightMode == MeasureSpecMode.Exactly && widthMode != MeasureSpecMode.Exactly)
                {
                    var height = heightSize;
                    // Integer math, multiplying before dividing: with a height of 300 and a
                    // 200x100 drawable, width = 300 * 200 / 100 = 600.
                    var width = height * w / h;
                    // Inside a scrolling ancestor the derived side may exceed what the parent
                    // offered, so the content can scroll instead of being cut down.
                    if (IsInScrollingContainer())
                    {
                        SetMeasuredDimension(width, height);
                    }
                    else
                    {
                        // Height already equals heightSize here, so only the derived width is
                        // actually limited, which can change the aspect ratio.
                        SetMeasuredDimension(System.Math.Min(width, widthSize), System.Math.Min(height, heightSize));
                    }
                }
                else if (widthMode == MeasureSpecMode.Exactly && heightMode != MeasureSpecMode.Exactly)
                {
                    var width = widthSize;
                    // With a width of 400 and a 200x100 drawable, height = 400 * 100 / 200 = 200.
                    var height = width * h / w;
                    if (IsInScrollingContainer())
                    {
                        SetMeasuredDimension(width, height);
                    }
                    else
                    {
                        SetMeasuredDimension(System.Math.Min(width, widthSize), System.Math.Min(height, heightSize));
                    }
                }
                else
                {
                    base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
                    return;
                }
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }

        private bool IsInScrollingContainer()
        {
            // Walks up the ancestors while they are ViewGroups. Any one that delays its children's
            // pressed state, as scrolling containers do, counts as a scrolling container.
            for (IViewParent p = Parent; p != null && p is ViewGroup; p = p.Parent)
            {
                if (((ViewGroup) p).ShouldDelayChildPressedState())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
