/*
 * A TextView whose text is drawn with the business.ttf asset. Each of its three constructors ends
 * by calling Init, which applies that font.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using XamarinAndroid;

namespace XamarinAndroid.Views
{
    public class TextViewFontAwesomeBus : TextView
    {
        public TextViewFontAwesomeBus(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        public TextViewFontAwesomeBus(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public TextViewFontAwesomeBus(Context context) : base(context)
        {
            Init();
        }

        private void Init()
        {
            // Each view loads the font from the app's assets, so this file name must exist there.
            // Bold style is requested as well.
            var typeface = Typeface.CreateFromAsset(Context.Assets, "business.ttf");
            SetTypeface(typeface, TypefaceStyle.Bold);
        }
    }
}
