/*
 * Runs a timed tapping minigame for a big fish. ActivateEvent rolls a size, derives the fish
 * reward and the meter's drain rate, and sets isActive; from then on Update drains the catching
 * meter each frame while IncreaseCatchProgress raises it on each tap. When the meter reaches the
 * slider's minimum the fish escapes, and when it reaches the maximum the fish is caught; both
 * outcomes go through BigFishEventEnding and DeactivateEvent, which clear isActive and notify the
 * EventManager and EventToggled subscribers. A coroutine then shows the result, and on a catch it
 * adds the fish reward after a delay, while gold fish are granted at once. Init must run first,
 * because activating and deactivating both call the stored EventManager.
 */
using ClickerFishing.Systems;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing
{
    public class BigFishEvent : MonoBehaviour
    {
        /// <summary>
        /// Raised with true at the start of ActivateEvent and with false at the start of
        /// DeactivateEvent.
        /// </summary>
        public delegate void BigFishEventToggled(bool started);
        public event BigFishEventToggled EventToggled;

        public EventManager.EventName eventName = new EventManager.EventName();
        /// <summary>
        /// Record size, which also bounds the next roll, because GetRandomFishSize picks from 1 to
        /// this value plus one.
        /// </summary>
        public int biggestFishCaught = 0;
        /// <summary>
        /// Meter drain per second; it is set from the fish size on activation and grows by 0.5
        /// every second while the event runs.
        /// </summary>
        public float currentDecreaseSpeed = 0f;
        public Slider catchingMeter;
        public AudioSource effectsAudioSource;
        public bool isActive = false;

        [SerializeField]
        private AudioSource _creakingSource;

        [SerializeField]
        private AudioSource _catchingSource;

        public TextMeshProUGUI bigFishGainedText;
        public TextMeshProUGUI bigGoldFishGainedText;
        public Transform bigFishEventParticles;

        /// <summary>
        /// Starting meter value before the Harpoonery multiplier is applied; 25 with a multiplier
        /// of 1 starts the meter at 25.
        /// </summary>
        public float headStart = 25f;

        public float baseDecreaseSpeed = 3f;

        public float increasePerTap = 1f;

        /// <summary>
        /// Fish reward for the current event: at least 1000, or decimal.MaxValue if the product
        /// overflowed.
        /// </summary>
        private decimal bigFishValue;
        private float _catchingProgress;
        private float _eventTime;
        private EventManager _eventManager;
        /// <summary>
        /// Size rolled on activation, paid out as gold fish on a catch.
        /// </summary>
        private int _lastFishSize;

        public void Init(EventManager manager)
        {
            _eventManager = manager;
        }

        void Update()
        {
            if (isActive == true)
                RunEventWithoutEscapeChance();
        }

        /// <summary>
        /// The slider shows the value from before this frame's drain, so it trails the progress by
        /// one frame. Escape is checked first, and either outcome clears isActive, so each event
        /// ends only once. Example: a drain of 6 at 60 frames per second removes 0.1 per frame,
        /// while the drain itself grows by about 0.008 per frame.
        /// </summary>
        private void RunEventWithoutEscapeChance()
        {
            catchingMeter.value = _catchingProgress;
            _catchingProgress -= Time.deltaTime * currentDecreaseSpeed;
            currentDecreaseSpeed += Time.deltaTime * 0.5f;

            if (_catchingProgress <= catchingMeter.minValue)
                FishEscaped();
            else if (_catchingProgress >= catchingMeter.maxValue)
                FishCaught();
        }

        private void FishCaught()
        {
            Globals.Instance.AudioManager.PlayAudio(effectsAudioSource, "BigFishCatch02", Audio.AudioManager.AudioType.Effects);
            Globals.Instance.AudioManager.PlayAudio(UI.UIManager.Instance.hud.audioSource, "GoldFishCollect02", Audio.AudioManager.AudioType.UI);

            // Gold fish are granted here at once; the fish reward is added later by
            // FadeOutFishGainedSuccess.
            Globals.Instance.GameManager.GoldFish += _lastFishSize;
            Shop.Shop.GoldFishInBowl += _lastFishSize;
            // decimal.Round with no mode rounds halves to the even neighbour, so a value of 1000.5
            // is shown and paid as 1000.
            ShowBigFishEventResult(_lastFishSize, decimal.Round(bigFishValue), true);
            BigFishEventEnding(true);
        }

        private void FishEscaped()
        {
            BigFishEventEnding(false);
            ShowBigFishEventResult(0, 0, false);
            Globals.Instance.AudioManager.PlayAudio(effectsAudioSource, "BigFishEscape01", Audio.AudioManager.AudioType.Effects);
        }

        public void ShowBigFishEventResult(int goldFishAmount, decimal fishAmount, bool success)
        {
            if (success == true)
                StartCoroutine(FadeOutFishGainedSuccess(goldFishAmount, fishAmount));
            else
                StartCoroutine(FadeOutFishGainedFail());
        }

        private IEnumerator FadeOutFishGainedFail()
        {
            bigFishGainedText.text = "Fish Escaped!";
            CanvasGroup cg = bigFishGainedText.GetComponentInParent<CanvasGroup>();
            // A caught fish's fade leaves the group at 0.
            cg.alpha = 1f;
            bigFishGainedText.gameObject.SetActive(true);

            yield return new WaitForSeconds(2f);

            // Taken after the wait, so the fade starts from a zero fraction and ends within 1 s.
            _eventTime = Time.time;
            // Each frame lerps from the current alpha, so the fade speeds up and lands exactly on
            // 0 once the fraction reaches 1.
            while (cg.alpha > 0f)
            {
                float distCovered = (Time.time - _eventTime);
                float fracDistance = distCovered / 1f;
                cg.alpha = Mathf.Lerp(cg.alpha, 0f, fracDistance);
                yield return null;
            }
            bigFishGainedText.gameObject.SetActive(false);
            cg.alpha = 1f;
        }

        private IEnumerator FadeOutFishGainedSuccess(int goldFishAmount, decimal fishAmount)
        {
            bigFishGainedText.text = "<sprite=\"iconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(fishAmount);
            bigGoldFishGainedText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + goldFishAmount.ToString();
            // This start time also drives the fish count-down, so that Lerp fraction is already
            // about 0.35 when the loop begins after the 3.5 s of waits.
            _eventTime = Time.time;
            CanvasGroup cg = bigFishGainedText.GetComponentInParent<CanvasGroup>();
            cg.alpha = 1f;

            yield return new WaitForSeconds(1f);

            // Instantiate particles and play audio
            Transform particleEffect = Instantiate(bigFishEventParticles, bigFishGainedText.transform.position, Quaternion.identity);
            Globals.Instance.AudioManager.PlayAudio(particleEffect.GetComponent<AudioSource>(), false);

            yield return new WaitForSeconds(0.5f);

            Transform particleEffect2 = Instantiate(bigFishEventParticles, bigFishGainedText.transform.position, Quaternion.identity);
            Globals.Instance.AudioManager.PlayAudio(particleEffect2.GetComponent<AudioSource>(), false);

            bigFishGainedText.gameObject.SetActive(true);
            bigGoldFishGainedText.gameObject.SetActive(true);

            yield return new WaitForSeconds(2f);

            // The reward is added in full here; the count-down below only changes the text.
            Globals.Instance.GameManager.AddFish(fishAmount, 10f);

            Destroy(particleEffect.gameObject);
            Destroy(particleEffect2.gameObject);

            // The fraction is measured over 10 s from the coroutine's start, and each frame lerps
            // from the already reduced value, so the count reaches 0 no later than about 10 s
            // after the start. goldFishAmount is truncated to an int at each step.
            while (fishAmount > 0)
            {
                float distCovered = (Time.time - _eventTime);
                float fracDistance = distCovered / 10f;
                fishAmount = (decimal)Mathf.Lerp((float)fishAmount, 0, fracDistance);
                goldFishAmount = (int)Mathf.Lerp(goldFishAmount, 0, fracDistance);
                bigFishGainedText.text = "<sprite=\"iconsUI\" name=\"fish02\">" + NumberFormatter.FormatNumber(fishAmount);
                bigGoldFishGainedText.text = "<sprite=\"iconsUI\" name=\"goldfish01\">" + goldFishAmount.ToString();
                yield return null;
            }

            _eventTime = Time.time;
            // This fade leaves the group at alpha 0; the coroutine sets it back to 1 only when it
            // starts.
            while (cg.alpha > 0f)
            {
                float distCovered = (Time.time - _eventTime);
                float fracDistance = distCovered / 1f;
                cg.alpha = Mathf.Lerp(cg.alpha, 0f, fracDistance);
                yield return null;
            }
            bigGoldFishGainedText.gameObject.SetActive(false);
            bigFishGainedText.gameObject.SetActive(false);
        }


        private void BigFishEventEnding(bool caught)
        {
            // Hides the meter before DeactivateEvent notifies listeners.
            catchingMeter.gameObject.SetActive(false);
            Globals.Instance.Player.PlayBigFishEndAnimation(caught);

            DeactivateEvent();
        }

        public void IncreaseCatchProgress()
        {
            // Progress is not clamped here; a value past the slider maximum is caught by the next
            // Update.
            _catchingProgress += increasePerTap;
            Globals.Instance.AudioManager.PlayAudio(_catchingSource, false);
        }

        public void ActivateEvent()
        {
            if(EventToggled != null)
            {
                EventToggled(true);
            }

            // The record is raised and saved to eventData when the event starts, whether or not
            // this fish is then caught.
            _lastFishSize = GetRandomFishSize();
            if (_lastFishSize > biggestFishCaught)
            {
                biggestFishCaught = _lastFishSize;
                Global.Instance.CurrentGameData.eventData.biggestBigFish = biggestFishCaught;
            }

            Globals.Instance.AudioManager.PlayAudio(_creakingSource, false);
            // Example: a base of 3 and a size of 4 give 6 per second; a size of 14 would give 21,
            // which is capped at 20.
            currentDecreaseSpeed = Mathf.Min(baseDecreaseSpeed * _lastFishSize / 2f, 20f);
            try
            {
                // Size times one minute of FishPerSecond times the CertifiedRecycler multiplier.
                // Example: size 2, 5 fish per second and a multiplier of 1 give 600, which is
                // raised to the floor of 1000.
                bigFishValue = _lastFishSize * (60 * Globals.Instance.GameManager.FishPerSecond) * (decimal)Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.CertifiedRecycler);
                
                if (bigFishValue < 1000) { bigFishValue = 1000; }
            }
            catch(OverflowException e)
            {
                // decimal arithmetic throws OverflowException instead of wrapping, so an oversized
                // product is logged and the reward becomes decimal.MaxValue.
                Debug.LogWarning("BigFishEvent: " + e.Message);
                bigFishValue = decimal.MaxValue;
            }

            catchingMeter.gameObject.SetActive(true);

            _catchingProgress = headStart * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Harpoonery);
            catchingMeter.value = _catchingProgress;
            _eventManager.SetBigFishEventActive(true);
            // Set last, so Update starts draining only after the meter, the values and the manager
            // state are ready.
            isActive = true;
        }

        public void DeactivateEvent()
        {
            if (EventToggled != null)
            {
                EventToggled(false);
            }

            _creakingSource.Stop();
            _eventManager.SetBigFishEventActive(false);
            isActive = false;
            // Releases the tap button's pressed look after both a catch and an escape.
            UI.UIManager.Instance.mainPanel.tapEventButton.SetPressed(false);
        }

        private int GetRandomFishSize()
        {
            // Range with int arguments excludes the maximum, so the roll runs from 1 to
            // biggestFishCaught + 1. With a record of 0 every fish is size 1, and each event can
            // raise the record by at most one.
            int rand = UnityEngine.Random.Range(1, biggestFishCaught + 2);
            Debug.Log("Fish size: " + rand);
            return rand;
        }
    }
}
