// Plain stand-in of Standard Assets' ButtonHandler (CrossPlatformInput): a UI button that holds a virtual button down while pressed.
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
    // In Unity the prefab's EventTrigger calls SetDownState/SetUpState; the stand-in has no EventTrigger, so the pointer handlers call them.
    public class ButtonHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public string Name;

        public void SetDownState() { CrossPlatformInputManager.SetButtonDown(Name); }
        public void SetUpState() { CrossPlatformInputManager.SetButtonUp(Name); }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { SetDownState(); }
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { SetUpState(); }
    }
}
