/*
 * Connects the game's AdNetwork calls to the IronSource SDK. init attaches the handlers to
 * IronSourceEvents once and only then starts IronSource.Agent with appKey. After that, the banner,
 * rewarded and interstitial methods each call a single Agent method. The rewarded open and close
 * events are wrapped so that game activities are switched off while the ad shows, and the
 * banner-loaded event updates bannerStatus.
 */
using UnityEngine;

/// <summary>
/// AdNetwork adapter for the IronSource SDK: calls IronSource.Agent and forwards the SDK's events to
/// AdsManager (reward, close, clicks, interstitial close) and to bannerStatus.
/// </summary>
public class IronSourceAdNetwork : AdNetwork
{
    public string appKey = "";
    /// <summary>
    /// Set on the first init so the handlers are attached only once; attaching the same handler
    /// twice would make every SDK event call it twice.
    /// </summary>
    bool inited;

    public override void init()
    {
        if (inited) return;
        inited = true;
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        // AdsManager.instance is read here, at init time, so it must already exist when init runs;
        // each delegate stays bound to that instance.
        IronSourceEvents.onRewardedVideoAdEndedEvent += AdsManager.instance.RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += AdsManager.instance.RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent += AdsManager.instance.RewardedVideoClickedEvent;
        IronSourceEvents.onInterstitialAdReadyEvent += AdsManager.instance.InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += AdsManager.instance.InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += AdsManager.instance.InterstitialAdClosedEvent;
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        // Started after every handler is attached, so events raised once the SDK is running reach
        // them.
        IronSource.Agent.init(appKey);
    }

    void RewardedVideoAdOpenedEvent()
    {
        // Passes true while a rewarded video is on screen; the close handler passes false before
        // AdsManager handles the close.
        AdsManager.instance.ToggleGameActivities(true);
    }

    void RewardedVideoAdClosedEvent()
    {
        AdsManager.instance.ToggleGameActivities(false);
        AdsManager.instance.RewardedVideoAdClosedEvent();
    }

    void BannerAdLoadedEvent()
    {
        // loadBanner sets LOADING; this handler moves the status to LOADED when the SDK reports
        // the banner ready.
        bannerStatus = BANNER_STATUS.LOADED;
    }

    public override void loadBanner()
    {
        bannerStatus = BANNER_STATUS.LOADING;
        IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
    }

    public override void showBanner()
    {
        IronSource.Agent.displayBanner();
    }

    public override void hideBanner()
    {
        IronSource.Agent.hideBanner();
    }

    public override void showAdVideo()
    {
        IronSource.Agent.showRewardedVideo();
    }

    public override void cacheAdVideo()
    {
        // Rewarded videos are loaded by the SDK itself; there is nothing to ask for.
    }

    public override bool isAdVideoAvailable()
    {
        // Asked of the SDK on each call, since cacheAdVideo requests nothing.
        return IronSource.Agent.isRewardedVideoAvailable();
    }

    public override void showInterstitialVideo()
    {
        IronSource.Agent.showInterstitial();
    }

    public override void cacheInterstitialVideo()
    {
        IronSource.Agent.loadInterstitial();
    }

    public override bool isInterstitialVideoAvailable()
    {
        return IronSource.Agent.isInterstitialReady();
    }
}
