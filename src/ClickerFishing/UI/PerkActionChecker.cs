/*
 * Every checkInterval seconds, counts the player's perks that are unlocked, below level 20 and
 * affordable with the current fish. The count is shown on a notification badge, which is hidden
 * when the count is zero.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class PerkActionChecker : MonoBehaviour
    {
        public Transform notification;
        public float checkInterval = 2f;
        public PerkManager perkManager;

        private float _eventTime;
        private int _actionsAvailableCount;

        private void Awake()
        {
            this._eventTime = Time.time;
        }


        // Update is called once per frame
        private void Update()
        {
            if (Time.time - this._eventTime >= this.checkInterval)
            {
                // The count is reset before counting, so each check reflects the current state
                // rather than adding to the last one.
                this._actionsAvailableCount = 0;
                this.CheckPerks();
                this.UpdateIndicator();
                this._eventTime = Time.time;
            }
        }

        private void CheckPerks()
        {
            foreach (PerkBase perk in this.perkManager.playerPerks)
            {
                if (!perk.UIButton.Locked && perk.CurrentLevel < 20 &&
                    perk.CurrentCost <= Globals.Instance.GameManager.GetFishCollected())
                {
                    this._actionsAvailableCount++;
                }
            }
        }

        private void UpdateIndicator()
        {
            if (this._actionsAvailableCount < 1)
            {
                this.notification.gameObject.SetActive(false);
                return;
            }

            this.notification.gameObject.SetActive(true);
            // The text is searched including inactive children, so it is found even if it was
            // hidden.
            this.notification.GetComponentInChildren<TextMeshProUGUI>(true).text = this._actionsAvailableCount.ToString();
        }
    }
}
