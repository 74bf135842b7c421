/*
 * Shows the retirement panel, where Open works as a toggle: it closes the panel when visible and
 * shows it otherwise, then refreshes the multiplier and localized labels. AscensionPressed starts
 * the ascension once the current lake meets the lake requirement. Subscribers to PanelOpenedEvent
 * receive true before the panel is shown and false before it hides. Close also hides the locked
 * overlay and the confirmation popup, so each opening starts from the state Open sets.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class AscensionPanel : MonoBehaviour, IPanel
    {
        /// <summary>
        /// The argument is true when the panel opens and false when it closes.
        /// </summary>
        public delegate void PanelOpened(bool opened);
        public event PanelOpened PanelOpenedEvent;

        public Transform lockedOverlay;
        public Transform confirmationPopup;

        public TextMeshProUGUI requirementText;
        public TextMeshProUGUI multiplierText;

        public TextMeshProUGUI currentMultiplierTextOpen;
        public TextMeshProUGUI currentMultiplierTextClosed;

        public TextMeshProUGUI titleText;
        public TextMeshProUGUI cantAscendDescription1Text;
        public TextMeshProUGUI cantAscendDescription2Text;
        public TextMeshProUGUI cantAscendButtonText;
        public TextMeshProUGUI canAscendDescription1Text;
        public TextMeshProUGUI canAscendDescription2Text;
        public TextMeshProUGUI canAscendButtonText;

        public void Close()
        {
            // Returning early when the panel is already hidden avoids raising the event and
            // playing the close sound a second time.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (PanelOpenedEvent != null)
            {
                PanelOpenedEvent(false);
            }

            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose", Audio.AudioManager.AudioType.UI);

            lockedOverlay.gameObject.SetActive(false);
            confirmationPopup.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            if (UIManager.Instance.hud.ArePopupsOpen())
            {
                UIManager.Instance.hud.ClosePopups();
            }

            // Toggle
            if (gameObject.activeInHierarchy)
            {
                // The refresh below still runs after this branch, so closing through Open also
                // rewrites the labels.
                Close();
            }
            else if (!gameObject.activeInHierarchy)
            {
                if (PanelOpenedEvent != null)
                {
                    PanelOpenedEvent(true);
                }

                gameObject.SetActive(true);

                Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", Audio.AudioManager.AudioType.UI);
            }

            // The #.## format drops trailing zeros, so 1.25 shows as x1.25 and 2 shows as x2.
            currentMultiplierTextOpen.text = "x" + Globals.Instance.GameManager.CurrentAscensionMultiplier.ToString("#.##");
            if (Globals.Instance.GridManager.currentLake < Globals.Instance.Ascension.lakeRequirement)
            {
                requirementText.text = "Reach Lake " + Globals.Instance.Ascension.lakeRequirement + " to unlock Retirement.";
                // Only this line turns the overlay on, and Close turns it off, so reaching the
                // required lake removes it at the next opening.
                lockedOverlay.gameObject.SetActive(true);
                currentMultiplierTextClosed.text = "x" + Globals.Instance.GameManager.CurrentAscensionMultiplier.ToString("#.##");
            }
            else
            {
                // The new multiplier is shown as a percentage, so 0.35 becomes 35%.
                multiplierText.text = (Globals.Instance.Ascension.CalculateNewAscensionMultiplier() * 100f) + "%";
            }

            titleText.text = Language.Get("Retire_Title");
            cantAscendDescription1Text.text = Language.Get("Retire_Requirement");
            cantAscendDescription2Text.text = Language.Get("Retire_Multiplier");
            cantAscendButtonText.text = Language.Get("Retire_Button_02");
            canAscendDescription1Text.text = Language.Get("Retire_Description");
            // Replaces the NEWLINE marker in the localized description with a real line break.
            canAscendDescription1Text.text = canAscendDescription1Text.text.Replace("<NEWLINE>", "\n");
            canAscendDescription2Text.text = Language.Get("Retire_Multiplier");
            canAscendButtonText.text = Language.Get("Retire_Button_01");
        }

        #region UI Actions

        public void AscensionPressed()
        {
            // The lake requirement is checked again here rather than relying on the overlay being
            // shown.
            if (Globals.Instance.GridManager.currentLake >= Globals.Instance.Ascension.lakeRequirement)
            {
                Globals.Instance.Ascension.BeginAscension();
                Close();
            }
            else
            {
                Debug.Log("Need to progress further to ascend.");
            }
        }

        public void OpenConfirmation()
        {
            // Close hides this popup again.
            confirmationPopup.gameObject.SetActive(true);
        }

        #endregion
    }
}
