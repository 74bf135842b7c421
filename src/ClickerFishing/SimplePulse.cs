/*
 * Scales a UI element up and down on x and y each frame in a mode chosen by type, and in the
 * one-shot mode also fades its text color back to white. Update picks the routine, and _growing is
 * the shared direction flag that flips at the scale limits. Every stop disables the component, and
 * OnDisable then restores scale 1 and the growing direction.
 */
using TMPro;
using UnityEngine;

namespace ClickerFishing
{
    public class SimplePulse : MonoBehaviour
    {
        public PulseType type;
        /// <summary>
        /// Seconds left in TimeLimited mode; it is counted down in place and not refilled here.
        /// </summary>
        public float duration;

        public float speed = 1;
        public float maxScale = 1.1f;
        public float minScale = 0.9f;

        private bool _growing;

        /// <summary>
        /// Null matches no case in Update, so the element stays still.
        /// </summary>
        public enum PulseType
        {
            Null,
            Endless,
            TimeLimited,
            Single
        }

        void OnEnable()
        {
            _growing = true;
        }

        void OnDisable()
        {
            this.transform.localScale = new Vector3(1, 1, 1);
            _growing = true;
        }

        /// <summary>
        /// Restarts the one-shot flash from scale 1 in the given color; the flash itself runs only
        /// if type is Single, and the object needs a TextMeshProUGUI.
        /// </summary>
        public void TriggerSingle(Color color)
        {
            this.enabled = true;
            _growing = true;
            this.transform.localScale = new Vector3(1, 1, 1);
            this.transform.GetComponent<TextMeshProUGUI>().color = color;
        }

        void Update()
        {

            switch (type)
            {
                case PulseType.Endless:
                    Pulse();
                    break;
                case PulseType.TimeLimited:
                    Pulse();
                    Timer();
                    break;
                case PulseType.Single:
                    SinglePulse();
                    break;
            }

        }

        private void Timer()
        {
            duration -= Time.deltaTime;
            if (duration <= 0)
            {
                this.enabled = false;
            }
        }

        private void Pulse()
        {
            if (_growing)
            {
                // Only x and y change, so z keeps its value; at speed 1, growing from 1 to a
                // maxScale of 1.1 takes about 0.1 s.
                this.transform.localScale += new Vector3(speed * Time.deltaTime,speed * Time.deltaTime,0);
                if (this.transform.localScale.x >= maxScale && this.transform.localScale.y >= maxScale)
                {
                    ChangeDirection();
                }
            }
            else
            {
                this.transform.localScale -= new Vector3(speed * Time.deltaTime, speed * Time.deltaTime, 0);
                if (this.transform.localScale.x <= minScale && this.transform.localScale.y <= minScale)
                {
                    ChangeDirection();
                }
            }
        }

        private void SinglePulse()
        {
            var text = this.transform.GetComponent<TextMeshProUGUI>();
            if (_growing)
            {
                // Grows five times faster than it shrinks: with speed 1, going from 1 to 1.1 takes
                // about 0.02 s, then going from 1.1 down to 0.9 takes about 0.2 s.
                this.transform.localScale += new Vector3(speed * Time.deltaTime * 5, speed * Time.deltaTime * 5, 0);
                if (this.transform.localScale.x >= maxScale && this.transform.localScale.y >= maxScale)
                {
                    ChangeDirection();
                }
            }
            else
            {
                text.color = Color.Lerp(text.color,Color.white, Time.deltaTime*5);
                this.transform.localScale -= new Vector3(speed * Time.deltaTime, speed * Time.deltaTime, 0);
                if (this.transform.localScale.x <= minScale && this.transform.localScale.y <= minScale)
                {
                    text.color = Color.white;
                    _growing = true;
                    // Disabling fires OnDisable, which snaps the scale back to 1.
                    this.enabled = false;
                }
            }
        }

        private void ChangeDirection()
        {
            _growing = !_growing;
        }
    }
}
