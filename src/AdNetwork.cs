using UnityEngine;

/// <summary>
/// Base of the ad-network adapters that AdsManager drives (mainAdn, secondaryAdn); the scene gives
/// IronSourceAdNetwork.
/// </summary>
public abstract class AdNetwork : MonoBehaviour
{
    public enum BANNER_STATUS { LOADING, LOADED, FAILED }

    [HideInInspector]
    public BANNER_STATUS bannerStatus = BANNER_STATUS.LOADING;

    public abstract void init();
    public abstract void loadBanner();
    public abstract void showBanner();
    public abstract void hideBanner();
    public abstract void showAdVideo();
    public abstract void cacheAdVideo();
    public abstract bool isAdVideoAvailable();
    public abstract void showInterstitialVideo();
    public abstract void cacheInterstitialVideo();
    public abstract bool isInterstitialVideoAvailable();
}
