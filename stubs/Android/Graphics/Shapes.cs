// Stand-in for Mono.Android's Android.Graphics.Drawables.Shapes (shape kinds, nothing drawn).
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Views;
namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object { }
    public class RectShape : Shape { }
}
