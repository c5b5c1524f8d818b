/*
 * Checks the Gacha, Bonus, Collection and web form scenes against the fake game server and the
 * save file. Visit gives most tests the same start: a later launch, a server user who has already
 * logged in today with a saved id, an optional setup step, then the scene change and five runs.
 * Helpers read UI state by private field name, and Board, Tap and Shown read and tap the bonus
 * tickets in child order. Asset registers a prefab by code in the address table, and tests that
 * use it clear that table at their end.
 */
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
        // The server's login day and the saved login ticks are both today, so the visit starts as
        // a same-day return.
        user.LastLoginDay = DateTime.UtcNow.Date;
        SaveManager.Instance.Gacha.UserId = user.Id.ToString();
        SaveManager.Instance.LoginBonus.LastTicks = DateTime.Now.Ticks;
        // setup runs after the user is added and before the scene change, so it can change that
        // user through Users.Last() or change the save before the scene reads them.
        setup?.Invoke();
        SceneManager.Instance.Change(scene);
        Host.Run(5);
        return user;
    }

    private static GameObject Asset(string code, float voice = 0f)
    {
        var go = new GameObject(code);
        // Kept across scene changes, because the asset is registered before Visit changes the
        // scene.
        UnityEngine.Object.DontDestroyOnLoad(go);
        var item = go.AddComponent<PrefabCollectionItem>();
        item.Sprite = new Sprite();
        item.Audio = new AudioClip { length = voice };
        Addressables.Register(code, go);
        return go;
    }

    private static bool On(Component c, string field) => Host.Get<GameObject>(c, field).activeSelf;

    private static string Text(Component c, string field) => Host.Get<Text>(c, field).text;

    private static bool[] Board() => Find<BonusTicketController>().GetComponentsInChildren<BonusTicket>().Select(x => x.IsEnable).ToArray();

    /// <summary>
    /// Uses the same child order as Board, so an index from Board names the same ticket.
    /// </summary>
    private static void Tap(int slot) => Find<BonusTicketController>().GetComponentsInChildren<BonusTicket>()[slot].GetComponentInChildren<Button>().onClick.Invoke();

    private static int Shown() => Board().Count(x => x);

    /// <summary>Seconds of the generation timer not yet used, from the save.</summary>
    private static double Unused() => (TimeManager.Instance.NowDateTime - new DateTime(SaveManager.Instance.Bonus.GenerationTicks)).TotalSeconds;

    [Fact]
    public void Gacha_FirstVisit_GuideLocksButtonsFirstDrawLogsInSavesAndReloads()
    {
        var user = Visit("Gacha", () =>
        {
            Host.Server.Prizes.Add(new GameServer.Prize { Code = "goods_1", Name = "cap" });
            // A new game: no user id saved yet and no user with its guid on the server.
            SaveManager.Instance.Gacha.UserId = null;
        });
        var gacha = Find<Gacha>();
        // The first visit must show the guide and keep the listed buttons locked until the guide
        // is closed.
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
        Assert.Equal("cap", Text(result, "_TextName"));
        // The login registered the user, whose starting ticket the draw spent.
        user = Host.Server.Users.Single(x => x.Guid == SaveManager.Instance.Gacha.Guid);
        Assert.Equal(user.Id.ToString(), SaveManager.Instance.Gacha.UserId);
        Assert.Equal(0, user.Gold);
        // The visited flag is still false at the draw; it is saved only after the result closes.
        Assert.False(SaveManager.Instance.Gacha.IsGachaVisited);

        // The medals are set on the server before the close, so a 7 in the save can only come from
        // the reloaded scene.
        user.Medals = 7;
        Click(result, "_BtnClose");
        Host.Run(10);
        // Closing the result reloads Gacha, so the log holds two Gacha changes and the menu step
        // is saved as UnLockedBonus.
        Assert.Equal(2, Host.Log.Count(x => x == "scene: Gacha"));
        Assert.Contains("\"IsGachaVisited\":true", SaveJson);
        Assert.Contains($"\"MenuProcess\":{(int)SaveManager.MenuProcessType.UnLockedBonus}", SaveJson);
        // The reloaded scene takes the network path: the medals are fetched.
        Assert.False(Popup<FirstVisitedPresenter>().gameObject.activeSelf);
        Assert.Contains("\"RaphaelMedal\":7", SaveJson);
        // The next Menu reveals Bonus and Present.
        SceneManager.Instance.Change("Menu");
        Host.Run(1);
        Assert.True(Host.Get<Button>(Find<Menu>(), "_BtnPresent").GetComponent<Animator>().enabled);
    }

    [Fact]
    public void Gacha_DrawLeftMidResultsShownNextVisit_OnePastItsDeadlineCancelledByTop()
    {
        var user = Visit("Gacha", () =>
        {
            Host.Server.Prizes.Add(new GameServer.Prize { Code = "goods_1", Name = "cap" });
            // Gold 2 pays for the two draws this test makes.
            Host.Server.Users.Last().Gold = 2;
            SaveManager.Instance.Gacha.IsGachaVisited = true;
        });
        Click(Find<GachaPresenter>(), "_BtnGacha");
        Host.Run(3);
        var saved = SaveManager.Instance.Gacha.NotAccepted.Single();
        Assert.Equal((1, "goods_1", "cap"), (saved.Id, saved.Code, saved.Name));
        // The deadline is about seven days ahead; the range allows for the time spent since the
        // draw.
        Assert.InRange((new DateTime(saved.LimitTicks) - DateTime.Now).TotalDays, 6.99, 7);
        Assert.Contains("\"Name\":\"cap\"", SaveJson);

        // Left while the result is open: the next visit shows it again, and its close accepts it.
        SceneManager.Instance.Change("Menu");
        Host.Run(2);
        var opens = Host.Log.Count(x => x == "popup: GachaResultPopup");
        SceneManager.Instance.Change("Gacha");
        Host.Run(5);
        Assert.Equal(opens + 1, Host.Log.Count(x => x == "popup: GachaResultPopup"));
        Click(Popup<GachaResultPopup>(), "_BtnClose");
        Host.Run(2);
        Assert.Contains("\"NotAccepted\":[]", SaveJson);

        // A prize past its deadline, left pending, is cancelled on the server by Top.
        Host.Server.CapsuleLimitDays = -1;
        Click(Find<GachaPresenter>(), "_BtnGacha");
        Host.Run(3);
        SceneManager.Instance.Change("Top");
        Host.Run(5);
        // Only the first draw's capsule remains on the server, so the second, left pending past
        // its deadline, was cancelled, and nothing stays pending locally.
        Assert.Equal(new[] { 1 }, user.Capsules.Keys);
        Assert.Empty(SaveManager.Instance.Gacha.NotAccepted);
    }

    [Fact]
    public void Gacha_NotAccepted_ExpiredDroppedAndSavedRestShownOneByOneThenRegistered()
    {
        Sprite sprite = null;
        Visit("Gacha", () =>
        {
            sprite = Asset("goods_3").GetComponent<PrefabCollectionItem>().Sprite;
            SaveManager.Instance.Gacha.IsGachaVisited = true;
            // Prizes 1 and 4 get negative second arguments and are dropped, and neither is written
            // to the save; 2 and 3 remain in list order, so 2 is shown first.
            SaveManager.Instance.Gacha.NotAccepted.AddRange(new[] { Prize(1, -1), Prize(2, 1), Prize(4, -2), Prize(3, 1) });
        });
        var popup = Popup<GachaResultPopup>();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("prize 2", Text(popup, "_TextName"));
        // The sprite expected for prize 3 is the one registered as goods_3, while prize 2 shows
        // none.
        Assert.Null(Host.Get<Image>(popup, "_Item").sprite);
        Assert.Equal(new[] { 2, 3 }, SaveManager.Instance.Gacha.NotAccepted.Select(x => x.Id));
        Assert.DoesNotContain("\"Id\":1,", SaveJson);
        Assert.DoesNotContain("\"Id\":4,", SaveJson);

        Click(popup, "_BtnClose");
        Host.Run(2);
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("prize 3", Text(popup, "_TextName"));
        Assert.Same(sprite, Host.Get<Image>(popup, "_Item").sprite);
        Assert.Equal(new[] { 3 }, SaveManager.Instance.Gacha.NotAccepted.Select(x => x.Id));
        Click(popup, "_BtnClose");
        Host.Run(2);
        Assert.Contains("\"NotAccepted\":[]", SaveJson);
        // Clears the registered addresses so that these assets do not reach later tests.
        Addressables.Clear();
    }

    [Fact]
    public void Bonus_FirstVisitPlacesTickets_TapCountsAndSendsAtTen_LaterVisitRestores()
    {
        // Eight counted tickets are saved before the visit, so two taps reach ten.
        var user = Visit("Bonus", () => SaveManager.Instance.Gacha.TicketNormalAdd = 8);
        Assert.True(Popup<FirstVisitedPresenter>().gameObject.activeSelf);
        Click(Popup<FirstVisitedPresenter>(), "_BtnClose");
        var board = Board();
        // The first visit places three tickets on the six slots, and that layout is saved as soon
        // as the guide closes.
        Assert.Equal(3, board.Count(x => x));
        Assert.Contains("\"IsBonusVisited\":true", SaveJson);
        Assert.Equal(board, SaveManager.Instance.Bonus.IsBonusTickets);

        var slots = Enumerable.Range(0, 6).Where(x => board[x]).ToArray();
        Tap(slots[0]);
        // One tap counts only locally: 8 + 1 = 9, and the server still has 0.
        Assert.Equal(9, SaveManager.Instance.Gacha.TicketNormalAdd);
        Assert.Equal(0, user.Normal);
        Tap(slots[1]);
        Host.Run(2);
        // The second tap makes ten: the ten go to the server as normal tickets, the local count
        // goes back to 0 and the raw total of 10 is saved.
        Assert.Equal(10, user.Normal);
        Assert.Equal(0, SaveManager.Instance.Gacha.TicketNormalAdd);
        Assert.Contains("\"TicketNormalRaw\":10", SaveJson);
        Host.Run(70);
        // Two of the three tickets were tapped, so one must be left after the runs.
        Assert.Equal(1, Shown());

        // Later visit: the saved slots come back, no guide, no new first set.
        var saved = SaveManager.Instance.Bonus.IsBonusTickets.ToArray();
        SceneManager.Instance.Change("Bonus");
        Host.Run(5);
        Assert.Equal(saved, Board());
        Assert.Equal(1, Shown());
        Assert.False(Popup<FirstVisitedPresenter>().gameObject.activeSelf);
    }

    [Fact]
    public void Bonus_TicketsSpawnByIntervalWithCatchUp_FullBoardDropsTheRest()
    {
        Visit("Bonus");
        Assert.Equal(3, Shown());
        // 59 s is just short of one 60 s interval, so no ticket appears yet.
        EngineLoop.Step(59f);
        Assert.Equal(3, Shown());
        // 150 s at 60 s: two tickets, the 30 s left still count.
        EngineLoop.Step(91f);
        Assert.Equal(5, Shown());
        // The saved generation start moves by whole intervals only: 150 - 2 x 60 = 30 s stay
        // unused.
        Assert.InRange(Unused(), 29.9, 30.1);
        EngineLoop.Step(30f);
        // 30 more seconds finish the pending interval, 30 + 30 = 60, which gives the sixth ticket.
        Assert.Equal(6, Shown());
        // Six intervals fill the board; then the leftover time is dropped.
        EngineLoop.Step(400f);
        Assert.Equal(6, Shown());
        // 400 s would cover six intervals and 40 s more, but the full board drops all of it, so
        // the unused time is back to about 0.
        Assert.InRange(Unused(), -0.1, 0.1);
    }

    [Fact]
    public void Bonus_ExchangeAtThresholdThroughServer_InterstitialOnceNoTicketShows()
    {
        var user = Visit("Bonus", () =>
        {
            Host.Server.Users.Last().Normal = 28;
            SaveManager.Instance.Gacha.TicketNormal = 28;
        });
        // The ad tap counter is static, so it is reset by reflection; otherwise earlier tests
        // would shift the tap at which the interstitial shows.
        typeof(BonusTicketController).GetField("_AdTicketCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        var controller = Find<BonusTicketController>();
        // With the bonus count at 2, the third tap is the first that is expected to show an
        // interstitial.
        Host.Get<LansaNo.Data.DataSystem>(controller, "_DataSystem").AdInterstitialBonusCount = 2;
        var calls = IronSource.Calls.Count;
        var slots = Enumerable.Range(0, 6).Where(x => Board()[x]).ToArray();
        Tap(slots[0]);
        Host.Run(2);
        Assert.Equal(28, user.Normal);
        Tap(slots[1]);
        Host.Run(2);
        // The second tap brings 28 to 30 and the exchange runs through the server: its 28 normal
        // tickets become one gold, and locally both normal counters are 0 and gold is 1.
        Assert.Equal((0, 1), (user.Normal, user.Gold));
        Assert.Equal((0, 0, 1), (SaveManager.Instance.Gacha.TicketNormal, SaveManager.Instance.Gacha.TicketNormalAdd, SaveManager.Instance.Gacha.TicketGold));
        Assert.DoesNotContain("showInterstitial", IronSource.Calls.Skip(calls));
        Host.Run(70);
        Assert.True(On(controller, "_EffectExp"));
        Assert.False(On(controller, "_EffectMove"));

        Tap(slots[2]);
        Assert.Contains("showInterstitial", IronSource.Calls.Skip(calls));
    }

    [Fact]
    public void Bonus_FeverByRewardedVideo_CountsDownSpawnsFasterThenEnds()
    {
        Visit("Bonus");
        var fever = Find<FeverPresenter>();
        Assert.True(On(fever, "_Disable"));
        Assert.True(Host.Get<Button>(fever, "_Button").interactable);
        Click(fever, "_Button");
        Host.Run(1);
        Assert.Contains("showRewardedVideo", IronSource.Calls);
        Assert.True(On(fever, "_ActiveInFever"));
        Assert.False(Host.Get<Button>(fever, "_Button").enabled);
        // The countdown shows 04:59 after one run, and its start is saved in BonusTicks so that a
        // later visit can resume it.
        Assert.Equal("04:59", Text(fever, "_TextSec"));
        Assert.NotEqual(0, SaveManager.Instance.Bonus.BonusTicks);
        EngineLoop.Step(20f);
        // Twenty seconds in fever give a fourth ticket, where the VIP test shows that 19 s without
        // a boost give none.
        Assert.Equal(4, Shown());
        EngineLoop.Step(154f);
        // 299 - 20 - 154 = 125 s, shown as 02:05.
        Assert.Equal("02:05", Text(fever, "_TextSec"));
        // A later visit goes on with the saved fever.
        SceneManager.Instance.Change("Bonus");
        Host.Run(5);
        fever = Find<FeverPresenter>();
        Assert.Equal("02:05", Text(fever, "_TextSec"));
        // 126 s more passes the 125 s that were left, so fever ends and the button comes back.
        EngineLoop.Step(126f);
        Assert.True(On(fever, "_Disable"));
        Assert.False(On(fever, "_ActiveInFever"));
        Assert.True(Host.Get<Button>(fever, "_Button").enabled);
        // After the scene is left, the video's availability reaches the panel no more.
        SceneManager.Instance.Change("Menu");
        Host.Run(2);
        ((UniRx.ReactiveProperty<bool>)LansaNo.Ad.AdVideo.OnStream()).Value = false;
        Assert.True(Host.Get<Button>(fever, "_Button").interactable);
    }

    private static Product Subscription(double daysAgo, bool renewing)
    {
        // Each inner object is serialized to a string before it is embedded, so the receipt is
        // JSON held in strings inside JSON: the store name, then a payload with the purchase JSON
        // and the SKU details.
        var dev = JsonSerializer.Serialize(new { is_free_trial = false, has_introductory_price_trial = false });
        // purchaseTime is daysAgo days before now, in Unix milliseconds; with the one-month
        // period, 40 days ago without renewal is past the end, while 1 day ago with renewal is
        // within it.
        var json = JsonSerializer.Serialize(new { productId = "vip", purchaseTime = DateTimeOffset.UtcNow.AddDays(-daysAgo).ToUnixTimeMilliseconds(), autoRenewing = renewing, developerPayload = dev });
        var payload = JsonSerializer.Serialize(new { json, skuDetails = JsonSerializer.Serialize(new { subscriptionPeriod = "P1M" }) });
        return new Product(new ProductDefinition("vip", "vip", ProductType.Subscription))
        {
            receipt = JsonSerializer.Serialize(new { Store = GooglePlay.Name, Payload = payload }),
        };
    }

    [Fact]
    public void Bonus_VipOnlyWithValidSubscriptionReceipt()
    {
        Visit("Bonus");
        var fever = Find<FeverPresenter>();
        var purchase = Find<Vip>().GetComponent<IAPListener>().onPurchaseComplete;
        // The store answered unpaid; an expired subscription changes nothing.
        purchase.Invoke(Subscription(40, false));
        Host.Run(1);
        Assert.False(On(fever, "_ActiveVip"));
        EngineLoop.Step(19f);
        // Without VIP, 19 s still leaves only the first three tickets.
        Assert.Equal(3, Shown());

        purchase.Invoke(Subscription(1, true));
        Host.Run(1);
        Assert.True(On(fever, "_ActiveVip"));
        Assert.False(Host.Get<Button>(fever, "_Button").enabled);
        EngineLoop.Step(1f);
        // With VIP on, one more second, 20 s in all, brings a fourth ticket at the fever pace, and
        // the fever button is disabled.
        Assert.Equal(4, Shown());
    }

    [Fact]
    public void Collection_ItemPerPresent_PopupShowsDetailsVoiceAndShare()
    {
        Sprite sprite = null;
        Visit("Collection", () =>
        {
            Host.Server.Prizes.AddRange(new[]
            {
                new GameServer.Prize { Code = "goods_1", Name = "cap", Stock = 0 },
                new GameServer.Prize { Code = "voiceimage_0001", Name = "hello" },
                new GameServer.Prize { Code = "image_2", Name = "got" },
                new GameServer.Prize { Code = "image_3", Name = "locked" },
            });
            Asset("goods_1");
            sprite = Asset("voiceimage_0001", 1f).GetComponent<PrefabCollectionItem>().Sprite;
            Asset("image_2");
            Host.Server.Users.Last().Got.Add("image_2");
        });
        var items = Host.Get<Transform>(Find<Collection>(), "_Content").GetComponentsInChildren<CollectionItem>();
        // Each item becomes three characters, the letter after the underscore where _Lock, _Unlock
        // or _Empty is active and '-' where it is not, so "-UE" reads unlocked and empty, and
        // "L--" reads locked.
        string State(CollectionItem x) => string.Concat(new[] { "_Lock", "_Unlock", "_Empty" }.Select(f => On(x, f) ? f[1] : '-'));
        Assert.Equal(new[] { "-UE", "-U-", "-U-", "L--" }, items.Select(State));

        // Tapping the unlock button of item 1 must open the popup with the voice image's name,
        // description and sprite.
        Host.Get<GameObject>(items[1], "_Unlock").GetComponent<Button>().onClick.Invoke();
        Host.Run(1);
        var popup = Popup<CollectionPresenter>();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("hello", Text(popup, "_TextName"));
        Assert.StartsWith("A voice for everyone", Text(popup, "_TextDescription"));
        Assert.Same(sprite, Host.Get<Image>(popup, "_GoodsItem").sprite);
        Assert.True(Host.Get<Button>(popup, "_BtnVoice").interactable);

        Click(popup, "_BtnVoice");
        // The registered clip is 1 s long: it must still be playing after 30 runs and be done
        // after 40 more.
        Host.Run(30);
        Assert.True(SoundManager.Instance.IsPlayingVoice);
        Host.Run(40);
        Assert.False(SoundManager.Instance.IsPlayingVoice);

        Click(popup, "_BtnShare");
        var share = Find<LansaNo.Utility.Share>();
        Assert.Same(sprite, share.LastSprite);
        // The share gets the popup's sprite and a false got flag, because this user's got list
        // holds only image_2.
        Assert.False(share.LastIsGot);
        Addressables.Clear();
    }

    [Fact]
    public void Webview_FormsLoadUrlWithUserId_SuccessCallsBack_CloseHidesOnce()
    {
        BootTop();
        SaveManager.Instance.Gacha.UserId = "42";
        var view = Find<Webview>().GetComponent<WebViewObject>();
        int success = 0, hide = 0;
        Webview.ShowGoodsForm(7, () => success++, () => hide++);
        // The form URL carries the mode, the saved user id and the capsule id 7 given to
        // ShowGoodsForm.
        Assert.Equal("content/?mode=application_delivery_for_goods&user_id=42&capsule_id=7", view.Urls.Last());
        Assert.True(view.IsVisible);
        Assert.Contains("javascript:void(giveMeResult());", view.Scripts);
        view.CallFromJS("success");
        Assert.Equal((1, 0), (success, hide));
        view.CallFromJS("close");
        // Close is sent twice, but hide must run once; the view then hides and loads the blank
        // info page, and a later success no longer calls back.
        view.CallFromJS("close");
        Assert.False(view.IsVisible);
        Assert.Equal("content/?mode=info&target=blank", view.Urls.Last());
        Assert.Equal((1, 1), (success, hide));
        view.CallFromJS("success");
        Assert.Equal(1, success);

        Webview.ShowSignForm(null);
        Webview.ShowInquiry();
        Webview.ShowGameConsoleForm(null, null);
        // Cutting off the 14 characters of "content/?mode=" and the 11 of "&user_id=42" leaves
        // each form's mode.
        Assert.Equal(new[] { "application_raffle_for_sign", "inquiry", "application_delivery_for_console" }, view.Urls.TakeLast(3).Select(x => x[14..^11]));
        Assert.All(view.Urls.TakeLast(3), x => Assert.EndsWith("&user_id=42", x));
    }
}
