/*
 * Saves the game on a fixed interval and whenever the app loses focus, and handles the time spent
 * away. On focus loss it also schedules local notifications for rain, the tapping event and the
 * gold block, and records the pause time and whether a reward popup should follow. On focus regain
 * it credits the idle fish earned while away through TimePassedChecker and refreshes the grid and
 * event timers. _eventTime is the shared save clock: both save paths reset it, so the next
 * autosave waits a full interval after the last save.
 */
using System;
using UnityEngine;
using ClickerFishing.UI;
using UnityEngine.Serialization;

namespace ClickerFishing.Systems
{
    public class BackgroundManager : MonoBehaviour
    {
        /// <summary>
        /// Converted once to seconds in Awake, so 5 minutes gives 300 seconds; changes made after
        /// Awake have no effect.
        /// </summary>
        public float autoSaveIntervalInMinutes = 5;
        public bool savingEnabled = true;

        private decimal _fishPerSecond;
        private DateTime _dateTimeWhenPaused;
        private bool _showFishGainedWhilePaused;
        private float _autoSaveTimer;
        private float _eventTime;

        public BackgroundManager()
        {
        }

        private void Awake()
        {
            _autoSaveTimer = autoSaveIntervalInMinutes * 60;
            // Get the time of the last frame (set to 0 just before the first frame executes).
            _eventTime = Time.time;
        }

        private void Update()
        {
            AutoSave();
        }

        private void AutoSave()
        {
            if (Time.time - _eventTime >= _autoSaveTimer)
            {
                Debug.Log("Autosaved");
                Global.Instance.SaveManager.Save(Global.Instance.CurrentGameData, "GameData");
                _eventTime = Time.time;
            }
        }

        private void OnApplicationFocus(bool focus) 
        {
            if (focus == false)
            {
                if (savingEnabled)
                {
                    Debug.Log("Saved");
                    // Stored before saving so the exit time is part of the written save.
                    Global.Instance.CurrentGameData.timeAtAppExit = DateTime.Now;
                    Global.Instance.SaveManager.Save(Global.Instance.CurrentGameData, "GameData");
                    _eventTime = Time.time;
                }       
            }

            #region LocalNotifications

            // Each notification is scheduled only when more than 30 seconds remain on its timer.
            if (focus == false)
            {
                // Rain
                if ((int)Globals.Instance.EventManager.rainEvent.GetDurationLeft() > 30)
                    LocalNotifications.SetRainEndNotification((int)Globals.Instance.EventManager.rainEvent.GetDurationLeft());

                //Tap Event
                if (Globals.Instance.EventManager.TappingEventCooldownLeft() > 30)
                    LocalNotifications.TapEventNotification((int)Globals.Instance.EventManager.currentTimeUntilNextTappingEvent);

                //Gold Block
                if ((int)Global.Instance.CurrentGameData.lakeData.goldSlotTimer > 30)
                    LocalNotifications.SetGoldBlockNotification((int)Global.Instance.CurrentGameData.lakeData.goldSlotTimer);
                

            }
            #endregion


            if (focus == false)
            {
                _fishPerSecond = Globals.Instance.GameManager.FishPerSecond;
                _dateTimeWhenPaused = DateTime.Now;

                if (Global.Instance.AdManager.Ads != null)
                {
                    // The away popup is shown later only if the pause was not caused by a rewarded
                    // ad or a store purchase; when Ads is null, the previous value is kept.
                    _showFishGainedWhilePaused = !Global.Instance.AdManager.Ads.ShowingRewardedAd &&
                        !Globals.Instance.FrameworkBindings.InAppPurchase.PurchaseInProgress;
                }
            }
            // The focus gained at launch, before any loss, is skipped: loading the save already
            // credited the time away and advanced the timers.
            else if (focus == true && _dateTimeWhenPaused != default(DateTime))
            {
                TimeSpan timeSpan = (DateTime.Now - _dateTimeWhenPaused);
                // Absences of 5 seconds or less credit no fish, but the timers below are still
                // refreshed after every return.
                if (timeSpan.TotalSeconds > 5.0f)
                {
                    decimal fishGained = new decimal(0);
                    try
                    {
                        fishGained = TimePassedChecker.CalculateIdleFishGained(timeSpan);
                    }
                    catch (OverflowException e)
                    {                     
                        Debug.Log("BackgroundManager: " + e.Message);
                        // On overflow, the gain falls back to the largest decimal value.
                        fishGained = new decimal(-1, -1, -1, false, 0);
                    }
                    // Gains under one fish are dropped.
                    if (fishGained >= 1)
                    {
                        if (_showFishGainedWhilePaused)
                        {
                            UIManager.Instance.ShowFishGainedWhileAway(fishGained);
                        }

                        Globals.Instance.GameManager.AddFish(fishGained);
                    }
                }

                Globals.Instance.GridManager.UpdateTimer();
                Globals.Instance.EventManager.UpdateEventTimer();
                UIManager.Instance.hud.boostShop.ResetAdsWatched(false);
            }
        }
    }
}
