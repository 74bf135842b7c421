/*
 * Shows progress towards unlocking the next lake and opens the lake panel on press. It listens to
 * the grid's slot-cleared event so the display updates each time a slot is cleared, and runs once
 * in Awake to show the starting state.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class LakeButton : MonoBehaviour, IButton
    {
        [SerializeField]
        private Image timerImage;
        [SerializeField]
        private Transform notification;
        [SerializeField]
        private TextMeshProUGUI _info;
        [SerializeField]
        private Transform _popupTransform;

        #region Built in methods
        private IPanel _panel;

        private int landSlotsInLake;

        private void Awake()
        {
            _panel = _popupTransform.GetComponent<IPanel>();
            Globals.Instance.GridManager.SlotClearedEvent += Alert;
            Alert(Globals.Instance.GridManager.waterSlots);
        }
        #endregion

        #region Button Methods

        /// <summary>
        /// Fill is the share of slots still needed out of water plus needed: 3 required with 7
        /// water slots gives 3 / 10 = 0.3, and the float cast avoids integer division. Once nothing
        /// is required the progress disappears, and the notification is switched on only while
        /// currentLake is below 12.
        /// </summary>
        public void Alert(int waterSlots)
        {
            int slotsreq = Globals.Instance.GridManager.SlotsRequiredToMove;
            int maxslots = waterSlots + slotsreq;
            if (slotsreq > 0)
            {
                notification.gameObject.SetActive(false);
                timerImage.transform.parent.gameObject.SetActive(true);
                timerImage.fillAmount = (float)slotsreq / maxslots;
                _info.text = slotsreq.ToString();
            }
            else
            {
                timerImage.transform.parent.gameObject.SetActive(false);
                if (Globals.Instance.GridManager.currentLake < 12)
                {
                    notification.gameObject.SetActive(true);
                }
            }
        }

        public void Alert()
        {
        }

        public void OnButtonPressed()
        {
            _panel.Open();
        }

        public void StopAlert()
        {
        }
        #endregion
    }
}
