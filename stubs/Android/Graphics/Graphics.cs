// Stand-in for Mono.Android's Android.Graphics: Color, Bitmap (size only), Canvas/Paint (no drawing), Rect, Typeface.
using System;
using System.Globalization;
using System.IO;
using Android.Content.Res;
namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        private readonly int _argb;
        public Color(int argb) => _argb = argb;
        public Color(int r, int g, int b, int a) => _argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
        public byte A => (byte)((_argb >> 24) & 0xff);
        public byte G => (byte)((_argb >> 8) & 0xff);
        public static Color Transparent => new Color(0);
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);
        public static int GetAlphaComponent(int color) => (color >> 24) & 0xff;
        public static int GetRedComponent(int color) => (color >> 16) & 0xff;
        public static int GetGreenComponent(int color) => (color >> 8) & 0xff;
        public static int GetBlueComponent(int color) => color & 0xff;
        public int ToArgb() => _argb;
        public static implicit operator int(Color color) => color._argb;
        public static bool operator ==(Color left, Color right) => left._argb == right._argb;
        public static bool operator !=(Color left, Color right) => left._argb != right._argb;
        public bool Equals(Color other) => _argb == other._argb;
        public override bool Equals(object obj) => obj is Color other && other._argb == _argb;
        public override int GetHashCode() => _argb;
        public override string ToString() => "#" + _argb.ToString("X8", CultureInfo.InvariantCulture);
    }
    public sealed class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }
        public int Width { get; }
        public int Height { get; }
        public bool IsRecycled { get; private set; }
        /// <summary>
        /// Only the size is stored and config is ignored, so there are no pixels; a zero or
        /// negative size still gives a bitmap here, while Android's createBitmap throws
        /// IllegalArgumentException.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);
        /// <summary>
        /// Returns a new blank bitmap of the requested size and ignores src and filter, while
        /// Android copies the pixels of src, scaled.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);
        public void Recycle() => IsRecycled = true;
        public sealed class Config : Java.Lang.Object
        {
            private Config() { }
            public static Config Argb8888 { get; } = new Config();
        }
        internal static Bitmap OfSize(int width, int height) => new Bitmap(width, height);
    }
    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            // A missing drawable, or a file that is not a PNG, gives a 480 by 320 bitmap here,
            // while Android's decodeResource returns null when it cannot decode.
            var width = 480;
            var height = 320;
            var file = ResourceStore.FindFile(id, "drawable");
            if (file != null)
            {
                using (var stream = File.OpenRead(file)) { ReadSize(stream, ref width, ref height); }
            }
            return Decode(width, height, opts);
        }
        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);
        public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
        {
            var width = 480;
            var height = 320;
            // A null or unreadable stream gives a 480 by 320 bitmap here, while Android's
            // decodeStream returns null.
            if (stream != null) { ReadSize(stream, ref width, ref height); }
            return Decode(width, height, opts);
        }
        private static Bitmap Decode(int width, int height, Options opts)
        {
            // The sample size divides exactly here. For example, a width of 480 with InSampleSize
            // 3 gives 160, while Android rounds the sample size down to a power of two (2) and
            // gives 240.
            var sample = Math.Max(1, opts?.InSampleSize ?? 1);
            if (opts != null)
            {
                opts.OutWidth = width / sample;
                opts.OutHeight = height / sample;
                if (opts.InJustDecodeBounds) { return null; }
            }
            return Bitmap.OfSize(Math.Max(1, width / sample), Math.Max(1, height / sample));
        }
        private static void ReadSize(Stream stream, ref int width, ref int height)
        {
            try
            {
                var header = new byte[24];
                var read = stream.Read(header, 0, header.Length);
                if (read >= 24 && header[0] == 0x89 && header[1] == (byte)'P' && header[2] == (byte)'N' && header[3] == (byte)'G')
                {
                    width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
                    height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
                }
            }
            catch (IOException)
            {
            }
        }
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds;
            public int InSampleSize;
            public int OutWidth;
            public int OutHeight;
        }
    }
    public class Canvas : Java.Lang.Object
    {
        public Canvas() { }
        public Canvas(Bitmap bitmap) { }
    }
    [Flags]
    public enum PaintFlags
    {
        SubpixelText = 128,
    }
    public class Paint : Java.Lang.Object
    {
        public Paint() { }
        public Color Color { get; set; } = Color.Black;
        public PaintFlags Flags { get; set; }
        public float TextSize { get; set; } = 12f;
        public Typeface Typeface { get; private set; }
        public Typeface SetTypeface(Typeface typeface)
        {
            Typeface = typeface;
            return typeface;
        }
    }
    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            private readonly string _name;
            private Mode(string name) => _name = name;
            public static Mode SrcIn { get; } = new Mode("SRC_IN");
            public static Mode Clear { get; } = new Mode("CLEAR");
            public override string ToString() => _name;
        }
    }
    public class ColorFilter : Java.Lang.Object { }
    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            Color = color;
            Mode = mode;
        }
        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }
    public sealed class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
    public enum TypefaceStyle
    {
        Normal = 0,
    }
    public class Typeface : Java.Lang.Object
    {
        private Typeface(string name, TypefaceStyle style)
        {
            Name = name;
            Style = style;
        }
        public string Name { get; }
        public TypefaceStyle Style { get; }
        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        /// <summary>
        /// The asset is never opened, so a path that does not exist still gives a typeface, while
        /// Android's createFromAsset throws a RuntimeException.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Name ?? "sans-serif", style);
        public override string ToString() => Name + (Style != TypefaceStyle.Normal ? " " + Style : string.Empty);
    }
}
