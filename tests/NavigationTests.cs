/*
 * Drives the scene flow through the test host. Each test boots, runs the host for a given number
 * of steps and taps buttons with Click. It then checks the current scene, the scene log, the saved
 * JSON and the call logs of the plugin fakes. Many tests leave a scene and come back, or tap
 * twice, to prove that something happens only once per run or once per scene.
 */
using System;
using System.IO;
using System.Linq;
using IgaworksUnityAOS;
using LansaNo.App;
using LansaNo.App.Manager;
using LansaNo.App.Presenter;
using LansaNo.App.Scene;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class NavigationTests : TestBase
{
    [Fact]
    public void Launch_FirstRunGoesToFirstEasyStage_LaterRunsToTop()
    {
        // Boot, not BootTop, is the first-run case here: the test expects the opening to be saved
        // as seen and a stage, not Top, to be the first scene.
        Boot();
        // Stage order 12..1: the first EASY entry is stage 4, not the first entry.
        Host.Stages.Order.Reverse();
        // After three runs, the first three plugin calls must be init, application start and
        // session start in that order, and both milestone codes below must be reported.
        Host.Run(3);
        Assert.Equal("Stage4", Host.Scene);
        Assert.Contains("\"IsOpning\":true", SaveJson);
        Assert.Equal(new[] { "InitPlugin", "Common.startApplication", "Common.startSession" }, IgaworksUnityPluginAOS.Calls.Take(3));
        foreach (var name in new[] { "0-000-0", "3-001-0" })
        {
            Assert.Contains($"Adbrix.firstTimeExperience {name}", IgaworksUnityPluginAOS.Calls);
            Assert.Contains($"Adbrix.retention {name}", IgaworksUnityPluginAOS.Calls);
        }
        Assert.Contains(Tenjin.Calls, c => c.StartsWith("Connect"));

        // This second Boot starts with the opening already saved, so the same three runs must end
        // on Top and send no first milestone.
        Boot();
        Host.Run(3);
        Assert.Equal("Top", Host.Scene);
        Assert.DoesNotContain(IgaworksUnityPluginAOS.Calls, c => c.Contains("0-000-0"));
    }

    [Fact]
    public void Top_LevelButtonOpensSelectOnceUntilTopIsBack()
    {
        BootTop();
        // The rectangle ad is shown first so the run can prove that Top hides the banner; the last
        // recorded ad call must be the hide.
        LansaNo.Ad.AdRectangle.Show();
        Host.Run(1);
        Assert.Equal(SoundManager.Bgm.Top, SoundManager.Instance.CurrentBgm);
        Assert.Equal("hideBanner", IronSource.Calls.Last());

        var top = Find<Top>();
        // Two taps in a row: only the first may act, so LevelType stays NORMAL and the log holds a
        // single Select change.
        Click(top, "_BtnNormal");
        Click(top, "_BtnHard");
        Assert.Equal(Stage.Level.NORMAL, Select.LevelType);
        Assert.Single(Host.Log, "scene: Select");
        Assert.True(Host.Get<AudioSource>(SoundManager.Instance, "_SeSource").isPlaying);

        // Back on Top the guard of the new Top lets a tap through again.
        SceneManager.Instance.Change("Top");
        // After the runs, Find<Top> gives the new instance, and its EASY tap must reach Select, so
        // the tap guard belongs to each Top and not to the run.
        Host.Run(10);
        Click(Find<Top>(), "_BtnEasy");
        Assert.Equal(Stage.Level.EASY, Select.LevelType);
        Assert.Equal("Select", Host.Scene);
    }

    [Fact]
    public void TopRun_ExpiredPrizesAreCancelledThenInTimeOnesLeadToGacha()
    {
        BootTop();
        SaveManager.Instance.Gacha.UserId = Host.Server.AddUser("guid").Id.ToString();
        // Prizes 1 and 2 get negative second arguments and prize 3 a positive one; five runs must
        // send exactly two cancel requests, leave only prize 3 pending and drop prize 1 from the
        // save.
        SaveManager.Instance.Gacha.NotAccepted.AddRange(new[] { Prize(1, -1), Prize(2, -2), Prize(3, 1) });
        Host.Run(5);

        Assert.Equal(2, Host.Server.Requests.Count(r => r == "presents/cancel"));
        Assert.Equal(new[] { 3 }, SaveManager.Instance.Gacha.NotAccepted.Select(x => x.Id));
        Assert.DoesNotContain("\"Id\":1,", SaveJson);
        var popup = Popup<NotAcceptedPresenter>();
        Assert.True(Host.Get<GameObject>(popup, "_TimeOver").activeSelf);

        // The first close swaps from the time-over part to the in-time part; the second close
        // leads into Gacha.
        Click(popup, "_BtnClose");
        Host.Run(2);
        Assert.True(Host.Get<GameObject>(popup, "_InTime").activeSelf);
        Assert.False(Host.Get<GameObject>(popup, "_TimeOver").activeSelf);
        Click(popup, "_BtnClose");
        Host.Run(2);
        Assert.Equal("Gacha", Host.Scene);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void TopRun_VersionCheckActsOncePerRun(int action)
    {
        BootTop();
        Host.Server.VersionAction = action;
        Host.Server.VersionMessage = "update";
        Host.Server.UrlAndroid = "market://app";
        Host.Server.UrlIos = "itms-apps://app";
        Host.Run(5);
        var popup = Popup<MessagePopup>();
        Assert.Equal(action != 0, popup.gameObject.activeSelf);
        if (action == 1)
        {
            Assert.False(Host.Get<UnityEngine.UI.Button>(popup, "_BtnClose").gameObject.activeSelf);
        }
        if (action == 2)
        {
            Assert.Equal("update", Host.Get<UnityEngine.UI.Text>(popup, "_TextMessage").text);
            Click(popup, "_BtnContinue");
            Application.platform = RuntimePlatform.IPhonePlayer;
            Click(popup, "_BtnContinue");
            Assert.Equal(new[] { "market://app", "itms-apps://app" }, Application.OpenedUrls);
        }

        // Top again in the same run: no second check.
        var checks = Host.Server.Requests.Count(r => r == "version_checks");
        SceneManager.Instance.Change("Top");
        Host.Run(5);
        Assert.Equal(checks, Host.Server.Requests.Count(r => r == "version_checks"));
    }

    [Fact]
    public void Select_PlacesStagesOfLevelInThreeColumnsAndItemOpensStage()
    {
        BootTop();
        Host.Run(1);
        Click(Find<Top>(), "_BtnNormal");
        Host.Run(1);

        var select = Find<Select>();
        var content = Host.Get<RectTransform>(select, "_Content");
        var items = content.GetComponentsInChildren<StageSelectItem>();
        // The positions follow from the sizes: the column step is 200 + 60 = 260 around a centre
        // column at 0, and the second row sits one step of 200 + 108 = 308 below the first, so
        // -100 - 308 = -408.
        Assert.Equal(4, items.Length);
        // 200 x 200 items, 60 x 108 spacing: columns at -260, 0, 260; rows at -100, -408.
        Assert.Equal(new[] { "-260,-100", "0,-100", "260,-100", "-260,-408" },
            items.Select(x => { var p = x.GetComponent<RectTransform>().anchoredPosition; return $"{p.x},{p.y}"; }));
        // Two rows, one gap, the 100 high coming image and its 90 margin.
        Assert.Equal(200 * 2 + 108 + 100 + 90, content.sizeDelta.y);
        // The coming image sits below two rows, one gap and its margin, at -(400 + 108 + 90) =
        // -598, while the content height also adds the image's own 100 for 698.
        Assert.Equal(-(200 * 2 + 108 + 90), Host.Get<UnityEngine.UI.Image>(select, "_ComingImage").rectTransform.anchoredPosition.y);

        Click(items[2], "_Button");
        Assert.Equal("Stage7", Host.Scene);
    }

    [Theory]
    [InlineData("_BtnBack", "Top")]
    [InlineData("_BtnSelect", "Select")]
    [InlineData("_BtnGacha", "Gacha")]
    [InlineData("_BtnBonus", "Bonus")]
    [InlineData("_BtnPresent", "Collection")]
    public void Menu_ButtonChangesSceneOnce(string button, string scene)
    {
        BootTop();
        SceneManager.Instance.Change("Menu");
        Host.Run(1);
        var menu = Find<Menu>();
        // The log length is taken first so that only the two taps count; whatever the first
        // button, the second tap on Back must add nothing after the first change.
        var before = Host.Log.Count;
        Click(menu, button);
        Click(menu, "_BtnBack");
        Assert.Equal(new[] { $"scene: {scene}" }, Host.Log.Skip(before));
    }

    [Theory]
    [InlineData(SaveManager.MenuProcessType.UnLockedGacha, true, false, SaveManager.MenuProcessType.UnLockedGacha)]
    [InlineData(SaveManager.MenuProcessType.UnLockedBonus, true, true, SaveManager.MenuProcessType.UnLockedAll)]
    public void Menu_ProcessRevealsButtons(SaveManager.MenuProcessType process, bool gacha, bool bonus, SaveManager.MenuProcessType after)
    {
        BootTop();
        // A fresh save starts at UnLockedGacha.
        if (process != SaveManager.MenuProcessType.UnLockedGacha) SaveManager.Instance.Config.MenuProcess = process;
        SceneManager.Instance.Change("Menu");
        var menu = Find<Menu>();
        Host.Run(1);
        Assert.Equal(gacha, Host.Get<UnityEngine.UI.Button>(menu, "_BtnGacha").gameObject.activeSelf);
        Assert.Equal(bonus, Host.Get<UnityEngine.UI.Button>(menu, "_BtnBonus").gameObject.activeSelf);
        Assert.Equal(bonus, Host.Get<UnityEngine.UI.Button>(menu, "_BtnPresent").gameObject.activeSelf);
        Assert.Equal(bonus, Host.Get<UnityEngine.UI.Button>(menu, "_BtnBonus").GetComponent<Animator>().enabled);
        Assert.Equal(!bonus, Host.Get<UnityEngine.UI.Button>(menu, "_BtnGacha").GetComponent<Animator>().enabled);
        Assert.Equal(after, SaveManager.Instance.Config.MenuProcess);
        // Only a run that advances the step must write the save: UnLockedBonus becomes UnLockedAll
        // and is saved, while UnLockedGacha stays as it is with no save file required.
        Assert.Equal(bonus, File.Exists(Path.Combine(SaveFolder, "save.json")) && SaveJson.Contains($"\"MenuProcess\":{(int)after}"));
    }

    [Fact]
    public void Opening_DirectorStopSavesOpeningAndOpensFirstOrderStage()
    {
        Boot();
        // The order is reversed after the change to Opening, so stage 12 is its first entry, and
        // the opening must still be running after 30 runs and on Stage12 by 70.
        SceneManager.Instance.Change("Opening");
        Host.Stages.Order.Reverse();
        Host.Run(30);
        Assert.Equal("Opening", Host.Scene);
        Host.Run(40);
        Assert.Equal("Stage12", Host.Scene);
        Assert.Contains("\"IsOpning\":true", SaveJson);
    }

    [Fact]
    public void Ending_AppliesPositionsThenReviewCloseGoesToTop()
    {
        BootTop();
        var data = new Ending.Data { PlayerPos = new Vector2(3f, 4f), CameraPos = new Vector3(1f, 2f, -10f), CameraSize = 7f };
        // The data reaches Ending through the scene change; PlayerPos is a Vector2, so the player
        // is expected at z 0, and the scene must mark the data as prepared.
        SceneManager.Instance.Change("Ending", true, data);
        Host.Run(1);
        var ending = Find<Ending>();
        Assert.True(data.IsPrepared);
        Assert.Equal(new Vector3(3f, 4f, 0f), Host.Get<GameObject>(ending, "_Player").transform.position);
        Assert.Equal(7f, Host.Get<GameObject>(ending, "_Camera").GetComponent<Camera>().orthographicSize);

        // The review popup must appear within 70 runs while the scene is still Ending; after one
        // more run its close must lead to Top.
        Host.Run(70);
        var review = Popup<Review>();
        Assert.True(review.gameObject.activeSelf);
        Assert.Equal("Ending", Host.Scene);
        Host.Run(1);
        Click(review, "_BtnClose");
        Assert.Equal("Top", Host.Scene);
    }
}
