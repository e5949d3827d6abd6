// Plain stand-in of UniRx's small types (UniRx): Unit, the Tuple structs, CompositeDisposable, AddTo and Progress.
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public struct Tuple<T1, T2>
    {
        public Tuple(T1 item1, T2 item2) { Item1 = item1; Item2 = item2; }

        public T1 Item1 { get; }
        public T2 Item2 { get; }
    }

    public struct Tuple<T1, T2, T3>
    {
        public Tuple(T1 item1, T2 item2, T3 item3) { Item1 = item1; Item2 = item2; Item3 = item3; }

        public T1 Item1 { get; }
        public T2 Item2 { get; }
        public T3 Item3 { get; }
    }

    // Remove and Clear dispose what they take out; once disposed, whatever is added is disposed at once.
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable m_Inner = new System.Reactive.Disposables.CompositeDisposable();

        public int Count { get { return m_Inner.Count; } }
        public bool IsReadOnly { get { return false; } }
        public void Add(IDisposable item) { m_Inner.Add(item); }
        public bool Remove(IDisposable item) { return m_Inner.Remove(item); }
        public void Clear() { m_Inner.Clear(); }
        public bool Contains(IDisposable item) { return m_Inner.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { m_Inner.CopyTo(array, arrayIndex); }
        public void Dispose() { m_Inner.Dispose(); }
        public IEnumerator<IDisposable> GetEnumerator() { return m_Inner.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        // Disposed when the GameObject is destroyed (at once if it already is).
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            ObservableTriggerExtensions.GetOrAdd<ObservableDestroyTrigger>(gameObject).AddDisposableOnDestroy(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }
    }

    public class Progress<T> : global::Progress<T>
    {
        public Progress(Action<T> report) : base(report) { }
    }
}

// The game's files name Progress<float> while importing both System and UniRx; a type of the global
// namespace binds before either import, and UniRx.Progress<T> derives from it.
public class Progress<T> : IProgress<T>
{
    readonly Action<T> m_Report;

    public Progress(Action<T> report) { m_Report = report; }

    public void Report(T value) { m_Report(value); }
}
