// Stand-in for UniRx's core types (UniRx library): Unit, Subject, Disposable, ReactiveProperty,
// Subscribe, AddTo, ObserveEveryValueChanged and OnClickAsObservable. Subjects and
// subscriptions forward to System.Reactive.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Observer = System.Reactive.Observer;

namespace UniRx
{
    public struct Unit
    {
        public static Unit Default => default;
    }

    public class Subject<T> : IObserver<T>, IObservable<T>
    {
        readonly System.Reactive.Subjects.Subject<T> _Inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => _Inner.OnNext(value);
        public void OnError(Exception error) => _Inner.OnError(error);
        public void OnCompleted() => _Inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => _Inner.Subscribe(observer);
    }

    public static class Disposable
    {
        public static IDisposable Create(Action disposeAction) => System.Reactive.Disposables.Disposable.Create(disposeAction);
    }

    /// <summary>A value whose subscribers get the current value, then every change.</summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        /// <summary>
        /// Unlike UniRx's ReactiveProperty, this has no Dispose to complete subscribers and no
        /// SetValueAndForceNotify, so an unchanged value never notifies.
        /// </summary>
        readonly Subject<T> _Changed = new Subject<T>();
        T _Value;

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { _Value = initialValue; }

        public T Value
        {
            get => _Value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_Value, value)) return;
                _Value = value;
                _Changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var sub = _Changed.Subscribe(observer);
            observer.OnNext(_Value);
            return sub;
        }
    }

    /// <summary>Subscribe with handlers; an error nobody handles is thrown.</summary>
    public static class ObservableExtensions
    {
        static void Throw(Exception e) => ExceptionDispatchInfo.Throw(e);

        public static IDisposable Subscribe<T>(this IObservable<T> source) => source.Subscribe(Observer.Create<T>(_ => { }, Throw, () => { }));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(Observer.Create(onNext, Throw, () => { }));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => source.Subscribe(Observer.Create(onNext, Throw, onCompleted));
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => source.Subscribe(Observer.Create(onNext, onError, () => { }));
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes when the component's GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null) { disposable.Dispose(); return disposable; }
            ObservableTrigger.Of(component).AddDisposable(disposable);
            return disposable;
        }
    }

    public static class ObserveExtensions
    {
        /// <summary>The selected value now, then each change seen by a per-frame check on the engine loop.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
            where TSource : class => Observable.Create<TProperty>(o =>
        {
            var last = propertySelector(source);
            var stopped = false;
            o.OnNext(last);
            // The check runs until unsubscribed, even after a Unity object source is destroyed;
            // UniRx completes the stream once such a source is destroyed.
            MainThreadDispatcher.Add(() =>
            {
                if (stopped) return false;
                var now = propertySelector(source);
                if (!EqualityComparer<TProperty>.Default.Equals(now, last)) { last = now; o.OnNext(now); }
                return true;
            });
            return Disposable.Create(() => stopped = true);
        });
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => Observable.Create<Unit>(o =>
        {
            UnityAction call = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(call);
            return Disposable.Create(() => button.onClick.RemoveListener(call));
        });
    }
}
