/*
 * Converts pixels to dp by dividing by the system density, truncating; 300 at 2.0 gives 150.
 */
using Android.Content.Res;

namespace Android.Basic.Extensions
{
    public static class CommonExtensions
    {
        public static int ToDp(this int pixels)
        {
            return (int)(pixels / Resources.System.DisplayMetrics.Density);
        }        
    }   
}
