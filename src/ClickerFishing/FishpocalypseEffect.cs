/*
 * Swaps between a special background and the regular one depending on whether the player owns the
 * Fishpocalypse perk. On Awake it reads the player's perk list from the global instance and
 * switches to the Fishpocalypse background if that perk has a level above zero. StartEffect and
 * StopEffect each toggle the two background objects' active states in opposite directions. A
 * coroutine can also blend the two backgrounds by changing their alpha values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ClickerFishing;
using ClickerFishing.Systems;

namespace ClickerFishing
{
    public class FishpocalypseEffect : MonoBehaviour
    {
        #region Serializable Variables

        [SerializeField]
        private Transform fishpocalypseBackground;

        [SerializeField]
        private Transform regularBackground;

        #endregion

        #region Private Functions

        private void Awake()
        {        
            // The perk list must already be filled when this Awake runs; the loop does not stop
            // early, so StartEffect is called once for each matching perk.
            List<PerkBase> perks = Globals.Instance.Player.PerkManager.playerPerks;
            for (int i = perks.Count - 1; i >= 0; --i)
            {
                if (perks[i] is Fishpocalypse && perks[i].CurrentLevel > 0)
                    StartEffect(false);
            }
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// The fade argument is not read; both backgrounds switch at once.
        /// </summary>
        public void StartEffect(bool fade = false)
        {
            fishpocalypseBackground.gameObject.SetActive(true);
            regularBackground.gameObject.SetActive(false);
        }

        public void StopEffect()
        {
            regularBackground.gameObject.SetActive(true);
            fishpocalypseBackground.gameObject.SetActive(false);
        }

        #endregion

        #region Coroutine Functions

        /// <summary>
        /// Expects a SpriteRenderer on the Fishpocalypse background and a UI Image on the regular
        /// one.
        /// </summary>
        private IEnumerator CrossfadeBackgrounds()
        {
            float eventTime = Time.time;
            var fishpocalypseImage = fishpocalypseBackground.GetComponent<SpriteRenderer>();
            var regularImage = regularBackground.GetComponent<UnityEngine.UI.Image>();

            // Runs one step per frame until the Fishpocalypse alpha reaches 1 or the regular alpha
            // reaches 0.
            while (fishpocalypseImage.color.a < 1 && regularImage.color.a > 0)
            {
                float distCovered = Time.time - eventTime;
                // The blend factor grows with elapsed seconds divided by 255, so 0.5 s gives about
                // 0.002 and each frame moves the colours only a little.
                float fracDist = distCovered / 255;
                fishpocalypseImage.color = Color.Lerp(fishpocalypseImage.color, new Color(fishpocalypseImage.color.r, fishpocalypseImage.color.g, fishpocalypseImage.color.b, 255), fracDist);
                regularImage.color = Color.Lerp(regularImage.color, new Color(regularImage.color.r, regularImage.color.g, regularImage.color.b, 0), fracDist);
                yield return null;
            }
        }

        #endregion
    }
}
