using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using LansaNo.App.Bonus;
using LansaNo.App.Collection;
using LansaNo.App.Gacha;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.App.Scene;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class SceneTests : TestBase
{
    /// <summary>A later launch, a server user already logged in today, then the scene.</summary>
    private GameServer.User Visit(string scene, Action setup = null)
    {
        BootTop();
        var user = Host.Server.AddUser(Guid.NewGuid().ToString());
        user.LastLoginDay = DateTime.UtcNow.Date;
        SaveManager.Instance.Gacha.UserId = user.Id.ToString();
        SaveManager.Instance.LoginBonus.LastTicks = DateTime.Now.Ticks;
        setup?.Invoke();
        SceneManager.Instance.Change(scene);
        Host.Run(5);
        return user;
    }

    private static GameObject Asset(string code, float voice = 0f)
    {
        var go = new GameObject(code);
        UnityEngine.Object.DontDestroyOnLoad(go);
        var item = go.AddComponent<PrefabCollectionItem>();
        item.Sprite = new Sprite();
        item.Audio = new AudioClip { length = voice };
        Addressables.Register(code, go);
        return go;
    }

    private static bool[] Board() => Find<BonusTicketController>().GetComponentsInChildren<BonusTicket>().Select(x => x.IsEnable).ToArray();

    private static void Tap(int slot) => Find<BonusTicketController>().GetComponentsInChildren<BonusTicket>()[slot].GetComponentInChildren<Button>().onClick.Invoke();

    private static int Shown() => Board().Count(x => x);

    /// <summary>Seconds of the generation timer not yet used, from the save.</summary>
    private static double Unused() => (TimeManager.Instance.NowDateTime - new DateTime(SaveManager.Instance.Bonus.GenerationTicks)).TotalSeconds;

    [Fact]
    public void Gacha_FirstVisit_GuideLocksButtonsFirstDrawSavesAndReloads()
    {
        Host.Server.Prizes.Clear();
        Host.Server.Prizes.Add(new GameServer.Prize { Code = "goods_1", Name = "cap" });
        var user = Visit("Gacha", () => Host.Server.Users.Last().Gold = 1);
        var gacha = Find<Gacha>();
        Assert.True(Popup<FirstVisitedPresenter>().gameObject.activeSelf);
        Assert.False(Host.Get<List<Button>>(gacha, "_BtnLockedFirstVisited")[0].interactable);
        Assert.True(Host.Get<List<GameObject>>(gacha, "_VisibleFirstVisited")[0].activeSelf);
        Assert.False(Host.Get<List<GameObject>>(gacha, "_InvisibleFirstVisted")[0].activeSelf);
        Click(Popup<FirstVisitedPresenter>(), "_BtnClose");
        Host.Run(2);

        Click(Find<GachaPresenter>(), "_BtnGacha");
        Host.Run(3);
        var result = Popup<GachaResultPopup>();
        Assert.True(result.gameObject.activeSelf);
        Assert.Equal("cap", Host.Get<Text>(result, "_TextName").text);
        Assert.Equal(0, user.Gold);
        Assert.False(SaveManager.Instance.Gacha.IsGachaVisited);

        user.Medals = 7;
        Click(result, "_BtnClose");
        Host.Run(10);
        Assert.Equal(2, Host.Log.Count(x => x == "scene: Gacha"));
        Assert.Contains("\"IsGachaVisited\":true", SaveJson);
        Assert.Contains($"\"MenuProcess\":{(int)SaveManager.MenuProcessType.UnLockedBonus}", SaveJson);
        // The reloaded scene takes the network path: the medals are fetched.
        Assert.False(Popup<FirstVisitedPresenter>().gameObject.activeSelf);
        Assert.Contains("\"RaphaelMedal\":7", SaveJson);
    }

    private static SaveManager.NotAcceptedData Prize(int id, double days) => new SaveManager.NotAcceptedData
    {
        Id = id, Code = $"goods_{id}", Name = $"prize {id}", LimitTicks = DateTime.Now.AddDays(days).Ticks,
    };

    [Fact]
    public void Gacha_NotAccepted_ExpiredDroppedAndSavedRestShownOneByOneThenRegistered()
    {
        Sprite sprite = null;
        Visit("Gacha", () =>
        {
            sprite = Asset("goods_3").GetComponent<PrefabCollectionItem>().Sprite;
            SaveManager.Instance.Gacha.IsGachaVisited = true;
            SaveManager.Instance.Gacha.NotAccepted.AddRange(new[] { Prize(1, -1), Prize(2, 1), Prize(4, -2), Prize(3, 1) });
        });
        var popup = Popup<GachaResultPopup>();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("prize 2", Host.Get<Text>(popup, "_TextName").text);
        Assert.Null(Host.Get<Image>(popup, "_Item").sprite);
        Assert.Equal(new[] { 2, 3 }, SaveManager.Instance.Gacha.NotAccepted.Select(x => x.Id));
        Assert.DoesNotContain("\"Id\":1,", SaveJson);
        Assert.DoesNotContain("\"Id\":4,", SaveJson);

        Click(popup, "_BtnClose");
        Host.Run(2);
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("prize 3", Host.Get<Text>(popup, "_TextName").text);
        Assert.Same(sprite, Host.Get<Image>(popup, "_Item").sprite);
        Assert.Equal(new[] { 3 }, SaveManager.Instance.Gacha.NotAccepted.Select(x => x.Id));
        Click(popup, "_BtnClose");
        Host.Run(2);
        Assert.Contains("\"NotAccepted\":[]", SaveJson);
        Addressables.Clear();
    }
}
