/*
 * Opens the ID of the TextMeshPro link under the pointer as a URL when the text is clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenHyperlink : MonoBehaviour, IPointerClickHandler {
    [SerializeField]
    private TextMeshProUGUI text;
    private void Awake() {
        if(text == null) {
            text = GetComponent<TextMeshProUGUI>();
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        // Uses the current mouse position and the main camera; -1 means no link was hit.
        var linkIndex = TMP_TextUtilities.FindIntersectingLink(text, Input.mousePosition, Camera.main);
        if (linkIndex != -1) {
            var linkInfo = text.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
