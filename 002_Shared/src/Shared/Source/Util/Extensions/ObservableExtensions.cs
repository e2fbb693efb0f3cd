using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace Shared.Source.Util.Extensions
{
    public static class ObservableExtensions
    {
        /*
         * Causes an observable to call observer methods that will run on the current thread's SynchronizationContext
         *
         * For regular threads this does nothing, but for UI threads it will cause the thread it came in on
         * to run back easily allowing for UI elements to be updated without changing or reasoning about the thread the input
         * observable was created on.
         *
         * In the new world, everything main thread related is SynchronizationContext, so this can be used to provide a UIThread Observable
         * from any input observable, with absolutely no side effects on any other non-Android usages.
         */
        public static IObservable<T> ObserveOnCurrentThread<T>(this IObservable<T> observable)
        {
            // The context is captured when this method is called, not when the result is
            // subscribed.
            var syncContext = SynchronizationContext.Current;

            return syncContext == null ? observable : observable.ObserveOn(syncContext);
        }

        /// <summary>
        /// Receives every error that reaches SafeSubscribe. While this is null, such errors are
        /// dropped.
        /// </summary>
        public static Action<Exception> OnSafeSubscribeError = null;

        public static IDisposable SafeSubscribe<T>(this IObservable<T> observable, Action<T> onNext)
        {
            return observable.Subscribe(
                data =>
                {
                    onNext(data);
                },
                err =>
                {
                    // The inner exception's stack trace is appended when there is one, and the
                    // original error becomes the InnerException.
                    var message = "Error in Observable SafeSubscribe.Subscription point: " + err.InnerException?.StackTrace;
                    var error = new Exception(message, err);
                    OnSafeSubscribeError?.Invoke(error);
                }
            );
        }

        public static void AddToCompositeDisposable(this IDisposable sub, CompositeDisposable disposable) {
            // From here on, the subscription is disposed together with the composite.
            disposable.Add(sub);
        }

        public static void OnNext(this IObserver<object> observer)
        {
            // Null serves only as a signal with no payload.
            observer.OnNext(null);
        }

        public static void OnNext(this IObserver<Unit> observer)
        {
            observer.OnNext(Unit.Default);
        }

        public static IObservable<T> SetDefault<T>(this IObservable<T> source, T defaultValue)
        {
            // Subscribes at once and keeps the latest value, so late subscribers get defaultValue
            // or the newest item. The source subscription is not disposed here.
            var behaviorSubject = new BehaviorSubject<T>(defaultValue);
            source.Subscribe(behaviorSubject);
            return behaviorSubject;
        }

        public static IObservable<T> FilterNonNull<T>(this IObservable<T> observable)
        {
            // For value types, data is never null, so nothing is filtered out.
            return observable.Where(data => data != null);
        }

        public static IObservable<T> FilterNonNull<T>(this IObservable<T?> observable)
            where T : struct
        {
            return observable.Where(data => data != null).Select(data => data.Value);
        }

        /// <summary>
        /// Allows binding an error to the return value. For Example:
        ///
        /// MulletLogic.Repository.GetData(mulletId) // Returns IObservable<Mullet>
        ///          .MapException<InvalidMulletException, Mullet>((error) =>
        ///             if error.Message == "invalid" {
        ///                  return Observable.Next(Observable.Throw(new InvalidMulletException))
        ///             } else {
        ///                  return error // next handler most likely ReactiveX library
        ///             }
        ///          )
        /// </summary>
        public static IObservable<TError> MapException<TError, TSource>(this IObservable<TSource> source, Func<Exception, IObservable<TError>> map)
            where TError: class
        {
            // Every value is dropped, so a successful source completes empty and only an error
            // reaches map.
            return source.Select(_ => null as TError).FilterNonNull().Catch(map);
        }

        public static IObservable<TSource> Also<TSource>(this IObservable<TSource> source, Action<TSource> also)
        {
            // also runs once per item per subscription, before the item is passed on.
            return source.Select(it =>
            {
                also(it);
                return it;
            });
        }


        /// <summary>
        /// A convenience operator for throttling data, where the first datum is expected to return immediately,
        /// but subsequent values are throttled to some amount of time.
        /// Examples:
        ///
        /// a:
        /// a.ThrottleSubsequent(2)
        /// Appears like:
        /// a_a________200ms___a
        ///
        /// a.ThrottleSubsequent(1)
        /// Appears like:
        /// a_a___100ms__a
        /// </summary>
        public static IObservable<TSource> ThrottleSubsequent<TSource>(this IObservable<TSource> source, int throttleTimeMs, IScheduler scheduler = null)
        {
            // The source is subscribed twice: Take(1) delivers the first item, then Concat
            // subscribes again for the throttled rest. A cold source restarts on that second
            // subscription.
            return source.Take(1)
                .Concat(source.Throttle(TimeSpan.FromMilliseconds(throttleTimeMs), scheduler ?? Scheduler.Default));

        }

        /// <summary>
        /// A convenience operator that Combines two latest observables and merges them in a tuple
        /// Adds value destructuring
        /// </summary>
        public static IObservable<(TSource1, TSource2)> CombineLatest<TSource1, TSource2>
            (this IObservable<TSource1> source1, IObservable<TSource2> source2)
        {
            // Emits only after both sources have emitted once, then again on every later item from
            // either one.
            return Observable.CombineLatest(source1, source2, (s1, s2) => (s1, s2));
        }



        /// <summary>
        /// SwitchIfTrue / SwitchIfFalse
        /// Switchs the observable stream to another if this current stream
        /// is true or false
        /// a___T_F____
        /// if (obs1.SwitchWhenTrue(obs2)) {
        ///    obs1___T_F____
        ///        |
        ///        obs2_s_T_F
        /// }
        /// </summary>
        public static IObservable<T> SwitchIfTrue<T>(this IObservable<bool> source, IObservable<T> other)
        {
            // Each new value drops the current inner subscription. false switches to an empty
            // stream, so nothing flows until the next true.
            return source.Select(it => it ? other : Observable.Empty<T>()).Switch();
        }

        public static IObservable<T> SwitchIfFalse<T>(this IObservable<bool> source, IObservable<T> other)
        {
            return source.Select(it => !it)
                .SwitchIfTrue(other);
        }

        public static IObservable<bool> DoIfTrue(this IObservable<bool> source, Action action)
        {
            // Every value passes through, and action runs only for true.
            return source.Also(it =>
            {
                if (!it) return;
                action();
            });
        }

        public static IObservable<bool> DoIfFalse(this IObservable<bool> source, Action action)
        {
            return source.Also(it =>
            {
                if (it) return;
                action();
            });
        }

        public static ReplaySubject<T> AsReplaySubject<T>(this IObservable<T> source, int count = 1)
        {
            // Subscribes to the source immediately and replays the last count items to late
            // subscribers.
            var replaySubject = new ReplaySubject<T>(count);

            source.Subscribe(replaySubject);

            return replaySubject;
        }

        public static IObservable<T> DoOnComplete<T>(this IObservable<T> source, Action onComplete)
        {
            // onComplete runs on error as well as on completion, and the error still propagates.
            return source.Do(
                (_) => { },
                (_) => onComplete(),
                onComplete
            );
        }

        public static IDisposable ConnectToSubject<T>(this IObservable<T> source, SubjectBase<T> subject)
        {
            // Completion is not forwarded, so the subject stays open after the source completes.
            return source.Subscribe(
                (data) => subject.OnNext(data),
                (error) => subject.OnError(error)
            );
        }
    }
}
