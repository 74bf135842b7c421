// Stand-in for Unity UI's GraphicRaycaster (not the engine): answers the pointer's target of this frame, or the cover over it, when it lies under this raycaster's object.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : MonoBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            GameObject target = EventSystem.Pointer.CoverOf(EventSystem.Pointer.Target) ?? EventSystem.Pointer.Target;
            if (target == null || !target.activeInHierarchy || !isActiveAndEnabled)
            {
                return;
            }
            if (target.transform.IsChildOf(transform))
            {
                resultAppendList.Add(new RaycastResult { gameObject = target });
            }
        }
    }
}
