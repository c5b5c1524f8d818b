using System.Collections.Generic;
using System.Linq;
using LansaNo.App;
using LansaNo.App.Action;
using LansaNo.App.Action.Event;
using LansaNo.App.Action.Gimmick;
using LansaNo.App.Scene;
using UnityEngine;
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

    private static List<GameObject> L(params GameObject[] gos) => gos.ToList();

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
        var boolean = On<EventTransitionVariableBoolean>(Go("Bool", false), "_Variable", vars, "_True", L(parent, moveFloat.gameObject), "_False", L());
        var integer = On<EventTransitionVariableInteger>(Go("Int", false), "_Variable", vars, "_Type", 2, "_Value", 2, "_True", L(boolean.gameObject), "_False", L());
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
        On<EventColliderActivate>(act, "_Target", new List<EventColliderActivate.Data> { new EventColliderActivate.Data { _Coll = coll, _Value = true } });
        On<EventColliderChangeOffset>(act, "_Target", new List<EventColliderChangeOffset.Data> { new EventColliderChangeOffset.Data { _Coll = coll, _Offset = new Vector2(1, 2) } });
        var bodies = Go("Bodies");
        var child = Go("Child", true, bodies).AddComponent<Rigidbody2D>();
        var listed = Go("Listed").AddComponent<Rigidbody2D>();
        On<EventRigidBodyType>(act, "_Rigids", new List<Rigidbody2D>(), "_GameObjects", L(bodies), "_RigidbodyType2D", RigidbodyType2D.Static);
        On<EventRigidLinearDrag>(act, "_Rigids", new List<Rigidbody2D> { listed }, "_GameObjects", L(bodies), "_Amount", 3f);
        On<EventRigidMass>(act, "_Rigids", new List<Rigidbody2D> { listed }, "_GameObjects", L(), "_Mass", 5f);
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
}
