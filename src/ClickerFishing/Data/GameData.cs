/*
 * Root record that SaveManager saves and loads as one object. It holds currency totals, lake and
 * ascension progress, the exit time, monetization counters and popup dates, tutorial and intro
 * flags, and one nested record each for lake, player, event, investing, shop and settings data.
 */
using UnityEngine;

namespace ClickerFishing.Data
{
    [System.Serializable]
    public class GameData
    {
        public decimal fish;
        public int goldFish;
        public decimal investment;
        public int lake;
        public int ascensions;
        public float ascensionMultiplier;
        public int landsTransformed;
        public int goldSlotsTransformed;
        public System.DateTime timeAtAppExit;

        //Monetization    
        public int timeSkipAdsWatched;
        public int rainAdsWatched;
        public bool gameRated;
        public int gameRatedStep;
        public System.DateTime lastRatePopup;
        public bool starterBundleBought;
        public int starterBundleStep;
        public System.DateTime lastBundlePopup;

        public bool termsAccepted;
        public bool crossPromoRewarded;
        public bool playNewTutorial;
        //Tutorial
        public ClickerFishing.Tutorial.TutorialManager.TutorialStateType tutorialState;

        public bool sparklingWaterIntroduced;
        public bool deepWaterIntroduced;
        public bool timeSkipIntroduced;

        /// <summary>
        /// Nested records are written along with this object, so each nested type must stay marked
        /// Serializable for BinaryFormatterSaveLoad to save it.
        /// </summary>
        public LakeData lakeData;
        public PlayerData playerData;
        public EventData eventData;
        public InvestingData investingData;
        public ShopData shopData;
        public SettingsData settingsData;
    }
}
