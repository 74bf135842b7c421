/*
 * Sets the first InputManager found in Awake to lock gestures for as long as a UI drag on this
 * object lasts, and unlocks them when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ClickerFishing.UI
{
    public class GestureLock : MonoBehaviour, IEndDragHandler, IBeginDragHandler
    {
        private InputManager input;

        private void Awake()
        {
            input = FindObjectOfType<InputManager>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            input.LockGestures = true;
        }
        
        public void OnEndDrag(PointerEventData eventData)
        {
            input.LockGestures = false;
        }
    }
}
