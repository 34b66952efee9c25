// Stand-in for Xamarin.GooglePlayServices.Ads: a blank ad loads only while the device is online
// (reported on the main thread, as the SDK does); a shown full-screen ad stays over the app until
// the back key closes it.
using System;
using Android.Content;
using Android.Views;
using StandIn;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        /// <summary>
        /// Initialize does nothing here, while the SDK starts up and fetches its configuration.
        /// </summary>
        public static void Initialize(Context context, string applicationCode) { }
        public static Reward.IRewardedVideoAd GetRewardedVideoAdInstance(Context context) => new Reward.RewardedVideoAd();
    }

    public class AdRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            /// <summary>
            /// Build gives an empty request, taking none of the options the SDK's builder accepts.
            /// </summary>
            public AdRequest Build() => new();
        }
    }

    public class AdSize : Java.Lang.Object
    {
        public static readonly AdSize SmartBanner = new();

        /// <summary>Smart banners are 32, 50 or 90 dp high, by the screen's height in dp.</summary>
        public int GetHeightInPixels(Context context)
        {
            var m = context.Resources.DisplayMetrics;
            float dp = m.HeightPixels / m.Density;
            return (int)((dp <= 400 ? 32 : dp <= 720 ? 50 : 90) * m.Density);
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdOpened() { }
        public virtual void OnAdClosed() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
    }

    static class AdLoading
    {
        public static void Load(string kind, string unit, Action loaded, Action failed) =>
            Phone.Main.Post(() =>
            {
                // Being online is the only check, so every load made while online succeeds after
                // one post to the main thread; the real SDK can also fail for other reasons, for
                // instance when no ad fills the request.
                if (!Phone.Online) { failed(); return; }
                Phone.Print("ad", kind + " loaded " + unit);
                loaded();
            });
    }

    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context) { }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool Loaded { get; private set; }

        public void LoadAd(AdRequest request) =>
            AdLoading.Load("banner", AdUnitId, () => { Loaded = true; AdListener?.OnAdLoaded(); }, () => AdListener?.OnAdFailedToLoad(2));

        public override string Describe() => Loaded ? "[blank ad]" : "";
    }

    /// <summary>A full-screen ad over the app; back closes it.</summary>
    public class AdWindow : Window
    {
        readonly string kind;
        readonly Action closed;
        AdWindow(Context context, string kind, Action closed) : base(context) { this.kind = kind; this.closed = closed; }

        public static void Show(Context context, string kind, string unit, Action closed)
        {
            Phone.Print("ad", kind + " shown " + unit);
            Windows.Show(new AdWindow(context, kind, closed));
        }

        public override string Title => kind + " ad (back closes it)";

        public override void Back()
        {
            Windows.Remove(this);
            closed();
        }
    }

    public class InterstitialAd : Java.Lang.Object
    {
        readonly Context context;
        public InterstitialAd(Context context) { this.context = context; }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request) =>
            AdLoading.Load("interstitial", AdUnitId, () => { IsLoaded = true; AdListener?.OnAdLoaded(); }, () => AdListener?.OnAdFailedToLoad(2));

        public void Show()
        {
            if (!IsLoaded) return;
            IsLoaded = false;
            AdWindow.Show(context, "interstitial", AdUnitId, () => AdListener?.OnAdClosed());
            AdListener?.OnAdOpened();
        }
    }
}

namespace Android.Gms.Ads.Reward
{
    public interface IRewardItem
    {
        int Amount { get; }
    }

    public interface IRewardedVideoAdListener
    {
        void OnRewardedVideoAdClosed();
        void OnRewardedVideoAdFailedToLoad(int errorCode);
        void OnRewardedVideoAdLoaded();
        void OnRewardedVideoAdOpened();
        /// <summary>
        /// This listener has no OnRewarded or OnRewardedVideoCompleted, which the SDK's listener
        /// has, so a shown rewarded ad here never grants a reward.
        /// </summary>
        void OnRewardedVideoStarted();
    }

    public interface IRewardedVideoAd
    {
        IRewardedVideoAdListener RewardedVideoAdListener { get; set; }
        bool IsLoaded { get; }
        void LoadAd(string adUnitId, AdRequest adRequest);
        void Show();
        void Pause(Context context);
        void Resume(Context context);
        void Destroy(Context context);
    }

    class RewardedVideoAd : Java.Lang.Object, IRewardedVideoAd
    {
        public IRewardedVideoAdListener RewardedVideoAdListener { get; set; }
        public bool IsLoaded { get; private set; }
        string unit;

        public void LoadAd(string adUnitId, AdRequest adRequest)
        {
            unit = adUnitId;
            AdLoading.Load("rewarded", adUnitId, () => { IsLoaded = true; RewardedVideoAdListener?.OnRewardedVideoAdLoaded(); },
                () => RewardedVideoAdListener?.OnRewardedVideoAdFailedToLoad(2));
        }

        public void Show()
        {
            if (!IsLoaded) return;
            IsLoaded = false;
            AdWindow.Show(Android.App.Application.Context, "rewarded", unit, () => RewardedVideoAdListener?.OnRewardedVideoAdClosed());
            RewardedVideoAdListener?.OnRewardedVideoAdOpened();
            RewardedVideoAdListener?.OnRewardedVideoStarted();
        }

        /// <summary>
        /// Pause, Resume and Destroy do nothing here, while the SDK uses them to pause, resume and
        /// release the ad.
        /// </summary>
        public void Pause(Context context) { }
        public void Resume(Context context) { }
        public void Destroy(Context context) { }
    }
}
