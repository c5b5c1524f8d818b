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

public class StagePlayTests : TestBase
{
    private Player _Player;
    private Collider2D _Coll;

    /// <summary>A later launch, then stage 12 as the host builds it, one frame run.</summary>
    private void BootStage(System.Action<UnityEngine.SceneManagement.Scene> build = null)
    {
        BootTop();
        Host.OnBuilt = build;
        SceneManager.Instance.Change("Stage12");
        Host.Run(1);
        _Player = Find<Player>();
        _Coll = _Player.GetComponent<Collider2D>();
    }

    private static Collider2D Thing(string tag, bool trigger = false)
    {
        var go = new GameObject(tag) { tag = tag };
        var coll = go.AddComponent<BoxCollider2D>();
        coll.isTrigger = trigger;
        return coll;
    }

    /// <summary>Only the given SE has a sound, so the SE source plays only for it.</summary>
    private static void OnlySe(SoundManager.Se se)
    {
        var clips = new AudioClip[6];
        clips[(int)se] = new AudioClip { length = 1f };
        Host.Set(SoundManager.Instance, "_SeClips", clips);
    }

    private static bool SePlaying => Host.Get<AudioSource>(SoundManager.Instance, "_SeSource").isPlaying;

    private Vector2 Velocity => _Player.GetComponent<Rigidbody2D>().velocity;

    /// <summary>A door that EventCheckPointSetActive turns off after a checkpoint.</summary>
    private static GameObject _Door;

    private static void CheckPointDoor(UnityEngine.SceneManagement.Scene scene)
    {
        if (scene.name != "Stage12")
        {
            return;
        }
        _Door = new GameObject("Door");
        var check = Host.Add<EventCheckPointSetActive>("CheckPoint");
        var item = new EventCheckPointSetActive.Target { _Target = _Door, _Value = false };
        Host.Set(check, "_TargetList", new List<EventCheckPointSetActive.Target> { item });
    }

    [Fact]
    public void Stage_SetsUpFromSceneNameAndDataStage()
    {
        BootTop();
        Host.Run(1);
        LansaNo.Ad.AdRectangle.Show();
        Host.OnBuilt = CheckPointDoor;
        SceneManager.Instance.Change("Stage12");
        Host.Run(1);
        var stage = Find<Stage>();
        Assert.Equal(12, stage.StageNo);
        Assert.Equal(Stage.Level.HARD, stage.LevelType);
        Assert.Equal(4, stage.LevelNo);
        Assert.EndsWith("{\"IsEnter\":false,\"CheckPointNo\":0},{\"IsEnter\":true,\"CheckPointNo\":0}]", SaveJson.Split("}}")[0]);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal("hideBanner", IronSource.Calls.Last());
        Assert.True(_Door.activeSelf);

        // Entered before: not saved again; a checkpoint reached: its states applied.
        File.Delete(Path.Combine(SaveFolder, "save.json"));
        SaveManager.Instance.Game.Stage[12].CheckPointNo = 1;
        SceneManager.Instance.Change("Top");
        Host.Run(1);
        Assert.Equal(30, Application.targetFrameRate);
        SceneManager.Instance.Change("Stage12");
        Host.Run(1);
        Assert.False(File.Exists(Path.Combine(SaveFolder, "save.json")));
        Assert.False(_Door.activeSelf);
    }

    [Fact]
    public void Player_RunsAndJumpsOnlyFromGround()
    {
        BootStage();
        OnlySe(SoundManager.Se.Jump);
        var anim = _Player.GetComponent<Animator>();
        var sprite = _Player.GetComponent<SpriteRenderer>();
        _Player.OnTapLeft();
        Host.Run(1);
        Assert.Equal(new Vector2(-4.5f, 0f), Velocity);
        Assert.True(sprite.flipX);
        Assert.Equal(4.5f, anim.GetFloat("Speed"));
        _Player.OnTapRight();
        Host.Run(1);
        Assert.Equal(4.5f, Velocity.x);
        Assert.False(sprite.flipX);
        Host.Run(1);
        Assert.Equal(0f, Velocity.x);

        // In the air: no jump.
        _Player.OnTapJump();
        Host.Run(2);
        Assert.Equal(0f, Velocity.y);
        Assert.False(SePlaying);

        // On the ground: the jump force once, SE Jump.
        var ground = Thing(Tag.Ground);
        EngineLoop.Collide(_Coll, ground, new Vector2(0f, 1f), EngineLoop.Contact.Enter);
        Host.Run(2);
        Assert.Equal(800f / 60f, Velocity.y, 3);
        Assert.True(SePlaying);
        Host.Run(1);
        Assert.Equal(800f / 60f, Velocity.y, 3);
    }

    private static bool Shown(string tag) => GameObject.FindWithTag(tag).transform.GetChild(0).gameObject.activeSelf;

    [Fact]
    public void Player_DiesOnDeadTriggerShowsGameOverAndCountsInterstitial()
    {
        BootStage();
        SaveManager.Instance.Ad.PopupCount = 1;
        var status = new List<GameStatus>();
        GameController.Instance.StreamStatus.Subscribe(status.Add);
        var dead = 0;
        _Player.OnDead().Subscribe(_ => dead++);
        var anim = _Player.GetComponent<Animator>();

        EngineLoop.Trigger(_Coll, Thing(Tag.Dead, true), true);
        Assert.True(anim.GetBool("Dead"));
        Assert.NotNull(_Player.transform.Find("EffectDead(Clone)"));
        Assert.Equal("Untagged", _Player.tag);
        Assert.True(Shown(Tag.GameOver.Root));
        Assert.False(Shown(Tag.GameClear.Root));
        Assert.Equal(1, dead);
        Assert.Equal(new[] { GameStatus.GameOver }, status);
        Assert.Equal(1, SaveManager.Instance.Ad.InterstitialCount);

        // Revive restores; the third game over shows the interstitial (interval 3).
        _Player.Revive();
        Host.Run(1);
        Assert.Equal("Player", _Player.tag);
        Assert.False(anim.GetBool("Dead"));
        Assert.Null(_Player.transform.Find("EffectDead(Clone)"));
        var particles = new GameObject("Particles") { tag = Tag.Dead };
        EngineLoop.ParticleCollision(particles, _Player.gameObject);
        Assert.Equal(2, dead);
        Assert.DoesNotContain("showInterstitial", IronSource.Calls);
        _Player.Revive();
        _Player.SetActionDead();
        Assert.Contains("showInterstitial", IronSource.Calls);
        Assert.Equal(0, SaveManager.Instance.Ad.InterstitialCount);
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
        var body = _Player.GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(1f, -2f);

        EngineLoop.Trigger(_Coll, Thing(Tag.Goal, true), true);
        Assert.True(Shown(Tag.GameClear.Root));
        Assert.False(Shown(Tag.GameOver.Root));
        Assert.Equal(1, clear);
        Assert.Equal("Untagged", _Player.tag);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.NotNull(_Player.transform.Find("EffectClear(Clone)"));
        Host.Run(15);
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        Host.Run(5);
        Assert.Equal(RigidbodyType2D.Kinematic, body.bodyType);

        EngineLoop.Trigger(_Coll, Thing(Tag.Goal, true), true);
        EngineLoop.Trigger(_Coll, Thing(Tag.Dead, true), true);
        _Player.SetActionDead();
        Assert.False(_Player.GetComponent<Animator>().GetBool("Dead"));
        Assert.False(Shown(Tag.GameOver.Root));
        Assert.Equal(1, clear);
        Assert.Equal(new[] { GameStatus.GameClear }, status);
    }

    [Fact]
    public void Player_MushroomGrowsAndHideGoesBehindTheBush()
    {
        BootStage();
        OnlySe(SoundManager.Se.GetMushroom);
        EngineLoop.Trigger(_Coll, Thing(Tag.Mushroom, true), true);
        Assert.True(SePlaying);
        _Player.OnTapRight();
        Host.Run(15);
        Assert.Equal(0f, Velocity.x);
        Host.Run(16);
        Assert.Equal(new Vector3(2f, 2f, 2f), _Player.transform.localScale);
        Assert.Equal(1.75f, _Player.transform.position.y, 3);
        _Player.OnTapRight();
        Host.Run(1);
        Assert.Equal(4.5f, Velocity.x);

        var bush = Thing(Tag.Hide, true);
        var leaves = bush.gameObject.AddComponent<SpriteRenderer>();
        leaves.sortingLayerName = Sorting.Front;
        leaves.sortingOrder = 5;
        var sprite = _Player.GetComponent<SpriteRenderer>();
        EngineLoop.Trigger(_Coll, bush, true);
        Assert.Equal(LayerMask.NameToLayer("Hidden"), _Player.gameObject.layer);
        Assert.Equal((Sorting.Front, 4), (sprite.sortingLayerName, sprite.sortingOrder));
        EngineLoop.Trigger(_Coll, bush, false);
        Assert.Equal(0, _Player.gameObject.layer);
        Assert.Equal((Sorting.Default, 0), (sprite.sortingLayerName, sprite.sortingOrder));
    }

    private static Collider2D Machine()
    {
        var machine = Thing(Tag.Machine, true);
        machine.transform.position = new Vector3(5f, 2f, 0f);
        machine.gameObject.AddComponent<SpriteRenderer>();
        machine.gameObject.AddComponent<Rigidbody2D>();
        new GameObject("Crash").transform.SetParent(machine.transform, false);
        machine.transform.Find("Crash").gameObject.SetActive(false);
        new GameObject("Plate").transform.SetParent(machine.transform, false);
        return machine;
    }

    [Fact]
    public void Player_RidesMachineHiddenAndCrashesItOnDeath()
    {
        BootStage();
        var stage = Find<Stage>();
        var sprite = _Player.GetComponent<SpriteRenderer>();
        var machine = Machine();
        EngineLoop.Trigger(_Coll, machine, true);
        Assert.Same(machine.transform, _Player.transform.parent);
        Assert.Equal(new Vector3(5f, 2f, 0f), _Player.transform.position);
        Assert.False(sprite.enabled);
        Assert.True(stage.IsDisableControl);
        _Player.OnTapLeft();
        Host.Run(1);
        Assert.Equal(0f, Velocity.x);

        // The machine's own event hands control back: the player moves without turning.
        _Player.StartMachineAction();
        _Player.OnTapLeft();
        Host.Run(1);
        Assert.Equal(-4.5f, Velocity.x);
        Assert.False(sprite.flipX);
        Assert.False(_Player.GetComponent<Animator>().enabled);

        _Player.GetoffMachine();
        Assert.Null(_Player.transform.parent);
        Assert.True(sprite.enabled);
        Assert.False(stage.IsDisableControl);

        var other = Machine();
        EngineLoop.Trigger(_Coll, other, true);
        EngineLoop.Trigger(_Coll, Thing(Tag.Dead, true), true);
        Assert.True(other.transform.Find("Crash").gameObject.activeSelf);
        Assert.False(other.transform.Find("Plate").gameObject.activeSelf);
        Assert.False(other.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(RigidbodyType2D.Kinematic, other.GetComponent<Rigidbody2D>().bodyType);
        Assert.True(machine.GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void Player_VehicleCarriesByItsVelocity()
    {
        BootStage();
        var vehicle = Thing(Tag.Vehicle);
        var body = vehicle.gameObject.AddComponent<Rigidbody2D>();
        body.velocity = new Vector2(2f, -3f);
        var rigid = _Player.GetComponent<Rigidbody2D>();

        // From the side it does not carry.
        EngineLoop.Collide(_Coll, vehicle, new Vector2(1f, 0f), EngineLoop.Contact.Enter);
        Host.Run(1);
        Assert.Equal(Vector2.zero, rigid.velocity);

        // On top: its x on top of the run speed, its y when the same way and faster.
        EngineLoop.Collide(_Coll, vehicle, new Vector2(0f, 1f), EngineLoop.Contact.Enter);
        rigid.velocity = new Vector2(0f, -1f);
        _Player.OnTapRight();
        Host.Run(1);
        Assert.Equal(new Vector2(6.5f, -3f), rigid.velocity);
        rigid.velocity = new Vector2(0f, 2f);
        Host.Run(1);
        Assert.Equal(new Vector2(2f, 2f), rigid.velocity);
        body.velocity = new Vector2(2f, 1f);
        rigid.velocity = new Vector2(0f, 4f);
        Host.Run(1);
        Assert.Equal(new Vector2(2f, 4f), rigid.velocity);

        EngineLoop.Collide(_Coll, vehicle, new Vector2(0f, 1f), EngineLoop.Contact.Exit);
        Host.Run(1);
        Assert.Equal(new Vector2(0f, 4f), rigid.velocity);
    }

    private static T Event<T>(Transform target, System.Action<T> setup = null) where T : Component => Host.Add<T>(typeof(T).Name, null, e =>
    {
        Host.Set(e, "_Trans", target);
        setup?.Invoke(e);
    });

    [Fact]
    public void Warp_FadesPansTeleportsAndFadesIn()
    {
        BootStage();
        var camera = Find<CameraFollow>();
        var sprite = _Player.GetComponent<SpriteRenderer>();
        var rigid = _Player.GetComponent<Rigidbody2D>();
        var target = new GameObject("Target").transform;
        target.position = new Vector3(8f, 1f, 0f);
        var warp = Event<EventWarp>(target);

        warp.gameObject.SendEvent();
        Assert.Equal(RigidbodyType2D.Kinematic, rigid.bodyType);
        Host.Run(7);
        Assert.Equal(0f, sprite.color.a);
        Assert.True(camera.IsDisable);
        Host.Run(24);
        Assert.Equal(4f, camera.transform.position.x, 0);
        Assert.Equal(0f, _Player.transform.position.x);
        Host.Run(26);
        Assert.False(camera.IsDisable);
        Assert.Equal(new Vector3(8f, 1f, 0f), _Player.transform.position);
        Host.Run(7);
        Assert.Equal(1f, sprite.color.a);
        Assert.Equal(RigidbodyType2D.Dynamic, rigid.bodyType);
        Assert.Equal(8f, camera.transform.position.x);
        _Player.OnTapRight();
        Host.Run(1);
        Assert.Equal(4.5f, Velocity.x);

        // Dead: nothing happens.
        _Player.SetActionDead();
        target.position = new Vector3(-8f, 1f, 0f);
        warp.gameObject.SendEvent();
        _Player.GetComponent<Player>().SetWarp(target);
        Host.Run(10);
        Assert.Equal(1f, sprite.color.a);
        Assert.Equal(8f, _Player.transform.position.x, 0);
    }

    [Fact]
    public void WarpPipe_SlidesInHidesAndComesOutOfTheTarget()
    {
        BootStage();
        OnlySe(SoundManager.Se.EnterPipe);
        var camera = Find<CameraFollow>();
        var sprite = _Player.GetComponent<SpriteRenderer>();
        var target = new GameObject("Exit").transform;
        target.position = new Vector3(6f, 2f, 0f);
        target.localEulerAngles = new Vector3(0f, 0f, 90f);
        var done = new GameObject("Done");
        done.SetActive(false);
        var pipe = Event<EventWarpPipe>(target, e =>
        {
            Host.Set(e, "_LayerNamer", Sorting.Bg);
            Host.Set(e, "_Order", 3);
            Host.Set(e, "_PipeFrom", PipeDir.Downward);
            Host.Set(e, "_PipeTo", PipeDir.Upward);
            Host.Set(e, "_Delay", 0.5f);
            Host.Set(e, "_CompleteAct", new List<GameObject> { null, done });
        });

        pipe.gameObject.SendEvent();
        Assert.True(SePlaying);
        Assert.False(_Coll.enabled);
        Assert.Equal((Sorting.Bg, 3), (sprite.sortingLayerName, sprite.sortingOrder));
        Host.Run(61);
        Assert.Equal(new Vector3(0f, -0.5f, 0f), _Player.transform.position);
        Assert.False(sprite.enabled);
        Host.Run(31);
        Assert.True(sprite.enabled);
        // Upward: 1.5 below the target in its own axes, turned 90 degrees: 1.5 to its right.
        Assert.Equal(7.5f, _Player.transform.position.x, 3);
        Assert.Equal(2f, _Player.transform.position.y, 3);
        Assert.True(camera.IsDisable);
        Host.Run(20);
        Assert.Equal(6f, camera.transform.position.x, 3);
        Host.Run(41);
        Assert.Equal(new Vector3(6f, 2f, 0f), _Player.transform.position);
        Assert.False(camera.IsDisable);
        Assert.True(done.activeSelf);
        Assert.True(_Coll.enabled);
        Assert.Equal((Sorting.Default, 0), (sprite.sortingLayerName, sprite.sortingOrder));

        _Player.SetActionDead();
        _Player.SetWarpPipe(target, Sorting.Bg, 3, PipeDir.Downward, PipeDir.Upward, 0f, new List<GameObject>());
        Assert.False(SePlaying);
        Assert.True(_Coll.enabled);
    }

    [Fact]
    public void Player_GroundsOnlyFromBelowOnGroundGimmickOrVehicle()
    {
        BootStage();
        var ground = Thing(Tag.Ground);
        var jumps = 0;
        foreach (var (tag, normal, phase) in new[]
        {
            (Tag.Ground, new Vector2(1f, 0f), EngineLoop.Contact.Enter),
            (Tag.Ground, new Vector2(0f, -1f), EngineLoop.Contact.Enter),
            (Tag.Unknown, new Vector2(0f, 1f), EngineLoop.Contact.Enter),
            (Tag.Gimmick, new Vector2(0.6f, 0.8f), EngineLoop.Contact.Enter),
            (Tag.Vehicle, new Vector2(0f, 1f), EngineLoop.Contact.Enter),
            (Tag.Ground, new Vector2(0f, 1f), EngineLoop.Contact.Stay),
        })
        {
            _Player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            var thing = Thing(tag);
            thing.gameObject.AddComponent<Rigidbody2D>();
            EngineLoop.Collide(_Coll, thing, normal, phase);
            _Player.OnTapJump();
            Host.Run(2);
            jumps += Velocity.y > 0 ? 1 : 0;
            _Player.OnTapJumpOff();
            EngineLoop.Collide(_Coll, ground, normal, EngineLoop.Contact.Exit);
            Host.Run(1);
        }
        Assert.Equal(3, jumps);

        // Rising: a Stay contact does not ground; the first of two ground contacts ending ungrounds.
        _Player.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 1f);
        EngineLoop.Collide(_Coll, ground, new Vector2(0f, 1f), EngineLoop.Contact.Stay);
        _Player.OnTapJump();
        Host.Run(2);
        Assert.Equal(1f, Velocity.y);
        EngineLoop.Collide(_Coll, ground, new Vector2(0f, 1f), EngineLoop.Contact.Enter);
        EngineLoop.Collide(_Coll, Thing(Tag.Ground), new Vector2(0f, 1f), EngineLoop.Contact.Enter);
        EngineLoop.Collide(_Coll, ground, new Vector2(0f, 1f), EngineLoop.Contact.Exit);
        Host.Run(2);
        Assert.Equal(1f, Velocity.y);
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
        Assert.False(top.isTrigger);
        var anim = _Player.GetComponent<Animator>();
        _Player.SetInvincible(true);
        EngineLoop.Trigger(_Coll, Thing(Tag.Dead, true), true);
        EngineLoop.ParticleCollision(Thing(Tag.Dead).gameObject, _Player.gameObject);
        Assert.False(anim.GetBool("Dead"));
        _Player.SetInvincible(false);

        EngineLoop.Collide(_Coll, top, new Vector2(0f, -1f), EngineLoop.Contact.Enter);
        EngineLoop.Collide(_Coll, top, new Vector2(0f, -1f), EngineLoop.Contact.Exit);
        EngineLoop.Collide(_Coll, bottom, new Vector2(0f, 1f), EngineLoop.Contact.Enter);
        Assert.False(anim.GetBool("Dead"));
        EngineLoop.Collide(_Coll, top, new Vector2(0f, -1f), EngineLoop.Contact.Enter);
        Assert.True(anim.GetBool("Dead"));
        Assert.True(Shown(Tag.GameOver.Root));
    }

    [Fact]
    public void Player_DisableAndGhostActions()
    {
        BootStage();
        var anim = _Player.GetComponent<Animator>();
        var sprite = _Player.GetComponent<SpriteRenderer>();
        sprite.flipX = true;
        _Player.StartDisableAction();
        _Player.OnTapRight();
        Host.Run(1);
        Assert.Equal(0f, Velocity.x);
        Assert.False(anim.enabled);
        Assert.False(sprite.flipX);
        Assert.Equal(RigidbodyType2D.Kinematic, _Player.GetComponent<Rigidbody2D>().bodyType);

        // The ghost turns the player round and lets it move, still without animation.
        _Player.StartGhostAction();
        Assert.True(sprite.flipX);
        _Player.OnTapLeft();
        Host.Run(1);
        Assert.Equal(-4.5f, Velocity.x);
        Assert.True(sprite.flipX);
        Assert.False(anim.enabled);
    }
}
