using System.Collections.Generic;
using System.IO;
using System.Linq;
using LansaNo.App;
using LansaNo.App.Action.Player;
using LansaNo.App.Manager;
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
}
