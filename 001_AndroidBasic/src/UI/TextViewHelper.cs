/*
 * Styles part of a TextView's text in place: it colors the first match of a substring, bolds it
 * with an optional color, or underlines the whole text through paint flags.
 */
using Android.Graphics;
using Android.Widget;
using Android.Text;
using Android.Text.Style;
using Java.Lang;

namespace Android.Basic.UI
{
    public class TextViewHelper
    {
        public static void SetSpannableColor(TextView textView, string colorize, Color color)
        {
            if (string.IsNullOrEmpty(textView.Text))
                return;

            // Only the first occurrence is styled; for example, coloring "5" in "Total: 5" gives a
            // span from 7 to 8.
            int indexOf = textView.Text.IndexOf(colorize);
            int indexOfEnd = (indexOf + colorize.Length);

            // A missing substring gives -1 and returns before any span is built.
            if (indexOf == -1 || indexOfEnd == -1) return;

            var ss = new SpannableString(textView.Text);

            ss.SetSpan(new ForegroundColorSpan(color), indexOf, indexOfEnd,SpanTypes.Composing);
            // The span is built over the plain text, so this replaces any styling the view had
            // before.
            textView.TextFormatted = ss;
        }

        public static void SetUnderlineText(TextView textView)
        {
            // Adds underline to the paint flags already set, such as anti-aliasing.
            textView.PaintFlags |= PaintFlags.UnderlineText;
        }

        public static void SetTextBold(TextView textView, string textToBold, Color? textColor = null)
        {
            if (string.IsNullOrEmpty(textView.Text))
                return;

            string fullText = textView.Text;
            SpannableStringBuilder builder = new SpannableStringBuilder();

            int start = fullText.IndexOf(textToBold);
            int end = start + textToBold.Length;

            if (start == -1)
                return;

            builder.Append(fullText);
            builder.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), start,
                end, 0);

            // The color span covers the same range as the bold span.
            if (textColor != null)
                builder.SetSpan(new ForegroundColorSpan(textColor.Value), start,
                    end, SpanTypes.Composing);
            textView.TextFormatted = builder;
        }

    }
}
