/*
 * Loads the three ad formats once at startup, using unit ids set in the inspector: a smart banner
 * fixed to the bottom of the screen, an interstitial and the shared rewarded video. Other scripts
 * find this component with FindObjectOfType and call ShowInterstitial or ShowRewardedVideo. Each
 * show is followed by a new load request so that a later call has an ad ready. A rewarded video
 * that pays out gives the player one more life through PlayerController.RespawnPlayer.
 */
using UnityEngine;

using GoogleMobileAds;
using GoogleMobileAds.Api;

public class Admob_Runner : MonoBehaviour
{
    public string _bannerId;
    public string _interstitialId;
    public string _videoId;
    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd videoView;

    void Start()
    {
        RequestBanner();
        RequestInterstitial();
        LoadRewardedVideoAd();
    }

    private void RequestBanner()
    {
        bannerView = new BannerView(_bannerId, AdSize.SmartBanner, AdPosition.Bottom);
        AdRequest adRequest = new AdRequest.Builder().Build();
        bannerView.LoadAd(adRequest);
    }

    private void RequestInterstitial()
    {
        interstitial = new InterstitialAd(_interstitialId);
        interstitial.OnAdClosed += InterstitialHandelClosed;
        AdRequest adRequest = new AdRequest.Builder().Build();
        interstitial.LoadAd(adRequest);
    }

    private void LoadRewardedVideoAd()
    {

        videoView = RewardBasedVideoAd.Instance;
        AdRequest adRequest = new AdRequest.Builder().Build();
        videoView.LoadAd(adRequest, _videoId);

        // RewardBasedVideoAd.Instance is shared, so the handler is added once at startup. The
        // video is loaded again each time it is shown.
        videoView.OnAdRewarded += VideoHandelReward;
    }
    void InterstitialHandelClosed(object sender, System.EventArgs args)
    {
        Debug.Log("Interstitial closed");
    }

    void VideoHandelReward(object sender, System.EventArgs args)
    {
        // Takes the first PlayerController found in the scene, so the reward goes to whichever
        // player object is active.
        FindObjectOfType<PlayerController>().RespawnPlayer();
    }

    public void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
        // This runs whether or not an ad was shown, so each call replaces the field with a new
        // InterstitialAd, attaches the closed handler to it and starts its load.
        RequestInterstitial();
    }

    public void ShowRewardedVideo()
    {
        if (videoView.IsLoaded())
        {
            videoView.Show();
            // The next video is requested right after Show. If no video was loaded, nothing is
            // shown and no new load starts here.
            AdRequest adRequest = new AdRequest.Builder().Build();
            videoView.LoadAd(adRequest, _videoId);
        }
    }

}
