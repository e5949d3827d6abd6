// Plain stand-in of UniRx.Observable (UniRx): the factories and operators the game calls, handed on to System.Reactive and timed by the frame clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>
        /// UniRx's FromMicroCoroutine is public and hands the routine a CancellationToken. This
        /// stub's version is internal, and the routine gets a Func&lt;bool&gt; that turns true once
        /// the returned subscription is disposed.
        /// </summary>
        internal static IObservable<T> FromMicroCoroutine<T>(Func<IObserver<T>, Func<bool>, IEnumerator> routine, FrameCountType type = FrameCountType.Update)
        {
            return Rx.Create<T>(observer =>
            {
                var cancel = new BooleanDisposable();
                FrameClock.Start(routine(observer, () => cancel.IsDisposed), type);
                return cancel;
            });
        }

        public static IObservable<long> EveryUpdate()
        {
            return FromMicroCoroutine<long>((o, stop) => Frames(o, stop, 1, 1));
        }

        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return FromMicroCoroutine<long>((o, stop) => Frames(o, stop, dueTimeFrameCount, 0), frameCountType);
        }

        public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            int n = Math.Max(1, intervalFrameCount);
            return FromMicroCoroutine<long>((o, stop) => Frames(o, stop, n, n), frameCountType);
        }

        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
        {
            return TimerFrame(1, frameCountType).Select(_ => Unit.Default);
        }

        // Emits 0 after due frames, then (period > 0) 1, 2, ... every period frames.
        static IEnumerator Frames(IObserver<long> o, Func<bool> stop, int due, int period)
        {
            for (int f = 0; f < due; f++)
            {
                yield return null;
                if (stop()) yield break;
            }
            o.OnNext(0);
            if (period <= 0)
            {
                o.OnCompleted();
                yield break;
            }
            for (long n = 1; ; n++)
            {
                for (int f = 0; f < period; f++)
                {
                    yield return null;
                    if (stop()) yield break;
                }
                o.OnNext(n);
            }
        }

        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Timer(dueTime, Scheduler.MainThread);
        }

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
        {
            return Rx.Timer(dueTime, period, Scheduler.MainThread);
        }

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period, System.Reactive.Concurrency.IScheduler scheduler)
        {
            return Rx.Timer(dueTime, period, scheduler);
        }

        public static IObservable<long> Interval(TimeSpan period)
        {
            return Rx.Interval(period, Scheduler.MainThread);
        }

        // The last value of each source, in order, once all have completed.
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            if (sources.Length == 0) return Rx.Return(new T[0]);
            return Rx.Zip(Array.ConvertAll(sources, Rx.LastAsync)).Select(values =>
            {
                var all = new T[values.Count];
                values.CopyTo(all, 0);
                return all;
            });
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError)
        {
            return Rx.Do(source, _ => { }, onError);
        }

        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector)
        {
            return Rx.SelectMany(source, collectionSelector, resultSelector);
        }

        // Publishes the current value at once, then each change seen at a frame step; completes
        // when the source (a UnityEngine.Object) is destroyed.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update)
            where TSource : class
        {
            // UniRx keeps a source that is not a UnityEngine.Object only through a WeakReference,
            // and completes once that source is garbage-collected. This stub holds such a source
            // strongly, so it stays alive while it is observed.
            return FromMicroCoroutine<TProperty>((o, stop) => EveryValueChanged(source, propertySelector, o, stop), frameCountType);
        }

        static IEnumerator EveryValueChanged<TSource, TProperty>(TSource source, Func<TSource, TProperty> selector, IObserver<TProperty> o, Func<bool> stop)
        {
            var unityObject = source as UnityEngine.Object;
            var first = true;
            var prev = default(TProperty);
            while (!stop())
            {
                if (source == null || (unityObject is not null && unityObject == null))
                {
                    o.OnCompleted();
                    yield break;
                }
                TProperty value;
                try
                {
                    value = selector(source);
                }
                catch (Exception e)
                {
                    o.OnError(e);
                    yield break;
                }
                if (first || !EqualityComparer<TProperty>.Default.Equals(value, prev))
                {
                    first = false;
                    prev = value;
                    o.OnNext(value);
                }
                yield return null;
            }
        }
    }

    public static class AsyncOperationExtensions
    {
        public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation, IProgress<float> progress = null) where T : AsyncOperation
        {
            return Observable.FromMicroCoroutine<T>((o, stop) => WaitDone(asyncOperation, o, progress, stop));
        }

        static IEnumerator WaitDone<T>(T op, IObserver<T> o, IProgress<float> progress, Func<bool> stop) where T : AsyncOperation
        {
            while (!op.isDone)
            {
                if (progress != null) progress.Report(op.progress);
                yield return null;
                if (stop()) yield break;
            }
            if (progress != null) progress.Report(op.progress);
            o.OnNext(op);
            o.OnCompleted();
        }
    }
}

// In the global namespace so that it binds before System.ObservableExtensions (System.Reactive), which
// files importing both System and UniRx would otherwise find ambiguous.
public static class ObservableExtensions
{
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
    {
        return System.ObservableExtensions.Subscribe(source, onNext);
    }
}
