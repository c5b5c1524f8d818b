// Stand-in for UniRx's Observable operators (UniRx library): the plain ones forward to
// System.Reactive; Delay, ThrottleFirst and DelayFrame run on engine time (Time.time, scaled) and
// engine frames, emitting from the runner's Update; ToYieldInstruction feeds coroutines.
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;
using Observer = System.Reactive.Observer;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<Unit> ReturnUnit() => Rx.Return(Unit.Default);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);

        /// <summary>Each value (and the end) comes dueTime later on engine time; errors pass at once.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Later(source, () => { var at = Time.time + (float)dueTime.TotalSeconds; return () => Time.time >= at; });

        /// <summary>Values and the end come frameCount engine frames later.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount) =>
            Later(source, () => { var at = Time.frameCount + frameCount; return () => Time.frameCount >= at; });

        static IObservable<T> Later<T>(IObservable<T> source, Func<Func<bool>> due) => Rx.Create<T>(o =>
        {
            var stopped = false;
            Action<Action> schedule = act =>
            {
                var ready = due();
                MainThreadDispatcher.Add(() =>
                {
                    if (stopped) return false;
                    if (!ready()) return true;
                    act();
                    return false;
                });
            };
            var sub = source.Subscribe(Observer.Create<T>(x => schedule(() => o.OnNext(x)), o.OnError, () => schedule(o.OnCompleted)));
            return Disposable.Create(() => { stopped = true; sub.Dispose(); });
        });

        /// <summary>Passes a value, then drops the values of the next dueTime of engine time.</summary>
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Create<T>(o =>
        {
            var open = float.NegativeInfinity;
            return source.Subscribe(Observer.Create<T>(x =>
            {
                if (Time.time < open) return;
                open = Time.time + (float)dueTime.TotalSeconds;
                o.OnNext(x);
            }, o.OnError, o.OnCompleted));
        });

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source) => new ObservableYieldInstruction<T>(source);
    }

    /// <summary>Subscribed at creation; as a coroutine step it waits until the stream ends (an error is thrown).</summary>
    public class ObservableYieldInstruction<T> : IEnumerator, IDisposable
    {
        readonly IDisposable _Subscription;
        bool _Done;
        Exception _Error;

        internal ObservableYieldInstruction(IObservable<T> source)
        {
            _Subscription = source.Subscribe(Observer.Create<T>(_ => { }, e => { _Error = e; _Done = true; }, () => _Done = true));
        }

        public object Current => null;
        public bool MoveNext()
        {
            if (_Error != null) ExceptionDispatchInfo.Throw(_Error);
            return !_Done;
        }
        public void Reset() { }
        public void Dispose() => _Subscription.Dispose();
    }
}
