/*
 * A TextView whose text is drawn with the FontAwesome5Solid.otf asset. All three constructors call
 * Init, which installs that font on the view.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using XamarinAndroid;

namespace XamarinAndroid.Views
{
    public class TextViewFontAwesomeSolid : TextView
    {
        public TextViewFontAwesomeSolid(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        public TextViewFontAwesomeSolid(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public TextViewFontAwesomeSolid(Context context) : base(context)
        {
            Init();
        }

        private void Init()
        {
            // The font is read from the app's assets when each view is built, so the file must
            // exist there. Bold style is applied as well.
            var typeface = Typeface.CreateFromAsset(Context.Assets, "FontAwesome5Solid.otf");
            SetTypeface(typeface, TypefaceStyle.Bold);
        }
    }
}
