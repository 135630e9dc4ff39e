/*
 * Persistent singleton that fronts an AdNetwork object for banners, interstitials and rewarded
 * videos, and turns network callbacks into in-game rewards. Start makes mainAdn the active
 * network, loads the banner and precaches videos. Show requests go through adn, and the public
 * *Event methods are callbacks that record analytics, recache and grant rewards. The shared
 * adsTime stamp throttles interstitials. rewardType, source, currItem and the reward flags carry a
 * pending request from ShowRewardAds to the reward and close callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdsManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake. Any later copy destroys itself, so one manager survives scene loads.
    /// </summary>
    public static AdsManager instance;
    Transform source;
    /// <summary>
    /// Time.time of the last interstitial close, granted reward or app resume.
    /// RequestInterstitialVideo measures the remote AdsTime gap from it.
    /// </summary>
    float adsTime;
    

    [HideInInspector]
    public AdNetwork adn;

    public AdNetwork mainAdn,secondaryAdn;

    public List<string> secondaryCountries;

    ShopItem currItem;
    /// <summary>
    /// Reward kind of the last rewarded request; the reward callback switches on it to decide what
    /// to grant.
    /// </summary>
    VIDEOREWARD rewardType = VIDEOREWARD.SKIPABLE;
    VIDEOREWARD interstitialType = VIDEOREWARD.SKIPABLE_ENDGAME; bool isFirst = true;
    /// <summary>
    /// When rewardBeforeHide is true, the reward callback grants at once. When false, it only sets
    /// rewardPending, and the close callback grants the reward.
    /// </summary>
    bool rewardBeforeHide, rewardPending;
    public bool allowBanner = true;
    void Awake()
    {

        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            adsTime = Time.time;

        }
        else if (instance != null)
        {
         
            Destroy(gameObject);
        }
    }
    // Use this for initialization
    void Start()
    {
        // adn must be assigned and initialized before the banner and cache calls below, which all
        // use it.
        adn = mainAdn;
        adn.init();
        LoadBanner();
        // Waits one second and caches an interstitial if ads are on. On this first load it also
        // caches a rewarded video if none is ready.
        StartCoroutine(PrepareVideo(1, true));
    }

 
    public void ChangeAdn()
    {
        adn = mainAdn;
        adn.init();
        adn.bannerStatus = AdNetwork.BANNER_STATUS.LOADING;
        // The banner is marked LOADING right away, and PrepareShowBanner requests it one second
        // later.
        StartCoroutine(PrepareShowBanner());
    }

    IEnumerator PrepareShowBanner()
    {
        yield return new WaitForSeconds(1);
        adn.loadBanner();
    }
    public void ShowRewardAds(VIDEOREWARD type, Transform src = null, bool wait = true, ShopItem item = null, bool receiveRewardBeforeHideAds = false)
    {
        UISupport.Instance.videoReward = type;
        rewardBeforeHide = receiveRewardBeforeHideAds;
        // A null item leaves the previous currItem in place, so the 3-second retry, which passes
        // null, still pays out the same shop item.
        if (item != null)
        {
            currItem = item;
        }
        if (adn.isAdVideoAvailable())
        {
            adn.showAdVideo();
            // The reward callbacks read rewardType, so it must hold this request's kind.
            rewardType = type;
            source = src;
            AnalyticHelper.VideoAds(Click_Show.show, rewardType);
        }
        else
        {

            adn.cacheAdVideo();

            // With wait true the player sees an overlay and gets one retry after three seconds.
            // That retry passes wait false, so a still-missing video shows the unavailable notice
            // instead of looping.
            if (wait)
            {
                rewardType = type;
                source = src;
                UISupport.Instance.ShowOverlay();
                StartCoroutine(WatingRewardedVideo());
            }
            else
            {
                UISupport.Instance.ShowNoticeMessage(LocalizationManager.instance.GetString("REWARD_VIDEO_UNAVAILABLE"));
            }
           
        }
    }

    IEnumerator WatingRewardedVideo()
    {
        yield return new WaitForSeconds(3);
        UISupport.Instance.HideOverlay();

        ShowRewardAds(rewardType, source, false,null, rewardBeforeHide);
    }

    public void InterstitialAdReadyEvent()
    { 
    }

    public void RequestInterstitialVideo()
    {
        if (!PlayerData.Instance.IsAdsOn)
            return;

        // Example: with AdsTime 60 and an interstitial closed at 100 s, the next request goes
        // through only after 160 s. Any earlier call does nothing.
        if (Time.time - adsTime > RemoteCfg.GetFloat(RemoteKey.AdsTime))
        {
            adsTime = Time.time;
            ShowInterstitialVideo(VIDEOREWARD.SKIPABLE_ENDGAME);
        }
    }

    IEnumerator PrepareVideo(float delay = 0, bool isFirstLoad = false)
    {
        if (PlayerData.Instance.IsAdsOn)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            
                adn.cacheInterstitialVideo();
             
        }


        // Runs regardless of IsAdsOn, so on first load a rewarded video is cached even with ads
        // off.
        if (isFirstLoad && !adn.isAdVideoAvailable())
        {
            adn.cacheAdVideo();
        }
    }
    public void LoadBanner()
    {
        if (PlayerData.Instance.IsAdsOn && allowBanner)
        {
            adn.loadBanner();
        }
    }
    public void ShowBanner()
    {
        // Skipped while the banner load has failed, so show and hide are never forwarded for a
        // failed banner.
        if (PlayerData.Instance.IsAdsOn && allowBanner && adn.bannerStatus != AdNetwork.BANNER_STATUS.FAILED)
        {
            adn.showBanner();
        }
    }
    public void HideBanner()
    {
        if (PlayerData.Instance.IsAdsOn && allowBanner && adn.bannerStatus != AdNetwork.BANNER_STATUS.FAILED)
        {
            adn.hideBanner();
        }
    }

    /// <summary>
    /// Returns FAILED when ads are off or banners are disallowed, so callers treat those cases like
    /// a failed load.
    /// </summary>
    public AdNetwork.BANNER_STATUS GetBannerStatus()
    {
        if (PlayerData.Instance.IsAdsOn && allowBanner)
        {
            return adn.bannerStatus;
        }
        return AdNetwork.BANNER_STATUS.FAILED;
    }
    public void ShowInterstitialVideo(VIDEOREWARD type)
    {
        interstitialType = type;
        if (isFirst)
        {
            isFirst = false;
        }
        if (adn.isInterstitialVideoAvailable())
        {
            adn.showInterstitialVideo();
            AnalyticHelper.FullAds(Click_Show.show);
        }
        else
        {
            // When no interstitial is ready, nothing is shown now and one is cached at once for a
            // later request.
            StartCoroutine(PrepareVideo(0));
        }
    }

    public void InterstitialAdClickedEvent()
    {
        AnalyticHelper.FullAds(Click_Show.click);
    }

    public void RewardedVideoClickedEvent()
    {
        AnalyticHelper.VideoAds(Click_Show.click, rewardType);
    }

    public void InterstitialAdLoadFailedEvent(string error)
    {
      
    }

    public void ToggleGameActivities(bool isPause = true)
    {
    }
    public void InterstitialAdClosedEvent()
    {
        // Restarts the throttle window from the close time and caches the next interstitial.
        adsTime = Time.time;
        StartCoroutine(PrepareVideo(0));
    }

    public void RewardedVideoAdRewardedEvent()
    {
        // Deferred case: RewardedVideoAdClosedEvent replays this method after setting
        // rewardBeforeHide.
        if (!rewardBeforeHide)
        {
            rewardPending = true;
            return;
        }
     
        // A granted reward also restarts the interstitial gap, so no interstitial follows straight
        // after a rewarded video.
        adsTime = Time.time;
        switch (rewardType)
        {
            case VIDEOREWARD.BUY_ITEM:
                // Uses the currItem kept from the latest ShowRewardAds call that passed an item.
                if (currItem != null)
                {
                    UISupport.Instance.OnPayFinish(currItem);
                }
    
                break;
            case VIDEOREWARD.UNLOCK_BALL:

                ShopManager.Instance.OnBallUnlockAdsDone();

                break;
            case VIDEOREWARD.UNLOCK_ROAD:
                ShopManager.Instance.OnRoadUnlockAdsDone();
                break;
            case VIDEOREWARD.UNLOCK_THEME:
               
                break;
            case VIDEOREWARD.UNLOCK_SONG:

                // Unlocks the level chosen in UISupport and bumps the ads-unlock achievement
                // count. It then refreshes the home song list if one exists, and logs the first
                // song with that level as bought at price 0.
                PlayerData.Instance.UnlockLevel(UISupport.Instance.videoUnlockLevel);
                AchievementData.SetInt(AchievementType.UNLOCK_SONG_BY_ADS, AchievementData.GetInt(AchievementType.UNLOCK_SONG_BY_ADS) + 1);

                if (HomeController.Instance)
                {
                    HomeController.Instance.LoadSong(false);
                }

                foreach (Song s in GSetting.ListSong)
                {
                    if (s.Level == UISupport.Instance.videoUnlockLevel)
                    {
                        AnalyticHelper.Item_Buy(s.Name, Currency.SONG.ToString(), 0);
                        break;
                    }
                }
                break;

            case VIDEOREWARD.CONTINUE:
                if (ContinuePlay.instance)
                {
                    ContinuePlay.instance.OnAdsDone();
                }
                break;
            case VIDEOREWARD.GET_DIAMOND:
       
                break;
            case VIDEOREWARD.X2_DIAMOND:
                DailyReward.Instance.OnRewardAdsDone();
                break;
            case VIDEOREWARD.TRYPLAY:
       
              
                GSetting.IsTryPlay = true;

                // The ad itself counts as one play: with TryPlayPerAds 3 the count starts at 2.
                GSetting.TryPlayCount = RemoteCfg.GetInt(RemoteKey.TryPlayPerAds) - 1;

                // Pooled file objects are recycled, the list is cleared and playback is stopped
                // before the last song id is saved and the game scene loads.
                for (int i = 0; i < GSetting.AllFileObject.Count; i++)
                {

                    ObjectPoolExtensions.Recycle<FileObject>(GSetting.AllFileObject[i]);
                }
                GSetting.AllFileObject.Clear();
                SuperpoweredSDK.Instance.SmoothStop(0.5f);


                PlayerData.Instance.SetLastSongId(GSetting.ListSong[GSetting.SelectedId].Level);
                UISupport.Instance.LoadLevel("2.Game");
                break;
            case VIDEOREWARD.TRYPLAY_REPLAY:
                EndGame.Instance.OnTryPlayReplayAdsDone();
                break;
            case VIDEOREWARD.MISTERY_OPEN:
                MisteryBoxReward.Instance.OnMisteryOpenAdsDone();
                break;
            case VIDEOREWARD.MISTERY_X2:
                MisteryBoxReward.Instance.OnMisteryX2AdsDone();
                break;
            case VIDEOREWARD.NEW_SONG_UNLOCK:
                EndGame.Instance.OnNewSongUnlockAdsDone();
                break;
            default:
                break;
        }
    }


    public void RewardedVideoAdSkipped()
    {
        UISupport.Instance.ShowNoticeMessage(LocalizationManager.instance.GetString("REWARD_VIDEO_SKIP"));
        adn.cacheAdVideo();
    }
    public void RewardedVideoAdClosedEvent()
    {
        // Grants a reward that arrived before the ad closed. rewardBeforeHide is forced true so
        // the replay does not defer again.
        if (rewardPending)
        {
            rewardPending = false;
            rewardBeforeHide = true;
            RewardedVideoAdRewardedEvent();
        }

        // Caches the next rewarded video after every close, whether a reward was granted or not.
        adn.cacheAdVideo();
    }


    public void RewardedVideoAdShowFailedEvent(string error)
    {
        UISupport.Instance.ShowNoticeMessage("VideoError: " + error);
    }
    public void RewardedVideoAdEndedEvent()
    {
        AnalyticHelper.VideoAds(Click_Show.finish, rewardType);
    }

   
     /// <summary>
     /// Resuming restarts the interstitial gap, so no interstitial shows right after returning to
     /// the app.
     /// </summary>
     public void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            adsTime = Time.time;
        }
    }
}
