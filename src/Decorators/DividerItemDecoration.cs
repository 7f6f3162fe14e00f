/*
 * Draws a horizontal divider under each RecyclerView row except the last attached one. The divider
 * drawable is loaded once per decoration and mutated, so setting its bounds here does not change
 * other drawables loaded from the same resource.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V7.Widget;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Decorators
{
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly Drawable _divider;

        public DividerItemDecoration(Context context)
        {
            _divider = context.GetCompatDrawable(Resource.Drawable.PaddedDivider).Mutate();
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);

            var left = parent.PaddingLeft;
            var right = parent.Width - parent.PaddingRight;

            // The loop stops before the last child, so no divider is drawn below it. With zero or
            // one child, nothing is drawn.
            for (var i = 0; i < parent.ChildCount - 1; i++)
            {
                var child = parent.GetChildAt(i);    
                var childLayoutParams = child.LayoutParameters.JavaCast<RecyclerView.LayoutParams>();

                // The divider starts below the child's bottom margin and is as tall as its
                // intrinsic height. It spans the parent's width inside its padding. For example, a
                // bottom of 200, a margin of 8 and a height of 2 give the band from 208 to 210.
                var childBottom = child.Bottom + childLayoutParams.BottomMargin;
                var top = childBottom;
                var bottom = childBottom + _divider.IntrinsicHeight;

                _divider.SetBounds(left, top, right, bottom);
                _divider.Draw(c);
            }
        }
    }
}
