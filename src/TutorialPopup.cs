/*
 * Shows a tutorial message and an optional title, then closes on any key or mouse press once
 * closeDelay seconds have passed, notifying listeners and destroying itself.
 */
using TMPro;
using UnityEngine;

public class TutorialPopup : MonoBehaviour
{
    public delegate void PopupClosed();
    public event PopupClosed PopupClosedEvent;

    public float closeDelay;
    public TextMeshProUGUI title;
    public TextMeshProUGUI message;

    public virtual void Open(string message, string title = "")
    {
        this.message.text = message;
        // The default empty title keeps whatever title text is already set.
        if (title != string.Empty)
        {
            this.title.text = title;
        }
    }

    public virtual void Close()
    {
        if (PopupClosedEvent != null)
        {
            // Listeners run before the object is destroyed.
            PopupClosedEvent();
        }
        Destroy(gameObject);
    }

    protected virtual void Update()
    {
        if (this.closeDelay <= 0)
        {
            if (Input.anyKeyDown)
            {
                Close();
            }
        }
        else
        {
            this.closeDelay -= Time.deltaTime;
        }
    }

    public void UpdateText(string messageKey, string titleKey)
    {
        // Null labels and empty keys are skipped; the rest are filled from Language.Get.
        if(title != null && titleKey != string.Empty)
        {
            title.text = Language.Get(titleKey);
        }
        if (message != null && messageKey != string.Empty)
        {
            message.text = Language.Get(messageKey);
        }
    }
}
