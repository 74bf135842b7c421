/*
 * Popup button for the tapping event that opens its panel until the event is ready and then starts
 * the event instead. It also swaps its icon by event type, shows a non-interactable pressed look,
 * and puts a timer in place of its notification badge. It can play a fade that briefly replaces
 * the timer text with a time-skip value. Awake stores the default look that the other methods
 * restore.
 */
using ClickerFishing.Systems;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class TapEventButton : PopupButton
    {
        public Transform notification;
        public GraphicTimer timer;

        [SerializeField]
        private TextMeshProUGUI _fishSenseText;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Image _buttonImage;
        [SerializeField]
        private Sprite _bigFishSprite;
        [SerializeField]
        private Sprite _rainbowSprite;
        [SerializeField]
        private Color _pressedColor;
        [SerializeField]
        private Sprite _pressedSprite;

        private Sprite _regularSprite;
        private Color _regularColor;
        private Sprite _regularButtonSprite;

        #region Built in methods

        protected override void Awake()
        {
            base.Awake();
            _regularSprite = _icon.sprite;
            _regularColor = _buttonImage.color;
            _regularButtonSprite = _buttonImage.sprite;
        }

        /// <summary>
        /// A fade stopped midway would leave both texts at partial alpha, so they are reset to
        /// rest: timer text fully visible, fish-sense text hidden.
        /// </summary>
        private void OnDisable()
        {
            // Disable any effects on disable
            StopAllCoroutines();

            CanvasGroup cg = timer.timerText.GetComponent<CanvasGroup>();
            cg.alpha = 1;

            cg = _fishSenseText.GetComponentInChildren<CanvasGroup>();
            cg.alpha = 0;
        }
        #endregion

        /// <summary>
        /// EventManager is asked on each press, so the button's action changes as soon as the event
        /// becomes ready.
        /// </summary>
        public override void OnButtonPressed()
        {
            if (!Globals.Instance.EventManager.TappingEventReady)
            {
                base.OnButtonPressed();
            }
            else
            {
                Globals.Instance.EventManager.ActivateTappingEvent();
            }
        }

        /// <summary>
        /// Any other type, including the default Null, restores the icon captured in Awake.
        /// </summary>
        public void SwapIcon(EventManager.TappingEventType type = EventManager.TappingEventType.Null)
        {
            if (type == EventManager.TappingEventType.BigFish)
            {
                _icon.sprite = _bigFishSprite;
            }
            else if (type == EventManager.TappingEventType.Rainbow)
            {
                _icon.sprite = _rainbowSprite;
            }
            else
            {
                _icon.sprite = _regularSprite;
            }
        }

        public void SetPressed(bool pressed)
        {
            if (pressed)
            {
                _buttonImage.GetComponent<Button>().interactable = false;
                _buttonImage.color = _pressedColor;
                _buttonImage.sprite = _pressedSprite;
            }
            else
            {
                _buttonImage.GetComponent<Button>().interactable = true;
                _buttonImage.color = _regularColor;
                _buttonImage.sprite = _regularButtonSprite;
            }
        }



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

        /// <summary>
        /// The value is shown negated, so a timeSkip of 30 displays "-30". Stopping coroutines
        /// first restarts the fade instead of running two fades on the same CanvasGroups.
        /// </summary>
        public void ShowFishSenseEffect(float timeSkip)
        {
            _fishSenseText.text = (-timeSkip).ToString();
            StopAllCoroutines();
            StartCoroutine(FadeEffect());
        }

        /// <summary>
        /// The timer text fades out, the fish-sense text fades in, a one-second hold follows, and
        /// then both cross-fade back. Each frame lerps from the current alpha with t = elapsed ×
        /// speed. Mathf.Lerp clamps t to 1, so a phase ends after at most 1/speed seconds: 0.2 s at
        /// speed 5 and 0.5 s at speed 2.
        /// </summary>
        private IEnumerator FadeEffect()
        {
            CanvasGroup cg = timer.timerText.GetComponent<CanvasGroup>();
            cg.alpha = 1;

            var i = Time.time;
            while (cg.alpha > 0f)
            {
                var distCovered = (Time.time - i) * 5f;       //ALPHA SPEED

                var fracDist = distCovered / 1f;
                cg.alpha = Mathf.Lerp(cg.alpha, 0f, fracDist);
                yield return null;
            }
            cg = _fishSenseText.GetComponentInChildren<CanvasGroup>();

            i = Time.time;
            while (cg.alpha < 1f)
            {
                var distCovered = (Time.time - i) * 5;     //ALPHA SPEED FAST

                var fracDist = distCovered / 1f;
                cg.alpha = Mathf.Lerp(cg.alpha, 1f, fracDist);
                yield return null;
            }

            yield return new WaitForSeconds(1f);        //wait at the text until you fade

            i = Time.time;
            while (cg.alpha > 0f)
            {
                var distCovered = (Time.time - i) * 2f;       //ALPHA SPEED

                var fracDist = distCovered / 1f;
                // The final loop stops when the fish-sense text reaches zero, which happens at t =
                // 1, the same frame in which the timer text reaches full alpha.
                timer.timerText.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(timer.timerText.GetComponent<CanvasGroup>().alpha, 1f, fracDist);
                cg.alpha = Mathf.Lerp(cg.alpha, 0f, fracDist);
                yield return null;
            }
        }
    }
}
