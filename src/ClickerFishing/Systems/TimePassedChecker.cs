/*
 * Turns the time the app was closed into idle fish. ShowFishGainedWhileAway measures the gap since
 * the saved exit time and passes it to CalculateIdleFishGained. It shows and adds the result only
 * when at least one fish is earned. The calculation splits the absence into rainy and normal
 * seconds and sets the game manager's CurrentIdleFishMultiplier between GetCalculatedFPS calls. It
 * then damps everything past the first hour with a power curve.
 */
using ClickerFishing.Data;
using ClickerFishing.Pooling;
using ClickerFishing.UI;
using System;
using UnityEngine;

namespace ClickerFishing.Systems
{
    public static class TimePassedChecker
    {
        public static float GetTimePassedInSeconds()
        {
            float timePassedInSeconds = 0f;
            // Both sides use local time, so the result is negative if the stored exit time is
            // later than now.
            timePassedInSeconds = (float)(System.DateTime.Now - Global.Instance.CurrentGameData.timeAtAppExit).TotalSeconds;

            return timePassedInSeconds;
        }

        public static void ShowFishGainedWhileAway()
        {
            TimeSpan timeSpan = System.DateTime.Now - Global.Instance.CurrentGameData.timeAtAppExit;
            //ShowFishGained
            if (timeSpan.TotalSeconds > 5f)
            {
                // Only gaps over five seconds reach here, so a quick relaunch awards nothing.
                decimal fishGained = CalculateIdleFishGained(timeSpan);
                // A rounded total under one, including zero, is neither shown nor added.
                if (fishGained >= 1)
                {
                    UIManager.Instance.ShowFishGainedWhileAway(fishGained);
                    Globals.Instance.GameManager.AddFish(fishGained);
                    Debug.Log(fishGained + " added");
                }
            }
        }

        public static decimal CalculateIdleFishGained(TimeSpan timeSpan)
        {
            float rainTime = 0f;
            float fishingTime = 0f;

            // Absences under an hour are paid in full. Longer ones keep the first hour at full
            // value and damp the rest.
            if (timeSpan.TotalHours < 1)
            {
                try
                {
                    if (Global.Instance.CurrentGameData.eventData.rainDuration >= timeSpan.TotalSeconds)
                    {
                        //rain covers the whole absence, 100%
                        return decimal.Round(Globals.Instance.GameManager.GetCalculatedFPS() * (decimal)timeSpan.TotalSeconds);
                    }
                    else
                    {
                        //not the whole time, calculate
                        rainTime = Global.Instance.CurrentGameData.eventData.rainDuration;
                        fishingTime = (float)timeSpan.TotalSeconds - rainTime;
                        decimal fishGained = 0;
                        // Rainy and normal parts are rounded separately before summing, so the
                        // total can differ by one from rounding the combined amount.
                        fishGained += decimal.Round(Globals.Instance.GameManager.GetCalculatedFPS() * (decimal)rainTime);
                        // The multiplier is reset to 1 between the rainy call and the normal call,
                        // so the two GetCalculatedFPS results are taken under different multiplier
                        // settings.
                        Globals.Instance.GameManager.CurrentIdleFishMultiplier = 1f;
                        fishGained += decimal.Round(Globals.Instance.GameManager.GetCalculatedFPS() * (decimal)fishingTime);
                        return fishGained;
                    }
                }
                catch (OverflowException e)
                {
                    Debug.LogWarning("TimePassedChecker: " + e.Message);
                    // A float-to-decimal conversion or decimal product beyond range throws
                    // OverflowException, and the player is then credited decimal.MaxValue instead.
                    return decimal.MaxValue;
                }
            }
            else
            {
                try
                {
                    if (Global.Instance.CurrentGameData.eventData.rainDuration >= timeSpan.TotalSeconds)
                    {
                        decimal firstHourRainGains = decimal.Round(Globals.Instance.GameManager.GetCalculatedFPS() * 3600);
                        decimal afterFirstHourRainGains = decimal.Round(Globals.Instance.GameManager.GetCalculatedFPS() * (decimal)((decimal)timeSpan.TotalSeconds - 3600));
                        float absenceTime = (float)timeSpan.TotalSeconds / 3600f;
                        // The damping factor is 1 / hours^0.75. For a 16-hour absence, 16^0.75 =
                        // 8, so gains after the first hour are cut to one eighth.
                        afterFirstHourRainGains *= (decimal)(1f / Mathf.Pow(absenceTime, 0.75f));

                        return firstHourRainGains + afterFirstHourRainGains;
                    }
                    else
                    {
                        rainTime = Global.Instance.CurrentGameData.eventData.rainDuration;
                        fishingTime = (float)timeSpan.TotalSeconds - rainTime;
                        decimal fishGained = 0;
                        decimal rainFishGained = 0;
                        //first hour guaranteed: its rainy part with the rain multiplier
                        fishGained += decimal.Round(Globals.Instance.GameManager.GetCalculatedFPS() * (decimal)Mathf.Min(rainTime, 3600));
                        Globals.Instance.GameManager.CurrentIdleFishMultiplier = 1f;
                        //rest of the first hour after the rain (none if rain lasts 1hr or more), no multiplier -> normal FPS
                        fishGained += decimal.Round(Globals.Instance.GameManager.GetCalculatedFPS() * (decimal)Mathf.Max(3600 - rainTime, 0));
                        rainTime = Mathf.Max(rainTime - 3600, 0);
                        fishingTime = (float)timeSpan.TotalSeconds - 3600 - rainTime;

                        //Use rainhat multiplier as rain multiplier
                        Globals.Instance.GameManager.CurrentIdleFishMultiplier = 2 * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat);
                        rainFishGained += decimal.Round(Globals.Instance.GameManager.GetCalculatedFPS() * (decimal)rainTime);

                        Globals.Instance.GameManager.CurrentIdleFishMultiplier = 1f;
                        rainFishGained += decimal.Round(Globals.Instance.GameManager.GetCalculatedFPS() * (decimal)fishingTime);

                        float absenceTime = (float)timeSpan.TotalSeconds / 3600f;
                        // Only the after-hour part is damped. The first-hour fishGained is added
                        // undamped.
                        rainFishGained *= (decimal)(1f / Mathf.Pow(absenceTime, 0.75f));
                        return rainFishGained + fishGained;
                    }
                }
                catch (OverflowException e)
                {
                    Debug.LogWarning("TimePassedChecker: " + e.Message);
                    return decimal.MaxValue;
                }
            }
        }
    }
}
