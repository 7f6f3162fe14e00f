// Stand-in for Mono.Android's Android.Graphics.Drawables: drawables keep their colour/size/state, draw nothing.
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Views;
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        private Rect _bounds = new Rect();
        public string ResourceName { get; set; }
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public int Alpha { get; set; } = 255;
        public ColorFilter ColorFilter { get; private set; }
        public ColorStateList TintList { get; private set; }
        public int[] State { get; private set; } = new int[0];
        /// <summary>
        /// Empty here, so nothing is rendered, unlike Android's drawables.
        /// </summary>
        public virtual void Draw(Canvas canvas) { }
        public virtual Drawable Mutate() => this;
        public void SetBounds(int left, int top, int right, int bottom) => _bounds = new Rect(left, top, right, bottom);
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public virtual void SetTint(int tintColor) => TintList = ColorStateList.ValueOf(new Color(tintColor));
        public virtual void SetTintList(ColorStateList tint) => TintList = tint;
        /// <summary>
        /// Always returns true, while Android returns true only when the new state changes the
        /// drawable's appearance, which the base class never reports.
        /// </summary>
        public virtual bool SetState(int[] stateSet)
        {
            State = stateSet ?? new int[0];
            return true;
        }
        public override string ToString() => GetType().Name + (ResourceName != null ? "(" + ResourceName + ")" : string.Empty);
    }
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) => Color = color;
        public Color Color { get; set; }
        public override string ToString() => "ColorDrawable(" + Color + ")";
    }
    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) => Bitmap = bitmap;
        public Bitmap Bitmap { get; }
        public GravityFlags Gravity { get; set; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }
    public class GradientDrawable : Drawable
    {
        public GradientDrawable() { }
        public Color Color { get; private set; }
        public void SetColor(int argb) => Color = new Color(argb);
    }
    public class LayerDrawable : Drawable
    {
        private readonly Drawable[] _layers;
        private readonly int[] _ids;
        public LayerDrawable(Drawable[] layers)
        {
            _layers = layers ?? new Drawable[0];
            _ids = new int[_layers.Length];
        }
        /// <summary>
        /// Layer ids stay zero because nothing sets them, so id 0 finds the top layer and any other
        /// id gives null; Android gives layers no id (-1) by default.
        /// </summary>
        public Drawable FindDrawableByLayerId(int id)
        {
            for (var i = _layers.Length - 1; i >= 0; i--)
            {
                if (_ids[i] == id) { return _layers[i]; }
            }
            return null;
        }
    }
    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable(Shapes.Shape shape) => Shape = shape;
        public Shapes.Shape Shape { get; set; }
        public Paint Paint { get; } = new Paint();
        public Rect Padding { get; private set; } = new Rect();
        public void SetPadding(Rect padding) => Padding = padding ?? new Rect();
    }
    public class DrawableContainer : Drawable { }
    public class StateListDrawable : DrawableContainer
    {
        private readonly List<KeyValuePair<int[], Drawable>> _states = new List<KeyValuePair<int[], Drawable>>();
        public void AddState(int[] stateSet, Drawable drawable) => _states.Add(new KeyValuePair<int[], Drawable>(stateSet ?? new int[0], drawable));
    }
}
