/*
 * Places a smart-banner ad at the bottom of an activity's RelativeLayout and pushes the content
 * LinearLayout up by the banner's height so the two don't overlap. Both public methods follow the
 * same steps: look up the two views by id, initialize the ads SDK, create the banner, attach it
 * bottom-center, set the content margin, then load a request. The search variant also raises the
 * static AdmobAdLoaded event when a load finishes. It watches the parent's layout too, hiding the
 * banner and dropping the margin while the keyboard shrinks the screen. AdListener turns the SDK
 * callbacks into the C# events these handlers use.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace Android.Basic.Helpers
{
    public class AdViewHelper
    {
        public static void AddAdmobBanner(AppCompatActivity context, int parentRelativeLayoutId
            , int contentLinearLayoutId, string appId, string addUnitId)
        {
            // Both ids must name views of these types in the activity's current layout; if a
            // lookup returns null, the AddView or LayoutParameters call below throws.
            RelativeLayout parentLayout = context.FindViewById<RelativeLayout>(parentRelativeLayoutId);
            LinearLayout contentLayout = context.FindViewById<LinearLayout>(contentLinearLayoutId);
            MobileAds.Initialize(context, appId);
            var adView = new AdView(context);
            adView.AdSize = AdSize.SmartBanner;
            adView.AdUnitId = addUnitId;
            // The banner's height in pixels becomes the content's bottom margin, so the banner does
            // not cover content.
            int heightPixels = AdSize.SmartBanner.GetHeightInPixels(context);
            parentLayout.AddView(adView);
            var adparams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);

            adparams.AddRule(LayoutRules.AlignParentBottom);
            adparams.AddRule(LayoutRules.CenterHorizontal);
            adView.LayoutParameters = adparams;

            // New RelativeLayout params replace whatever params the content had, so any rules it
            // carried are lost; it ends up full width, wrapping its height, with room left at the
            // bottom.
            var linearParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent)
            {
                BottomMargin = heightPixels
            };

            contentLayout.LayoutParameters = linearParams;

            var adRequest = new AdRequest.Builder()
                            .Build();
            adView.LoadAd(adRequest);
            var listener = new AdListener();

            listener.AdOpened += (b, c) =>
            {
            };

            adView.AdListener = listener;
        }

        /// <summary>
        /// Static, so one subscription hears every banner made by AddAdmobBannerWithSearch; the
        /// sender is that banner's AdView and the args are null.
        /// </summary>
        public static event EventHandler AdmobAdLoaded;

        public static void AddAdmobBannerWithSearch(AppCompatActivity context, int parentRelativeLayoutId
            , int contentLinearLayoutId, string appId, string addUnitId)
        {
            var parent = context.FindViewById<RelativeLayout>(parentRelativeLayoutId);
            var content = context.FindViewById<LinearLayout>(contentLinearLayoutId);

            MobileAds.Initialize(context, appId);

            var adView = new AdView(context);
            adView.AdSize = AdSize.SmartBanner;
            adView.AdUnitId = addUnitId;
            int heightPixels = AdSize.SmartBanner.GetHeightInPixels(context);

            parent.AddView(adView);
            var adparams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent);

            adparams.AddRule(LayoutRules.AlignParentBottom);
            adparams.AddRule(LayoutRules.CenterHorizontal);
            adView.LayoutParameters = adparams;

            var linearParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent)
            {
                BottomMargin = heightPixels
            };

            content.LayoutParameters = linearParams;
            var adRequest = new AdRequest.Builder()
                .Build();

            adView.LoadAd(adRequest);
            var listener = new AdListener();

            // Forwards each successful load to AdmobAdLoaded, with this banner as sender.
            listener.AdLoaded += (b, c) =>
            {
                AdmobAdLoaded?.Invoke(adView, null);
            };

            adView.AdListener = listener;
            // Each banner keeps its own reference height and keyboard flag, so screens of other
            // heights don't share them.
            int MainLayoutFixedHeight = 0;
            bool IsKeyboardOpen = false;
            // Keyboard detection by height: when the parent becomes shorter than its tallest
            // measured height, the keyboard is taken as open. The banner and its margin are then
            // removed so content uses the freed space.
            parent.ViewTreeObserver.GlobalLayout += (ee, gi) =>
            {
                int currentLayoutHeight = parent.Height;
                // The tallest layout of this parent, the one without the keyboard, is the
                // reference.
                if (currentLayoutHeight > MainLayoutFixedHeight)
                    MainLayoutFixedHeight = currentLayoutHeight;

                if (adView == null) { return; }

                // Example: the first layout at 1800 px sets the reference; the keyboard brings it
                // to 1100, so the banner goes and the margin becomes 0; back at 1800 the else
                // branch restores both.
                if (currentLayoutHeight < MainLayoutFixedHeight)
                {
                    // Only state changes act: reassigning LayoutParameters asks for another layout
                    // pass, which raises GlobalLayout again, and the flag keeps that pass from
                    // repeating the work.
                    if (IsKeyboardOpen)
                        return;
                    IsKeyboardOpen = true;
                    // Gone, unlike Invisible, takes the banner out of layout, so it leaves no
                    // blank space.
                    adView.Visibility = Android.Views.ViewStates.Gone;
                    linearParams.BottomMargin = 0;
                    // linearParams is the object assigned earlier; changing its margin field alone
                    // does not request a layout, so it is assigned again to apply.
                    content.LayoutParameters = linearParams;
                }
                else
                {
                    if (!IsKeyboardOpen)
                        return;
                    IsKeyboardOpen = false;
                    adView.Visibility = Android.Views.ViewStates.Visible;
                    linearParams.BottomMargin = heightPixels;
                    content.LayoutParameters = linearParams;

                }
            };
        }
    }

    /// <summary>
    /// Turns the ad SDK callbacks into C# events. OnAdClosed does not call base.
    /// </summary>
    class AdListener : Android.Gms.Ads.AdListener
    {
        /// <summary>
        /// Each event is raised after the matching SDK callback, with this listener as sender and a
        /// new EventArgs.
        /// </summary>
        public event EventHandler AdOpened;
        public event EventHandler AdLoaded;
        public event EventHandler AdClosed;
        public AdListener()
        {

        }

        public override void OnAdOpened()
        {
            base.OnAdOpened();
            AdOpened?.Invoke(this, new EventArgs());
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            AdLoaded?.Invoke(this, new EventArgs());
        }

        public override void OnAdClosed()
        {
            AdClosed?.Invoke(this, new EventArgs());
        }
    }
}
