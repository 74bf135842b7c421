using UnityEngine;

namespace ClickerFishing.UI
{
    public class InvestingButton : PopupButton, IButton
    {
        public Transform notification;
        public GraphicTimer timer;

        /// <summary>
        /// Start timer on button. Show timer.
        /// </summary>
        /// <param name="time">Time for timer</param>
        public void StartTimer(float time)
        {
            timer.timerTransform.gameObject.SetActive(true);
            // Timer and notice never show together.
            notification.gameObject.SetActive(false);
            timer.Initialize(time, false);
        }

        /// <summary>
        /// Hide timer on button
        /// </summary>
        public void HideTimer()
        {
            notification.gameObject.SetActive(true);
            timer.timerTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// 'new' hides the base method, so calls through a PopupButton reference run the base
        /// version.
        /// </summary>
        public new void Enable()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Enable button and start timer
        /// </summary>
        /// <param name="time">Time for timer</param>
        public new void Enable(float time)
        {
            gameObject.SetActive(true);
            StartTimer(time);
        }

        /// <summary>
        /// Hider timer and disable button
        /// </summary>
        public void Disable()
        {
            // Resets to the notice before hiding, so a later Enable() without a time shows the
            // notice, not an old countdown.
            HideTimer();
            gameObject.SetActive(false);
        }
    }
}
