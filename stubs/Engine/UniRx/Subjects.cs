// Plain stand-in of UniRx's subjects and reactive properties (UniRx): Subject, AsyncSubject, ReactiveProperty and its Int/Float kinds over System.Reactive's subjects.
using System;
using System.Collections.Generic;
using UnityEngine;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    public sealed class Subject<T> : IObserver<T>, IObservable<T>
    {
        readonly RxSubjects.Subject<T> m_Inner = new RxSubjects.Subject<T>();

        public void OnNext(T value) { m_Inner.OnNext(value); }
        public void OnError(Exception error) { m_Inner.OnError(error); }
        public void OnCompleted() { m_Inner.OnCompleted(); }
        public IDisposable Subscribe(IObserver<T> observer) { return m_Inner.Subscribe(observer); }
    }

    public sealed class AsyncSubject<T> : IObserver<T>, IObservable<T>
    {
        readonly RxSubjects.AsyncSubject<T> m_Inner = new RxSubjects.AsyncSubject<T>();

        public void OnNext(T value) { m_Inner.OnNext(value); }
        public void OnError(Exception error) { m_Inner.OnError(error); }
        public void OnCompleted() { m_Inner.OnCompleted(); }
        public IDisposable Subscribe(IObserver<T> observer) { return m_Inner.Subscribe(observer); }
    }

    // Serialized like Unity's: the field "value".
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField]
        T value;

        [NonSerialized]
        RxSubjects.Subject<T> m_Changed;

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                if (m_Changed != null) m_Changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (m_Changed == null) m_Changed = new RxSubjects.Subject<T>();
            var subscription = m_Changed.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    /// <summary>
    /// This stub has only the parameterless constructor; UniRx's FloatReactiveProperty also has one
    /// that takes an initial value.
    /// </summary>
    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
    }
}
