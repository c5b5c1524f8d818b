// Stand-in for DOTween (DG.Tweening library): tweens interpolated on the engine loop (driven by
// the UniRx stand-in's runner, on Time.time so timeScale applies) with delay, easing, relative end
// values and start/complete callbacks. A tween whose target was destroyed stops silently.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Unset (a serialized field's default) means DOTween.defaultEaseType.</summary>
    public enum Ease { Unset, Linear, OutQuad }

    public class Tween
    {
        internal float _Duration, _Delay;
        internal Ease _Ease = DOTween.defaultEaseType;
        internal bool _Relative;
        internal UnityEngine.Object _Target;
        internal TweenCallback _OnStart, _OnComplete, _OnStepComplete;
        readonly float _Created = Time.time;
        bool _Started;

        internal Tween(float duration)
        {
            _Duration = duration;
            UniRx.MainThreadDispatcher.Add(Step);
        }

        internal virtual void Begin() { }
        internal virtual void Apply(float eased) { }

        bool Step()
        {
            if (!ReferenceEquals(_Target, null) && _Target == null) return false;
            var elapsed = Time.time - _Created - _Delay;
            if (elapsed < 0) return true;
            if (!_Started)
            {
                _Started = true;
                Begin();
                _OnStart?.Invoke();
            }
            var t = _Duration > 0 ? Mathf.Min(1f, elapsed / _Duration) : 1f;
            Apply(Evaluate(_Ease == Ease.Unset ? DOTween.defaultEaseType : _Ease, t));
            if (t < 1f) return true;
            _OnStepComplete?.Invoke();
            _OnComplete?.Invoke();
            return false;
        }

        /// <summary>
        /// Only linear and OutQuad exist here; DOTween's Ease has many more curves, such as InSine
        /// or OutBounce.
        /// </summary>
        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad: return t * (2f - t);
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(float duration) : base(duration) { }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        /// <summary>
        /// Only a Vector2 overload exists here; DOTween's To also takes float, int, Vector3, Color
        /// and other types.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, Vector2.LerpUnclamped, (s, e) => s + e);
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback after delay (OnComplete callbacks follow it).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback) => new Tween(delay) { _OnStepComplete = callback };
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.position, x => target.position = x, endValue, duration, Vector3.LerpUnclamped, (s, e) => s + e) { _Target = target };

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localScale, x => target.localScale = x, endValue, duration, Vector3.LerpUnclamped, (s, e) => s + e) { _Target = target };
    }

    public static class ShortcutExtensions43
    {
        /// <summary>Tweens only the alpha of the renderer's color.</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(() => target.color, x => { var c = target.color; c.a = x.a; target.color = c; },
                new Color(0, 0, 0, endValue), duration, Color.LerpUnclamped, (s, e) => new Color(0, 0, 0, s.a + e.a)) { _Target = target };
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t._Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t._Delay = delay; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t._Relative = true; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t._OnStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t._OnComplete = action; return t; }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Tweens from the getter's value at start (after the delay) to the end value.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> _Getter;
        readonly DOSetter<T1> _Setter;
        readonly Func<T1, T2, float, T1> _Lerp;
        readonly Func<T1, T2, T2> _Add;
        T2 _End;
        T1 _Start;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp, Func<T1, T2, T2> add)
            : base(duration)
        {
            _Getter = getter;
            _Setter = setter;
            _End = endValue;
            _Lerp = lerp;
            _Add = add;
        }

        internal override void Begin()
        {
            _Start = _Getter();
            if (_Relative) _End = _Add(_Start, _End);
        }

        internal override void Apply(float eased) => _Setter(_Lerp(_Start, _End, eased));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct ColorOptions { }
}
