// Plain stand-in of UnityEngine.EventSystems (uGUI): pointer and drag handler interfaces, event data and hierarchy delivery.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// This stub ignores its argument; uGUI's BaseEventData keeps the event system it is given.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            var handlers = new List<T>();
            foreach (var component in target.GetComponents<Component>())
            {
                if (!(component is T))
                    continue;
                var behaviour = component as Behaviour;
                if (behaviour == null || behaviour.isActiveAndEnabled)
                    handlers.Add((T)(object)component);
            }
            // An exception in one handler propagates here and stops the remaining handlers. uGUI's
            // ExecuteEvents catches each handler's exception, logs it, and goes on to the next
            // handler.
            foreach (var handler in handlers)
                functor(handler, eventData);
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                    return t.gameObject;
            }
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        // Stand-in entry for the host: a tap on target at its world position.
        public static void SimulateClick(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
                return;
            var data = new PointerEventData(null) { position = target.transform.position };
            data.pressPosition = data.position;
            ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(target, data, (h, d) => h.OnPointerClick((PointerEventData)d));
        }

        // Stand-in entry for the host: a drag by delta that starts at target's world position.
        public static void SimulateDrag(GameObject target, Vector2 delta)
        {
            if (target == null || !target.activeInHierarchy)
                return;
            var data = new PointerEventData(null) { position = target.transform.position };
            data.pressPosition = data.position;
            ExecuteEvents.ExecuteHierarchy<IBeginDragHandler>(target, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
            data.delta = delta;
            data.position = data.pressPosition + delta;
            ExecuteEvents.ExecuteHierarchy<IDragHandler>(target, data, (h, d) => h.OnDrag((PointerEventData)d));
            ExecuteEvents.ExecuteHierarchy<IEndDragHandler>(target, data, (h, d) => h.OnEndDrag((PointerEventData)d));
        }
    }
}
