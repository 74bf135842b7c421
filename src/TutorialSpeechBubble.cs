/*
 * Tutorial speech bubble that, once its close delay has run down, closes on any key or tap that
 * does not land on blocking UI.
 */
using UnityEngine;

public class TutorialSpeechBubble : TutorialPopup
{
    protected override void Update()
    {
        if (this.closeDelay <= 0)
        {
            // The newest touch is checked, at index touchCount minus one.
            bool tapBlocked = Input.touchCount > 0
                ? ClickerFishing.UI.UIManager.Instance.TapBlockedByUI(Input.touchCount - 1)
                : ClickerFishing.UI.UIManager.Instance.TapBlockedByUI();
            if (Input.anyKeyDown && !tapBlocked)
            {
                this.Close();
            }
        }
        else
        {
            this.closeDelay -= Time.deltaTime;
        }
    }
}
