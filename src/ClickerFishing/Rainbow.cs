/*
 * Rainbow is the tapping-event buff that raises fish per tap and gives each tap a small gold fish
 * chance. ActivateBuff runs Buff's activation with baseDuration and fades the background sprite
 * in. It sets CurrentActiveFishMultiplier to 1 plus fishMultiplier scaled by the
 * HopelessChromantic perk. Update counts the time down; DeactivateBuff fades the sprite out,
 * resets the multiplier to 1, recalculates fish per second and releases the tap event button.
 */
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System.Collections;
using TMPro;
using UnityEngine;

namespace ClickerFishing
{
    public class Rainbow : Buff
    {
        public delegate void RainbowEventEnded();
        public event RainbowEventEnded RainbowEventEndedEvent;

        public SpriteRenderer _backGroundRenderer;

        public Transform goldFishEffectSpawnPoint;

        /// <summary>
        /// Time.time at the start of the latest fade, shared by both fade directions.
        /// </summary>
        private float _eventTime;

        public float goldFishChancePerTap = 1;
        public float backgroundFadeDuration = 5;

        public override void Init()
        {
            base.Init();
        }

        void Update()
        {
            if(isActive)
            {
                ReduceDuration(Time.deltaTime);

                if (durationLeft <= 0)
                {
                    DeactivateBuff();
                }
            }
        }

        /// <summary>
        /// Each frame lerps from the current color toward the target using t = elapsed /
        /// backgroundFadeDuration, so the change speeds up as it goes. With a duration of 5, at 2.5
        /// seconds the color moves halfway from wherever it is. The loop ends once t reaches 1,
        /// where Lerp lands on the target. Only the alpha of the target differs from the current
        /// color.
        /// </summary>
        public IEnumerator FadeInBackground(bool fadeIn)
        {
            float distCovered = 0;
            float fracDistance = 0;
            Color targetColor = _backGroundRenderer.color;

            _eventTime = Time.time;

            if(fadeIn)
            {
                targetColor.a = 1;
            }
            else
            {
                targetColor.a = 0;
            }

            while (fracDistance < 1)
            {
                distCovered = Time.time - _eventTime;
                fracDistance = distCovered / backgroundFadeDuration;

                _backGroundRenderer.color = Color.Lerp(_backGroundRenderer.color, targetColor, fracDistance);
                
                yield return null;
            }
        }

        public void UpdateTimer()
        {
            ReduceDuration(TimePassedChecker.GetTimePassedInSeconds());
        }

        public override void ActivateBuff()
        {
            base.ActivateBuff();
            StartCoroutine(FadeInBackground(true));

            Globals.Instance.GameManager.CurrentActiveFishMultiplier = 1 + fishMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.HopelessChromantic);
            UIManager.Instance.hud.fishPerTapMultiplierText.fontMaterial = UIManager.Instance.hud.boostedMaterial;
            UIManager.Instance.hud.StartPulse(UIManager.Instance.hud.fishPerTapMultiplierText.transform, 3);

            Globals.Instance.EventManager.UpdateEvent(eventName);
        }

        public override void DeactivateBuff()
        {
            // Listeners are told before the multiplier and the button are reset.
            if (RainbowEventEndedEvent != null)
            {
                RainbowEventEndedEvent();
            }

            StartCoroutine(FadeInBackground(false));

            Globals.Instance.GameManager.CurrentActiveFishMultiplier = 1;
            UIManager.Instance.hud.fishPerTapMultiplierText.fontMaterial = UIManager.Instance.hud.regularMaterial;

            Globals.Instance.GameManager.CalculateFishPerSecond();

            base.DeactivateBuff();
            Globals.Instance.EventManager.UpdateEvent(eventName);
            // Undoes the SetPressed(true) made by EventManager.ActivateTappingEvent.
            UIManager.Instance.mainPanel.tapEventButton.SetPressed(false);
        }

        public void RainbowTap()
        {

            // No gold fish can drop during the tutorial's rainbow step.
            if(Globals.Instance.GameManager.TutorialManager.currentStateType == Tutorial.TutorialManager.TutorialStateType.RainbowEvent)
            {
                return;
            }

            // The int overload excludes 100, so t is 1 to 99. A goldFishChancePerTap of 1 succeeds
            // only when t is 1, so 1 tap in 99.
            float t = UnityEngine.Random.Range(1, 100);

            if (t <= goldFishChancePerTap)
            {
                Globals.Instance.GameManager.GoldFish++;
                Shop.Shop.GoldFishInBowl++;

                Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "GoldFishCollect02", Audio.AudioManager.AudioType.Effects);

                var goldFishEffect = Globals.Instance.Pools.GoldFishEffectPool.GetPooledObject();
                goldFishEffect.transform.position = goldFishEffectSpawnPoint.position;
                goldFishEffect.gameObject.SetActive(true);
            }
        }
    }
}
