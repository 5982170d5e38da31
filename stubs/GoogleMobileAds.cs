// Stand-in for Google Mobile Ads for Unity, not the ad service: no network. LoadAd makes an ad loaded
// at once; showing a loaded ad prints a line and raises its event as if the user watched it through.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class BannerView
    {
        string id;

        /// <summary>
        /// The size and position are ignored and nothing appears on screen; the real BannerView
        /// displays the banner at the given position.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            id = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("Banner ad loaded: " + id);
        }
    }

    public class Ad
    {
        protected string id;
        protected bool loaded;

        public bool IsLoaded()
        {
            return loaded;
        }

        protected void Show(string kind, EventHandler<EventArgs> done)
        {
            loaded = false;
            Console.WriteLine(kind + " ad shown: " + id);
            done?.Invoke(this, EventArgs.Empty);
        }
    }

    public class InterstitialAd : Ad
    {
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            id = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public void Show()
        {
            Show("Interstitial", OnAdClosed);
        }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            id = adUnitId;
            loaded = true;
        }

        public void Show()
        {
            Show("Rewarded video", OnAdRewarded);
        }
    }
}
