/*
 * Popup button that can also show a countdown timer in place of its notification badge. StartTimer
 * and HideTimer switch which of the two is visible, and pressing still opens the inherited panel.
 */
using ClickerFishing.Systems;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class RainButton : PopupButton
    {
        public Transform notification;
        public GraphicTimer timer;

        #region Built in methods

        protected override void Awake()
        {
            base.Awake();
        }
        #endregion

        public void StartTimer(float time)
        {
            timer.timerTransform.gameObject.SetActive(true);
            notification.gameObject.SetActive(false);
            timer.Initialize(time, false);
        }

        public void HideTimer()
        {
            notification.gameObject.SetActive(true);
            timer.timerTransform.gameObject.SetActive(false);
        }

    }
}
