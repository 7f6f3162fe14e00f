// Stand-in for Mono.Android's Android.Text.Style spans (kept, not rendered).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Java.Lang;
namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }
    public abstract class MetricAffectingSpan : CharacterStyle
    {
        protected MetricAffectingSpan() { }
        /// <summary>
        /// The handle and ownership arguments are dropped, so no Java peer is attached, unlike the
        /// binding constructor, which wraps the given handle.
        /// </summary>
        protected MetricAffectingSpan(IntPtr javaReference, JniHandleOwnership transfer) : base() { }
        public abstract void UpdateMeasureState(TextPaint p);
    }
    public enum SpanAlign
    {
        Baseline = 1,
    }
    public abstract class ReplacementSpan : MetricAffectingSpan
    {
        public override void UpdateDrawState(TextPaint tp) { }
        public override void UpdateMeasureState(TextPaint p) { }
    }
    public abstract class DynamicDrawableSpan : ReplacementSpan
    {
        protected DynamicDrawableSpan(SpanAlign verticalAlignment) => VerticalAlignment = verticalAlignment;
        public SpanAlign VerticalAlignment { get; }
        public abstract Drawable Drawable { get; }
    }
    public class ImageSpan : DynamicDrawableSpan
    {
        private readonly Drawable _drawable;
        public ImageSpan(Drawable drawable, SpanAlign verticalAlignment)
            : base(verticalAlignment)
        {
            _drawable = drawable;
        }
        public override Drawable Drawable => _drawable;
    }
}
