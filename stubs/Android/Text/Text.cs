// Stand-in for Mono.Android's Android.Text: spannable text kept as plain text with span records, input filters, text events.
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
        TextFlagMultiLine = 131072,
        TextVariationEmailAddress = 32,
        TextVariationPersonName = 96,
        TextVariationPostalAddress = 112,
        TextVariationPassword = 128,
        NumberFlagDecimal = 8192,
    }
    [Flags]
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
    }
    public interface ISpanned : ICharSequence
    {
    }
    public interface ISpannable : ISpanned
    {
    }
    public interface IEditable : ISpannable
    {
    }
    public class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private readonly System.Text.StringBuilder _text = new System.Text.StringBuilder();
        private readonly List<SpanRecord> _spans = new List<SpanRecord>();
        public SpannableStringBuilder() { }
        public SpannableStringBuilder(string text) => _text.Append(text);
        public SpannableStringBuilder(ICharSequence text) => AppendInternal(text);
        public int Length() => _text.Length;
        /// <summary>
        /// Only the characters are copied, so spans inside the range are lost, while Android's
        /// subSequence keeps them.
        /// </summary>
        public ICharSequence SubSequenceFormatted(int start, int end) => new SpannableStringBuilder(_text.ToString(start, end - start));
        public override string ToString() => _text.ToString();
        public IEnumerator<char> GetEnumerator() => _text.ToString().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public SpannableStringBuilder Append(string text)
        {
            _text.Append(text);
            return this;
        }
        public SpannableStringBuilder Append(ICharSequence text)
        {
            AppendInternal(text);
            return this;
        }
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Start and end are not checked against the text length, unlike Android, which throws
            // for a span outside the text.
            _spans.RemoveAll(s => ReferenceEquals(s.What, what));
            _spans.Add(new SpanRecord(what, start, end, flags));
        }
        private void AppendInternal(ICharSequence text)
        {
            if (text == null) { return; }
            var offset = _text.Length;
            _text.Append(text.ToString());
            if (text is SpannableStringBuilder other)
            {
                foreach (var span in other._spans) { _spans.Add(new SpanRecord(span.What, span.Start + offset, span.End + offset, span.Flags)); }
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
    public interface IInputFilter : IJavaObject
    {
        ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) => Max = max;
        public int Max { get; }
        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var keep = Max - ((dest?.Length() ?? 0) - (dend - dstart));
            if (keep <= 0) { return new Java.Lang.String(string.Empty); }
            if (keep >= end - start) { return null; }
            // The cut falls at the limit even between the two halves of a surrogate pair, whereas
            // Android's LengthFilter steps back one char to keep the pair whole.
            return source.SubSequenceFormatted(start, start + keep);
        }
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
        public AfterTextChangedEventArgs(IEditable editable) => Editable = editable;
        public IEditable Editable { get; }
    }
    public class TextPaint : Paint { }
}
