/*
 * Drives the stage-12 scene in a test host and checks the player's rules for running, jumping,
 * grounding, death, clearing, items, machines, vehicles, sandwiching and both kinds of warp. Each
 * test boots through BootStage, which can add objects while the scene is built, and Enter then
 * caches the player and the components the asserts read. Contacts are faked with Collide, Trigger
 * and ParticleCollision on throwaway colliders from Thing. Time moves only through Host.Run, so a
 * frame count in an assert adds to every Run since the step began. Private game fields are reached
 * through Host.Get and Host.Set by string name, so those strings must match the game code.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LansaNo.App;
using LansaNo.App.Action;
using LansaNo.App.Action.Event;
using LansaNo.App.Action.Player;
using LansaNo.App.Manager;
using LansaNo.App.Object;
using LansaNo.App.Scene;
using UniRx;
using UnityEngine;
using Xunit;
using static UnityEngine.EngineLoop;

/// <summary>
/// The instance fields hold the current player and its components. They are valid only after Enter
/// and are replaced by each later Enter.
/// </summary>
public class StagePlayTests : TestBase
{
    /// <summary>
    /// Used both as contact normals, where Up means the other collider is below the player, and as
    /// plain velocities.
    /// </summary>
    private static readonly Vector2 Up = new Vector2(0f, 1f), Down = new Vector2(0f, -1f);
    private Player _Player;
    private Collider2D _Coll;
    private SpriteRenderer _Sprite;
    private Animator _Anim;
    private Rigidbody2D _Rigid;

    /// <summary>A later launch, then stage 12 as the host builds it, one frame run.</summary>
    private void BootStage(System.Action<UnityEngine.SceneManagement.Scene> build = null)
    {
        BootTop();
        // Set before the scene change so the callback can place objects that stage 12 finds when
        // it starts; null adds nothing.
        Host.OnBuilt = build;
        Enter();
    }

    private void Enter()
    {
        SceneManager.Instance.Change("Stage12");
        // One frame lets the new scene's start code run before the player is looked up.
        Host.Run(1);
        // After a second Enter these fields point at the new scene's player, so old references go
        // stale.
        _Player = Find<Player>();
        _Coll = _Player.GetComponent<Collider2D>();
        _Sprite = _Player.GetComponent<SpriteRenderer>();
        _Anim = _Player.GetComponent<Animator>();
        _Rigid = _Player.GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Each call makes a new object, so every contact with a fresh Thing is a first contact. Solid
    /// colliders go with Collide and trigger colliders with Trigger.
    /// </summary>
    private static Collider2D Thing(string tag, bool trigger = false)
    {
        var coll = new GameObject(tag) { tag = tag }.AddComponent<BoxCollider2D>();
        coll.isTrigger = trigger;
        return coll;
    }

    /// <summary>Only the given SE has a sound, so the SE source plays only for it.</summary>
    private static void OnlySe(SoundManager.Se se)
    {
        // Every other slot stays null, so a sound heard can only come from this SE. Its enum value
        // must be below 6.
        var clips = new AudioClip[6];
        clips[(int)se] = new AudioClip { length = 1f };
        Host.Set(SoundManager.Instance, "_SeClips", clips);
    }

    private static bool SePlaying => Host.Get<AudioSource>(SoundManager.Instance, "_SeSource").isPlaying;

    /// <summary>
    /// The tagged root stays active, and its first child carries whether the screen is shown.
    /// </summary>
    private static bool Shown(string tag) => GameObject.FindWithTag(tag).transform.GetChild(0).gameObject.activeSelf;

    private Vector2 Velocity => _Rigid.velocity;

    [Fact]
    public void Stage_SetsUpFromSceneNameAndDataStage()
    {
        GameObject door = null;
        BootStage(scene =>
        {
            door = new GameObject("Door");
            var target = new EventCheckPointSetActive.Target { _Target = door, _Value = false };
            Host.Set(Host.Add<EventCheckPointSetActive>("CheckPoint"), "_TargetList", new List<EventCheckPointSetActive.Target> { target });
        });
        var stage = Find<Stage>();
        // Stage12 on the data's hard level yields stage 12, level HARD, level number 4.
        Assert.Equal((12, Stage.Level.HARD, 4), (stage.StageNo, stage.LevelType, stage.LevelNo));
        // Cutting at the first "}}" keeps the stage list. It must end with a not-entered entry
        // followed by an entered one at checkpoint 0.
        Assert.EndsWith("{\"IsEnter\":false,\"CheckPointNo\":0},{\"IsEnter\":true,\"CheckPointNo\":0}]", SaveJson.Split("}}")[0]);
        Assert.Equal(60, Application.targetFrameRate);
        // At checkpoint 0 the target's _Value of false is not applied, so the door stays active.
        Assert.True(door.activeSelf);

        // Entered before: not saved again; a checkpoint reached: its states applied.
        File.Delete(Path.Combine(SaveFolder, "save.json"));
        // The save file was deleted just before, so a file appearing after the next entry would
        // mean the stage saved again.
        SaveManager.Instance.Game.Stage[12].CheckPointNo = 1;
        SceneManager.Instance.Change("Top");
        Assert.Equal(30, Application.targetFrameRate);
        // A banner shown on the top scene must be hidden by entering the stage; the hide is the
        // last call recorded.
        LansaNo.Ad.AdRectangle.Show();
        SceneManager.Instance.Change("Stage12");
        Assert.Equal("hideBanner", IronSource.Calls.Last());
        Host.Run(1);
        Assert.False(File.Exists(Path.Combine(SaveFolder, "save.json")));
        Assert.False(door.activeSelf);
    }

    [Fact]
    public void Player_RunsAndJumpsOnlyFromGround()
    {
        BootStage();
        OnlySe(SoundManager.Se.Jump);
        _Player.OnTapLeft();
        Host.Run(1);
        // Tapping left gives a velocity of -4.5, flips the sprite and sets the animator's Speed to
        // the unsigned speed.
        Assert.Equal((-4.5f, true, 4.5f), (Velocity.x, _Sprite.flipX, _Anim.GetFloat("Speed")));
        _Player.OnTapRight();
        Host.Run(1);
        Assert.Equal((4.5f, false), (Velocity.x, _Sprite.flipX));

        // In the air no jump; on the ground the jump force once and SE Jump.
        _Player.OnTapJump();
        // With no ground contact yet, the jump tap still has no effect after two frames.
        Host.Run(2);
        Assert.Equal(Vector2.zero, Velocity);
        Assert.False(SePlaying);
        // A normal of Up means the ground is below the player, which is the contact that grounds
        // it.
        Collide(_Coll, Thing(Tag.Ground), Up, Contact.Enter);
        Host.Run(3);
        // The rise speed is checked to three decimals against 800/60.
        Assert.Equal(800f / 60f, Velocity.y, 3);
        Assert.True(SePlaying);
    }

    [Fact]
    public void Player_DiesOnDeadTriggerShowsGameOverAndCountsInterstitial()
    {
        BootStage();
        SaveManager.Instance.Ad.PopupCount = 1;
        var status = new List<GameStatus>();
        // Records every status pushed, so the exact-sequence assert below catches extra or
        // repeated statuses.
        GameController.Instance.StreamStatus.Subscribe(status.Add);
        var dead = 0;
        _Player.OnDead().Subscribe(_ => dead++);

        Trigger(_Coll, Thing(Tag.Dead, true), true);
        Assert.True(_Anim.GetBool("Dead"));
        Assert.NotNull(_Player.transform.Find("EffectDead(Clone)"));
        Assert.Equal("Untagged", _Player.tag);
        Assert.True(Shown(Tag.GameOver.Root));
        // One death fires OnDead once and pushes GameOver once.
        Assert.Equal(1, dead);
        Assert.Equal(new[] { GameStatus.GameOver }, status);

        // Revive restores; after a retry of the stage, the third game over shows the interstitial (interval 3).
        _Player.Revive();
        Host.Run(1);
        Assert.Equal(("Player", false), (_Player.tag, _Anim.GetBool("Dead")));
        Assert.Null(_Player.transform.Find("EffectDead(Clone)"));
        // The game controller may outlive the stage: the old stage's presenter counts no more.
        Object.DontDestroyOnLoad(GameController.Instance);
        Enter();
        _Player.OnDead().Subscribe(_ => dead++);
        // A particle hit from a Dead-tagged object kills the same way a trigger does.
        ParticleCollision(Thing(Tag.Dead).gameObject, _Player.gameObject);
        // 2 means the new player's death counted exactly once after the first.
        Assert.Equal(2, dead);
        // The second game over is below the interval, so no interstitial yet.
        Assert.DoesNotContain("showInterstitial", IronSource.Calls);
        _Player.Revive();
        // Calling the dead action directly counts as the third game over.
        _Player.SetActionDead();
        Assert.Contains("showInterstitial", IronSource.Calls);
        // After showing the interstitial, the saved count is back to 0.
        Assert.Contains("\"InterstitialCount\":0", SaveJson);
    }

    [Fact]
    public void Player_ClearsOnGoalThenIgnoresDeath()
    {
        BootStage();
        var status = new List<GameStatus>();
        GameController.Instance.StreamStatus.Subscribe(status.Add);
        var clear = 0;
        _Player.OnClear().Subscribe(_ => clear++);
        // A non-zero velocity first, so the zero after the goal shows the goal stops the player.
        _Rigid.velocity = new Vector2(1f, -2f);

        Trigger(_Coll, Thing(Tag.Goal, true), true);
        Assert.True(Shown(Tag.GameClear.Root));
        Assert.Equal(("Untagged", Vector2.zero), (_Player.tag, Velocity));
        Assert.NotNull(_Player.transform.Find("EffectClear(Clone)"));
        // Still Dynamic after 15 frames, Kinematic by 20: the switch falls between.
        Host.Run(15);
        Assert.Equal(RigidbodyType2D.Dynamic, _Rigid.bodyType);
        Host.Run(5);
        Assert.Equal(RigidbodyType2D.Kinematic, _Rigid.bodyType);

        // After a clear, neither a Dead trigger nor a direct dead action takes effect.
        Trigger(_Coll, Thing(Tag.Dead, true), true);
        _Player.SetActionDead();
        Assert.False(_Anim.GetBool("Dead"));
        Assert.False(Shown(Tag.GameOver.Root));
        Assert.Equal(1, clear);
        Assert.Equal(new[] { GameStatus.GameClear }, status);
    }

    [Fact]
    public void Player_MushroomGrowsAndHideGoesBehindTheBush()
    {
        BootStage();
        OnlySe(SoundManager.Se.GetMushroom);
        Trigger(_Coll, Thing(Tag.Mushroom, true), true);
        Assert.True(SePlaying);
        _Player.OnTapRight();
        // While the mushroom's growth runs, a run tap gives no speed; after 31 frames in all the
        // player is scaled by 2 and sits at y 1.75.
        Host.Run(15);
        Assert.Equal(0f, Velocity.x);
        Host.Run(16);
        Assert.Equal(new Vector3(2f, 2f, 2f), _Player.transform.localScale);
        Assert.Equal(1.75f, _Player.transform.position.y, 3);
        _Player.OnTapRight();
        Host.Run(1);
        // Once grown, running is back at the normal 4.5.
        Assert.Equal(4.5f, Velocity.x);
        var bush = Thing(Tag.Hide, true);
        var leaves = bush.gameObject.AddComponent<SpriteRenderer>();
        leaves.sortingLayerName = Sorting.Front;
        leaves.sortingOrder = 5;
        Trigger(_Coll, bush, true);
        // Inside the bush the player moves to the Hidden layer and onto the bush's sorting layer,
        // one below its order: 5 gives 4.
        Assert.Equal((LayerMask.NameToLayer("Hidden"), Sorting.Front, 4), (_Player.gameObject.layer, _Sprite.sortingLayerName, _Sprite.sortingOrder));
        Trigger(_Coll, bush, false);
        // Leaving the bush restores layer 0, the Default sorting layer and order 0.
        Assert.Equal((0, Sorting.Default, 0), (_Player.gameObject.layer, _Sprite.sortingLayerName, _Sprite.sortingOrder));
    }

    private static Transform Machine()
    {
        // A trigger at (5, 2) with a sprite and a body for the crash to change. Its Crash child
        // starts inactive and its Plate child active.
        var machine = Thing(Tag.Machine, true).transform;
        machine.position = new Vector3(5f, 2f, 0f);
        machine.gameObject.AddComponent<SpriteRenderer>();
        machine.gameObject.AddComponent<Rigidbody2D>();
        foreach (var part in new[] { "Crash", "Plate" })
        {
            new GameObject(part).transform.SetParent(machine, false);
        }
        machine.Find("Crash").gameObject.SetActive(false);
        return machine;
    }

    [Fact]
    public void Player_RidesMachineHiddenAndCrashesItOnDeath()
    {
        BootStage();
        var stage = Find<Stage>();
        var machine = Machine();
        Trigger(_Coll, machine.GetComponent<Collider2D>(), true);
        // Riding parents the player to the machine at its position, hides the player's sprite and
        // disables stage control.
        Assert.Same(machine, _Player.transform.parent);
        Assert.Equal(new Vector3(5f, 2f, 0f), _Player.transform.position);
        Assert.False(_Sprite.enabled);
        Assert.True(stage.IsDisableControl);
        _Player.OnTapLeft();
        Host.Run(1);
        // The left tap is ignored while control is disabled.
        Assert.Equal(0f, Velocity.x);

        // The machine's own event hands control back: the player moves without turning.
        _Player.StartMachineAction();
        _Player.OnTapLeft();
        Host.Run(1);
        // Moving left here leaves flipX false and the animator off.
        Assert.Equal((-4.5f, false, false), (Velocity.x, _Sprite.flipX, _Anim.enabled));

        _Player.GetoffMachine();
        Assert.Null(_Player.transform.parent);
        Assert.True(_Sprite.enabled);
        Assert.False(stage.IsDisableControl);
        // Off the machine, a death hides the player and leaves the machine alone.
        Trigger(_Coll, Thing(Tag.Dead, true), true);
        // The first machine's Crash child stays inactive. The player is hidden and its body made
        // Kinematic.
        Assert.Equal((false, false, RigidbodyType2D.Kinematic), (machine.Find("Crash").gameObject.activeSelf, _Sprite.enabled, _Rigid.bodyType));
        _Player.Revive();

        var other = Machine();
        Trigger(_Coll, other.GetComponent<Collider2D>(), true);
        Trigger(_Coll, Thing(Tag.Dead, true), true);
        // Dying while riding shows Crash, hides Plate, hides the machine's sprite and makes its
        // body Kinematic.
        Assert.Equal((true, false), (other.Find("Crash").gameObject.activeSelf, other.Find("Plate").gameObject.activeSelf));
        Assert.False(other.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(RigidbodyType2D.Kinematic, other.GetComponent<Rigidbody2D>().bodyType);
    }

    [Fact]
    public void Player_DisableAndGhostActions()
    {
        BootStage();
        // flipX starts true so the false below shows the disable action clears it.
        _Sprite.flipX = true;
        _Player.StartDisableAction();
        _Player.OnTapRight();
        Host.Run(1);
        // Under the disable action a tap gives no speed, the animator is off and the body is
        // Kinematic.
        Assert.Equal((0f, false, false), (Velocity.x, _Anim.enabled, _Sprite.flipX));
        Assert.Equal(RigidbodyType2D.Kinematic, _Rigid.bodyType);

        // The ghost turns the player round and lets it move, still without animation.
        _Player.StartGhostAction();
        // The ghost action flips the sprite back.
        Assert.True(_Sprite.flipX);
        _Player.OnTapLeft();
        Host.Run(1);
        Assert.Equal((-4.5f, true, false), (Velocity.x, _Sprite.flipX, _Anim.enabled));
    }

    [Fact]
    public void Player_VehicleCarriesByItsVelocity()
    {
        BootStage();
        var vehicle = Thing(Tag.Vehicle);
        var body = vehicle.gameObject.AddComponent<Rigidbody2D>();
        body.velocity = new Vector2(2f, -3f);

        // From the side it does not carry; on top its x adds to the run speed, its y is taken
        // when both go the same way and it is faster.
        Collide(_Coll, vehicle, new Vector2(1f, 0f), Contact.Enter);
        Host.Run(1);
        // A side normal does not carry, so the player stays still.
        Assert.Equal(Vector2.zero, Velocity);
        Collide(_Coll, vehicle, Up, Contact.Enter);
        _Rigid.velocity = Down;
        _Player.OnTapRight();
        Host.Run(1);
        // Falling at -1 with the vehicle at -3: same way and the vehicle is faster, so y is -3; x
        // is the run's 4.5 plus the vehicle's 2, making 6.5.
        Assert.Equal(new Vector2(6.5f, -3f), Velocity);
        _Rigid.velocity = new Vector2(0f, 2f);
        Host.Run(1);
        // Rising at 2 against the vehicle's -3: opposite ways, so the player keeps 2. Without a
        // new tap only the vehicle's x of 2 remains.
        Assert.Equal(new Vector2(2f, 2f), Velocity);
        body.velocity = new Vector2(2f, 1f);
        _Rigid.velocity = new Vector2(0f, 4f);
        Host.Run(1);
        // Both rising, but the vehicle's 1 is slower than 4, so y stays 4.
        Assert.Equal(new Vector2(2f, 4f), Velocity);

        Collide(_Coll, vehicle, Up, Contact.Exit);
        Host.Run(1);
        // After the exit the vehicle no longer adds to x.
        Assert.Equal(new Vector2(0f, 4f), Velocity);
    }

    [Fact]
    public void Player_GroundsOnlyFromBelowOnGroundGimmickOrVehicle()
    {
        BootStage();
        var ground = Thing(Tag.Ground);
        var jumps = 0;
        // Grounding cases: only Gimmick from below at an angle, Vehicle from below and a Ground
        // Stay from below count, hence 3 jumps.
        foreach (var (tag, normal, phase) in new[]
        {
            (Tag.Ground, new Vector2(1f, 0f), Contact.Enter), (Tag.Ground, Down, Contact.Enter), (Tag.Unknown, Up, Contact.Enter),
            (Tag.Gimmick, new Vector2(0.6f, 0.8f), Contact.Enter), (Tag.Vehicle, Up, Contact.Enter), (Tag.Ground, Up, Contact.Stay),
        })
        {
            // Zeroed each round so y above 0 can only come from this round's jump.
            _Rigid.velocity = Vector2.zero;
            var thing = Thing(tag);
            thing.gameObject.AddComponent<Rigidbody2D>();
            Collide(_Coll, thing, normal, phase);
            _Player.OnTapJump();
            Host.Run(2);
            jumps += Velocity.y > 0 ? 1 : 0;
            _Player.OnTapJumpOff();
            // Each round ends by releasing the jump and sending an exit on the shared ground, then
            // one frame before the next case.
            Collide(_Coll, ground, normal, Contact.Exit);
            Host.Run(1);
        }
        Assert.Equal(3, jumps);

        // Rising, a Stay contact does not ground.
        _Rigid.velocity = Up;
        Collide(_Coll, ground, Up, Contact.Stay);
        _Player.OnTapJump();
        Host.Run(2);
        // While rising, a Stay contact does not ground, so the jump does nothing and y stays 1.
        Assert.Equal(Up, Velocity);
    }

    [Fact]
    public void Player_InvincibleIgnoresDeathAndSandwichKillsWhenAllTouch()
    {
        Collider2D top = null, bottom = null;
        BootStage(scene =>
        {
            top = Thing(Tag.Gimmick, true);
            bottom = Thing(Tag.Ground);
            Host.Set(Host.Add<EventSandwichedPlayerDead>("Press"), "Targets", new List<Collider2D> { top, bottom });
        });
        // The top was made a trigger, but the sandwich event turns it solid by the time the stage
        // has started.
        Assert.False(top.isTrigger);
        _Player.SetInvincible(true);
        Trigger(_Coll, Thing(Tag.Dead, true), true);
        ParticleCollision(Thing(Tag.Dead).gameObject, _Player.gameObject);
        // While invincible, neither a Dead trigger nor a Dead particle hit kills.
        Assert.False(_Anim.GetBool("Dead"));
        _Player.SetInvincible(false);

        Collide(_Coll, top, Down, Contact.Enter);
        Collide(_Coll, top, Down, Contact.Exit);
        Collide(_Coll, bottom, Up, Contact.Enter);
        // Touching the top and then the bottom in turn does not kill, because the top contact has
        // ended.
        Assert.False(_Anim.GetBool("Dead"));
        Collide(_Coll, top, Down, Contact.Enter);
        // With top and bottom touching at once, the player dies and the game-over screen shows.
        Assert.True(_Anim.GetBool("Dead"));
        Assert.True(Shown(Tag.GameOver.Root));
    }

    /// <summary>
    /// Adds the event named after its type. It points _Trans at the target and sets the other
    /// private fields by name.
    /// </summary>
    private static T Event<T>(Transform target, params (string, object)[] fields) where T : Component => Host.Add<T>(typeof(T).Name, null, e =>
    {
        Host.Set(e, "_Trans", target);
        foreach (var (name, value) in fields)
        {
            Host.Set(e, name, value);
        }
    });

    [Fact]
    public void Warp_FadesPansTeleportsAndFadesIn()
    {
        BootStage();
        var camera = Find<CameraFollow>();
        var target = new GameObject("Target").transform;
        target.position = new Vector3(8f, 1f, 0f);

        Event<EventWarp>(target).gameObject.SendEvent();
        // The body turns Kinematic as soon as the warp starts.
        Assert.Equal(RigidbodyType2D.Kinematic, _Rigid.bodyType);
        Host.Run(7);
        // After 7 frames the sprite is fully faded and the camera has stopped following.
        Assert.Equal((0f, true), (_Sprite.color.a, camera.IsDisable));
        // The camera pans 8 units in 0.8 s, then the player is moved.
        Host.Run(40);
        // At frame 47 the pan is still running and the player has not moved.
        Assert.Equal(0f, _Player.transform.position.x);
        Host.Run(10);
        Assert.False(camera.IsDisable);
        // By frame 57 the player is at the target and the camera follows again.
        Assert.Equal(new Vector3(8f, 1f, 0f), _Player.transform.position);
        Host.Run(7);
        // By frame 64 the sprite has faded in, the body is Dynamic again and the camera sits at
        // the target's x.
        Assert.Equal((1f, RigidbodyType2D.Dynamic, 8f), (_Sprite.color.a, _Rigid.bodyType, camera.transform.position.x));
        _Player.OnTapRight();
        Host.Run(1);
        Assert.Equal(4.5f, Velocity.x);

        _Player.SetActionDead();
        _Player.SetWarp(target);
        // A dead player does not warp, so the body stays Dynamic.
        Assert.Equal(RigidbodyType2D.Dynamic, _Rigid.bodyType);
    }

    [Fact]
    public void WarpPipe_SlidesInHidesAndComesOutOfTheTarget()
    {
        BootStage();
        OnlySe(SoundManager.Se.EnterPipe);
        var camera = Find<CameraFollow>();
        var target = new GameObject("Exit").transform;
        target.position = new Vector3(6f, 2f, 0f);
        target.localEulerAngles = new Vector3(0f, 0f, 90f);
        var done = new GameObject("Done");
        done.SetActive(false);
        // Pipe settings: Bg sorting layer at order 3, entry downward, exit upward, a 0.5 s delay,
        // and a completion list whose null entry must be skipped.
        var pipe = Event<EventWarpPipe>(target, ("_LayerNamer", Sorting.Bg), ("_Order", 3), ("_PipeFrom", PipeDir.Downward),
            ("_PipeTo", PipeDir.Upward), ("_Delay", 0.5f), ("_CompleteAct", new List<GameObject> { null, done }));

        pipe.gameObject.SendEvent();
        Assert.True(SePlaying);
        // On entry the SE plays, the collider is off and the sprite moves to the pipe's sorting
        // layer and order.
        Assert.Equal((false, Sorting.Bg, 3), (_Coll.enabled, _Sprite.sortingLayerName, _Sprite.sortingOrder));
        Host.Run(61);
        // After 61 frames the player has slid 0.5 down into the pipe and is hidden.
        Assert.Equal(new Vector3(0f, -0.5f, 0f), _Player.transform.position);
        Assert.False(_Sprite.enabled);
        // By frame 92 it shows again at the exit offset.
        Host.Run(31);
        Assert.True(_Sprite.enabled);
        // Upward: 1.5 below the target in its own axes; turned 90 degrees, that is 1.5 to its right.
        Assert.Equal(7.5f, _Player.transform.position.x, 3);
        Assert.Equal(2f, _Player.transform.position.y, 3);
        Assert.True(camera.IsDisable);
        Host.Run(20);
        // By frame 112 the camera has reached the target's x.
        Assert.Equal(6f, camera.transform.position.x, 3);
        Host.Run(41);
        // By frame 153 the player is at the target, the camera follows again and the completion
        // object is active.
        Assert.Equal(new Vector3(6f, 2f, 0f), _Player.transform.position);
        Assert.Equal((false, true), (camera.IsDisable, done.activeSelf));
        Assert.Equal((Sorting.Default, 0), (_Sprite.sortingLayerName, _Sprite.sortingOrder));

        _Player.SetActionDead();
        _Player.SetWarpPipe(target, Sorting.Bg, 3, PipeDir.Downward, PipeDir.Upward, 0f, null);
        // A dead player does not enter the pipe: no SE, and the collider stays enabled.
        Assert.Equal((false, true), (SePlaying, _Coll.enabled));
    }
}
