// The host's part of the game: what Unity's player and the scene files do here. It starts the
// game-server stand-in, builds each scene's root objects with their inspector wiring when the
// scene loads, runs frames, and prints each scene change and popup.
using System;
using System.Collections.Generic;
using System.Reflection;
using LansaNo.App;
using LansaNo.App.Action.Player;
using LansaNo.App.Bonus;
using LansaNo.App.Collection;
using LansaNo.App.Event;
using LansaNo.App.Gacha;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.App.Object;
using LansaNo.App.Presenter;
using LansaNo.App.Scene;
using LansaNo.Core.UI;
using LansaNo.Data;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game headless: Boot resets the engine loop and log, restarts the GameServer, fills
/// the twelve-entry stage order, hooks Build to every scene load and loads Init. Build picks a
/// branch by scene name, with every name starting with "Stage" sharing one branch, creates that
/// scene's root objects and then calls OnBuilt. Add, Wire, Set and Get do the inspector's work by
/// reflection over public and [SerializeField] fields, walking up to MonoBehaviour. Objects are
/// created inactive and filled before they are activated, so their Awake already sees wired fields.
/// Run advances frames, and Print keeps each scene change and popup open in Log.
/// </summary>
public static class Host
{
    /// <summary>The game-server stand-in, started anew at each Boot.</summary>
    public static GameServer Server { get; private set; }

    /// <summary>Printed lines: scene changes and popups.</summary>
    public static readonly List<string> Log = new List<string>();

    /// <summary>The stage order asset: four stages per level.</summary>
    public static DataStage Stages { get; private set; }

    /// <summary>Builds extra objects of a scene after the host's own, e.g. a test's.</summary>
    public static Action<Scene> OnBuilt;

    /// <summary>Starts the game as Unity would: the Init scene with its managers.</summary>
    public static void Boot(string dataPath)
    {
        EngineLoop.Reset();
        Log.Clear();
        OnBuilt = null;
        EngineLoop.DataPath = dataPath;
        // On the first Boot there is no server yet; on later Boots the previous one is stopped
        // before a new one replaces it.
        Server?.Stop();
        Server = new GameServer();
        Server.Start();
        Stages = ScriptableObject.CreateInstance<DataStage>();
        // Four stages per level, so no 5 gives Level (5-1)/4+1 = 2 and LevelNo (5-1)%4+1 = 1, and
        // no 12 gives Level 3, LevelNo 4.
        for (var no = 1; no <= 12; no++)
        {
            Stages.Order.Add(new DataStage.OrderData { StageNo = no, Level = (Stage.Level)((no - 1) / 4 + 1), LevelNo = (no - 1) % 4 + 1 });
        }
        // The handler is attached before LoadScene, so the Init scene itself is built too.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Build(scene);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Init");
    }

    /// <summary>Runs frames of 1/60 s.</summary>
    public static void Run(int frames)
    {
        for (var i = 0; i < frames; i++)
        {
            // Each step is one 1/60 s frame of the engine loop.
            EngineLoop.Step();
        }
    }

    /// <summary>
    /// Name of the active scene, such as "Init" or "Top", for checking where the flow has reached.
    /// </summary>
    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    private static void Print(string line)
    {
        // Kept in Log as well as printed, so a caller can inspect the sequence after Run.
        Log.Add(line);
        Console.WriteLine(line);
    }

    private static void Build(Scene scene)
    {
        Print($"scene: {scene.name}");
        // "Stage1", "Stage12" and every other name beginning with "Stage" map to the "Stage" case.
        // A name that matches no case builds nothing here but is still printed and still reaches
        // OnBuilt.
        switch (scene.name.StartsWith("Stage") ? "Stage" : scene.name)
        {
            case "Init":
                BuildManagers();
                Add<Webview>("Webview");
                Add<Init>("Init");
                break;
            case "Top":
                Add<Top>("Top");
                break;
            case "Select":
                Add<Select>("Select", null, select =>
                {
                    // The item goes under an inactive Prefabs holder, so it serves only as a
                    // template and never runs itself. It is given a 200x200 rect.
                    var item = Add<StageSelectItem>("Item", Prefabs());
                    item.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
                    Set(select, "_PrefabItem", item.gameObject);
                    // _ComingImage was filled by Wire inside Add before this setup ran, which is
                    // why Get can already read it here.
                    Get<Image>(select, "_ComingImage").rectTransform.sizeDelta = new Vector2(600f, 100f);
                });
                break;
            case "Stage":
                // The tag is set in setup, before the object is activated.
                Add<Stage>("Stage", null, stage => stage.tag = Tag.Stage);
                BuildStage();
                break;
            case "Menu":
                Add<Menu>("Menu", null, menu =>
                {
                    foreach (var button in new[] { "_BtnGacha", "_BtnBonus", "_BtnPresent" })
                    {
                        // The three buttons each get an Animator that starts disabled.
                        Get<Button>(menu, button).gameObject.AddComponent<Animator>().enabled = false;
                    }
                });
                break;
            case "Opening":
                Add<Opening>("Opening", null, opening =>
                {
                    // A one-second director lets the opening timeline finish after a short run of
                    // frames.
                    opening.gameObject.AddComponent<PlayableDirector>().duration = 1;
                    // Opening gets the same stage order asset that Boot built.
                    Set(opening, "_DataStage", Stages);
                });
                break;
            case "Gacha":
                Add<Gacha>("Gacha", null, gacha =>
                {
                    // Each first-visit list holds one child object created under the Gacha object.
                    Set(gacha, "_BtnLockedFirstVisited", new List<Button> { Add<Button>("BtnMedal", gacha.transform) });
                    Set(gacha, "_VisibleFirstVisited", new List<GameObject> { Add<RectTransform>("Guide", gacha.transform).gameObject });
                    Set(gacha, "_InvisibleFirstVisted", new List<GameObject> { Add<RectTransform>("Medal", gacha.transform).gameObject });
                });
                // The presenter and the Campaign relay are separate root objects, each given a
                // tag.
                Add<GachaPresenter>("GachaPresenter").tag = "Gacha";
                Add<Campaign>("Campaign").tag = "Campaign";
                break;
            case "Bonus":
                Add<Bonus>("Bonus", null, bonus =>
                {
                    bonus.tag = "Bonus";
                    var data = ScriptableObject.CreateInstance<DataBonus>();
                    // Bonus tuning: 3 tickets at first, one every 60 s (20 s in fever), 30 normal
                    // tickets per gold, and a 300 s fever.
                    data.FirstSetNum = 3;
                    data.IntervalGenerateSec = 60f;
                    data.IntervalGenerateFeverSec = 20f;
                    data.ExchangeNormalToGoldNum = 30;
                    data.FeverSec = 300f;
                    Set(bonus, "_DataBonus", data);
                    // The Vip object gets an IAPListener alongside it.
                    Add<Vip>("Vip", bonus.transform, vip => vip.gameObject.AddComponent<UnityEngine.Purchasing.IAPListener>()).tag = "Vip";
                    // The codeless store answers with the subscription product, unpaid.
                    UnityEngine.Purchasing.CodelessIAPStoreListener.Instance.Initialize(new UnityEngine.Purchasing.Product(
                        new UnityEngine.Purchasing.ProductDefinition("vip", "vip", UnityEngine.Purchasing.ProductType.Subscription)));
                    Add<BonusTicketController>("Tickets", bonus.transform, tickets =>
                    {
                        // The tickets controller shares the same DataBonus instance as Bonus, so
                        // both read identical tuning.
                        Set(tickets, "_DataBonus", data);
                        var system = ScriptableObject.CreateInstance<DataSystem>();
                        system.AdInterstitialBonusCount = 5;
                        Set(tickets, "_DataSystem", system);
                        // _EffectMove is the child object Wire made for the GameObject field. It
                        // is switched off and given an Animator whose default state is "Play",
                        // with an ObservableStateMachineTrigger behaviour.
                        var move = Get<GameObject>(tickets, "_EffectMove");
                        move.SetActive(false);
                        var anim = move.AddComponent<Animator>();
                        anim.defaultState = "Play";
                        anim.AddBehaviour(ScriptableObject.CreateInstance<UniRx.Triggers.ObservableStateMachineTrigger>());
                        Get<GameObject>(tickets, "_EffectExp").SetActive(false);
                        // Six tickets, each with a CanvasGroup, a Button child and an inactive
                        // effect child.
                        for (var i = 0; i < 6; i++)
                        {
                            var ticket = Add<BonusTicket>($"Ticket{i}", tickets.transform);
                            ticket.gameObject.AddComponent<CanvasGroup>();
                            Add<Button>("Button", ticket.transform);
                            Add<LansaNo.Core.Effect.EffectParticle>("Effect", ticket.transform).gameObject.SetActive(false);
                        }
                    });
                    // The fever button calls Bonus.Fever directly.
                    Add<FeverPresenter>("Fever", bonus.transform, fever => Get<Button>(fever, "_Button").onClick.AddListener(bonus.Fever));
                });
                Add<Campaign>("Campaign").tag = "Campaign";
                break;
            case "Collection":
                Add<Collection>("Collection", null, collection =>
                {
                    var item = Add<CollectionItem>("Item", Prefabs());
                    Get<GameObject>(item, "_Unlock").AddComponent<Button>();
                    Set(collection, "_PrefabItem", item.gameObject);
                });
                Add<LansaNo.Utility.Share>("Share").tag = "Share";
                Add<Campaign>("Campaign").tag = "Campaign";
                break;
            case "Ending":
                Add<Ending>("Ending", null, ending =>
                {
                    ending.gameObject.AddComponent<PlayableDirector>().duration = 1;
                    ending.transform.Find("_Camera").gameObject.AddComponent<Camera>();
                });
                break;
        }
        // Runs after the host's own objects for every loaded scene, including scenes with no case
        // above.
        OnBuilt?.Invoke(scene);
    }

    /// <summary>The persistent managers of the Init scene, with their popups.</summary>
    private static void BuildManagers()
    {
        // The holder stays inactive until every manager and popup is added and wired. Activating
        // it at the end starts them all with complete fields.
        var managers = new GameObject("Managers");
        managers.SetActive(false);
        // The managers persist across scene loads.
        managers.AddComponent<LansaNo.Utility.DontDestroy>();
        managers.AddComponent<SaveManager>();
        var sound = managers.AddComponent<SoundManager>();
        // Both sources sit on the same object, so only the Set calls decide which one plays BGM
        // and which plays effects.
        Set(sound, "_BgmSource", managers.AddComponent<AudioSource>());
        Set(sound, "_SeSource", managers.AddComponent<AudioSource>());
        Get<AudioSource>(sound, "_BgmSource").loop = true;
        // Each clip array has one clip per enum value, so every cast enum index is in range.
        Set(sound, "_BgmClips", Clips(Enum.GetValues(typeof(SoundManager.Bgm)).Length));
        Set(sound, "_SeClips", Clips(Enum.GetValues(typeof(SoundManager.Se)).Length));
        managers.AddComponent<LansaNo.App.Manager.SceneManager>();
        managers.AddComponent<DataStageManager>()._DataStage = Stages;
        managers.AddComponent<TimeManager>();
        var api = managers.AddComponent<LansaNo.App.Network.Api.Api>();
        // The Api sends its requests to the server started in Boot.
        api.Url = Server.Url;
        Set(managers.AddComponent<ApiManager>(), "_Api", api);
        managers.AddComponent<ConnectionManager>();
        managers.AddComponent<LansaNo.Ad.IS.AdIronSource>();
        managers.AddComponent<LansaNo.Ad.IS.AdBanner>();
        managers.AddComponent<LansaNo.Ad.IS.AdRectangle>();
        managers.AddComponent<LansaNo.Ad.Admob.AdRectanglePopup>();
        managers.AddComponent<LansaNo.Ad.IS.AdInterstitial>();
        managers.AddComponent<LansaNo.Ad.IS.AdVideo>();
        var ui = managers.AddComponent<UIManager>();
        Wire(ui);
        foreach (var type in new[] { typeof(Connection), typeof(Error), typeof(MessagePopup), typeof(NotAcceptedPresenter),
            typeof(LoginBonusPresenter), typeof(Review), typeof(CampaignPresenter), typeof(GetGamePresenter),
            typeof(FirstVisitedPresenter), typeof(GachaResultPopup), typeof(CollectionPresenter) })
        {
            // Each popup is its own inactive child of Managers and stays inactive when Managers is
            // activated.
            var go = new GameObject(type.Name);
            go.SetActive(false);
            go.transform.SetParent(managers.transform, false);
            var popup = (UIBase)go.AddComponent(type);
            Wire(popup);
            // Every time a popup opens, a "popup: <type name>" line is printed.
            popup.OnOpen().Subscribe(_ => Print($"popup: {type.Name}"));
        }
        managers.SetActive(true);
    }

    /// <summary>A stage's own objects: the player, the main camera, the game controller, the clear and game-over screens.</summary>
    private static void BuildStage()
    {
        var prefabs = Prefabs();
        var go = new GameObject("Player");
        // The player stays inactive until its components and prefab fields are set.
        go.SetActive(false);
        go.tag = Tag.Player;
        go.transform.position = new Vector3(0f, 1f, 0f);
        var player = go.AddComponent<Player>();
        Set(player, "_SpriteRenderer", go.AddComponent<SpriteRenderer>());
        Set(player, "_Rigid", go.AddComponent<Rigidbody2D>());
        go.GetComponent<Rigidbody2D>().gravityScale = 3f;
        Set(player, "_Anim", go.AddComponent<Animator>());
        Set(player, "_Coll", go.AddComponent<BoxCollider2D>());
        go.AddComponent<Provider>();
        foreach (var name in new[] { "_PrefabEffectClear", "_PrefabEffectDead" })
        {
            // Substring(7) drops the "_Prefab" prefix, so "_PrefabEffectClear" names its object
            // "EffectClear".
            var effect = new GameObject(name.Substring(7));
            effect.transform.SetParent(prefabs, false);
            Set(player, name, effect);
        }
        go.SetActive(true);
        Add<CameraFollow>("Main Camera", null, camera =>
        {
            camera.tag = Tag.Camera;
            camera.gameObject.AddComponent<Camera>();
            // The camera is placed at z = -10, in front of the z = 0 plane.
            camera.transform.position = new Vector3(0f, 0f, -10f);
        });
        Add<GameController>("GameController");
        var system = ScriptableObject.CreateInstance<DataSystem>();
        // A stage-only DataSystem with an interstitial interval of 3.
        system.AdInterstitialInterval = 3;
        Add<LansaNo.App.Presenter.AdInterstitial>("AdInterstitial", null, ad => Set(ad, "_DataSystem", system));
        foreach (var tag in new[] { Tag.GameClear.Root, Tag.GameOver.Root })
        {
            // Each root object uses its tag as its name, and its "Screen" child starts hidden.
            var root = new GameObject(tag) { tag = tag };
            var screen = new GameObject("Screen");
            screen.SetActive(false);
            screen.transform.SetParent(root.transform, false);
        }
    }

    /// <summary>An inactive holder, so the prefabs under it never run themselves.</summary>
    private static Transform Prefabs()
    {
        // Each call creates a new holder.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        return prefabs.transform;
    }

    private static AudioClip[] Clips(int count)
    {
        var clips = new AudioClip[count];
        for (var i = 0; i < count; i++)
        {
            // Every clip is 1 s long.
            clips[i] = new AudioClip { length = 1f };
        }
        return clips;
    }

    /// <summary>A root object with T, wired before its Awake, as a scene file gives it.</summary>
    public static T Add<T>(string name, Transform parent = null, Action<T> setup = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        // A null parent leaves the object at the root, and false keeps its local transform
        // unchanged.
        go.transform.SetParent(parent, false);
        var component = go.AddComponent<T>();
        // Wire runs before setup, so setup can read or replace the auto-created children.
        // Activation comes last and triggers Awake.
        Wire(component);
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    /// <summary>Gives each empty serialized widget field a child object of its own.</summary>
    public static void Wire(Component component)
    {
        foreach (var field in Fields(component.GetType()))
        {
            var type = field.FieldType;
            // Fields that are already set are skipped, and so are fields that are neither a
            // GameObject nor a Component.
            if (field.GetValue(component) != null || !(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                continue;
            }
            // The child is created for every empty widget field, even one that ends up unassigned
            // below.
            var child = new GameObject(field.Name);
            child.transform.SetParent(component.transform, false);
            if (type == typeof(GameObject))
            {
                field.SetValue(component, child);
            }
            else if (!type.IsAbstract && type.Assembly == typeof(GameObject).Assembly)
            {
                // Abstract types, and types from outside the GameObject's assembly, leave the
                // field null. A Transform field gets the child's own existing transform instead of
                // a second one.
                field.SetValue(component, child.GetComponent(type) ?? child.AddComponent(type));
            }
        }
    }

    /// <summary>Sets a serialized field, as the inspector does.</summary>
    public static void Set(object target, string name, object value)
    {
        foreach (var field in Fields(target.GetType()))
        {
            // The first match wins, searching from the most derived class upward.
            if (field.Name == name)
            {
                field.SetValue(target, value);
                return;
            }
        }
        // An unknown name throws with that name as the message.
        throw new ArgumentException(name);
    }

    /// <summary>Reads a serialized or public field.</summary>
    public static T Get<T>(object target, string name)
    {
        foreach (var field in Fields(target.GetType()))
        {
            if (field.Name == name)
            {
                // An unset field returns null. A field whose type does not match T throws on the
                // cast.
                return (T)field.GetValue(target);
            }
        }
        throw new ArgumentException(name);
    }

    private static IEnumerable<FieldInfo> Fields(Type type)
    {
        // Fields are collected class by class from the given type upward, stopping before
        // MonoBehaviour. A type that does not derive from MonoBehaviour is searched all the way up
        // to object.
        for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            // DeclaredOnly lists each level's fields once, so inherited fields are not repeated.
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                {
                    yield return field;
                }
            }
        }
    }
}
