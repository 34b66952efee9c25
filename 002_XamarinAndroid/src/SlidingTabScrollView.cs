using Android.Content;
using Android.Util;
using Android.Widget;

namespace XamarinAndroid
{
    /// <summary>
    /// Horizontal strip with one tab for each entry of TabHeaders; once a pager is attached, a
    /// tapped tab moves it to that page.
    /// </summary>
    public class SlidingTabScrollView : HorizontalScrollView
    {
        /// <summary>
        /// Shared by every strip; set by the fragment before its layout is inflated.
        /// </summary>
        public static string[] TabHeaders { get; set; }

        private AndroidX.ViewPager.Widget.ViewPager viewPager;

        public SlidingTabScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // A scroll view hosts a single child, so the tabs sit in one horizontal row inside it.
            var tabStrip = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            for (int i = 0; i < (TabHeaders?.Length ?? 0); i++)
            {
                int position = i;
                var tab = new TextView(context) { Text = TabHeaders[i], Clickable = true };
                tab.Click += (sender, e) =>
                {
                    if (viewPager != null)
                        viewPager.CurrentItem = position;
                };
                tabStrip.AddView(tab);
            }
            AddView(tabStrip);
        }

        public AndroidX.ViewPager.Widget.ViewPager ViewPager
        {
            set => viewPager = value;
        }
    }
}
