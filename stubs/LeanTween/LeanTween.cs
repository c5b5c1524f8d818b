// Stand-in for LeanTween (LeanTween library): tweens interpolated on the engine loop (driven by the
// UniRx stand-in's runner, on Time.time so timeScale applies) with delay, easing, loops,
// ping-pong, update/complete callbacks and cancel by id. Linear unless an ease is set; the start
// value is read when the delay has passed; a tween whose GameObject was destroyed stops silently.
using System;
using System.Linq;
using UnityEngine;

public static class LeanTween
{
    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        new LTDescr(gameObject, time, () => gameObject.transform.position, to, v => gameObject.transform.position = v);

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) =>
        new LTDescr(gameObject, time, () => new Vector3(gameObject.transform.localPosition.y, 0, 0), new Vector3(to, 0, 0), v =>
        {
            var p = gameObject.transform.localPosition;
            p.y = v.x;
            gameObject.transform.localPosition = p;
        });

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        new LTDescr(gameObject, time, () => gameObject.transform.localScale, to, v => gameObject.transform.localScale = v);

    /// <summary>Turns the local Z angle from its current value to the given angle in degrees.</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time) =>
        new LTDescr(gameObject, time, () => new Vector3(gameObject.transform.localEulerAngles.z, 0, 0), new Vector3(to, 0, 0), v =>
        {
            var e = gameObject.transform.localEulerAngles;
            e.z = v.x;
            gameObject.transform.localEulerAngles = e;
        });

    /// <summary>Fades the alpha of the GameObject's SpriteRenderer color.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        var sprite = gameObject.GetComponent<SpriteRenderer>();
        return new LTDescr(gameObject, time, () => new Vector3(sprite.color.a, 0, 0), new Vector3(to, 0, 0), v =>
        {
            var c = sprite.color;
            c.a = v.x;
            sprite.color = c;
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time) =>
        new LTDescr(canvasGroup, time, () => new Vector3(canvasGroup.alpha, 0, 0), new Vector3(to, 0, 0), v => canvasGroup.alpha = v.x);

    /// <summary>Runs from one number to another, reported through setOnUpdate.</summary>
    public static LTDescr value(float from, float to, float time) =>
        new LTDescr(null, time, () => new Vector3(from, 0, 0), new Vector3(to, 0, 0), v => { });

    /// <summary>Stops the tween with this id where it is, without its complete callback.</summary>
    public static void cancel(int uniqueId) => LTDescr.Cancel(uniqueId);
}

public class LTDescr
{
    static int _LastId;

    readonly UnityEngine.Object _Target;
    readonly float _Time;
    readonly Func<Vector3> _From;
    readonly Vector3 _To;
    readonly Action<Vector3> _Apply;
    float _Created = Time.time, _Delay;
    int _Passes = 1;
    bool _PingPong, _Cancelled, _Started;
    Vector3 _Start;
    Func<float, float> _Ease = t => t;
    Action<float> _OnUpdate;
    Action _OnComplete;

    public int uniqueId { get; } = ++_LastId;

    internal LTDescr(UnityEngine.Object target, float time, Func<Vector3> from, Vector3 to, Action<Vector3> apply)
    {
        _Target = target;
        _Time = time;
        _From = from;
        _To = to;
        _Apply = apply;
        UniRx.MainThreadDispatcher.Add(Step);
    }

    internal static void Cancel(int id)
    {
        foreach (var tween in UniRx.MainThreadDispatcher.Targets.OfType<LTDescr>())
            if (tween.uniqueId == id) tween._Cancelled = true;
    }

    public LTDescr setDelay(float delay) { _Delay = delay; return this; }
    public LTDescr setEaseLinear() { _Ease = t => t; return this; }
    /// <summary>Out to the end value, back past the start by as much, and home again.</summary>
    public LTDescr setEaseShake() { _Ease = t => Mathf.Sin(2f * Mathf.PI * t); return this; }
    public LTDescr setEaseOutBounce() { _Ease = OutBounce; return this; }
    /// <summary>Plays the tween count times over from the start.</summary>
    public LTDescr setLoopCount(int count) { _Passes = count; return this; }
    /// <summary>Each loop goes to the end value and back.</summary>
    public LTDescr setLoopPingPong(int loops) { _PingPong = true; _Passes = loops * 2; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { _OnUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { _OnComplete = onComplete; return this; }

    static float OutBounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    bool Step()
    {
        if (_Cancelled || !ReferenceEquals(_Target, null) && _Target == null) return false;
        var elapsed = Time.time - _Created - _Delay;
        if (elapsed < 0) return true;
        if (!_Started) { _Started = true; _Start = _From(); }
        var pass = _Time > 0 ? (int)(elapsed / _Time) : _Passes;
        var done = pass >= _Passes;
        if (done) pass = _Passes - 1;
        var t = done ? 1f : (elapsed - pass * _Time) / _Time;
        if (_PingPong && pass % 2 == 1) t = 1f - t;
        var v = _Start + (_To - _Start) * _Ease(t);
        _Apply(v);
        _OnUpdate?.Invoke(v.x);
        if (!done) return true;
        _OnComplete?.Invoke();
        return false;
    }
}
