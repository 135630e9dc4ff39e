// Stand-in for the IronSource Unity SDK (IronSource.Agent and IronSourceEvents): only what the
// game's IronSourceAdNetwork calls. Ads are always loaded; each call is logged; the SDK's answers
// (opened, ended, rewarded, closed, ready, loaded) arrive through IronSourceEvents on the next
// frame, as the real SDK's callbacks reach Unity's main thread after the call returns.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSource
{
    public static readonly IronSource Agent = new IronSource();

    public void init(string appKey)
    {
        Debug.Log("IronSource: init " + appKey);
        IronSourceEvents.Ensure();
    }

    public void loadBanner(Enum size, Enum position)
    {
        // As the SDK does, a banner shows as soon as it has loaded.
        Debug.Log("IronSource: banner loaded and shown " + size + " " + position);
        IronSourceEvents.Post(() => IronSourceEvents.onBannerAdLoadedEvent);
    }

    public void displayBanner() { Debug.Log("IronSource: banner shown"); }
    public void hideBanner() { Debug.Log("IronSource: banner hidden"); }

    public bool isRewardedVideoAvailable() { return true; }

    public void showRewardedVideo()
    {
        Debug.Log("IronSource: rewarded video shown, watched and closed");
        IronSourceEvents.Post(() => IronSourceEvents.onRewardedVideoAdOpenedEvent);
        IronSourceEvents.Post(() => IronSourceEvents.onRewardedVideoAdEndedEvent);
        IronSourceEvents.Post(() => IronSourceEvents.onRewardedVideoAdRewardedEvent);
        IronSourceEvents.Post(() => IronSourceEvents.onRewardedVideoAdClosedEvent);
    }

    public void loadInterstitial()
    {
        Debug.Log("IronSource: loadInterstitial");
        IronSourceEvents.Post(() => IronSourceEvents.onInterstitialAdReadyEvent);
    }

    public bool isInterstitialReady() { return true; }

    public void showInterstitial()
    {
        Debug.Log("IronSource: interstitial shown and closed");
        IronSourceEvents.Post(() => IronSourceEvents.onInterstitialAdClosedEvent);
    }
}

/// <summary>The SDK's event object: lives on a kept object and raises the queued events in its Update.</summary>
public class IronSourceEvents : MonoBehaviour
{
    public static Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdEndedEvent, onRewardedVideoAdRewardedEvent,
        onRewardedVideoAdClosedEvent, onRewardedVideoAdClickedEvent, onInterstitialAdReadyEvent,
        onInterstitialAdClickedEvent, onInterstitialAdClosedEvent, onBannerAdLoadedEvent;

    static IronSourceEvents instance;
    static readonly Queue<Func<Action>> queue = new Queue<Func<Action>>();

    internal static void Ensure()
    {
        if (instance) return;
        GameObject go = new GameObject("IronSourceEvents");
        DontDestroyOnLoad(go);
        instance = go.AddComponent<IronSourceEvents>();
    }

    internal static void Post(Func<Action> evt)
    {
        Ensure();
        queue.Enqueue(evt);
    }

    void Update()
    {
        for (int n = queue.Count; n > 0; n--)
        {
            Action a = queue.Dequeue()();
            if (a != null) a();
        }
    }
}
