// Stand-in for Mono.Android's Android.Text.Method transformation methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Java.Lang;
namespace Android.Text.Method
{
    public interface ITransformationMethod : IJavaObject
    {
    }
    public abstract class ReplacementTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
    }
    public class SingleLineTransformationMethod : ReplacementTransformationMethod
    {
        /// <summary>
        /// This transforms no text here; the real one shows line breaks as spaces.
        /// </summary>
        public static SingleLineTransformationMethod Instance { get; } = new SingleLineTransformationMethod();
    }
}
