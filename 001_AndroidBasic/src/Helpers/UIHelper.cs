/*
 * Converts pixels to dp with the context's display density, truncating; 45 at 1.5 gives 30.
 */
using Android.Content;
using Android.Util;

namespace Android.Basic.Helpers
{
    public class UIHelper
    {
        public static int PixelsToDp(Context context, float pixelValue)
        {
            var dp = (int)(pixelValue / context.Resources.DisplayMetrics.Density);
            return dp;
        }
    }
}
