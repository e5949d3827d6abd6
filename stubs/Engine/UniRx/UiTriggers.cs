// Plain stand-in of UniRx.Triggers' uGUI event triggers (UniRx): components implementing the EventSystems handlers, turning pointer and drag events into streams.
using System;
using UnityEngine.EventSystems;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        Subject<PointerEventData> m_Stream;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { if (m_Stream != null) m_Stream.OnNext(eventData); }
        public IObservable<PointerEventData> OnPointerDownAsObservable() { return Stream(ref m_Stream); }
        protected override void RaiseOnCompletedOnDestroy() { Complete(m_Stream); }
    }

    public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
    {
        Subject<PointerEventData> m_Stream;

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { if (m_Stream != null) m_Stream.OnNext(eventData); }
        public IObservable<PointerEventData> OnPointerUpAsObservable() { return Stream(ref m_Stream); }
        protected override void RaiseOnCompletedOnDestroy() { Complete(m_Stream); }
    }

    public class ObservableBeginDragTrigger : ObservableTriggerBase, IBeginDragHandler
    {
        Subject<PointerEventData> m_Stream;

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) { if (m_Stream != null) m_Stream.OnNext(eventData); }
        public IObservable<PointerEventData> OnBeginDragAsObservable() { return Stream(ref m_Stream); }
        protected override void RaiseOnCompletedOnDestroy() { Complete(m_Stream); }
    }

    public class ObservableDragTrigger : ObservableTriggerBase, IDragHandler
    {
        Subject<PointerEventData> m_Stream;

        void IDragHandler.OnDrag(PointerEventData eventData) { if (m_Stream != null) m_Stream.OnNext(eventData); }
        public IObservable<PointerEventData> OnDragAsObservable() { return Stream(ref m_Stream); }
        protected override void RaiseOnCompletedOnDestroy() { Complete(m_Stream); }
    }

    public class ObservableEndDragTrigger : ObservableTriggerBase, IEndDragHandler
    {
        Subject<PointerEventData> m_Stream;

        void IEndDragHandler.OnEndDrag(PointerEventData eventData) { if (m_Stream != null) m_Stream.OnNext(eventData); }
        public IObservable<PointerEventData> OnEndDragAsObservable() { return Stream(ref m_Stream); }
        protected override void RaiseOnCompletedOnDestroy() { Complete(m_Stream); }
    }

    public static partial class ObservableTriggerExtensions
    {
        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component)
        {
            if (component == null) return Rx.Empty<PointerEventData>();
            return GetOrAdd<ObservablePointerDownTrigger>(component.gameObject).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component)
        {
            if (component == null) return Rx.Empty<PointerEventData>();
            return GetOrAdd<ObservablePointerUpTrigger>(component.gameObject).OnPointerUpAsObservable();
        }
    }
}
