// Stand-in for Unity UI's Button (not the engine): a pointer click invokes onClick when the button is active, enabled and interactable.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!gameObject.activeInHierarchy || !enabled || !interactable)
            {
                return;
            }
            onClick.Invoke();
        }
    }
}
