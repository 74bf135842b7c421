/*
 * Shows a countdown as one short text label plus a radial fill image. Initialize must run first:
 * it shows the timer root and stores the full duration (the cap) that both update methods use to
 * compute the fill fraction. Each update prints only the largest non-zero unit of the time it
 * derives, or "!" once that rounds to nothing. The fillPie flag chooses whether the pie grows or
 * shrinks over the cap.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class GraphicTimer : MonoBehaviour
    {
        public TextMeshProUGUI timerText;
        public Image timerImage;
        public Transform timerTransform;
        
        private float _timeCap;
        private bool _fillPie;

        /// <summary>
        /// The time cap is the full duration. Both update methods divide by it, so it should be
        /// non-zero.
        /// </summary>
        public void Initialize(float time, bool fillPie = true)
        {
            timerTransform.gameObject.SetActive(true);
            _timeCap = time;
            _fillPie = fillPie;
        }

        /// <summary>
        /// Clears the pie and the label without hiding the timer root that Initialize showed.
        /// </summary>
        public void Reset()
        {
            timerImage.fillAmount = 0;
            timerText.text = string.Empty;
        }

        /// <summary>
        /// The argument is subtracted from the cap to get the displayed time. For example, with a
        /// cap of 120 and time 30, currentTime is 90, minutes is 1, and the label reads "1m". With
        /// the pie filling, fillAmount is 30/120 = 0.25.
        /// </summary>
        public void UpdateTimerUIElementsIncreasing(float time)
        {
            var currentTime = _timeCap-time;
            
            float hours = Mathf.Floor(currentTime / 60 / 60);
            float minutes = Mathf.Floor(currentTime / 60);
            float seconds = Mathf.RoundToInt(currentTime % 60);
            
            if (hours > 0)
            {
                timerText.text = hours + "h";
            }
            else if(minutes > 0)
            {
                timerText.text = minutes + "m";
            }
            else if(seconds > 0)
            {
                timerText.text = seconds + "s";
            }
            else
            {
                timerText.text = "!";
            }
            
            if(_fillPie) timerImage.fillAmount = time / _timeCap;
            else timerImage.fillAmount = currentTime / _timeCap;
        }
        
        /// <summary>
        /// The argument is shown directly as the remaining time. For example, 3700 gives 0 days and
        /// 1 hour, so the label reads "1h". A time of 0.4 rounds to 0 seconds and shows "!".
        /// </summary>
        public void UpdateTimerUIElementsDecreasing(float time)
        {
            float days = Mathf.Floor(time / 60 / 60 / 24);
            float hours = Mathf.Floor(time / 60 / 60);
            float minutes = Mathf.Floor(time / 60 % 60);
            float seconds = Mathf.RoundToInt(time % 60);
            
            if (days > 0)
            {
                timerText.text = days + "d";
            }
            else if (hours > 0)
            {
                timerText.text = hours + "h";
            }
            else if(minutes > 0)
            {
                timerText.text = minutes + "m";
            }
            else if(seconds > 0)
            {
                timerText.text = seconds + "s";
            }
            else
            {
                timerText.text = "!";
            }
            
            // With the pie filling, the pie grows as time runs out. With a cap of 100 and time 25,
            // the fill is 0.75. Otherwise the fill is 0.25.
            if(_fillPie) timerImage.fillAmount = (_timeCap - time) / _timeCap;
            else timerImage.fillAmount = time / _timeCap;
        }
    }
}
