/*
 * Wraps a Google Mobile Ads interstitial. The constructor attaches a listener, sets the ad unit id
 * and starts the first load, and ShowAd displays the ad only after a load has finished.
 * AdvertisingListener receives the ad's lifecycle callbacks: it passes open and load through to
 * the base class and does nothing on close.
 */
using Android.Content;
using Android.Gms.Ads;

namespace XamarinAndroid.Core
{
    public class InterstitialAdvertising
    {
        InterstitialAd interstitialAd;

        public InterstitialAdvertising(Context context, string realAdUnitId = "ca-app-pub-3940256099942544/1033173712")
        {
            interstitialAd = new InterstitialAd(context);
            var listener = new AdvertisingListener(context);
            interstitialAd.AdUnitId = realAdUnitId;
            interstitialAd.AdListener = listener;
            LoadAd();
        }

        void LoadAd()
        {
            AdRequest.Builder builder = new AdRequest.Builder();
            interstitialAd.LoadAd(builder.Build());
        }

        /// <summary>
        /// When no ad is loaded, the call shows nothing, but with loadAd true it still requests
        /// another load so a later call has an ad ready.
        /// </summary>
        public void ShowAd(bool loadAd = false)
        {
            if (interstitialAd.IsLoaded)
            {
                interstitialAd.Show();
            }
            if (loadAd)
            {
                LoadAd();
            }
        }
    }

    public class AdvertisingListener : AdListener
    {
        private readonly Context _context;

        public AdvertisingListener(Context context)
        {
            _context = context;
        }

        public override void OnAdOpened()
        {
            base.OnAdOpened();
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
        }

        public override void OnAdClosed()
        {
        }
    }
}
