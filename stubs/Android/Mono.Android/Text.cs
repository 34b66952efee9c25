// Stand-in for Mono.Android's Android.Text and Android.Text.Style: styled text keeps its characters
// and the spans set on it.
using System.Collections.Generic;
using System.Text;
using Android.Graphics;

namespace Android.Text
{
    /// <summary>
    /// Spans are only listed: SetSpan ignores the flags, adds the same object again instead of
    /// moving it, and throws System.IndexOutOfRangeException where Android throws
    /// IndexOutOfBoundsException.
    /// </summary>
    public enum SpanTypes { ExclusiveExclusive = 33, Composing = 256 }

    public abstract class SpannedText : Java.Lang.Object, Java.Lang.ICharSequence
    {
        protected readonly StringBuilder Chars = new();
        public List<(Java.Lang.Object What, int Start, int End)> Spans { get; } = new();

        public int Length() => Chars.Length;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > Chars.Length || start > end)
                throw new System.IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + Chars.Length);
            Spans.Add((what, start, end));
        }

        public override string ToString() => Chars.ToString();
    }

    public class SpannableString : SpannedText
    {
        public SpannableString(string source) { Chars.Append(source); }
    }

    public class SpannableStringBuilder : SpannedText
    {
        public SpannableStringBuilder Append(string text) { Chars.Append(text); return this; }
    }
}

namespace Android.Text.Style
{
    public class UnderlineSpan : Java.Lang.Object { }

    public class StyleSpan : Java.Lang.Object
    {
        public TypefaceStyle Style { get; }
        public StyleSpan(TypefaceStyle style) { Style = style; }
    }

    public class ForegroundColorSpan : Java.Lang.Object
    {
        public Color ForegroundColor { get; }
        public ForegroundColorSpan(Color color) { ForegroundColor = color; }
    }
}
