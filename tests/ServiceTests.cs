/*
 * Checks the ad wrappers, the analytics helper, sound and small utilities against recording fakes.
 * IronSource.Calls and IgaworksUnityPluginAOS.Calls collect each SDK call as a string, and the ad
 * tests compare the exact sequence an action produces through Calls. AdBanner, AdRectangle and
 * AdRectanglePopup share one native banner slot, so what their Show, Hide and Load send depends on
 * which of them last took it. Sound tests read SoundManager's private audio sources, and TimerUnit
 * is checked for its operators and for surviving a restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IgaworksUnityAOS;
using KoganeUnityLib;
using LansaNo.Ad;
using LansaNo.App;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.App.Presenter;
using LansaNo.App.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : TestBase
{
    /// <summary>The SDK calls made by the action, then forgotten.</summary>
    private static string[] Calls(System.Action action)
    {
        // Cleared first so the returned sequence holds only what the action itself sent, in order.
        IronSource.Calls.Clear();
        action();
        return IronSource.Calls.ToArray();
    }

    /// <summary>The calls of an ad kind taking the native slot.</summary>
    private static string[] Switch(string size) => new[] { "destroyBanner", $"loadBanner {size} BOTTOM", "displayBanner" };

    private static AudioSource Source(string name) => Host.Get<AudioSource>(SoundManager.Instance, name);

    [Fact]
    public void Ads_StartedWithTheManagers_InitLoadShowPauseAndInterstitial()
    {
        Boot();
        Host.Run(2);
        // Two frames after boot the SDK has been initialised with its three ad units and one
        // interstitial requested, and nothing more.
        Assert.Equal(new[] { "init rewardedvideo interstitial banner", "loadInterstitial" }, IronSource.Calls);

        Assert.Equal(Switch("RECTANGLE_BANNER"), Calls(AdRectangle.Show));
        Assert.Equal(new[] { "hideBanner" }, Calls(AdRectangle.Hide));
        // A ready interstitial shows and the next one loads after it closes.
        Assert.Equal(new[] { "showInterstitial", "loadInterstitial" }, Calls(LansaNo.Ad.AdInterstitial.Show));
        // Application pause is forwarded to the SDK with its flag.
        Assert.Equal(new[] { "onApplicationPause True" }, Calls(() => EngineLoop.Pause(true)));
        // With nothing ready (the SDK's state forgotten) a Show only loads.
        IronSource.Reset();
        Assert.Equal(new[] { "loadInterstitial" }, Calls(LansaNo.Ad.AdInterstitial.Show));
    }

    [Fact]
    public void Ads_OneNativeSlot_SwitchDestroysFirst_RepeatedShowAndHideIgnored()
    {
        Boot();
        Host.Run(2);
        Assert.Equal(Switch("BANNER"), Calls(AdBanner.Show));
        // A Show while already shown sends nothing.
        Assert.Empty(Calls(AdBanner.Show));
        // The rectangle takes the slot from the banner, which then counts as hidden: its Hide
        // leaves the rectangle alone and its Show takes the slot back.
        Assert.Equal(Switch("RECTANGLE_BANNER"), Calls(AdRectangle.Show));
        Assert.Empty(Calls(AdRectangle.Show));
        Assert.Empty(Calls(AdBanner.Hide));
        Assert.Equal(Switch("BANNER"), Calls(AdBanner.Show));
        Assert.Equal(Switch("RECTANGLE_BANNER"), Calls(AdRectangle.Show));
        AdRectanglePopup.Show();
        // The popup's rectangle now holds the slot, so the page rectangle's Hide sends nothing.
        Assert.Empty(Calls(AdRectangle.Hide));
        // Back from the popup: the rectangle's slot is destroyed and reloaded, and a load stays hidden until a Show.
        Assert.Equal(Switch("RECTANGLE_BANNER"), Calls(AdRectangle.Show));
        // Load fetches the rectangle and hides it at once.
        Assert.Equal(new[] { "loadBanner RECTANGLE_BANNER BOTTOM", "hideBanner" }, Calls(AdRectangle.Load));
        Assert.Equal(new[] { "displayBanner" }, Calls(AdRectangle.Show));
        Assert.Equal(new[] { "hideBanner" }, Calls(AdRectangle.Hide));
        // Hiding twice sends only once.
        Assert.Empty(Calls(AdRectangle.Hide));
        // An Admob rectangle takes the rectangle's calls, not the banner's.
        Host.Add<LansaNo.Ad.Admob.AdRectangle>("AdmobRectangle");
        // One frame lets the added component start before the next call.
        Host.Run(1);
        Assert.Equal(Switch("BANNER"), Calls(AdBanner.Show));
    }

    [Fact]
    public void Ads_Iphone4ScreenSkipsRectanglesButNotTheBanner()
    {
        Boot();
        Host.Run(2);
        // 640 by 960 is the small screen on which rectangles are skipped; the finally block
        // restores 1080 by 1920 so the last assertion and later tests see the usual size.
        Screen.SetResolution(640, 960, true);
        try
        {
            Assert.Empty(Calls(() => { AdRectangle.Show(); AdRectangle.Load(); AdRectanglePopup.Show(); AdRectanglePopup.Load(); }));
            Assert.Equal(Switch("BANNER"), Calls(AdBanner.Show));
        }
        finally
        {
            Screen.SetResolution(1080, 1920, true);
        }
        // At the usual size rectangles work again.
        Assert.Equal(Switch("RECTANGLE_BANNER"), Calls(AdRectangle.Show));
    }

    [Fact]
    public void AdVideo_PausesBgm_CallsBackOnce_ResumesBgm_StreamsAvailability()
    {
        Boot();
        Host.Run(2);
        var available = new List<bool>();
        // Records every availability value the video stream emits.
        AdVideo.OnStream().Subscribe(available.Add);
        SoundManager.Instance.PlayBgm(SoundManager.Bgm.Top);
        var calls = new List<bool>();
        // The callback records whether the BGM is playing while it runs: it is not playing during
        // the reward and is playing again afterwards.
        AdVideo.Show(() => calls.Add(Source("_BgmSource").isPlaying));
        Assert.Equal(new[] { false }, calls);
        Assert.True(Source("_BgmSource").isPlaying);
        Assert.Equal(new[] { true }, available);
        // A second reward for the same show finds no callback.
        IronSourceEvents.onRewardedVideoAdRewardedEvent(new IronSourcePlacement());
        Assert.Single(calls);
    }

    [Fact]
    public void Adbrix_EventNamesReachIgaworks()
    {
        // Cleared so the list holds only this test's four events.
        IgaworksUnityPluginAOS.Calls.Clear();
        Sdk.Adbrix.FirstTimeExperience(Sdk.Adbrix.Type.Retry, Stage.Level.NORMAL, 7);
        Sdk.Adbrix.Retention(Sdk.Adbrix.Type.Select, Stage.Level.EASY, 42);
        Sdk.Adbrix.Retention(Sdk.Adbrix.Type.Clear, Stage.Level.HARD, 123);
        Sdk.Adbrix.FirstTimeExperience("0-000-0");
        // Each helper call sends exactly one plugin call; the string overload passes its label
        // unchanged.
        Assert.Equal(new[] { "Adbrix.firstTimeExperience 5-007-8", "Adbrix.retention 3-042-0", "Adbrix.retention 7-123-9",
            "Adbrix.firstTimeExperience 0-000-0" }, IgaworksUnityPluginAOS.Calls);
    }

    [Fact]
    public void Sound_BgmAndSeByEnum_MuteIconToggles_VoiceSilencesBgm()
    {
        BootTop();
        // The setup builds the Button, an Image child and two icon sprites before MuteSound wakes.
        var mute = Host.Add<MuteSound>("BtnMute", null, m =>
        {
            m.gameObject.AddComponent<Button>();
            new GameObject("Image").transform.SetParent(m.transform, false);
            m.transform.Find("Image").gameObject.AddComponent<Image>();
            m._Sprite = new[] { new Sprite(), new Sprite() };
        });
        Host.Run(2);
        var bgm = Source("_BgmSource");
        var se = Source("_SeSource");
        var icon = mute.transform.Find("Image").GetComponent<Image>();
        // The clip is picked by the Bgm value used as an index into the private clip array.
        Assert.Same(Host.Get<AudioClip[]>(SoundManager.Instance, "_BgmClips")[(int)SoundManager.Bgm.Top], bgm.clip);
        // Sprite 0 is the unmuted icon and sprite 1 the muted one.
        Assert.Same(mute._Sprite[0], icon.sprite);
        // The BGM goes on past the end of its clip (1 s).
        Host.Run(90);
        Assert.True(bgm.isPlaying);

        SoundManager.Instance.PlayBgm(SoundManager.Bgm.Menu);
        Assert.Same(Host.Get<AudioClip[]>(SoundManager.Instance, "_BgmClips")[(int)SoundManager.Bgm.Menu], bgm.clip);
        SoundManager.Instance.PlaySe(SoundManager.Se.Jump);
        // Sound effects play on their own source, apart from the BGM.
        Assert.True(se.isPlaying);

        // The voice silences the BGM only; the mute silences both until it is lifted.
        SoundManager.Instance.IsPlayingVoice = true;
        Assert.True(bgm.mute);
        Assert.False(se.mute);
        mute.GetComponent<Button>().onClick.Invoke();
        Assert.True(SoundManager.Instance.Mute && se.mute);
        Assert.Same(mute._Sprite[1], icon.sprite);
        SoundManager.Instance.IsPlayingVoice = false;
        // With the voice over the BGM stays muted, because the mute button is still on.
        Assert.True(bgm.mute);
        mute.GetComponent<Button>().onClick.Invoke();
        Assert.Same(mute._Sprite[0], icon.sprite);
        // A second click lifts the mute; with the voice already off both sources are heard.
        Assert.False(bgm.mute || se.mute);
    }

    [Fact]
    public void Helpers_StringFloatLanguage()
    {
        Assert.True("stage_hard".IncludeAny("easy", "hard"));
        // With no candidates the answer is false.
        Assert.False("stage_hard".IncludeAny());
        Assert.False("stage".IncludeAny("easy", "hard"));
        // The tolerance lies between 0.0009 and 0.002.
        Assert.True(1f.SafeEquals(1.0009f));
        Assert.False(1f.SafeEquals(1.002f));
        Assert.False(float.NaN.IsValidated() || float.PositiveInfinity.IsValidated());
        // An infinite value falls back to the given default, while a finite one is kept.
        Assert.Equal(5f, (1f / 0f).GetValueOrDefault(5f));
        Assert.Equal(2.5f, 2.5f.GetValueOrDefault(5f));
        // The test environment reports Japanese as the app language.
        Assert.Equal(SystemLanguage.Japanese, AppLanguage.Language);
    }

    [Fact]
    public void TimerUnit_ArithmeticAndSaveLoadAcrossRestart()
    {
        var unit = new TimerUnit(10f);
        var same = unit;
        unit += 5f;
        // The alias sees 15, so += changes the shared instance instead of producing a new value.
        Assert.Equal(15f, same.Timer);
        Assert.Equal(12f, unit - 3f);
        // Subtraction works both ways against a float and yields a float: 15 - 3 = 12 and 20 - 15
        // = 5.
        Assert.Equal(5f, 20f - unit);
        Assert.True(unit < 16f && unit > 14f && 14f < unit && 16f > unit);

        Boot();
        Host.Run(1);
        // Started 40 s ago on this run's clock.
        var ticks = new TimerUnit(TimeManager.Instance.NowTime - 40f).Save();
        // A second Boot restarts the app clock, so the loaded timer must still read about 40 s ago
        // on the new clock, with up to 2 s allowed for the frames run.
        Boot();
        Host.Run(1);
        var loaded = new TimerUnit();
        loaded.Load(ticks);
        Assert.InRange(TimeManager.Instance.NowTime - loaded, 40f, 42f);
    }
}
