// Stand-in for TextMesh Pro's TMP_TextUtilities (not the package): there is no layout, so the link under the pointer is the text's first link when the pointer is on the text this frame.
using UnityEngine;
using UnityEngine.EventSystems;

namespace TMPro
{
    public static class TMP_TextUtilities
    {
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            if (text == null || EventSystem.Pointer.Target != text.gameObject || text.textInfo.linkCount == 0)
            {
                return -1;
            }
            return 0;
        }
    }
}
