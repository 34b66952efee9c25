/*
 * Splits loading and showing of an AdMob interstitial so the caller decides when to display it.
 * IntertitialAdsReady keeps the ad unit. LoadAd creates a fresh InterstitialAd with an
 * InterstitialAdListener3 and starts loading, after which IsLoaded and ShowAds can be called. Both
 * of those read _ad, so LoadAd must run first. The listener's close callback is relayed as the
 * class's AdClosed event.
 */
using Android.App;
using Android.Gms.Ads;
using System;

namespace XamarinAndroid
{
    public class IntertitialAdsReady
    {
        InterstitialAd _ad;
        public event EventHandler AdClosed;
        string AdUnit { get; }
        public IntertitialAdsReady(string adUnit)
        {
            AdUnit = adUnit;
        }
        public void LoadAd()
        {
            var context = Application.Context;
            _ad = new InterstitialAd(context) { AdUnitId = AdUnit };
            var adlistener = new InterstitialAdListener3(_ad);
            adlistener.AdClosed += (mm, nn) =>
            {
                AdClosed?.Invoke(this,new EventArgs());
            };

            // To bypass ready we call this 
           adlistener.OnAdLoaded();
            _ad.AdListener = adlistener;
            var requestBuilder = new AdRequest.Builder();
            _ad.LoadAd(requestBuilder.Build());

        }

        public bool IsLoaded() => _ad.IsLoaded;
        public void ShowAds()
        { 
                // Does nothing if the load has not finished yet, so the caller can check IsLoaded
                // and try again later.
                if (_ad.IsLoaded)
                {
                    _ad.Show();
                }
        } 
    }

    public class InterstitialAdListener3 : AdListener3
    {
        readonly InterstitialAd _ad;
        public InterstitialAdListener3(InterstitialAd ad)
        {
            _ad = ad;
        }
        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
           
        }
    }

    public class AdListener3 : AdListener
    {
        public event EventHandler AdOpened;
        public event EventHandler AdClosed;
        public AdListener3()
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
        }

        public override void OnAdClosed()
        {
            AdClosed?.Invoke(this, new EventArgs());
        }
    }
}
