// Stand-in for the ironSource ads SDK (IronSource, IronSourceEvents and their small types):
// plain, and synchronous but for the banner's loaded event; records each call in IronSource.Calls.
// Rewarded video is available after init, an interstitial is ready after a load, a banner load
// reports loaded on the next frame.
using System;
using System.Collections.Generic;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    /// <summary>Calls made, e.g. "init", "loadBanner RECTANGLE_BANNER BOTTOM" (host reads them).</summary>
    public static readonly List<string> Calls = new List<string>();

    internal static bool RewardedVideoAvailable;
    static bool _InterstitialReady;

    /// <summary>Host-only: forgets calls, state and event handlers (between tests).</summary>
    public static void Reset()
    {
        Calls.Clear();
        RewardedVideoAvailable = _InterstitialReady = false;
        IronSourceEvents.Clear();
    }

    public void init(string appKey, params string[] adUnits)
    {
        Calls.Add("init " + string.Join(" ", adUnits));
        RewardedVideoAvailable = Array.IndexOf(adUnits, IronSourceAdUnits.REWARDED_VIDEO) >= 0;
        if (RewardedVideoAvailable) IronSourceEvents.RaiseAvailability(true);
    }

    public void onApplicationPause(bool isPaused) => Calls.Add("onApplicationPause " + isPaused);

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        Calls.Add($"loadBanner {size.Description} {position}");
        UniRx.MainThreadDispatcher.Add(() => { IronSourceEvents.onBannerAdLoadedEvent?.Invoke(); return false; });
    }

    public void displayBanner() => Calls.Add("displayBanner");
    public void hideBanner() => Calls.Add("hideBanner");
    public void destroyBanner() => Calls.Add("destroyBanner");

    public void loadInterstitial()
    {
        Calls.Add("loadInterstitial");
        _InterstitialReady = true;
    }

    public bool isInterstitialReady() => _InterstitialReady;

    public void showInterstitial()
    {
        Calls.Add("showInterstitial");
        if (!_InterstitialReady) return;
        _InterstitialReady = false;
        IronSourceEvents.onInterstitialAdClosedEvent?.Invoke();
    }

    public bool isRewardedVideoAvailable() => RewardedVideoAvailable;

    public void showRewardedVideo()
    {
        Calls.Add("showRewardedVideo");
        if (!RewardedVideoAvailable) return;
        IronSourceEvents.onRewardedVideoAdOpenedEvent?.Invoke();
        IronSourceEvents.onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement());
        IronSourceEvents.onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
    public static readonly IronSourceBannerSize RECTANGLE_BANNER = new IronSourceBannerSize("RECTANGLE_BANNER");

    public string Description { get; }

    private IronSourceBannerSize(string description) => Description = description;
}

public enum IronSourceBannerPosition
{
    BOTTOM,
}

public class IronSourcePlacement
{
}

public static class IronSourceEvents
{
    public static Action onBannerAdLoadedEvent;
    public static Action onInterstitialAdClosedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action onRewardedVideoAdOpenedEvent;
    public static Action onRewardedVideoAdClosedEvent;

    static Action<bool> _Availability;

    /// <summary>The SDK reports availability some time after init: a handler added later still hears it.</summary>
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent
    {
        add { _Availability += value; if (IronSource.RewardedVideoAvailable) value(true); }
        remove { _Availability -= value; }
    }

    internal static void RaiseAvailability(bool available) => _Availability?.Invoke(available);

    internal static void Clear()
    {
        onBannerAdLoadedEvent = onInterstitialAdClosedEvent = onRewardedVideoAdOpenedEvent = onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        _Availability = null;
    }
}
