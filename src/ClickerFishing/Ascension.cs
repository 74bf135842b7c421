/*
 * Tracks how many times the player has ascended and the multiplier that ascending grants, and runs
 * the timed reset when an ascension starts. Init restores the count and base multiplier from saved
 * game data, but only if a save exists. BeginAscension sets the ascending flag and starts a
 * coroutine. The coroutine plays the cutscene, works out the gain while the old lake state is
 * still there, resets the grid and perks, then resets the game manager, raises AscendingEvent,
 * applies the gain and writes the count back to game data. The effective multiplier is the base
 * times the Fishpocalypse perk multiplier, and it is pushed to the game manager each time it is
 * recomputed.
 */
using ClickerFishing.Systems;
using ClickerFishing.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ClickerFishing.UI;

namespace ClickerFishing {
    public class Ascension : MonoBehaviour {

        public delegate void Ascending();
        /// <summary>
        /// Raised once per ascension, after the game manager reset but before the multiplier and
        /// count are raised, so subscribers still see the old ascensionCount.
        /// </summary>
        public event Ascending AscendingEvent;

        [SerializeField] private bool hasAscended;

        public int lakeRequirement = 5;

        [SerializeField] private GameObject _ascensionCutScene;
        [SerializeField] private bool _isAscending;

        public int ascensionCount = 0;

        public float currentAscensionMultiplier = 1f;
        public float baseAscensionMultiplier = 1f;
        public float ascensionMultiplierIncrease = 0f;
        public bool HasAscended {
            get {
                return hasAscended;
            }

            set {
                hasAscended = value;
            }
        }

        public bool IsAscending {
            get {
                return _isAscending;
            }

            set {
                _isAscending = value;
            }
        }


        #region Custom Methods


        /// <summary>
        /// Without a save, the fields keep their serialized defaults. The effective multiplier is
        /// not loaded but rebuilt from the saved base and the current perk multiplier.
        /// </summary>
        public void Init() {
            if (Global.Instance.SaveManager.DoesSaveExist(Global.Instance.SaveManager.GetSaveName())) {
                ascensionCount = Global.Instance.CurrentGameData.ascensions;
                baseAscensionMultiplier = Global.Instance.CurrentGameData.ascensionMultiplier;
                currentAscensionMultiplier = baseAscensionMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Fishpocalypse);
                Globals.Instance.GameManager.CurrentAscensionMultiplier = currentAscensionMultiplier;
            }
        }

        public void BeginAscension() {
            _isAscending = true;
            StartCoroutine(Ascend());
        }

        private IEnumerator Ascend() {
            StartCoroutine(UIManager.Instance.PlayAscensionCutScene());

            yield return new WaitForSeconds(1f);
            // Taken before any reset runs, so it reflects the lake reached before ascending rather
            // than the state after the resets.
            float tempNewAscensionMultiplier = CalculateNewAscensionMultiplier();

            Globals.Instance.GridManager.AscensionReset();
            Globals.Instance.Player.PerkManager.AscensionReset(false);
           
            // Wait for everything else to finish before killing player currency
            yield return new WaitForSeconds(1f);
            Globals.Instance.GameManager.AscensionReset();

            if (AscendingEvent != null) {
                AscendingEvent();
            }

            // The gain is added to the base, not multiplied into it, so successive ascensions
            // stack linearly.
            IncreaseAscensionMultiplier(tempNewAscensionMultiplier);
            ascensionCount++;
            hasAscended = true;
            Global.Instance.CurrentGameData.ascensions = ascensionCount;
            Globals.Instance.Player.ChangeColors();
            _isAscending = false;

            Globals.Instance.FrameworkBindings.Analytics.Ascend(ascensionCount, currentAscensionMultiplier, Global.Instance.CurrentGameData.landsTransformed, Globals.Instance.GridManager.currentLake);
        }

        private void IncreaseAscensionMultiplier(float newMultiplier) {
            baseAscensionMultiplier += newMultiplier;
            currentAscensionMultiplier = baseAscensionMultiplier * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.Fishpocalypse);
            Globals.Instance.GameManager.CurrentAscensionMultiplier = currentAscensionMultiplier;
            Global.Instance.CurrentGameData.ascensionMultiplier = baseAscensionMultiplier;
        }

        /// <summary>
        /// Example: CurrentLakeMultiplier 3 and HighestWaterCount 50 give (3 - 1) * 50 / 100 = 1,
        /// so a base of 1 becomes 2. A lake multiplier of 1 yields no gain.
        /// </summary>
        public float CalculateNewAscensionMultiplier() {
            float newMultiplier = 0f;

            // figure out how much increase the last point gave us
            newMultiplier = ((Globals.Instance.GameManager.CurrentLakeMultiplier - 1) * Globals.Instance.GameManager.HighestWaterCount) / 100f;

            return newMultiplier;
        }
        #endregion
    }
}
