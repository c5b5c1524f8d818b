// Stand-in for the game's server (outside the project): a plain HttpListener on 127.0.0.1 that
// answers each call of LansaNo.App.Network.Api.Api with JSON built from its own state, with a
// Date header. It answers on its own listener thread under lock (this); the host edits the
// state between requests (or under lock (server)).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Web;

/// <summary>
/// Serves the client's network calls from in-memory users and prizes: Answer merges the query
/// string with any form body, then under the lock either returns 503 while Maintenance is set or
/// passes the call to Route. Route answers login, login_bonus/list, version_checks and campaign
/// without a user, then looks up user_id and answers 404 when no user matches. Draws spend gold
/// tickets and step through the non-empty prizes with one counter shared by all users. Cancelling a
/// capsule gives back its stock and drops the code from Got once no capsule holds it.
/// </summary>
public class GameServer
{
    public class User
    {
        public int Id;
        public string Guid;
        public int Normal, Gold, Game, Medals, LoginCount;
        public DateTime LastLoginDay;
        public HashSet<string> Got = new HashSet<string>();
        public Dictionary<int, Prize> Capsules = new Dictionary<int, Prize>();
    }

    /// <summary>A collection item; Stock -1 is unlimited, 0 is empty (goods run out).</summary>
    public class Prize
    {
        public string Code, Name;
        public int Stock = -1;
    }

    readonly HttpListener _Listener = new HttpListener();
    Thread _Thread;
    int _Draws, _NextCapsule = 1;

    public string Url { get; }
    public List<User> Users { get; } = new List<User>();
    public List<Prize> Prizes { get; } = new List<Prize>();
    public List<string> LoginBonusNames { get; } = new List<string>();
    /// <summary>Paths answered, in order (e.g. "login", "tickets").</summary>
    public List<string> Requests { get; } = new List<string>();
    /// <summary>Not null: every call answers 503 with this maintenance message.</summary>
    public string Maintenance { get; set; }
    /// <summary>Server time for the Date header and login days; null: now.</summary>
    public DateTime? Date { get; set; }
    /// <summary>0: no campaign running.</summary>
    public int CampaignId { get; set; }
    public int ExchangeCount { get; set; }
    public string ExchangeLimitDate { get; set; } = "";
    /// <summary>Days a drawn prize may be accepted in: each capsule's limit_date.</summary>
    public double CapsuleLimitDays { get; set; } = 7;
    /// <summary>Gold tickets a user registered by login starts with: the first guided draw.</summary>
    public int NewUserGold { get; set; } = 1;
    public int VersionAction { get; set; }
    public string VersionMessage { get; set; } = "";
    public string UrlAndroid { get; set; } = "";
    public string UrlIos { get; set; } = "";

    /// <summary>port 0: a free one is chosen.</summary>
    public GameServer(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = $"http://127.0.0.1:{port}";
        _Listener.Prefixes.Add(Url + "/");
    }

    public void Start()
    {
        _Listener.Start();
        _Thread = new Thread(Loop) { IsBackground = true };
        _Thread.Start();
    }

    public void Stop()
    {
        if (!_Listener.IsListening) return;
        _Listener.Close();
        _Thread.Join();
    }

    public User AddUser(string guid)
    {
        lock (this)
        {
            var user = new User { Id = Users.Count + 1, Guid = guid };
            Users.Add(user);
            return user;
        }
    }

    void Loop()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = _Listener.GetContext(); }
            catch (Exception) { return; }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        var args = HttpUtility.ParseQueryString(request.Url.Query);
        if (request.HasEntityBody)
        {
            using var reader = new StreamReader(request.InputStream);
            args.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
        }
        int code;
        object body;
        DateTime now;
        lock (this)
        {
            now = Date ?? DateTime.UtcNow;
            var path = request.Url.AbsolutePath.Trim('/');
            Requests.Add(path);
            (code, body) = Maintenance != null
                ? (503, new { maintenance_info = new { message = Maintenance } })
                : Route(path, args, now);
        }
        var response = context.Response;
        response.StatusCode = code;
        response.ContentType = "application/json";
        response.Headers["Date"] = now.ToUniversalTime().ToString("r");
        var bytes = JsonSerializer.SerializeToUtf8Bytes(body);
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    (int, object) Route(string path, NameValueCollection args, DateTime now)
    {
        switch (path)
        {
            case "login":
                var guid = args["guid"];
                if (string.IsNullOrEmpty(guid)) return (400, new { });
                var known = Users.Find(x => x.Guid == guid);
                if (known == null)
                {
                    known = AddUser(guid);
                    known.Gold = NewUserGold;
                }
                return (200, new { user = new { id = known.Id } });
            case "login_bonus/list":
                return (200, new { present_lists = LoginBonusNames.Select((name, i) => new { day = i + 1, name }) });
            case "version_checks":
                var urls = JsonSerializer.Serialize(new { android = UrlAndroid, ios = UrlIos });
                return (200, new { results = new { actions = VersionAction, messages = VersionMessage, urls } });
            case "campaign":
                return (200, new
                {
                    campaign = CampaignId == 0 ? null : new { campaign_id = CampaignId },
                    exchange_console = new { count = ExchangeCount, limit_date = ExchangeLimitDate },
                });
        }
        var user = Users.Find(x => x.Id.ToString() == args["user_id"]);
        if (user == null) return (404, new { });
        switch (path)
        {
            case "tickets":
                user.Normal = Math.Max(0, user.Normal + int.Parse(args["normal"]));
                user.Gold = Math.Max(0, user.Gold + int.Parse(args["gold"]));
                return (200, Tickets(user, null));
            case "presents":
                return (200, new { presents = Prizes.Select(p => new { code = p.Code, name = p.Name, got_it = user.Got.Contains(p.Code), empty = p.Stock == 0 }) });
            case "gacha":
                return Draw(user, int.Parse(args["times"]), now);
            case "presents/cancel":
                if (!user.Capsules.Remove(int.Parse(args["capsule_id"]), out var prize)) return (400, new { });
                if (prize.Stock >= 0) prize.Stock++;
                if (!user.Capsules.ContainsValue(prize)) user.Got.Remove(prize.Code);
                return (200, new { });
            case "medals":
                return (200, new { medals = new { number = user.Medals } });
            case "login_bonus":
                if (user.LastLoginDay != now.Date)
                {
                    user.LastLoginDay = now.Date;
                    user.LoginCount++;
                }
                return (200, new { login_counts = new { cnt = user.LoginCount } });
        }
        return (400, new { });
    }

    /// <summary>Each draw costs one gold ticket and gives the next prize in turn that is not empty.</summary>
    (int, object) Draw(User user, int times, DateTime now)
    {
        var open = Prizes.Where(p => p.Stock != 0).ToList();
        if (times < 1 || user.Gold < times || open.Count == 0) return (400, new { });
        user.Gold -= times;
        var capsules = new List<object>();
        for (int i = 0; i < times; i++)
        {
            var prize = open[_Draws++ % open.Count];
            if (prize.Stock > 0) prize.Stock--;
            user.Got.Add(prize.Code);
            user.Capsules[_NextCapsule] = prize;
            var limit_date = now.ToLocalTime().AddDays(CapsuleLimitDays).ToString("yyyy-MM-dd HH:mm:ss");
            capsules.Add(new { id = _NextCapsule++, code = prize.Code, name = prize.Name, limit_date });
        }
        return (200, Tickets(user, capsules));
    }

    static object Tickets(User user, List<object> capsules) => new
    {
        NormalTicketNum = user.Normal,
        GoldTicketNum = user.Gold,
        GameTicketNum = user.Game,
        capsules,
    };
}
