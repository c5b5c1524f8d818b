/*
 * Builds stage event chains and gimmicks from bare GameObjects and checks their effects frame by
 * frame. On adds a component with its private serialized fields set before Awake, Count tallies
 * the events an object receives, and G turns components into the GameObject lists that events send
 * on to. SendEvent on an object calls its enabled receivers, or activates and calls its children
 * when it has none, so each chain runs by one object sending to the next. Host.Run advances
 * frames, EngineLoop fires trigger, collision and tap callbacks, and S formats positions and
 * floats into one comparable string.
 */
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
using TextAnimation = LansaNo.App.Action.Event.EventTextAnimation;

/// <summary>Stage event chains and gimmicks, built as a stage's designer wires them.</summary>
public class StageEventTests : TestBase
{
    /// <summary>A stage scene with its Stage object tagged, as the stage's scene file has it.</summary>
    private Stage StageScene()
    {
        Boot();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Stage1");
        var stage = Find<Stage>();
        stage.tag = Tag.Stage;
        return stage;
    }

    /// <summary>
    /// Creates a named object under an optional parent; the active state is set last, so components
    /// added afterwards to an inactive object do not wake yet.
    /// </summary>
    private static GameObject Go(bool active = true, GameObject parent = null, string name = "go")
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform, false);
        go.SetActive(active);
        return go;
    }

    private static T C<T>(bool active = true, GameObject parent = null) where T : Component => Go(active, parent).AddComponent<T>();

    /// <summary>Adds T with its serialized fields (name, value pairs) set before its Awake.</summary>
    private static T On<T>(GameObject go, params object[] fields) where T : Component
    {
        // Deactivating first keeps Awake from running until all fields are set; the original
        // active state is put back at the end, so an inactive object stays asleep until activated
        // later.
        var active = go.activeSelf;
        go.SetActive(false);
        var c = go.AddComponent<T>();
        // Nested object arrays are spliced in, so a shared list of pairs such as the tween
        // settings can be passed as one argument; the flattened list must hold names and values in
        // pairs.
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

    /// <summary>
    /// Event targets are GameObjects; G() gives an empty list.
    /// </summary>
    private static List<GameObject> G(params Component[] items) => items.Select(x => x.gameObject).ToList();

    /// <summary>
    /// Floats print with two decimals and components as their world position, so several values
    /// compare as one string; a float 0.1 becomes 0.10.
    /// </summary>
    private static string S(params object[] values) => string.Join(" ", values.Select(x => x is float f ? f.ToString("F2") : x is Component c ? c.transform.position.ToString() : x));

    private static BoxCollider2D Player()
    {
        var player = C<BoxCollider2D>();
        // Tagged as the player, the contact the triggers below look for.
        player.tag = Tag.Player;
        return player;
    }

    private static void Tap()
    {
        // The frame after the release lets the text handlers see the tap.
        EngineLoop.MouseUp();
        Host.Run(1);
    }

    [Fact]
    public void EventChain_TriggerWaitVariablesTransitionsTagAndControl()
    {
        var stage = StageScene();
        var player = Player();
        var vars = Go();
        var vi = vars.AddComponent<VariableInteger>();
        var vb = vars.AddComponent<VariableBoolean>();
        var vf = vars.AddComponent<VariableFloat>();
        var tagged = Go();
        var end = On<EventSetControl>(Go(false), "_IsDisable", true);
        var moveFloat = On<EventVariableMoveFloat>(Go(false), "_GameObject", end.gameObject, "_Variable", vars, "_Target", 2f, "_Time", 0.5f);
        // No handler on the parent: its children are activated and called.
        var parent = Go(false);
        On<EventTag>(Go(false, parent), "_GameObjects", L(tagged));
        var boolean = On<EventTransitionVariableBoolean>(Go(false), "_Variable", vars, "_True", L(parent, moveFloat.gameObject), "_False", G());
        var integer = On<EventTransitionVariableInteger>(Go(false), "_Variable", vars, "_Type", 2, "_Value", 2, "_True", G(boolean), "_False", G());
        // Two variable setters share one object, so one event sets both.
        var set = On<EventVariableInteger>(Go(false), "_Variable", vars, "_Value", 3);
        On<EventVariableBoolean>(set.gameObject, "_Variable", vars, "_Value", true);
        var wait = On<EventWait>(Go(false), "_Gameobjects", G(set, integer), "_Sec", 0.5f);
        var receive = On<EventReceive>(Go(false), "_Target", G(wait));
        var trigger = C<BoxCollider2D>();
        var trigger2 = trigger.gameObject.AddComponent<BoxCollider2D>();
        On<EventTriggerEnter>(trigger.gameObject, "_Target", G(receive));
        Host.Run(1);

        // The chain runs: trigger, receive, a 0.5 s wait, then the integer set to 3 and the
        // boolean to true, then a test of the integer against 2; true leads to the boolean test,
        // whose true branch tags through the parent's child and starts the float move to 2, whose
        // end disables control.
        EngineLoop.Trigger(trigger, player, true);
        Assert.True(receive.gameObject.activeSelf && wait.gameObject.activeSelf);
        // Firing disables every collider on the trigger object, so it cannot fire twice.
        Assert.False(trigger.enabled || trigger2.enabled);
        Host.Run(20);
        // Twenty frames fall short of the 0.5 s wait; twelve more pass it.
        Assert.Equal(0, vi.Get());
        Host.Run(12);
        Assert.Equal((3, true, Tag.Player), (vi.Get(), vb.Get(), tagged.tag));
        Assert.True(parent.transform.GetChild(0).gameObject.activeSelf);
        Host.Run(15);
        // Part way through the 0.5 s move the value lies between its start and 2, and control is
        // still on.
        Assert.InRange(vf.Get(), 0.5f, 1.9f);
        Assert.False(stage.IsDisableControl);
        Host.Run(20);
        Assert.Equal(2f, vf.Get());
        // Control is disabled only once the move has reached its target.
        Assert.True(stage.IsDisableControl);
    }

    [Fact]
    public void PhysicsActions_SetBodiesCollidersPositionsAndStopAtPoint()
    {
        // These actions run on a bare engine without a booted app.
        EngineLoop.Reset();
        var act = Go();
        var coll = C<BoxCollider2D>();
        On<EventColliderActivate>(act, "_Target", L(new EventColliderActivate.Data { _Coll = coll, _Value = true }));
        On<EventColliderChangeOffset>(act, "_Target", L(new EventColliderChangeOffset.Data { _Coll = coll, _Offset = new Vector2(1, 2) }));
        var bodies = Go();
        var child = C<Rigidbody2D>(true, bodies);
        var listed = C<Rigidbody2D>();
        // The body type reaches the child body through the bodies object, with no bodies listed
        // directly.
        On<EventRigidBodyType>(act, "_Rigids", L<Rigidbody2D>(), "_GameObjects", L(bodies), "_RigidbodyType2D", RigidbodyType2D.Static);
        On<EventRigidLinearDrag>(act, "_Rigids", L(listed), "_GameObjects", L(bodies), "_Amount", 3f);
        // Mass is set only on the listed body, so the child's mass below stays 1.
        On<EventRigidMass>(act, "_Rigids", L(listed), "_GameObjects", G(), "_Mass", 5f);
        var marker = Go().transform;
        marker.position = new Vector3(7, 8, 9);
        var moves = new[] { Go().transform, Go().transform, Go().transform };
        moves[2].position = Vector3.one;
        // Teleportation copies all three coordinates, SetPosition keeps the moved object's z, and
        // SetPositionAxis with _X copies only x.
        On<EventTeleportation>(act, "_Target", moves[0].gameObject, "_Transform", marker);
        On<EventSetPosition>(act, "_Move", moves[1], "_Target", marker);
        On<EventSetPositionAxis>(act, "_Move", moves[2], "_Target", marker, "_X", true);
        var front = C<SpriteRenderer>();
        (front.sortingLayerName, front.sortingOrder) = ("Fore", 5);
        var back = C<SpriteRenderer>();
        // The back sprite takes the front's layer one order below it, 5 to 4, and a second event
        // returns it to Default 0.
        On<EventReverseSprite>(act, "_Front", front, "_Back", back);
        var initial = Go();
        initial.transform.position = Vector3.one;
        // Relative initial position is applied as soon as On activates the object: (1,1,1) plus
        // (2,3) gives (3,4,1).
        On<EventInitialPosition>(initial, "IsRelative", true, "_Position", new Vector2(2, 3));
        Assert.Equal("(3.00, 4.00, 1.00)", S(initial.transform));
        Host.Run(1);
        // The collider starts switched off and the event switches it on.
        Assert.False(coll.enabled);

        // One SendEvent reaches every event component on the act object.
        act.SendEvent();
        Assert.Equal((true, new Vector2(1, 2), RigidbodyType2D.Static), (coll.enabled, coll.offset, child.bodyType));
        Assert.Equal((3f, 3f, 5f, 1f), (child.drag, listed.drag, listed.mass, child.mass));
        Assert.Equal("(7.00, 8.00, 9.00) (7.00, 8.00, 0.00) (7.00, 1.00, 1.00) Fore 4", S(moves[0], moves[1], moves[2], back.sortingLayerName, back.sortingOrder));
        act.SendEvent();
        Assert.Equal(("Default", 0), (back.sortingLayerName, back.sortingOrder));

        // The body moves at its velocity up to the stop point, snaps there and sends on once.
        var body = C<Rigidbody2D>();
        var done = C<Count>(false);
        // Speed 6 toward a stop point 3 away: after 20 frames the body is part way, after 40 it
        // sits exactly at the point and has sent on once.
        On<EventRigidVelocity>(Go(), "_Rigid", body, "_Velocity", new Vector2(6, 0), "_StopPos", new Vector2(3, 0), "IsStop", true, "_CompleteAct", G(done)).OnReceive();
        var diagonal = C<Rigidbody2D>();
        On<EventRigidVelocity>(Go(), "_Rigid", diagonal, "_Velocity", new Vector2(6, -6), "_StopPos", new Vector2(3, -3), "IsStop", true, "_CompleteAct", G(done)).OnReceive();
        // Without IsStop it moves on.
        var free = C<Rigidbody2D>();
        // With IsStop off the body passes the stop point and the completion list is not sent, so
        // done ends at 2.
        On<EventRigidVelocity>(Go(), "_Rigid", free, "_Velocity", new Vector2(0, -6), "_StopPos", new Vector2(0, -3), "_CompleteAct", G(done)).OnReceive();
        Host.Run(20);
        Assert.Equal(0, done.N);
        Assert.InRange(body.position.x, 1.5f, 2.9f);
        Host.Run(20);
        Assert.Equal((new Vector2(3, 0), new Vector2(3, -3), 2), (body.position, diagonal.position, done.N));
        // Forty frames at -6 per second end at -4, so a frame here is 1/60 s.
        Assert.Equal(-4f, free.position.y, 3);
    }

    [Fact]
    public void TweenedActions_EndWhereTheirCodeSaysAfterTheirTime()
    {
        EngineLoop.Reset();
        var act = Go();
        var (started, completed) = (C<Count>(false), C<Count>(false));
        // These pairs give each tween a start list, an end list, 0.5 s and a 0.25 s delay; On
        // splices them in.
        var ends = new object[] { "StartAct", G(started), "CompleteAct", G(completed), "Sec", 0.5f, "Delay", 0.25f };
        var box = C<BoxCollider2D>();
        // Grows the box height by 2 with its offset moving up by half, giving size (1,3) and
        // offset (0,1.5).
        On<EventTweenBoxColliderSize>(act, ends, "_BoxCollider", box, "Amount", 2f);
        var faded = C<SpriteRenderer>();
        var sprites = new[] { faded, C<SpriteRenderer>(true, faded.gameObject) };
        // The fade reaches the child sprite too; both end at alpha 0.25.
        On<EventTweenFade>(act, ends, "_GameObjects", L(new EventTweenFade.Data { _GameObject = faded.gameObject, _Alpha = 0.25f }));
        var moves = new[] { Go().transform, Go().transform };
        moves[1].position = new Vector3(1, 2, 0);
        // The relative entry adds (0,3) to its start (1,2), ending at (1,5).
        On<EventTweenMovePos>(act, ends, "_GameObjects", L(new EventTweenMovePos.Data { _GameObject = moves[0].gameObject, MovePos = new Vector2(4, 5) },
            new EventTweenMovePos.Data { _GameObject = moves[1].gameObject, MovePos = new Vector2(0, 3), IsRelative = true }));
        var sized = C<SpriteRenderer>();
        On<EventTweenSpriteSize>(act, ends, "_SpriteRenderer", sized, "_Size", new Vector2(2, 6));
        var vine = C<SpriteRenderer>();
        var vineColl = vine.gameObject.AddComponent<BoxCollider2D>();
        // The vine grows to its size over 0.5 s once it receives an event, and its collider, off
        // until then, follows with its offset at half the height.
        On<GimmickVine>(vine.gameObject, "_Size", new Vector2(1, 4), "_Sec", 0.5f);
        var turned = Go();
        On<EventRotateAdd>(act, "_GameObjects", L(turned), "_Amount", 90f, "_Sec", 0.5f, "_IsDirAdjust", false);
        var scaled = Go();
        On<EventScaling>(act, "_GameObjects", L(scaled), "_Amount", new Vector2(2, 3), "_Sec", 0.5f);
        var shaken = Go().transform;
        // Shake and camera shake end back at the origin after their time.
        On<EventShake>(act, "_GameObjects", G(shaken), "_Range", new Vector2(1, 0), "_Sec", 0.25f);
        var camera = C<Camera>();
        camera.tag = Tag.Camera;
        act.AddComponent<EventShakeCamera>();
        var character = C<CharacterAnimation>();
        var target = Go();
        target.transform.localScale = new Vector3(2, 2, 1);
        var turn = new[] { C<Count>(false), C<Count>(false), C<Count>(false), C<Count>(false) };
        var frame = On<EventFrameAnimation1>(Go(), "_Target", target, "_StartTrans", camera.transform, "_MoveTrans", moves[1],
            "ShowStartAct", G(turn[0]), "ShowCompleteAct", G(turn[1]), "HideStartAct", G(turn[2]), "HideCompleteAct", G(turn[3]));
        string Turns() => string.Join(",", turn.Select(x => x.N));
        Host.Run(1);
        // Before the event the vine's collider is off and the frame animation's target is hidden.
        Assert.False(vineColl.enabled || target.activeSelf);

        act.SendEvent();
        vine.gameObject.SendEvent();
        Host.Run(1);
        Assert.True(vineColl.enabled && shaken.position.x > 0.3f && camera.transform.position.x > 0.05f);
        Host.Run(15);
        // After 16 frames the 0.25 s delay has passed, so the four tweens with start lists have
        // begun; none has finished.
        Assert.Equal((4, 0), (started.N, completed.N));
        // The character is up and big at the height of its bounce.
        Host.Run(26);
        Assert.Equal("0.10 1.10", S(character.transform.localPosition.y, character.transform.localScale.x));
        Host.Run(4);
        // At 46 frames, past 0.75 s, all four have finished.
        Assert.Equal((4, 4), (started.N, completed.N));
        Assert.Equal((new Vector2(1, 3), new Vector2(0, 1.5f), new Vector2(2, 6)), (box.size, box.offset, sized.size));
        Assert.Equal((new Vector2(1, 4), new Vector2(1, 4), new Vector2(0, 2)), (vine.size, vineColl.size, vineColl.offset));
        Assert.Equal("0.25 0.25 90.00 (2.00, 3.00, 0.00)", S(sprites[0].color.a, sprites[1].color.a, turned.transform.eulerAngles.z, scaled.transform.localScale));
        Assert.Equal("(4.00, 5.00, 0.00) (1.00, 5.00, 0.00) (0.00, 0.00, 0.00) (0.00, 0.00, 0.00)", S(moves[0], moves[1], shaken, camera));

        // Show, hide, show again: each list is sent once per turn.
        frame.OnReceive();
        Host.Run(13);
        Assert.Equal("(1.00, 2.00, 0.00) (2.00, 2.00, 1.00) 1,1,0,0", S(target.transform, target.transform.localScale, Turns()));
        // Showing restored the target's own scale (2,2,1); hiding shrinks it to 0.1, moves it to
        // the origin and deactivates it.
        frame.OnReceive();
        Host.Run(13);
        Assert.Equal("(0.00, 0.00, 0.00) (0.10, 0.10, 0.00) False 1,1,1,1", S(target.transform, target.transform.localScale, target.activeSelf, Turns()));
        frame.OnReceive();
        Host.Run(13);
        // Showing again reactivates it at the same place and sends the two show lists a second
        // time.
        Assert.Equal("(1.00, 2.00, 0.00) True 2,2,1,1", S(target.transform, target.activeSelf, Turns()));
    }

    /// <summary>
    /// Builds a timeline text clip bound to the target object, with its text id, stop type and
    /// reveal speed set in private fields.
    /// </summary>
    private static EventTextAsset TextClip(GameObject target, StopType stop, float speed)
    {
        var clip = ScriptableObject.CreateInstance<EventTextAsset>();
        Host.Set(clip, "_Event", new ExposedReference<GameObject> { defaultValue = target });
        Host.Set(clip, "_TextId", "Error4");
        Host.Set(clip, "_StopType", stop);
        Host.Set(clip, "_Speed", speed);
        return clip;
    }

    [Fact]
    public void Text_RevealsLetterByLetterThenTapsSendOnAndTimelineWaits()
    {
        StageScene();
        var next = C<Count>(false);
        var tm = C<TextMesh>();
        // A plain letter, a bold tag around a letter, a line break and a wide letter, to test
        // markup and width during the reveal.
        tm.text = "a<b>c</b>\nあd";
        On<TextAnimation>(tm.gameObject, "_GameObject", next.gameObject, "_Speed", 60f);
        var auto = C<TextMesh>(false, tm.gameObject);
        auto.text = "xy";
        On<TextAnimation>(auto.gameObject, "_GameObject", next.gameObject, "_Speed", 60f, "_IsAuto", true);
        Host.Run(1);
        // The text is cleared when the component wakes, until an event starts the reveal.
        Assert.Equal("", tm.text);

        tm.gameObject.SendEvent();
        Host.Run(1);
        // Unrevealed characters become spaces, full width for the wide letter, so the layout
        // holds; the bold tag is padded by its eight characters.
        Assert.Equal("a        \n　 ", tm.text);
        Host.Run(1);
        // The tag and its letter appear together in the next step.
        Assert.Equal("a<b>c</b>\n　 ", tm.text);
        Tap();
        // The first tap completes the text without sending on.
        Assert.Equal(("a<b>c</b>\nあd", 0), (tm.text, next.N));
        // The child ran by itself and sends on with no tap; the text sends on at the next tap.
        Host.Run(1);
        Assert.Equal(1, next.N);
        Tap();
        Assert.Equal(2, next.N);

        // Timeline: waits on its first clip until the text is read, at its second's end likewise.
        var director = C<PlayableDirector>(false);
        // Duration 1, with text clips at 0 to 0.1 and 0.2 to 0.4 and a send clip at 0.5.
        director.duration = 1;
        var texts = new[] { C<TextMesh>(), C<TextMesh>() };
        foreach (var text in texts)
        {
            Host.Set(text.gameObject.AddComponent<LansaNo.App.Timeline.EventTextAnimation>(), "_Arrow", Go(true, text.gameObject));
        }
        director.AddClip(TextClip(texts[0].gameObject, StopType.Start, 60), 0, 0.1);
        director.AddClip(TextClip(texts[1].gameObject, StopType.End, 10), 0.2, 0.2);
        var send = ScriptableObject.CreateInstance<EventSendAsset>();
        Host.Set(send, "_Event", new ExposedReference<GameObject> { defaultValue = next.gameObject });
        director.AddClip(send, 0.5, 0.1);
        director.gameObject.SetActive(true);
        Host.Run(20);
        // A Start clip pauses at its start until the text is read, showing the text from the table
        // and its arrow.
        Assert.Equal((PlayState.Paused, LansaNo.Utility.TextData.Get("Error4"), true), (director.state, texts[0].text, texts[0].transform.GetChild(0).gameObject.activeSelf));
        Tap();
        Host.Run(30);
        Assert.Equal(PlayState.Paused, director.state);
        // An End clip pauses at its own end, 0.4 s.
        Assert.InRange(director.time, 0.4, 0.45);
        Host.Run(50);
        Tap();
        // The tap after the slow text has finished lets playback go on.
        Assert.Equal(PlayState.Playing, director.state);
        Host.Run(8);
        director.Pause();
        // A manual pause and resume does not keep the timeline from reaching the send clip.
        director.Resume();
        Host.Run(30);
        // The send clip adds the third event to next.
        Assert.Equal(3, next.N);
    }

    private class Box : GimmickBoxBase
    {
        /// <summary>
        /// Counts how often the base class ends the box action.
        /// </summary>
        public int Ends;

        /// <summary>
        /// Exposes the protected start to the test.
        /// </summary>
        public void Act() => StartBoxAction();

        protected override void EndBoxAction() => Ends++;
    }

    [Fact]
    public void Gimmicks_GrowTurnAnimateHideAndScroll()
    {
        EngineLoop.Reset();
        var beams = new[] { C<BoxCollider2D>(), C<BoxCollider2D>() };
        var ground = C<BoxCollider2D>();
        ground.tag = Tag.Ground;
        var ring = C<CircleCollider2D>();
        var members = new[] { C<SpriteRenderer>(true, ring.gameObject), C<SpriteRenderer>(true, ring.gameObject) };
        ring.gameObject.AddComponent<EnemyActRotation>();
        var box = Go();
        var anim = Go(true, box, "Box").AddComponent<Animator>();
        var boxes = box.AddComponent<Box>();
        var mover = C<BoxCollider2D>();
        var wall = C<BoxCollider2D>();
        mover.gameObject.AddComponent<Rigidbody2D>();
        On<GimmickMoveVelocity>(mover.gameObject, "_Velocity", new Vector2(3, 0));
        On<GimmickTurnBackMoveVelocity>(mover.gameObject, "_Colls", L<Collider2D>(wall));
        var scrolls = new[] { C<MeshRenderer>(), C<MeshRenderer>() };
        foreach (var scroll in scrolls)
        {
            scroll.transform.localScale = new Vector3(2, 3, 1);
            scroll.gameObject.AddComponent<MeshFilter>();
        }
        On<UVScrollRepeat>(scrolls[0].gameObject, "_Speed", new Vector2(1, 2));
        On<TextureAnimation>(scrolls[1].gameObject, "_Speed", new Vector2(1, 2));
        var player = Player();
        var playerSprite = C<SpriteRenderer>(true, player.gameObject);
        player.gameObject.AddComponent<LansaNo.App.Action.Player.Player>().enabled = false;
        var grass = Go();
        var grassSprite = Go(true, grass, "Sprite").AddComponent<SpriteRenderer>();
        (grassSprite.sortingLayerName, grassSprite.sortingOrder) = ("Grass", 3);
        var grassColl = grassSprite.gameObject.AddComponent<CircleCollider2D>();
        grass.AddComponent<GimmickHiddenGrass>();
        foreach (var beam in beams)
        {
            beam.gameObject.AddComponent<SpriteRenderer>();
            beam.gameObject.AddComponent<GimmickBeam>();
        }
        Host.Run(1);

        // Starting the box action sets the IsAction flag on the Box child's animator; its end is
        // not counted after 29 frames but is after 49.
        boxes.Act();
        Assert.True(anim.GetBool(AnimationKey.IsAction));
        anim.Play("Action");
        Host.Run(9);
        EngineLoop.Trigger(beams[1], ground, true);
        EngineLoop.Trigger(mover, ring, true);
        // Ten frames at 3 per second leave the mover at 0.5; touching the ring does not turn it.
        Assert.Equal(0.5f, mover.transform.position.x, 3);
        // The wall is in the turn-back list, so the velocity reverses: 20 frames later the mover
        // is 1 further left, at -0.5.
        EngineLoop.Trigger(mover, wall, true);
        EngineLoop.Trigger(grassColl, player, true);
        // Inside the grass the player sprite moves to the grass layer one order below it, and
        // leaving restores Default 0.
        Assert.Equal(("Grass", 2), (playerSprite.sortingLayerName, playerSprite.sortingOrder));
        Host.Run(20);
        Assert.Equal((-0.5f, 0), ((float)System.Math.Round(mover.transform.position.x, 3), boxes.Ends));
        EngineLoop.Trigger(grassColl, player, false);
        Assert.Equal(("Default", 0), (playerSprite.sortingLayerName, playerSprite.sortingOrder));
        Host.Run(20);
        // 49 updates: radius 2.45 turned by 147 degrees, the two members opposite, the collider 0.7 wider.
        Assert.Equal("(-1.33, -2.05, 0.00) (1.33, 2.05, 0.00) 3.15 1", S(members[0].transform.localPosition, members[1].transform.localPosition, ring.radius, boxes.Ends));
        Assert.Equal("(0.82, 1.63) (0.83, 1.67)", S(scrolls.Select(x => (object)x.material.GetTextureOffset("_MainTex")).ToArray()));
        // Both meshes get UVs spanning their 2 by 3 scale, so the texture repeats rather than
        // stretches.
        Assert.All(scrolls, x => Assert.Equal("(0.00, 0.00) (2.00, 3.00) (2.00, 0.00) (0.00, 3.00)", string.Join(" ", x.GetComponent<MeshFilter>().mesh.uv)));
        Host.Run(20);
        // The beam that touched ground has stopped growing, while the other grows on.
        Assert.Equal("8.50 30.17", S(beams[1].GetComponent<SpriteRenderer>().size.y, beams[0].GetComponent<SpriteRenderer>().size.y));
    }

    [Fact]
    public void SendEvent_CallsEnabledHandlersElseChildren_TriggersFilterTagAndRepeat()
    {
        EngineLoop.Reset();
        var handled = C<Count>(false);
        var skipped = C<Count>(false, handled.gameObject);
        var disabled = C<Count>(false);
        disabled.enabled = false;
        var child = C<Count>(false, disabled.gameObject);
        handled.gameObject.SendEvent();
        disabled.gameObject.SendEvent();
        // An enabled receiver handles the event itself and its inactive child is left alone; a
        // disabled one passes it to its children, activating them.
        Assert.Equal((1, 0, false, 0, 1), (handled.N, skipped.N, skipped.gameObject.activeSelf, disabled.N, child.N));

        // Exit and collision triggers send on their tagged contact; without Once, each time.
        var exit = On<EventTriggerExit>(Go(), "_Target", G(handled), "Once", false).gameObject.AddComponent<BoxCollider2D>();
        var hit = C<BoxCollider2D>();
        On<EventCollisionEnter>(hit.gameObject, "_Collider2D", hit, "_Target", G(skipped));
        var player = Player();
        Host.Run(1);
        EngineLoop.Trigger(exit, C<BoxCollider2D>(), false);
        EngineLoop.Trigger(exit, player, true);
        EngineLoop.Collide(hit, player, default, EngineLoop.Contact.Stay);
        // A non-player exit, a player entry and a staying collision send nothing.
        Assert.Equal((1, 0), (handled.N, skipped.N));
        EngineLoop.Trigger(exit, player, false);
        EngineLoop.Trigger(exit, player, false);
        EngineLoop.Collide(hit, player, default, EngineLoop.Contact.Enter);
        // Without Once both player exits send, 1 + 2 = 3, and a collision entry sends once.
        Assert.Equal((3, 1), (handled.N, skipped.N));
    }

    [Fact]
    public void TransitionInteger_ComparesByItsTypeAndBooleanChoosesBranch()
    {
        EngineLoop.Reset();
        var vars = Go();
        var value = vars.AddComponent<VariableInteger>();
        // Sits on the same object for the boolean test at the end.
        vars.AddComponent<VariableBoolean>();
        var (yes, no) = (C<Count>(false), C<Count>(false));
        var result = "";
        for (var type = 0; type <= 5; type++)
        {
            var go = On<EventTransitionVariableInteger>(Go(), "_Variable", vars, "_Type", type, "_Value", 2, "_True", G(yes), "_False", G(no)).gameObject;
            for (var x = 1; x <= 3; x++)
            {
                value.Set(x);
                (yes.N, no.N) = (0, 0);
                go.SendEvent();
                result += yes.N * 2 + no.N;
            }
            result += " ";
        }
        // == >= > <= < and an unknown type, each for 1, 2, 3 against 2: 2 true, 1 false.
        Assert.Equal("121 122 112 221 211 111 ", result);
        On<EventTransitionVariableBoolean>(Go(), "_Variable", vars, "_True", G(yes), "_False", G(no)).gameObject.SendEvent();
        // The boolean variable was never set, so it is false and the false branch runs: the last
        // loop left no at 1, now 2.
        Assert.Equal(2, no.N);
    }
}
