/*
 * Drives the app's network layer against the test host's fake game server. Each test boots, clears
 * the server's request log, then calls ApiManager methods through Call, which captures the
 * ApiResult emitted while subscribing, and checks the server's request paths, its user records,
 * the save JSON and TimeManager's clock. Failures come from pointing the Api's private Url at a
 * freed port or at a listener that never replies, with the private timeout shortened through
 * Host.Set. Connection popups and the network scene's start-up sequence are driven frame by frame
 * with Host.Run.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LansaNo.App.Gacha;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.App.Presenter;
using LansaNo.App.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Status = LansaNo.App.Network.NetworkStatus.Status;

public class ServerTests : TestBase
{
    /// <summary>
    /// Reaches the private _Api field of the live ApiManager, so a test can swap its Url or timeout
    /// and later put the saved Url back.
    /// </summary>
    private static LansaNo.App.Network.Api.Api Api => Host.Get<LansaNo.App.Network.Api.Api>(ApiManager.Instance, "_Api");

    /// <summary>The request runs inside the call; its one result.</summary>
    private static ApiResult Call(IObservable<ApiResult> stream)
    {
        // Stays null if the stream emits nothing during Subscribe, and with several values only
        // the last is kept, so callers check the returned status rather than assume a value
        // arrived.
        ApiResult result = null;
        stream.Subscribe(x => result = x);
        return result;
    }

    /// <summary>Boot on an empty scene, so no scene script sends requests of its own.</summary>
    private void BootEmpty()
    {
        Boot();
        SceneManager.Instance.Change("Net");
        // Cleared after the scene change so that assertions on the request log see only the calls
        // the test makes itself.
        Host.Server.Requests.Clear();
    }

    private static int ClosedPort()
    {
        // Port 0 lets the OS pick a free port; stopping the listener right away leaves nothing
        // listening there, so a request to it is refused unless another socket takes the port
        // meanwhile.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public void ServerCalls_ReachTheServerAndUpdateTheSave()
    {
        BootEmpty();
        var date = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        Host.Server.Date = date;
        Host.Server.Prizes.Clear();
        Host.Server.Prizes.Add(new GameServer.Prize { Code = "goods_1", Name = "cup" });
        Host.Server.LoginBonusNames.Clear();
        Host.Server.LoginBonusNames.Add("day one");
        Host.Server.CampaignId = 7;
        var api = ApiManager.Instance;
        var save = SaveManager.Instance;
        var guid = save.Gacha.Guid;

        // The first Login creates the server user under the save's Guid and writes the returned
        // user id into the save.
        Assert.True(Call(api.Login()).IsFine);
        var user = Host.Server.Users.Last();
        Assert.Equal(guid, user.Guid);
        Assert.Contains($"\"UserId\":\"{user.Id}\"", SaveJson);
        // Date is taken from the first answer only.
        Assert.Equal(date.ToLocalTime(), TimeManager.Instance.NowDateTime, TimeSpan.FromSeconds(1));
        // Moving the server's date three days on checks that later answers do not move the app's
        // clock; the last assertion still expects the first date.
        Host.Server.Date = date.AddDays(3);

        Assert.True(Call(api.Login()).IsFine);
        // Two Login calls leave one login in the log, so the second is answered without reaching
        // the server.
        Assert.Equal(new[] { "login" }, Host.Server.Requests);

        user.Gold = 2;
        user.Game = 1;
        user.Medals = 4;
        var called = false;
        // The callback runs, and the save's normal, gold and platinum ticket counts come out as 3,
        // 3 and 1.
        Assert.True(Call(api.Ticket(3, 1, () => called = true)).IsFine);
        Assert.True(called);
        Assert.Equal((3, 3, 1), (save.Gacha.TicketNormal, save.Gacha.TicketGold, save.Gacha.TicketPlatinum));

        var capsules = default(System.Collections.Generic.List<LansaNo.App.Network.Api.CapsuleItem>);
        Assert.True(Call(api.Gacha(1, x => capsules = x)).IsFine);
        Assert.Equal("goods_1", capsules.Single().code);
        // Drawing one capsule returns the only prize configured and lowers the gold ticket count
        // from 3 to 2.
        Assert.Equal(2, save.Gacha.TicketGold);

        var presents = default(System.Collections.Generic.List<LansaNo.App.Network.Api.PresentItem>);
        Assert.True(Call(api.Collection(x => presents = x)).IsFine);
        Assert.True(presents.Single().got_it);

        Assert.True(Call(api.CancelGoods(capsules[0].id)).IsFine);
        // Cancelling by the id of the capsule just drawn removes it from the server user's list.
        Assert.Empty(user.Capsules);

        Assert.True(Call(api.Medal()).IsFine);
        Assert.True(Call(api.LoginBonus()).IsFine);
        // The save's medal count follows the server user's Medals of 4, and the login bonus count
        // starts at 1.
        Assert.Contains("\"RaphaelMedal\":4", SaveJson);
        Assert.Contains("\"LoginBonus\":{\"Count\":1", SaveJson);

        var items = default(System.Collections.Generic.List<LansaNo.App.Network.Api.LoginBonusItem>);
        Assert.True(Call(api.LoginBonusList(x => items = x)).IsFine);
        Assert.Equal("day one", items.Single().name);

        Host.Server.VersionAction = 2;
        var version = default(LansaNo.App.Network.Api.VersionChecksItem);
        Assert.True(Call(api.VersionChecks(x => version = x)).IsFine);
        Assert.Equal(2, version.actions);

        var campaign = default(LansaNo.App.Network.Api.CampaignData);
        Assert.True(Call(api.Campaign(x => campaign = x)).IsFine);
        Assert.Equal(7, campaign.campaign.campaign_id);

        // Each call sends exactly one request, in call order, with the repeated login absent.
        Assert.Equal(new[] { "login", "tickets", "gacha", "presents", "presents/cancel", "medals", "login_bonus",
            "login_bonus/list", "version_checks", "campaign" }, Host.Server.Requests);
        // Still the first date within a second, although the server has reported three days later
        // since.
        Assert.Equal(date.ToLocalTime(), TimeManager.Instance.NowDateTime, TimeSpan.FromSeconds(1));
    }

    [Fact]
    public void Api_MapsFailuresToStatus_LoginFailureRenewsGuid_CancelGoodsForgivesAccountErrors()
    {
        BootEmpty();
        var api = ApiManager.Instance;
        var save = SaveManager.Instance;
        // Kept so the later cases can point back at the working server.
        var url = Api.Url;

        // No server on the port: Error; a new Guid saved, no user id.
        var guid = save.Gacha.Guid;
        Api.Url = $"http://127.0.0.1:{ClosedPort()}";
        Assert.Equal(Status.Error, Call(api.Login()).Status);
        Assert.NotEqual(guid, save.Gacha.Guid);
        Assert.Contains(save.Gacha.Guid, SaveJson);
        Assert.Null(save.Gacha.UserId);

        // A server that never answers: Timeout after the Api's timeout.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        // This listener is started but never accepts or answers, so the request can only end by
        // timing out.
        Api.Url = $"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}";
        // Shortens the private timeout to 1 so the wait stays brief.
        Host.Set(Api, "_Timeout", 1);
        Assert.Equal(Status.Timeout, Call(api.Medal()).Status);
        silent.Stop();
        Api.Url = url;

        Host.Server.Maintenance = "back at noon";
        var maintenance = Call(api.CancelGoods(1));
        Assert.Equal(Status.Maintenance, maintenance.Status);
        // The maintenance message travels in the result's Json and parses as CommonData.
        Assert.Equal("back at noon", JsonUtility.FromJson<LansaNo.App.Network.Api.CommonData>(maintenance.Json).maintenance_info.message);
        // Cleared so the following calls get ordinary answers.
        Host.Server.Maintenance = null;

        // No such user: an account error (Bad and above); CancelGoods lets it through as OK.
        save.Gacha.UserId = "0";
        // Id 0 belongs to no server user.
        Assert.Equal(Status.UserNone, Call(api.Medal()).Status);
        Assert.Equal(Status.OK, Call(api.CancelGoods(1)).Status);
        // A fresh server user makes the account valid again, so the next failure comes from the
        // request itself.
        save.Gacha.UserId = Host.Server.AddUser("g").Id.ToString();
        var unknown = Call(api.Gacha(0, null));
        // Gacha with 0 draws is refused by the server with code 400, which maps to ErrorUnknown
        // with the code kept on the result.
        Assert.Equal((Status.ErrorUnknown, "400"), (unknown.Status, unknown.ErrorCode));
        // An unknown capsule id is also reported as OK by CancelGoods.
        Assert.Equal(Status.OK, Call(api.CancelGoods(99)).Status);
    }

    [Fact]
    public void Connect_PopupsRetryCancelAndMaintenance()
    {
        BootEmpty();
        var connection = ConnectionManager.Instance;
        connection.BeginConnect();
        // One frame must run before the Connection popup's state can be seen, and likewise after
        // EndConnect.
        Host.Run(1);
        Assert.True(Popup<Connection>().gameObject.activeSelf);
        connection.EndConnect();
        Host.Run(1);
        Assert.False(Popup<Connection>().gameObject.activeSelf);

        // An error: the Error popup with its text; decide retries, now with the server back.
        var url = Api.Url;
        Api.Url = $"http://127.0.0.1:{ClosedPort()}";
        var done = false;
        // Connect wraps the request with popup handling; done flips only when the wrapped stream
        // completes, which here happens after the retry.
        connection.Connect(ApiManager.Instance.LoginBonusList(null)).Subscribe(_ => { }, () => done = true);
        Host.Run(1);
        var error = Popup<Error>();
        Assert.True(error.gameObject.activeSelf);
        Assert.Equal(NetworkStatus.Text(new ApiResult(Status.Error)), Host.Get<Text>(error, "_TextMessage").text);
        // The Url is restored before Decide, so the retried request succeeds.
        Api.Url = url;
        error.Decide();
        Host.Run(2);
        Assert.True(done);
        // Only the retry is logged, since the first attempt never reached the server.
        Assert.Equal(new[] { "login_bonus/list" }, Host.Server.Requests);

        // Cancel goes to Menu.
        Api.Url = $"http://127.0.0.1:{ClosedPort()}";
        connection.Connect(ApiManager.Instance.Campaign(null)).Subscribe();
        Host.Run(1);
        Popup<Error>().Cancel();
        Assert.Equal("Menu", Host.Scene);
        Api.Url = url;

        // Maintenance: the server's message, its close goes to Menu.
        SceneManager.Instance.Change("Net");
        Host.Server.Maintenance = "back at noon";
        connection.Connect(ApiManager.Instance.Campaign(null)).Subscribe();
        Host.Run(1);
        var message = Popup<MessagePopup>();
        Assert.True(message.gameObject.activeSelf);
        Assert.Equal(("Maintenance", "back at noon"), (Host.Get<Text>(message, "_TextTitle").text, Host.Get<Text>(message, "_TextMessage").text));
        // Maintenance uses the message popup only; the Error popup stays hidden.
        Assert.False(error.gameObject.activeSelf);
        Click(message, "_BtnClose");
        Assert.Equal("Menu", Host.Scene);
    }

    /// <summary>
    /// Minimal network scene that records when NetworkBase reports the scene as prepared.
    /// </summary>
    private class NetScene : NetworkBase
    {
        public bool Prepared;
        protected override void PreparedScene() => Prepared = true;
    }

    [Fact]
    public void NetworkSceneStart_LoginBonusTicketsCampaignThenPrepared()
    {
        // Plain Boot rather than BootEmpty, because the Net scene built below must hold the
        // NetScene whose start-up is under test.
        Boot();
        Host.Server.CampaignId = 5;
        Host.Server.ExchangeCount = 1;
        Host.Server.LoginBonusNames.Clear();
        Host.Server.LoginBonusNames.Add("day one");
        var save = SaveManager.Instance;
        var user = Host.Server.AddUser(save.Gacha.Guid);
        user.Game = 1;
        save.Gacha.TicketGoldAdd = 3;
        LansaNo.App.Config.IsShowGameCampaign = true;
        NetScene scene = null;
        // Runs when the scene is built, adding a tagged Campaign object and the NetScene before
        // their start-up requests go out.
        Host.OnBuilt = _ =>
        {
            new GameObject("Campaign") { tag = "Campaign" }.AddComponent<Campaign>();
            scene = Host.Add<NetScene>("Net");
        };
        SceneManager.Instance.Change("Net");
        // The start-up requests are sent during the frames run below, so clearing here keeps only
        // them.
        Host.Server.Requests.Clear();
        Host.Run(3);

        Assert.Equal(new[] { "login", "login_bonus", "tickets", "campaign" }, Host.Server.Requests);
        // The 3 pending gold tickets reach the server user and the save's pending count returns to
        // 0.
        Assert.Equal((3, 0), (user.Gold, save.Gacha.TicketGoldAdd));
        Assert.False(Popup<Connection>().gameObject.activeSelf);
        // Popups come one at a time: campaign, then get game, then login bonus, each two frames
        // after the previous one closes.
        Click(Popup<CampaignPresenter>(), "_BtnClose");
        Host.Run(2);
        Click(Popup<GetGamePresenter>(), "_BtnClose");
        Host.Run(2);
        var bonus = Popup<LoginBonusPresenter>();
        Assert.True(bonus.gameObject.activeSelf);
        Assert.Equal("1", Host.Get<Text>(bonus, "_TextCount").text);
        Assert.Equal("1: day one", Host.Get<Text>(bonus, "_TextList").text);
        // Opening the login bonus popup fetches its list.
        Assert.Equal("login_bonus/list", Host.Server.Requests.Last());
        // Preparation waits until the last popup is closed.
        Assert.False(scene.Prepared);
        Click(bonus, "_BtnClose");
        Host.Run(2);
        Assert.True(scene.Prepared);
        Assert.Contains($"\"UserId\":\"{user.Id}\"", SaveJson);
        Assert.Contains("\"TicketGoldAdd\":0", SaveJson);
        Assert.Contains("\"Campaign\":{\"Id\":5", SaveJson);

        // The same day and campaign again: no popups.
        SceneManager.Instance.Change("Net");
        // With the campaign and the day already recorded in the save, starting the scene again
        // prepares it with no clicks.
        Host.Run(3);
        Assert.True(scene.Prepared);
        Assert.False(Popup<CampaignPresenter>().gameObject.activeSelf);
        Assert.False(bonus.gameObject.activeSelf);
    }

    [Fact]
    public void StatusRules_FineErrorAndTexts()
    {
        // Only OK counts as fine, while None and OK both count as not an error, so a None result
        // is neither.
        Assert.Equal(new[] { Status.OK }, Enum.GetValues<Status>().Where(x => new ApiResult(x).IsFine));
        Assert.Equal(new[] { Status.None, Status.OK }, Enum.GetValues<Status>().Where(x => !new ApiResult(x).IsError));
        // Builds a result with no Json and an optional server error code.
        string Text(Status status, string code = null) => NetworkStatus.Text(new ApiResult(status, null, code));
        Assert.Equal("Could not connect to the network. Check the connection and retry.", Text(Status.Error));
        Assert.Equal("The connection timed out. Please retry.", Text(Status.Timeout));
        Assert.Equal("Maintenance", Text(Status.Maintenance));
        // For this account status the text shows its own code, not the server's 401.
        Assert.Equal("An error occurred. (code: 5)", Text(Status.UserSuspended, "401"));
        Assert.Equal("An error occurred. (code: 7)", Text(Status.UserNone));
        Assert.Equal("An error occurred. (code: 400)", Text(Status.ErrorUnknown, "400"));
        // Without a server code the text says unknown.
        Assert.Equal("An error occurred. (code: unknown)", Text(Status.ErrorUnknown));
    }
}
