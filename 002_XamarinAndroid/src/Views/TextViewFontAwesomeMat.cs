/*
 * A TextView whose text is drawn with the MaterialIconsRegular.ttf asset. Every constructor path
 * runs Init, so inflated and coded views look the same.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using XamarinAndroid;

namespace XamarinAndroid.Views
{
    public class TextViewFontAwesomeMat : TextView
    {
        public TextViewFontAwesomeMat(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        public TextViewFontAwesomeMat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public TextViewFontAwesomeMat(Context context) : base(context)
        {
            Init();
        }

        private void Init()
        {
            // Each view loads the font from the app's assets, so the asset must be present. Bold
            // style is then requested on top of it.
            var typeface = Typeface.CreateFromAsset(Context.Assets, "MaterialIconsRegular.ttf");
            SetTypeface(typeface, TypefaceStyle.Bold);
        }
    }
}
