using UnityEngine;

/// <summary>
/// Base of the ad-network adapters that AdsManager drives (mainAdn, secondaryAdn). The base itself
/// has no network: nothing is available and every request does nothing.
/// </summary>
public class AdNetwork : MonoBehaviour
{
    public enum BANNER_STATUS { LOADING, LOADED, FAILED }

    [HideInInspector]
    public BANNER_STATUS bannerStatus = BANNER_STATUS.LOADING;

    public virtual void init() { }
    public virtual void loadBanner() { }
    public virtual void showBanner() { }
    public virtual void hideBanner() { }
    public virtual void showAdVideo() { }
    public virtual void cacheAdVideo() { }
    public virtual bool isAdVideoAvailable() { return false; }
    public virtual void showInterstitialVideo() { }
    public virtual void cacheInterstitialVideo() { }
    public virtual bool isInterstitialVideoAvailable() { return false; }
}
