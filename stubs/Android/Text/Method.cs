// Stand-in for Mono.Android's Android.Text.Method transformation methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Java.Lang;
namespace Android.Text.Method;
public interface ITransformationMethod : IJavaObject
{
    ICharSequence GetTransformationFormatted(ICharSequence source, View view);
    void OnFocusChanged(View view, ICharSequence sourceText, bool focused, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect);
}
public abstract class ReplacementTransformationMethod : Java.Lang.Object, ITransformationMethod
{
    public virtual ICharSequence GetTransformationFormatted(ICharSequence source, View view) => source;
    public virtual void OnFocusChanged(View view, ICharSequence sourceText, bool focused, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect) { }
}
public class SingleLineTransformationMethod : ReplacementTransformationMethod
{
    public override ICharSequence GetTransformationFormatted(ICharSequence source, View view) => source == null ? null : new Java.Lang.String(source.ToString().Replace('\n', ' ').Replace('\r', ' '));
    public static SingleLineTransformationMethod Instance { get; } = new SingleLineTransformationMethod();
}
public interface IMovementMethod : IJavaObject { }
public interface IKeyListener : IJavaObject { }
