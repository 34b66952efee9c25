/*
 * Holds the rewarded video ad instance for a context and acts as its listener, deriving from
 * Java.Lang.Object so it can be registered on the Java side. The constructor registers this object
 * and starts a load. A new load is requested after the video is closed or completed, and
 * LoadRewardAd skips the request while an ad is already loaded. Pause, Resume and OnDestroy pass
 * the stored context to the ad for the matching activity lifecycle steps.
 */
using System;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Reward;
using Android.Runtime;
using Java.Interop;

namespace XamarinAndroid.Core
{
    public class RewardedViewAd : Java.Lang.Object, IRewardedVideoAdListener
    {
        IRewardedVideoAd rewardedVideoAd;
        Context _context;

        public RewardedViewAd(Context context)
        {
            _context = context;
            rewardedVideoAd = MobileAds.GetRewardedVideoAdInstance(context);
            rewardedVideoAd.RewardedVideoAdListener = this;
            LoadRewardAd();
        }

        void LoadRewardAd()
        {
            if (!rewardedVideoAd.IsLoaded)
            {
                rewardedVideoAd.LoadAd("YOUR_REWARDED_AD_UNIT_ID", new AdRequest.Builder().Build());
            }
        }

        void StartRewardedVideoAd()
        {
            if (rewardedVideoAd.IsLoaded)
            {
                rewardedVideoAd.Show();
            }
        }

        public void OnRewarded(IRewardItem reward)
        {
            var amount = reward.Amount;
        }

        public void OnRewardedVideoAdClosed()
        {
            LoadRewardAd();
        }

        public void OnRewardedVideoAdFailedToLoad(int errorCode)
        {
        }

        public void OnRewardedVideoAdLeftApplication()
        {
        }

        public void OnRewardedVideoAdLoaded()
        {
        }

        public void OnRewardedVideoAdOpened()
        {
        }

        public void OnRewardedVideoCompleted()
        {
            LoadRewardAd();
        }

        public void OnRewardedVideoStarted()
        {
        }

        public void Pause()
        {
            rewardedVideoAd.Pause(_context);
        }

        public void Resume()
        {
            rewardedVideoAd.Resume(_context);
        }

        public void OnDestroy()
        {
            rewardedVideoAd.Destroy(_context);
        }
        /// <summary>
        /// The new modifier hides the inherited Dispose rather than overriding it, so this method
        /// runs only when called through a RewardedViewAd-typed reference; it just calls the base.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
        }
    }
}
