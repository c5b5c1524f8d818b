using System.Collections.Generic;
using System.Linq;
using LansaNo.App;
using LansaNo.App.Action;
using LansaNo.App.Action.Event;
using LansaNo.App.Action.Gimmick;
using LansaNo.App.Scene;
using LansaNo.App.Timeline;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

/// <summary>Stage event chains and gimmicks, built as a stage's designer wires them.</summary>
public class StageEventTests : TestBase
{
    /// <summary>A stage scene with its Stage object tagged, as the stage's scene file has it.</summary>
    private Stage StageScene()
    {
        Boot();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Stage1");
        var stage = Find<Stage>();
        stage.gameObject.tag = Tag.Stage;
        return stage;
    }

    private static GameObject Go(string name = "go", bool active = true, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>Adds T with its serialized fields (name, value pairs) set before its Awake.</summary>
    private static T On<T>(GameObject go, params object[] fields) where T : Component
    {
        var active = go.activeSelf;
        go.SetActive(false);
        var c = go.AddComponent<T>();
        fields = fields.SelectMany(x => x as object[] ?? new[] { x }).ToArray();
        for (var i = 0; i < fields.Length; i += 2)
        {
            Host.Set(c, (string)fields[i], fields[i + 1]);
        }
        go.SetActive(active);
        return c;
    }

    /// <summary>Counts the events it receives.</summary>
    private class Count : MonoBehaviour, IReceiveMessage
    {
        public int N;

        public void OnReceive() => N++;
    }

    private static List<T> L<T>(params T[] items) => items.ToList();

    private static string S(params float[] values) => string.Join(" ", values.Select(x => x.ToString("F2")));

    private static BoxCollider2D Player()
    {
        var player = Go("Player");
        player.tag = Tag.Player;
        return player.AddComponent<BoxCollider2D>();
    }

    [Fact]
    public void EventChain_TriggerWaitVariablesTransitionsTagAndControl()
    {
        var stage = StageScene();
        var player = Player();
        var vars = Go("Vars");
        var vi = vars.AddComponent<VariableInteger>();
        var vb = vars.AddComponent<VariableBoolean>();
        var vf = vars.AddComponent<VariableFloat>();
        var tagged = Go("Tagged");
        var end = Go("End", false);
        On<EventSetControl>(end, "_IsDisable", true);
        var moveFloat = On<EventVariableMoveFloat>(Go("MoveFloat", false), "_GameObject", end, "_Variable", vars, "_Target", 2f, "_Time", 0.5f);
        // No handler on the parent: its children are activated and called.
        var parent = Go("Parent", false);
        On<EventTag>(Go("Tag", false, parent), "_GameObjects", L(tagged));
        var boolean = On<EventTransitionVariableBoolean>(Go("Bool", false), "_Variable", vars, "_True", L(parent, moveFloat.gameObject), "_False", L<GameObject>());
        var integer = On<EventTransitionVariableInteger>(Go("Int", false), "_Variable", vars, "_Type", 2, "_Value", 2, "_True", L(boolean.gameObject), "_False", L<GameObject>());
        var set = Go("Set", false);
        On<EventVariableInteger>(set, "_Variable", vars, "_Value", 3);
        On<EventVariableBoolean>(set, "_Variable", vars, "_Value", true);
        var wait = On<EventWait>(Go("Wait", false), "_Gameobjects", L(set, integer.gameObject), "_Sec", 0.5f);
        var receive = On<EventReceive>(Go("Receive", false), "_Target", L(wait.gameObject));
        var trigger = Go("Trigger").AddComponent<BoxCollider2D>();
        On<EventTriggerEnter>(trigger.gameObject, "_Target", L(receive.gameObject));
        Host.Run(1);

        EngineLoop.Trigger(trigger, player, true);
        Assert.True(receive.gameObject.activeSelf && wait.gameObject.activeSelf);
        Assert.False(trigger.enabled);
        Host.Run(20);
        Assert.Equal(0, vi.Get());
        Host.Run(12);
        Assert.Equal((3, true), (vi.Get(), vb.Get()));
        Assert.True(parent.activeSelf && parent.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(Tag.Player, tagged.tag);
        Host.Run(15);
        Assert.InRange(vf.Get(), 0.5f, 1.9f);
        Assert.False(stage.IsDisableControl);
        Host.Run(20);
        Assert.Equal(2f, vf.Get());
        Assert.True(stage.IsDisableControl);

        // Exit and collision triggers send on the tagged contact too.
        var exits = Go("Exits", false);
        var exitColl = Go("Exit").AddComponent<BoxCollider2D>();
        On<EventTriggerExit>(exitColl.gameObject, "_Target", L(exits));
        var hitColl = Go("Hit").AddComponent<BoxCollider2D>();
        var hits = Go("Hits", false);
        On<EventCollisionEnter>(hitColl.gameObject, "_Collider2D", hitColl, "_Target", L(hits));
        Host.Run(1);
        EngineLoop.Trigger(exitColl, player, true);
        EngineLoop.Collide(hitColl, player, new Vector2(0, 1), EngineLoop.Contact.Stay);
        Assert.False(exits.activeSelf || hits.activeSelf);
        EngineLoop.Trigger(exitColl, player, false);
        EngineLoop.Collide(hitColl, player, new Vector2(0, 1), EngineLoop.Contact.Enter);
        Assert.True(exits.activeSelf && hits.activeSelf);
    }

    [Fact]
    public void PhysicsActions_SetBodiesCollidersPositionsAndStopAtPoint()
    {
        EngineLoop.Reset();
        var act = Go("Act");
        var coll = Go("Coll").AddComponent<BoxCollider2D>();
        On<EventColliderActivate>(act, "_Target", L(new EventColliderActivate.Data { _Coll = coll, _Value = true }));
        On<EventColliderChangeOffset>(act, "_Target", L(new EventColliderChangeOffset.Data { _Coll = coll, _Offset = new Vector2(1, 2) }));
        var bodies = Go("Bodies");
        var child = Go("Child", true, bodies).AddComponent<Rigidbody2D>();
        var listed = Go("Listed").AddComponent<Rigidbody2D>();
        On<EventRigidBodyType>(act, "_Rigids", L<Rigidbody2D>(), "_GameObjects", L(bodies), "_RigidbodyType2D", RigidbodyType2D.Static);
        On<EventRigidLinearDrag>(act, "_Rigids", L(listed), "_GameObjects", L(bodies), "_Amount", 3f);
        On<EventRigidMass>(act, "_Rigids", L(listed), "_GameObjects", L<GameObject>(), "_Mass", 5f);
        var marker = Go("Marker");
        marker.transform.position = new Vector3(7, 8, 9);
        var moved = Go("Moved");
        On<EventTeleportation>(act, "_Target", moved, "_Transform", marker.transform);
        var synced = Go("Synced");
        On<EventSetPosition>(act, "_Move", synced.transform, "_Target", marker.transform);
        var axis = Go("Axis");
        axis.transform.position = new Vector3(1, 1, 1);
        On<EventSetPositionAxis>(act, "_Move", axis.transform, "_Target", marker.transform, "_X", true);
        var front = Go("Front").AddComponent<SpriteRenderer>();
        front.sortingLayerName = "Fore";
        front.sortingOrder = 5;
        var back = Go("Back").AddComponent<SpriteRenderer>();
        On<EventReverseSprite>(act, "_Front", front, "_Back", back);
        var initial = Go("Initial");
        initial.transform.position = new Vector3(1, 1, 1);
        On<EventInitialPosition>(initial, "IsRelative", true, "_Position", new Vector2(2, 3));
        Assert.Equal(new Vector3(3, 4, 1), initial.transform.position);
        Host.Run(1);
        Assert.False(coll.enabled);

        act.SendEvent();
        Assert.True(coll.enabled);
        Assert.Equal(new Vector2(1, 2), coll.offset);
        Assert.Equal(RigidbodyType2D.Static, child.bodyType);
        Assert.Equal((3f, 3f, 5f, 1f), (child.drag, listed.drag, listed.mass, child.mass));
        Assert.Equal(new Vector3(7, 8, 9), moved.transform.position);
        Assert.Equal(new Vector3(7, 8, 0), synced.transform.position);
        Assert.Equal(new Vector3(7, 1, 1), axis.transform.position);
        Assert.Equal(("Fore", 4), (back.sortingLayerName, back.sortingOrder));
        act.SendEvent();
        Assert.Equal(("Default", 0), (back.sortingLayerName, back.sortingOrder));

        // The body moves at its velocity up to the stop point, snaps there and sends on once.
        var body = Go("Body").AddComponent<Rigidbody2D>();
        var done = Go("Done", false).AddComponent<Count>();
        var velocity = On<EventRigidVelocity>(Go("Velocity"), "_Rigid", body, "_Velocity", new Vector2(6, 0), "_StopPos", new Vector2(3, 0), "IsStop", true, "_CompleteAct", L(done.gameObject));
        velocity.OnReceive();
        Host.Run(20);
        Assert.InRange(body.transform.position.x, 1.5f, 2.9f);
        Assert.Equal(0, done.N);
        Host.Run(20);
        Assert.Equal(new Vector3(3, 0, 0), body.transform.position);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.Equal(1, done.N);
    }

    [Fact]
    public void TweenedActions_EndWhereTheirCodeSaysAfterTheirTime()
    {
        EngineLoop.Reset();
        var act = Go("Act");
        var started = Go("Started", false).AddComponent<Count>();
        var completed = Go("Completed", false).AddComponent<Count>();
        var ends = new object[] { "StartAct", L(started.gameObject), "CompleteAct", L(completed.gameObject), "Sec", 0.5f, "Delay", 0.25f };
        var box = Go("Box").AddComponent<BoxCollider2D>();
        On<EventTweenBoxColliderSize>(act, ends, "_BoxCollider", box, "Amount", 2f);
        var faded = Go("Faded");
        var sprites = new[] { faded.AddComponent<SpriteRenderer>(), Go("Sprite", true, faded).AddComponent<SpriteRenderer>() };
        On<EventTweenFade>(act, ends, "_GameObjects", L(new EventTweenFade.Data { _GameObject = faded, _Alpha = 0.25f }));
        var mover = Go("Mover");
        var shifted = Go("Shifted");
        shifted.transform.position = new Vector3(1, 2, 0);
        On<EventTweenMovePos>(act, ends, "_GameObjects", L(new EventTweenMovePos.Data { _GameObject = mover, MovePos = new Vector2(4, 5) },
            new EventTweenMovePos.Data { _GameObject = shifted, MovePos = new Vector2(0, 3), IsRelative = true }));
        var sized = Go("Sized").AddComponent<SpriteRenderer>();
        On<EventTweenSpriteSize>(act, ends, "_SpriteRenderer", sized, "_Size", new Vector2(2, 6));
        var vine = Go("Vine");
        var vineSprite = vine.AddComponent<SpriteRenderer>();
        var vineColl = vine.AddComponent<BoxCollider2D>();
        On<GimmickVine>(vine, "_Size", new Vector2(1, 4), "_Sec", 0.5f);
        var turned = Go("Turned");
        On<EventRotateAdd>(act, "_GameObjects", L(turned), "_Amount", 90f, "_Sec", 0.5f, "_IsDirAdjust", false);
        var scaled = Go("Scaled");
        On<EventScaling>(act, "_GameObjects", L(scaled), "_Amount", new Vector2(2, 3), "_Sec", 0.5f);
        var shaken = Go("Shaken");
        shaken.transform.position = new Vector3(1, 1, 0);
        On<EventShake>(act, "_GameObjects", L(shaken), "_Range", new Vector2(1, 0), "_Sec", 0.25f);
        var camera = Go("Camera");
        camera.tag = Tag.Camera;
        camera.AddComponent<Camera>();
        act.AddComponent<EventShakeCamera>();
        var character = Go("Character").AddComponent<LansaNo.App.Timeline.CharacterAnimation>();
        var target = Go("Target");
        target.transform.localScale = new Vector3(2, 2, 1);
        var frame = On<EventFrameAnimation1>(Go("Frame"), "_Target", target, "_StartTrans", camera.transform, "_MoveTrans", shifted.transform,
            "ShowStartAct", L<GameObject>(), "ShowCompleteAct", L(completed.gameObject), "HideStartAct", L(started.gameObject), "HideCompleteAct", L<GameObject>());
        Assert.False(target.activeSelf);
        Host.Run(1);
        Assert.False(vineColl.enabled);

        act.SendEvent();
        vine.SendEvent();
        Host.Run(6);
        Assert.True(vineColl.enabled);
        Assert.InRange(shaken.transform.position.x, 1.5f, 2f);
        Assert.NotEqual(Vector3.zero, camera.transform.position);
        Host.Run(10);
        Assert.Equal((4, 0), (started.N, completed.N));
        // The character bounces after its delay: up and big, back, and again after the delay.
        Host.Run(26);
        Assert.Equal("0.10 1.10", S(character.transform.localPosition.y, character.transform.localScale.x));
        Host.Run(4);
        Assert.Equal((4, 4), (started.N, completed.N));
        Assert.Equal((new Vector2(1, 3), new Vector2(0, 1.5f)), (box.size, box.offset));
        Assert.All(sprites, x => Assert.Equal(0.25f, x.color.a));
        Assert.Equal(new Vector3(4, 5, 0), mover.transform.position);
        Assert.Equal(new Vector3(1, 5, 0), shifted.transform.position);
        Assert.Equal(new Vector2(2, 6), sized.size);
        Assert.Equal((new Vector2(1, 4), new Vector2(1, 4), new Vector2(0, 2)), (vineSprite.size, vineColl.size, vineColl.offset));
        Assert.Equal(90f, turned.transform.eulerAngles.z, 3);
        Assert.Equal(new Vector3(2, 3, 0), scaled.transform.localScale);
        Assert.Equal("(1.00, 1.00, 0.00)", shaken.transform.position.ToString());
        Assert.Equal("(0.00, 0.00, 0.00)", camera.transform.position.ToString());
        Host.Run(8);
        Assert.Equal("0.00 1.00", S(character.transform.localPosition.y, character.transform.localScale.x));
        Host.Run(30);
        Assert.Equal(1f, character.transform.localScale.x);
        Host.Run(12);
        Assert.InRange(character.transform.localScale.x, 1.05f, 1.1f);

        frame.OnReceive();
        Assert.True(target.activeSelf);
        Host.Run(13);
        Assert.Equal(new Vector3(1, 2, 0), target.transform.position);
        Assert.Equal(new Vector3(2, 2, 1), target.transform.localScale);
        Assert.Equal(5, completed.N);
        frame.OnReceive();
        Host.Run(13);
        Assert.Equal(Vector3.zero, target.transform.position);
        Assert.Equal(5, started.N);
    }

    private class TextClip : PlayableAsset
    {
        public GameObject Event;
        public string TextId;
        public StopType Stop;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<EventText>.Create(graph);
            var text = playable.GetBehaviour();
            (text.Director, text.Event, text.TextId, text.StopType, text.Speed) = (owner.GetComponent<PlayableDirector>(), Event, TextId, Stop, 60f);
            return playable;
        }
    }

    private static void Tap()
    {
        EngineLoop.MouseUp();
        Host.Run(1);
    }

    [Fact]
    public void Text_RevealsLetterByLetterThenTapsSendOnAndTimelineWaits()
    {
        StageScene();
        var next = Go("Next", false).AddComponent<Count>();
        var go = Go("Text");
        var tm = go.AddComponent<TextMesh>();
        tm.text = "a<b>c</b>\nあd";
        var text = On<LansaNo.App.Action.Event.EventTextAnimation>(go, "_GameObject", next.gameObject, "_Speed", 60f);
        var auto = Go("Auto", false, go);
        auto.AddComponent<TextMesh>().text = "xy";
        On<LansaNo.App.Action.Event.EventTextAnimation>(auto, "_GameObject", next.gameObject, "_Speed", 60f, "_IsAuto", true);
        Host.Run(1);
        Assert.Equal("", tm.text);

        go.SendEvent();
        Host.Run(1);
        Assert.Equal("a        \n　 ", tm.text);
        Host.Run(1);
        Assert.Equal("a<b>c</b>\n　 ", tm.text);
        Tap();
        Assert.Equal(("a<b>c</b>\nあd", 0), (tm.text, next.N));
        // The child ran by itself and sends on with no tap; the text sends on at the next tap.
        Host.Run(1);
        Assert.Equal(1, next.N);
        Tap();
        Assert.Equal(2, next.N);

        // Timeline: waits on its first clip until the text is read, on its second's end likewise.
        var director = Go("Director", false).AddComponent<PlayableDirector>();
        director.duration = 1;
        var clips = new[] { "Error4", "Error2" }.Select(id => Go(id).AddComponent<LansaNo.App.Timeline.EventTextAnimation>()).ToArray();
        foreach (var clip in clips)
        {
            clip.gameObject.AddComponent<TextMesh>();
            Host.Set(clip, "_Arrow", Go("Arrow", true, clip.gameObject));
        }
        director.AddClip(new TextClip { Event = clips[0].gameObject, TextId = "Error4", Stop = StopType.Start }, 0, 0.1);
        director.AddClip(new TextClip { Event = clips[1].gameObject, TextId = "Error2", Stop = StopType.End }, 0.2, 0.2);
        var send = ScriptableObject.CreateInstance<EventSendAsset>();
        Host.Set(send, "_Event", new ExposedReference<GameObject> { defaultValue = next.gameObject });
        director.AddClip(send, 0.5, 0.1);
        director.gameObject.SetActive(true);
        Host.Run(20);
        Assert.Equal((PlayState.Paused, "Maintenance"), (director.state, clips[0].GetComponent<TextMesh>().text));
        Assert.True(clips[0].transform.GetChild(0).gameObject.activeSelf);
        Tap();
        Host.Run(30);
        Assert.Equal(PlayState.Paused, director.state);
        Assert.InRange(director.time, 0.4, 0.45);
        Host.Run(50);
        Tap();
        Assert.Equal(PlayState.Playing, director.state);
        Host.Run(8);
        director.Pause();
        director.Resume();
        Host.Run(30);
        Assert.Equal(3, next.N);
    }

    private class Box : GimmickBoxBase
    {
        public int Ends;

        public void Act() => StartBoxAction();

        protected override void EndBoxAction() => Ends++;
    }

    [Fact]
    public void Gimmicks_GrowTurnAnimateHideAndScroll()
    {
        EngineLoop.Reset();
        var beams = new[] { Go("Beam"), Go("Beam") }.Select(x => { x.AddComponent<BoxCollider2D>(); return x.AddComponent<SpriteRenderer>(); }).ToArray();
        beams.ToList().ForEach(x => x.gameObject.AddComponent<GimmickBeam>());
        var ground = Go("Ground");
        ground.tag = Tag.Ground;
        var ring = Go("Ring");
        var coll = ring.AddComponent<CircleCollider2D>();
        var members = new[] { Go("A", true, ring), Go("B", true, ring) };
        members.ToList().ForEach(x => x.AddComponent<SpriteRenderer>());
        ring.AddComponent<EnemyActRotation>();
        var box = Go("Gimmick");
        var anim = Go("Box", true, box).AddComponent<Animator>();
        var boxes = box.AddComponent<Box>();
        var mover = Go("Mover");
        var body = mover.AddComponent<Rigidbody2D>();
        var moverColl = mover.AddComponent<BoxCollider2D>();
        var wall = Go("Wall").AddComponent<BoxCollider2D>();
        On<GimmickMoveVelocity>(mover, "_Velocity", new Vector2(3, 0));
        On<GimmickTurnBackMoveVelocity>(mover, "_Colls", L<Collider2D>(wall));
        var scrolls = new[] { Go("Uv"), Go("Texture") }.Select(x => { x.transform.localScale = new Vector3(2, 3, 1); x.AddComponent<MeshFilter>(); return x.AddComponent<MeshRenderer>(); }).ToArray();
        On<UVScrollRepeat>(scrolls[0].gameObject, "_Speed", new Vector2(1, 2));
        On<TextureAnimation>(scrolls[1].gameObject, "_Speed", new Vector2(1, 2));
        var player = Player().gameObject;
        var playerSprite = Go("Sprite", true, player).AddComponent<SpriteRenderer>();
        player.AddComponent<LansaNo.App.Action.Player.Player>().enabled = false;
        var grass = Go("Grass");
        var grassSprite = Go("Sprite", true, grass).AddComponent<SpriteRenderer>();
        (grassSprite.sortingLayerName, grassSprite.sortingOrder) = ("Grass", 3);
        var grassColl = grassSprite.gameObject.AddComponent<CircleCollider2D>();
        grass.AddComponent<GimmickHiddenGrass>();
        Host.Run(1);

        boxes.Act();
        Assert.True(anim.GetBool(AnimationKey.IsAction));
        anim.Play("Action");
        Host.Run(9);
        EngineLoop.Trigger(beams[1].GetComponent<BoxCollider2D>(), ground.AddComponent<BoxCollider2D>(), true);
        EngineLoop.Trigger(moverColl, ring.AddComponent<BoxCollider2D>(), true);
        Assert.Equal(3f / 6, mover.transform.position.x, 3);
        EngineLoop.Trigger(moverColl, wall, true);
        EngineLoop.Trigger(grassColl, player.GetComponent<BoxCollider2D>(), true);
        Assert.Equal(("Grass", 2), (playerSprite.sortingLayerName, playerSprite.sortingOrder));
        Host.Run(20);
        Assert.Equal(-0.5f, mover.transform.position.x, 3);
        Assert.Equal(0, boxes.Ends);
        EngineLoop.Trigger(grassColl, player.GetComponent<BoxCollider2D>(), false);
        Assert.Equal(("Default", 0), (playerSprite.sortingLayerName, playerSprite.sortingOrder));
        Host.Run(20);
        // 49 updates: radius 2.45 turned by 147 degrees, the two members opposite, the collider 0.7 wider.
        Assert.Equal("(-1.33, -2.05, 0.00) (1.33, 2.05, 0.00) 3.15", $"{members[0].transform.localPosition} {members[1].transform.localPosition} {coll.radius:F2}");
        Assert.Equal(1, boxes.Ends);
        Assert.Equal("(0.82, 1.63) (0.83, 1.67)", string.Join(" ", scrolls.Select(x => x.material.GetTextureOffset("_MainTex"))));
        Assert.All(scrolls, x => Assert.Equal("(0.00, 0.00) (2.00, 3.00) (2.00, 0.00) (0.00, 3.00)", string.Join(" ", x.GetComponent<MeshFilter>().mesh.uv)));
        Host.Run(20);
        Assert.Equal("8.50 30.17", S(beams[1].size.y, beams[0].size.y));
    }
}
