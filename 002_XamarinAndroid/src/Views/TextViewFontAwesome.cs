/*
 * A TextView whose text is drawn with the fontawesomewebfont.ttf asset. Every constructor, whether
 * for layout inflation or for code, runs Init to apply it.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using XamarinAndroid;

namespace XamarinAndroid.Views
{
    public class TextViewFontAwesome : TextView
    {
        public TextViewFontAwesome(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        public TextViewFontAwesome(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public TextViewFontAwesome(Context context) : base(context)
        {
            Init();
        }

        private void Init()
        {
            // Each view loads the font itself from the app's assets, so the file must be there.
            // Bold style is requested on top of it.
            var typeface = Typeface.CreateFromAsset(Context.Assets, "fontawesomewebfont.ttf");
            SetTypeface(typeface, TypefaceStyle.Bold);
        }
    }
}
