// Plain stand-in of UniRx.Triggers (UniRx): components that turn the object's messages into streams, completed when the object is destroyed.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        void OnDestroy() { RaiseOnCompletedOnDestroy(); }

        protected abstract void RaiseOnCompletedOnDestroy();

        protected static IObservable<T> Stream<T>(ref Subject<T> subject)
        {
            return subject ?? (subject = new Subject<T>());
        }

        protected static void Complete<T>(Subject<T> subject)
        {
            if (subject != null) subject.OnCompleted();
        }
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool m_CalledDestroy;
        Subject<Unit> m_OnDestroy;
        CompositeDisposable m_DisposablesOnDestroy;

        void OnDestroy()
        {
            if (m_CalledDestroy) return;
            m_CalledDestroy = true;
            if (m_DisposablesOnDestroy != null) m_DisposablesOnDestroy.Dispose();
            if (m_OnDestroy == null) return;
            m_OnDestroy.OnNext(Unit.Default);
            m_OnDestroy.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (m_CalledDestroy) return Rx.Return(Unit.Default);
            return m_OnDestroy ?? (m_OnDestroy = new Subject<Unit>());
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (m_CalledDestroy)
            {
                disposable.Dispose();
                return;
            }
            if (m_DisposablesOnDestroy == null) m_DisposablesOnDestroy = new CompositeDisposable();
            m_DisposablesOnDestroy.Add(disposable);
        }
    }

    public class ObservableTrigger2DTrigger : ObservableTriggerBase
    {
        Subject<Collider2D> m_Enter, m_Stay, m_Exit;

        void OnTriggerEnter2D(Collider2D other) { if (m_Enter != null) m_Enter.OnNext(other); }
        void OnTriggerStay2D(Collider2D other) { if (m_Stay != null) m_Stay.OnNext(other); }
        void OnTriggerExit2D(Collider2D other) { if (m_Exit != null) m_Exit.OnNext(other); }

        public IObservable<Collider2D> OnTriggerEnter2DAsObservable() { return Stream(ref m_Enter); }
        public IObservable<Collider2D> OnTriggerStay2DAsObservable() { return Stream(ref m_Stay); }
        public IObservable<Collider2D> OnTriggerExit2DAsObservable() { return Stream(ref m_Exit); }

        protected override void RaiseOnCompletedOnDestroy()
        {
            Complete(m_Enter);
            Complete(m_Stay);
            Complete(m_Exit);
        }
    }

    public static partial class ObservableTriggerExtensions
    {
        internal static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Rx.Return(Unit.Default);
            return GetOrAdd<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component)
        {
            if (component == null) return Rx.Empty<Collider2D>();
            return GetOrAdd<ObservableTrigger2DTrigger>(component.gameObject).OnTriggerEnter2DAsObservable();
        }

        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component component)
        {
            if (component == null) return Rx.Empty<Collider2D>();
            return GetOrAdd<ObservableTrigger2DTrigger>(component.gameObject).OnTriggerExit2DAsObservable();
        }
    }
}
