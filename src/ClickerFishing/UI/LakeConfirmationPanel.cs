/*
 * Runs a toggleable confirmation panel for moving to the next lake. Open shows it, or closes it if
 * it is already visible, then fills its localized texts and the current multiplier. A locked
 * overlay covers the panel whenever slots are still required or the lake index has reached 12.
 * Open and Close both raise PanelOpenedEvent (true before showing, false before hiding) and play a
 * UI sound through the HUD audio source. OnYesPressed repeats the overlay test, so the move only
 * goes ahead when the overlay would be off; it withdraws the investment, resets the investing
 * graph, requests the lake change and closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class LakeConfirmationPanel : MonoBehaviour, IPanel
    {
        /// <summary>
        /// Handlers receive true when the panel is being shown and false when it is being hidden.
        /// </summary>
        public delegate void PanelOpened(bool opened);
        public event PanelOpened PanelOpenedEvent;
        public Transform lockedOverlay;
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI availableDescription;
        public TextMeshProUGUI requirementText;
        public TextMeshProUGUI multiplierTextOpen;
        public TextMeshProUGUI multiplierTextOpenDescription;
        public TextMeshProUGUI multiplierTextClosedDescription;
        public TextMeshProUGUI multiplierTextClosed;
        public TextMeshProUGUI buttonText;
        public TextMeshProUGUI moveNextButtonText;
        public Transform moveButton;

        Animator _animator;

        /// <summary>
        /// Does nothing if the panel is already inactive, so the closed event is not raised twice.
        /// </summary>
        public void Close() {
            if (gameObject.activeInHierarchy) {
                // Fire our opened event
                if (PanelOpenedEvent != null)
                {
                    PanelOpenedEvent(false);
                }

                Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose", Audio.AudioManager.AudioType.UI);

                gameObject.SetActive(false);
                // Hiding the overlay here matters because Open only ever turns it on; without this
                // it would stay up after the requirement was met.
                lockedOverlay.gameObject.SetActive(false);
            }
        }

        public void Open() {
            // While a lake change is in progress the call is ignored entirely.
            if (!Globals.Instance.GridManager.ChangingLake) {
                if (UIManager.Instance.hud.ArePopupsOpen()) {
                    UIManager.Instance.hud.ClosePopups();
                }
                
                if (gameObject.activeInHierarchy) {
                    Close();
                } else if (!gameObject.activeInHierarchy) {
                    // Fire our opened event
                    if (PanelOpenedEvent != null)
                    {
                        PanelOpenedEvent(true);
                    }

                    gameObject.SetActive(true);

                    Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", Audio.AudioManager.AudioType.UI);   
                } 

                // "#.##" drops trailing zeros: 1.5 shows "x1.5" and 2 shows "x2".
                multiplierTextOpen.text = "x" + Globals.Instance.GameManager.CurrentLakeMultiplier.ToString("#.##");
                // For example, with 0 slots required and currentLake at 12, the overlay still
                // appears and shows the final-lake message.
                if (Globals.Instance.GridManager.SlotsRequiredToMove > 0 || Globals.Instance.GridManager.currentLake >= 12) {
                    lockedOverlay.gameObject.SetActive(true);
                    multiplierTextClosedDescription.text = Language.Get("Nextlake_Current_Multiplier");
                    multiplierTextClosed.text = "x" + Globals.Instance.GameManager.CurrentLakeMultiplier.ToString("#.##");

                    if (Globals.Instance.GridManager.currentLake >= 12) {
                        requirementText.text = Language.Get("Nextlake_Final");
                    } else {
                        requirementText.text = Language.Get("Nextlake_Requirement");
                    }                    
                }

                titleText.text = Language.Get("Nextlake_Title");
                availableDescription.text = Language.Get("Nextlake_Description_01");
                buttonText.text = Language.Get("Nextlake_Button_03");
                moveNextButtonText.text = Language.Get("Nextlake_Button_01");
                multiplierTextOpenDescription.text = Language.Get("Nextlake_Current_Multiplier");
            }            
        }
        
        public void OnOpenPressed() {
            Open();
        }

        public void OnCancelPressed() {
            Close();
        }

        public void OnYesPressed() {
            // This is the exact inverse of the overlay condition in Open.
            if (Globals.Instance.GridManager.SlotsRequiredToMove <= 0 && Globals.Instance.GridManager.currentLake < 12) {
                Globals.Instance.Player.Investing.Withdraw();
                UIManager.Instance.investingPanel.InvestingGraph.Reset();
                Globals.Instance.GridManager.ChangeLakePressed();
                Close();                
            }            
        }

        void Awake() {
            _animator = GetComponent<Animator>();
        }
    }

}
