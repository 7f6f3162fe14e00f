// Stand-in for Mono.Android's Android.Text (+ .Method, .Style): spannable text kept as plain text with span records, input filters, text events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextFlagCapCharacters = 4096,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextFlagAutoCorrect = 32768,
        TextFlagAutoComplete = 65536,
        TextFlagMultiLine = 131072,
        TextFlagNoSuggestions = 524288,
        TextVariationUri = 16,
        TextVariationEmailAddress = 32,
        TextVariationEmailSubject = 48,
        TextVariationPersonName = 96,
        TextVariationPostalAddress = 112,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        NumberVariationPassword = 16,
        DatetimeVariationDate = 16,
        DatetimeVariationTime = 32,
    }

    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
        Paragraph = 51,
        Composing = 256,
    }

    public enum TextDirectionHeuristic
    {
        Ltr = 0,
    }

    public interface ISpanned : ICharSequence
    {
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
        SpanTypes GetSpanFlags(Java.Lang.Object tag);
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
        void RemoveSpan(Java.Lang.Object what);
    }

    public interface IEditable : ISpannable
    {
        IEditable Append(ICharSequence text);
        IEditable Insert(int where, ICharSequence text);
        IEditable Replace(int st, int en, ICharSequence text);
        IEditable Delete(int st, int en);
        void Clear();
        IInputFilter[] GetFilters();
        void SetFilters(IInputFilter[] filters);
    }

    /// <summary>Text with span records (the spans are kept, not rendered).</summary>
    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private readonly System.Text.StringBuilder _text = new System.Text.StringBuilder();
        private readonly List<SpanRecord> _spans = new List<SpanRecord>();
        private IInputFilter[] _filters = new IInputFilter[0];

        public SpannableStringBuilder()
        {
        }

        public SpannableStringBuilder(string text)
        {
            _text.Append(text);
        }

        public SpannableStringBuilder(ICharSequence text)
        {
            AppendInternal(text);
        }

        /// <summary>The spans (object, start, end) in order of setting.</summary>
        public IEnumerable<Tuple<Java.Lang.Object, int, int>> Spans => _spans.Select(s => Tuple.Create(s.What, s.Start, s.End));

        public char CharAt(int index) => _text[index];

        public int Length() => _text.Length;

        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableStringBuilder(_text.ToString(start, end - start));

        public override string ToString() => _text.ToString();

        public IEnumerator<char> GetEnumerator() => _text.ToString().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public SpannableStringBuilder Append(string text)
        {
            _text.Append(text);
            return this;
        }

        public SpannableStringBuilder Append(char text)
        {
            _text.Append(text);
            return this;
        }

        public SpannableStringBuilder Append(ICharSequence text)
        {
            AppendInternal(text);
            return this;
        }

        public SpannableStringBuilder Append(ICharSequence text, Java.Lang.Object what, SpanTypes flags)
        {
            var start = _text.Length;
            AppendInternal(text);
            SetSpan(what, start, _text.Length, flags);
            return this;
        }

        IEditable IEditable.Append(ICharSequence text) => Append(text);

        public IEditable Insert(int where, ICharSequence text)
        {
            _text.Insert(where, text?.ToString());
            return this;
        }

        public IEditable Replace(int st, int en, ICharSequence text)
        {
            _text.Remove(st, en - st);
            _text.Insert(st, text?.ToString());
            return this;
        }

        public IEditable Delete(int st, int en)
        {
            _text.Remove(st, en - st);
            return this;
        }

        public void Clear()
        {
            _text.Clear();
            _spans.Clear();
        }

        public IInputFilter[] GetFilters() => _filters;

        public void SetFilters(IInputFilter[] filters) => _filters = filters ?? new IInputFilter[0];

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            _spans.RemoveAll(s => ReferenceEquals(s.What, what));
            _spans.Add(new SpanRecord(what, start, end, flags));
        }

        public void RemoveSpan(Java.Lang.Object what) => _spans.RemoveAll(s => ReferenceEquals(s.What, what));

        public int GetSpanStart(Java.Lang.Object tag) => _spans.FirstOrDefault(s => ReferenceEquals(s.What, tag))?.Start ?? -1;

        public int GetSpanEnd(Java.Lang.Object tag) => _spans.FirstOrDefault(s => ReferenceEquals(s.What, tag))?.End ?? -1;

        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => _spans.FirstOrDefault(s => ReferenceEquals(s.What, tag))?.Flags ?? 0;

        public Java.Lang.Object[] GetSpans(int start, int end, Class type) =>
            _spans.Where(s => s.Start <= end && s.End >= start && (type == null || type.Type.IsInstanceOfType(s.What))).Select(s => s.What).ToArray();

        private void AppendInternal(ICharSequence text)
        {
            if (text == null)
            {
                return;
            }
            var offset = _text.Length;
            _text.Append(text.ToString());
            if (text is SpannableStringBuilder other)
            {
                foreach (var span in other._spans)
                {
                    _spans.Add(new SpanRecord(span.What, span.Start + offset, span.End + offset, span.Flags));
                }
            }
            else if (text is SpannableString spannable)
            {
                foreach (var span in spannable.Records)
                {
                    _spans.Add(new SpanRecord(span.What, span.Start + offset, span.End + offset, span.Flags));
                }
            }
        }
    }

    internal sealed class SpanRecord
    {
        public SpanRecord(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            What = what;
            Start = start;
            End = end;
            Flags = flags;
        }

        public Java.Lang.Object What { get; }
        public int Start { get; }
        public int End { get; }
        public SpanTypes Flags { get; }
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        private readonly string _text;
        private readonly List<SpanRecord> _spans = new List<SpanRecord>();

        public SpannableString(string source)
        {
            _text = source ?? string.Empty;
        }

        public SpannableString(ICharSequence source)
            : this(source?.ToString())
        {
        }

        internal IEnumerable<SpanRecord> Records => _spans;

        public char CharAt(int index) => _text[index];
        public int Length() => _text.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableString(_text.Substring(start, end - start));
        public override string ToString() => _text;
        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => _spans.Add(new SpanRecord(what, start, end, flags));
        public void RemoveSpan(Java.Lang.Object what) => _spans.RemoveAll(s => ReferenceEquals(s.What, what));
        public int GetSpanStart(Java.Lang.Object tag) => _spans.FirstOrDefault(s => ReferenceEquals(s.What, tag))?.Start ?? -1;
        public int GetSpanEnd(Java.Lang.Object tag) => _spans.FirstOrDefault(s => ReferenceEquals(s.What, tag))?.End ?? -1;
        public SpanTypes GetSpanFlags(Java.Lang.Object tag) => _spans.FirstOrDefault(s => ReferenceEquals(s.What, tag))?.Flags ?? 0;
        public Java.Lang.Object[] GetSpans(int start, int end, Class type) =>
            _spans.Where(s => s.Start <= end && s.End >= start && (type == null || type.Type.IsInstanceOfType(s.What))).Select(s => s.What).ToArray();
    }

    public interface IInputFilter : IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Limits the text length (applied by TextView when text is set or typed).</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = Max - ((dest?.Length() ?? 0) - (dend - dstart));
            if (keep <= 0)
            {
                return new Java.Lang.String(string.Empty);
            }
            if (keep >= end - start)
            {
                return null;
            }
            return source.SubSequenceFormatted(start, start + keep);
        }
    }

    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend) =>
            new Java.Lang.String(source.ToString().Substring(start, end - start).ToUpperInvariant());
    }

    public interface ITextWatcher : IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }

    public class TextPaint : Paint
    {
        public int BgColor { get; set; }
        public int LinkColor { get; set; }
        public float BaselineShift { get; set; }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);

        public static bool IsEmpty(ICharSequence str) => str == null || str.Length() == 0;

        public static string Join(string delimiter, IEnumerable<object> tokens) => string.Join(delimiter, tokens);

        public sealed class TruncateAt : Java.Lang.Object
        {
            private TruncateAt()
            {
            }

            public static TruncateAt End { get; } = new TruncateAt();
            public static TruncateAt Middle { get; } = new TruncateAt();
            public static TruncateAt Start { get; } = new TruncateAt();
            public static TruncateAt Marquee { get; } = new TruncateAt();
        }
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63,
    }

    /// <summary>HTML to text: tags dropped, line breaks for br/p, entities decoded.</summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = source ?? string.Empty;
            text = System.Text.RegularExpressions.Regex.Replace(text, @"<\s*br\s*/?\s*>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, @"</\s*p\s*>", "\n\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]+>", string.Empty);
            text = System.Net.WebUtility.HtmlDecode(text);
            return new SpannableString(text.TrimEnd('\n'));
        }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod : IJavaObject
    {
        ICharSequence GetTransformationFormatted(ICharSequence source, View view);
        void OnFocusChanged(View view, ICharSequence sourceText, bool focused, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect);
    }

    public abstract class ReplacementTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public virtual ICharSequence GetTransformationFormatted(ICharSequence source, View view) => source;

        public virtual void OnFocusChanged(View view, ICharSequence sourceText, bool focused, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
        }
    }

    public class SingleLineTransformationMethod : ReplacementTransformationMethod
    {
        public override ICharSequence GetTransformationFormatted(ICharSequence source, View view) => source == null ? null : new Java.Lang.String(source.ToString().Replace('\n', ' ').Replace('\r', ' '));

        public static SingleLineTransformationMethod Instance { get; } = new SingleLineTransformationMethod();
    }

    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();

        public ICharSequence GetTransformationFormatted(ICharSequence source, View view) => source == null ? null : new Java.Lang.String(new string('•', source.Length()));

        public void OnFocusChanged(View view, ICharSequence sourceText, bool focused, FocusSearchDirection direction, Android.Graphics.Rect previouslyFocusedRect)
        {
        }
    }

    public class HideReturnsTransformationMethod : ReplacementTransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }

    public interface IMovementMethod : IJavaObject
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }

    public interface IKeyListener : IJavaObject
    {
    }

    public class DigitsKeyListener : Java.Lang.Object, IKeyListener
    {
        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener();
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    public abstract class MetricAffectingSpan : CharacterStyle
    {
        protected MetricAffectingSpan()
        {
        }

        protected MetricAffectingSpan(IntPtr javaReference, JniHandleOwnership transfer)
            : base()
        {
        }

        public abstract void UpdateMeasureState(TextPaint p);
    }

    public enum SpanAlign
    {
        Bottom = 0,
        Baseline = 1,
        Center = 2,
    }

    public abstract class ReplacementSpan : MetricAffectingSpan
    {
        public override void UpdateDrawState(TextPaint tp)
        {
        }

        public override void UpdateMeasureState(TextPaint p)
        {
        }
    }

    public abstract class DynamicDrawableSpan : ReplacementSpan
    {
        protected DynamicDrawableSpan(SpanAlign verticalAlignment)
        {
            VerticalAlignment = verticalAlignment;
        }

        public SpanAlign VerticalAlignment { get; }

        public abstract Drawable Drawable { get; }
    }

    public class ImageSpan : DynamicDrawableSpan
    {
        private readonly Drawable _drawable;

        public ImageSpan(Drawable drawable)
            : this(drawable, SpanAlign.Bottom)
        {
        }

        public ImageSpan(Drawable drawable, SpanAlign verticalAlignment)
            : base(verticalAlignment)
        {
            _drawable = drawable;
        }

        public override Drawable Drawable => _drawable;
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public ForegroundColorSpan(int color)
        {
            ForegroundColor = color;
        }

        public int ForegroundColor { get; }

        public override void UpdateDrawState(TextPaint tp)
        {
        }
    }

    public class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Color color)
        {
            BackgroundColor = color;
        }

        public int BackgroundColor { get; }

        public override void UpdateDrawState(TextPaint tp)
        {
        }
    }

    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style)
        {
            Style = style;
        }

        public TypefaceStyle Style { get; }

        public override void UpdateDrawState(TextPaint tp)
        {
        }

        public override void UpdateMeasureState(TextPaint p)
        {
        }
    }

    public class UnderlineSpan : CharacterStyle
    {
        public override void UpdateDrawState(TextPaint tp)
        {
        }
    }

    public class RelativeSizeSpan : MetricAffectingSpan
    {
        public RelativeSizeSpan(float proportion)
        {
            SizeChange = proportion;
        }

        public float SizeChange { get; }

        public override void UpdateDrawState(TextPaint tp)
        {
        }

        public override void UpdateMeasureState(TextPaint p)
        {
        }
    }

    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);

        public override void UpdateDrawState(TextPaint tp)
        {
        }
    }

    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url)
        {
            URL = url;
        }

        public string URL { get; }

        public override void OnClick(View widget)
        {
        }
    }
}
