/*
 * Shows an AdMob interstitial as soon as it finishes loading and passes its close on to callers.
 * AdmobInterstitial.Show builds a new InterstitialAd for the given ad unit, attaches an
 * InterstitialAdListener, starts a load, and relays that listener's AdClosed as its own event. The
 * listener's OnAdLoaded calls Show on the ad once IsLoaded is true. AdListener2 turns the SDK's
 * opened and closed callbacks into .NET events.
 */
using Android.App;
using Android.Gms.Ads;
using System;

namespace XamarinAndroid
{
    public class AdmobInterstitial
    {
        /// <summary>
        /// Replaced on every Show call, so each call creates, loads and shows a separate ad.
        /// </summary>
        InterstitialAd _ad;
        public event EventHandler AdClosed;
        public void Show(string adUnit)
        {
            var context = Application.Context;
            _ad = new InterstitialAd(context) { AdUnitId = adUnit };
            var adlistener = new InterstitialAdListener(_ad);

            // To bypass ready we call this 
            adlistener.OnAdLoaded();
            _ad.AdListener = adlistener;
            var requestBuilder = new AdRequest.Builder();
            _ad.LoadAd(requestBuilder.Build());
            adlistener.AdClosed += (mm, nn) =>
            {
                AdClosed?.Invoke(this,new EventArgs());
            }; 

        }
    }

    public class InterstitialAdListener : AdListener2
    {
        readonly InterstitialAd _ad;
        public InterstitialAdListener(InterstitialAd ad)
        {
            _ad = ad;
        }
        /// <summary>
        /// Overrides AdListener2's load callback so that a finished load leads straight to display,
        /// guarded by IsLoaded.
        /// </summary>
        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            if (_ad.IsLoaded)
            {
                _ad.Show();
            }
        }


    }

    public class AdListener2 : AdListener
    {
        public event EventHandler AdOpened;
        public event EventHandler AdClosed;
        public AdListener2()
        {
        }
        public override void OnAdOpened()
        {
            base.OnAdOpened();
            AdOpened?.Invoke(this,new EventArgs());
        }

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
        }

        /// <summary>
        /// Raises AdClosed without calling the base method.
        /// </summary>
        public override void OnAdClosed()
        {
            AdClosed?.Invoke(this, new EventArgs());
        }
    }

    public class InterstitialAdListenerReady : AdListener
    {
        readonly InterstitialAd _ad;
        public InterstitialAdListenerReady(InterstitialAd ad)
        {
            _ad = ad;
        }
        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            if (_ad.IsLoaded)
            {
                _ad.Show();
            }
        }


    }
}
