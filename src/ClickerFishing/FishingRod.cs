using ClickerFishing.Systems;
using System.Collections;
using UnityEngine;

namespace ClickerFishing
{
    /// <summary>
    /// Turns a tap into caught fish, a bobber jump, particles and a sound.
    /// </summary>
    public class FishingRod : MonoBehaviour
    {
        public Transform fishEffectSpawnPoint;
        private decimal tempFishPerTap;
        private bool tempFishActive;

        [SerializeField]
        private decimal _fishPerTap = 1;  
        public decimal FishPerTap { get { return _fishPerTap; } set { _fishPerTap = value; } }


        [SerializeField]
        private Transform fishSenseEffect;
        private Bobber _bobber;

        public float priceMultiplier = 1.25f;

        private AudioSource _audioSource;

        private decimal fishSurplus;

        public void Initialize()
        {
            _bobber = GetComponentInChildren<Bobber>();
            _audioSource = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Cast in the fishing rod to catch some fish!
        /// </summary>
        public void CatchFish(bool fishSenseSuccess)
        {
            StartCoroutine(SpawnFishEffect(1));

            // The bobber glow needs a successful fish sense, no tapping event ready, and a
            // FishSense perk multiplier above zero.
            if (fishSenseSuccess == true && Globals.Instance.EventManager.TappingEventReady == false
                && Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishSense) > 0f)
            {
                // Bobber glow
                Instantiate(fishSenseEffect, fishEffectSpawnPoint.position, fishSenseEffect.rotation);             
            }

            _bobber.Jump();

            decimal finalAmountToGain = CalculateFishToGain();

            UI.UIManager.Instance.ShowFishCollectedByTap(finalAmountToGain);
            Globals.Instance.GameManager.AddFish(finalAmountToGain);
            Globals.Instance.AudioManager.PlayAudio(_audioSource, true);
        }

        /// <summary>
        /// Uses the rate from GameManager, not _fishPerTap on this rod. A tap pays the whole part;
        /// the fractional part builds up in fishSurplus and pays out as whole fish. Example: at 2.25
        /// per tap the surplus runs 0.25, 0.5, 0.75, 1, so the first three taps return 2 and the
        /// fourth returns 3.
        /// </summary>
        private decimal CalculateFishToGain()
        {
            decimal finalAmountToGain = 0;

            // Regular Flat Value
            finalAmountToGain = Globals.Instance.GameManager.FishPerTap;

            // Flat Value Float Handler
            decimal fluctuatingFish = decimal.Floor(finalAmountToGain);

            fishSurplus += finalAmountToGain - fluctuatingFish;
            finalAmountToGain = fluctuatingFish;

            if (fishSurplus >= 1)
            {
                // Rounding can exceed the surplus (1.5 rounds to 2), which leaves it negative;
                // later taps absorb that.
                decimal roundedSurplus = decimal.Round(fishSurplus);
                finalAmountToGain += roundedSurplus;
                fishSurplus -= roundedSurplus;
            }

            return finalAmountToGain;
        }

        /// <summary>
        /// Pulls one pooled effect per fish, 0.05 s apart.
        /// </summary>
        public IEnumerator SpawnFishEffect(int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                ParticleSystem effect = Globals.Instance.Pools.FishEffectPool.GetPooledObject();
                effect.transform.position = fishEffectSpawnPoint.position;
                effect.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.05f);
            }
        }

        public void ToggleDevFish()
        {
            tempFishActive = !tempFishActive;

            if (tempFishActive)
            {
                // The int cast drops any fraction of the saved rate, so toggling back restores
                // only its whole part.
                tempFishPerTap = (decimal)(int)_fishPerTap;
                _fishPerTap = 100000000000000000000000000m;
            }
            else
            {
                _fishPerTap = tempFishPerTap;
            }
        }
    }
}
