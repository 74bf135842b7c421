/*
 * Rain is the buff that raises idle fish income. Starting it plays rain audio for the current
 * camera view and shows the rain particles. It also sets CurrentIdleFishMultiplier to 1 plus
 * fishMultiplier scaled by the RainHat perk, and starts the rain button timer. While active,
 * Update counts durationLeft down each frame, stores it in eventData.rainDuration for saving, and
 * deactivates at zero. Deactivating restores multiplier 1, stops the audio and hides the effects.
 * Activate, reactivate and deactivate each end by calling EventManager.UpdateEvent, so
 * contraptions are refreshed for the new state.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ClickerFishing
{
    public class Rain : Buff
    {
        public delegate void EventStarted();
        public event EventStarted EventStartedEvent;

        public AudioSource rainAudioSource;

        public AudioSource rainSpecialSource;

        /// <summary>
        /// Their GameObjects are switched on with the buff and off when it ends.
        /// </summary>
        public List<ParticleSystem> _particleSystems;

        [SerializeField]
        private GraphicTimer _graphicTimer;

        public override void Init()
        {
            base.Init();

            // Shows zero remaining until rain starts.
            _graphicTimer.UpdateTimerUIElementsDecreasing(0);
            UIManager.Instance.mainPanel.rainButton.HideTimer();
        }

        void Update()
        {
            if(isActive)
            {
                // DeactivateBuff clears isActive, so the end-of-rain work runs on one frame only.
                ReduceDuration(Time.deltaTime);

                _graphicTimer.UpdateTimerUIElementsDecreasing(durationLeft);

                Global.Instance.CurrentGameData.eventData.rainDuration = durationLeft;

                if (durationLeft <= 0)
                {
                    DeactivateBuff();
                }
            }
        }

        /// <summary>
        /// Calls ActivateBuff(float), which raises EventStartedEvent once.
        /// </summary>
        public override void ActivateBuff()
        {
            ActivateBuff(baseDuration);
        }

        public override void ActivateBuff(float duration)
        {
            // Raised on every call, including extensions of rain that is already running.
            if(EventStartedEvent != null)
            {
                EventStartedEvent();
            }

            // Only a fresh start plays sound, so extending rain does not restart the clips.
            if (!isActive)
            {
                PlaySoundEffects();
            }

            foreach(ParticleSystem particleSystem in _particleSystems)
            {
                particleSystem.gameObject.SetActive(true);
            }

            // For example, fishMultiplier 1 with a RainHat multiplier of 1.5 gives 2.5. The pulse
            // highlights the per-second text.
            Globals.Instance.GameManager.CurrentIdleFishMultiplier = 1 + fishMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
            UIManager.Instance.hud.fishPerSecMultiplierText.fontMaterial = UIManager.Instance.hud.boostedMaterial;
            UIManager.Instance.hud.StartPulse(UIManager.Instance.hud.fishPerSecMultiplierText.transform, 3);

            base.ActivateBuff(duration);

            // Uses durationLeft after base has added the new time, including Lucky scaling on a
            // fresh start.
            UIManager.Instance.mainPanel.rainButton.StartTimer(durationLeft);

            // Saved as the full length, so ReactivateBuff can restart the button timer with it
            // after a reload.
            Global.Instance.CurrentGameData.eventData.rainDurationMax = durationLeft;

            Globals.Instance.EventManager.UpdateEvent(eventName);
        }

        /// <summary>
        /// Restores rain from saved data. base sets the saved time left, and only then does
        /// UpdateTimer subtract the offline seconds. If that reaches zero, Update deactivates rain
        /// on the next frame.
        /// </summary>
        public override void ReactivateBuff(float durationLeft)
        {
            PlaySoundEffects();

            foreach (ParticleSystem particleSystem in _particleSystems)
            {
                particleSystem.gameObject.SetActive(true);
            }

            Globals.Instance.GameManager.CurrentIdleFishMultiplier = 1 + fishMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
            UIManager.Instance.hud.fishPerSecMultiplierText.fontMaterial = UIManager.Instance.hud.boostedMaterial;

            base.ReactivateBuff(durationLeft);
            UIManager.Instance.mainPanel.rainButton.StartTimer(Global.Instance.CurrentGameData.eventData.rainDurationMax);
            UpdateTimer();
            Globals.Instance.EventManager.UpdateEvent(eventName);
        }

        public void UpdateTimer()
        {
            ReduceDuration(TimePassedChecker.GetTimePassedInSeconds());
        }

        public override void DeactivateBuff()
        {
            UIManager.Instance.mainPanel.rainButton.HideTimer();

            StopSoundEffects();

            foreach (ParticleSystem particleSystem in _particleSystems)
            {
                particleSystem.gameObject.SetActive(false);
            }

            Globals.Instance.GameManager.CurrentIdleFishMultiplier = 1;
            UIManager.Instance.hud.fishPerSecMultiplierText.fontMaterial = UIManager.Instance.hud.regularMaterial;

            base.DeactivateBuff();
            Globals.Instance.EventManager.UpdateEvent(eventName);
        }

        public void PlaySoundEffects()
        {
            // The special drops clip plays only in the Main view, and in any other view nothing
            // plays.
            if(Globals.Instance.CameraMovement.currentView == CameraMovement.View.Main)
            {
                rainAudioSource.clip = Globals.Instance.AudioManager.GetAudioClip("Raining", AudioManager.AudioType.Null);
                rainSpecialSource.clip = Globals.Instance.AudioManager.GetAudioClip("RaindropsOnWaterSurface", AudioManager.AudioType.Null);

                rainAudioSource.Play();
                rainSpecialSource.Play();
            }
            else if (Globals.Instance.CameraMovement.currentView == CameraMovement.View.Upgrades)
            {
                rainAudioSource.clip = Globals.Instance.AudioManager.GetAudioClip("RainingUnderwater", AudioManager.AudioType.Null);

                rainAudioSource.Play();
            }
            else if(Globals.Instance.CameraMovement.currentView == CameraMovement.View.Contraptions)
            {
                rainAudioSource.clip = Globals.Instance.AudioManager.GetAudioClip("Raining", AudioManager.AudioType.Null);

                rainAudioSource.Play();
            }
        }

        public void StopSoundEffects()
        {
            rainAudioSource.Stop();
            rainSpecialSource.Stop();
        }
    }
}
