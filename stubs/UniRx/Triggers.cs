// Stand-in for UniRx.Triggers (UniRx library): one trigger component per GameObject receives the
// Unity messages and emits them as streams; on destroy it emits OnDestroy, completes every stream
// and disposes what AddTo registered. ObservableStateMachineTrigger streams an Animator state's
// updates.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// One component here receives every message, while UniRx adds a separate trigger component per
    /// kind, such as ObservableUpdateTrigger or ObservableDestroyTrigger.
    /// </summary>
    internal sealed class ObservableTrigger : MonoBehaviour
    {
        readonly Dictionary<string, object> _Subjects = new Dictionary<string, object>();
        readonly List<IDisposable> _Disposables = new List<IDisposable>();
        Action _Complete;

        internal static ObservableTrigger Of(Component component)
        {
            var trigger = component.GetComponent<ObservableTrigger>();
            return trigger != null ? trigger : component.gameObject.AddComponent<ObservableTrigger>();
        }

        internal void AddDisposable(IDisposable disposable) => _Disposables.Add(disposable);

        internal Subject<T> Stream<T>(string message)
        {
            if (_Subjects.TryGetValue(message, out var s)) return (Subject<T>)s;
            var subject = new Subject<T>();
            _Subjects[message] = subject;
            _Complete += subject.OnCompleted;
            return subject;
        }

        void Raise<T>(string message, T value)
        {
            if (_Subjects.TryGetValue(message, out var s)) ((Subject<T>)s).OnNext(value);
        }

        void Update() => Raise("Update", Unit.Default);
        void FixedUpdate() => Raise("FixedUpdate", Unit.Default);
        void LateUpdate() => Raise("LateUpdate", Unit.Default);
        void OnTriggerEnter2D(Collider2D other) => Raise("OnTriggerEnter2D", other);
        void OnTriggerExit2D(Collider2D other) => Raise("OnTriggerExit2D", other);
        void OnCollisionEnter2D(Collision2D collision) => Raise("OnCollisionEnter2D", collision);
        void OnCollisionStay2D(Collision2D collision) => Raise("OnCollisionStay2D", collision);
        void OnCollisionExit2D(Collision2D collision) => Raise("OnCollisionExit2D", collision);
        void OnParticleCollision(GameObject other) => Raise("OnParticleCollision", other);

        void OnDestroy()
        {
            Raise("OnDestroy", Unit.Default);
            _Complete?.Invoke();
            foreach (var d in _Disposables.ToArray()) d.Dispose();
        }
    }

    public static class ObservableTriggerExtensions
    {
        static IObservable<T> Stream<T>(Component c, string message) => ObservableTrigger.Of(c).Stream<T>(message);

        public static IObservable<Unit> UpdateAsObservable(this Component component) => Stream<Unit>(component, "Update");
        public static IObservable<Unit> FixedUpdateAsObservable(this Component component) => Stream<Unit>(component, "FixedUpdate");
        public static IObservable<Unit> LateUpdateAsObservable(this Component component) => Stream<Unit>(component, "LateUpdate");
        /// <summary>Emits once and completes when the GameObject is destroyed.</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this Component component) => Stream<Unit>(component, "OnDestroy");
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component) => Stream<Collider2D>(component, "OnTriggerEnter2D");
        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component component) => Stream<Collider2D>(component, "OnTriggerExit2D");
        public static IObservable<Collision2D> OnCollisionEnter2DAsObservable(this Component component) => Stream<Collision2D>(component, "OnCollisionEnter2D");
        public static IObservable<Collision2D> OnCollisionStay2DAsObservable(this Component component) => Stream<Collision2D>(component, "OnCollisionStay2D");
        public static IObservable<Collision2D> OnCollisionExit2DAsObservable(this Component component) => Stream<Collision2D>(component, "OnCollisionExit2D");
        public static IObservable<GameObject> OnParticleCollisionAsObservable(this Component component) => Stream<GameObject>(component, "OnParticleCollision");
    }

    /// <summary>
    /// Only OnStateUpdate is streamed here; UniRx's version also streams state enter, exit, move
    /// and IK.
    /// </summary>
    public class ObservableStateMachineTrigger : StateMachineBehaviour
    {
        public class OnStateInfo
        {
            public OnStateInfo(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                Animator = animator;
                StateInfo = stateInfo;
                LayerIndex = layerIndex;
            }

            public Animator Animator { get; }
            public AnimatorStateInfo StateInfo { get; }
            public int LayerIndex { get; }
        }

        readonly Subject<OnStateInfo> _OnStateUpdate = new Subject<OnStateInfo>();

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
            _OnStateUpdate.OnNext(new OnStateInfo(animator, stateInfo, layerIndex));

        public IObservable<OnStateInfo> OnStateUpdateAsObservable() => _OnStateUpdate;
    }
}
