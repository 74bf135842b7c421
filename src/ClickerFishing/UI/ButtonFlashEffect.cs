/*
 * Fades a button image between white and red, advancing only when Flash is called, so the caller
 * has to call it every frame to animate it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ButtonFlashEffect : MonoBehaviour
    {
        public Image sprite;
        public float duration = 1.5f;
        private float _eventTime;
        private Color colorA, colorB;

        private void Awake()
        {
            _eventTime = Time.time;
            colorA = Color.white;
            colorB = Color.red;
        }

        public void Flash()
        {
            var timePassed = Time.time - _eventTime;
            // With the default 1.5 s, 0.75 s after the last restart gives 0.5, a colour halfway
            // between the two.
            var normal = timePassed / duration;

            sprite.color = Color.Lerp(colorA, colorB, normal);

            // Lerp clamps past 1, so the image rests on the end colour until the swap and restart
            // make the next fade run in reverse.
            if (normal >= 1f)
            {
                var h = colorA;
                colorA = colorB;
                colorB = h;

                _eventTime = Time.time;
            }

        }
    }
}
