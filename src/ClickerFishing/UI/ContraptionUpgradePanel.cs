/*
 * Shows a tool's level, upgrade price, description and progress through its ten-level tier, and
 * buys upgrades with collected fish. Open fills every field from the given tool and hides the
 * sibling windows and the inventory. UpgradeClicked upgrades through the contraption manager and
 * then calls Open again to redraw the new level and price. While the panel is active, Update
 * enables the purchase button each frame. Close raises WindowClosedEvent, reopens the inventory
 * and drops the selected tool.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ClickerFishing.Audio;

namespace ClickerFishing.UI
{
    public class ContraptionUpgradePanel : MonoBehaviour
    {
        public delegate void WindowClosed();
        public event WindowClosed WindowClosedEvent;

        public TextMeshProUGUI contraptionName;
        public TextMeshProUGUI contraptionPrice;
        public TextMeshProUGUI contraptionLevel;
        public TextMeshProUGUI contraptionMainStat;
        public TextMeshProUGUI contraptionDescription;

        public Image contraptionIcon;
        public Button purchaseButton;
        public Button rotateButton;

        public TextMeshProUGUI currentTierMultiplierText;
        public TextMeshProUGUI nextTierMultiplierText;
        public Image progressBar;

        /// <summary>
        /// Null while closed. Update reads it every frame, so the panel may only be active after
        /// Open has set it. Close clears it before deactivating.
        /// </summary>
        private ToolBase selectedTool;

        public Color normalLevelColor;
        public Color boostedLevelColor;
        private AudioSource _audioSource;
        public void Awake()
        {
            // Takes the level text's starting colour, replacing any inspector value, so Open can
            // switch back from the boosted colour.
            normalLevelColor = contraptionLevel.color;
            _audioSource = GetComponentInParent<AudioSource>();
            // The handler stays registered while the panel is inactive; UpdateTextFields does
            // nothing then because selectedTool is null.
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;

        }
        private void UpdateTextFields()
        {
            if (selectedTool != null)
            {
                // Only the name, the description and the button caption depend on language. The
                // price and the level badge are symbols and numbers, so they are not rebuilt here.
                contraptionName.text = 
                    $"{Language.Get(selectedTool.toolNameKey)} {string.Format(Language.Get("Grid_Tool_Level"), selectedTool.CurrentLevel)}";
                contraptionDescription.text = selectedTool.FormattedDescription;
                contraptionDescription.text = contraptionDescription.text.Replace("<NEWLINE>", "\n");
                purchaseButton.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Grid_Upgrade");
            }
        }

        private void Update()
        {
            // Enables the button while the collected fish cover the current upgrade cost, and
            // disables it otherwise.
            if (Globals.Instance.GameManager.GetFishCollected() >= selectedTool.CurrentCost)
            {
                purchaseButton.interactable = true;
            }
            else
            {
                purchaseButton.interactable = false;
            }
        }

        public void Open(ToolBase tool)
        {
            UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
            // The info panel's Close reopens the inventory, so the inventory is hidden on the next
            // line, after that close.
            UIManager.Instance.contraptionPanel.contraptionInfoPanel.Close();
            UIManager.Instance.contraptionPanel.inventory.gameObject.SetActive(false);
            selectedTool = tool;

            contraptionName.text =
                $"{Language.Get(selectedTool.toolNameKey)} {string.Format(Language.Get("Grid_Tool_Level"), selectedTool.CurrentLevel)}";
            contraptionPrice.text = $"<sprite=\"IconsUI\" name=\"fish02\">{NumberFormatter.FormatNumber(tool.CurrentCost)}";
            contraptionDescription.text = selectedTool.FormattedDescription;
            contraptionDescription.text = contraptionDescription.text.Replace("<NEWLINE>", "\n");
            // The level badge uses the boosted colour only in the Boosted state; every other state
            // restores the colour taken in Awake.
            if (tool.CurrentState == ToolBase.State.Boosted)
            {
                contraptionLevel.color = boostedLevelColor;
            }
            else
            {
                contraptionLevel.color = normalLevelColor;
            }
            contraptionLevel.text = $"<sprite=\"iconsUI\" name=\"lvl\">{selectedTool.ActiveLevel.ToString()}";
            contraptionIcon.sprite = selectedTool.icon;

            // The bar shows the position inside the current ten-level tier. The multiplier texts
            // show the tool's tier multiplier and that value plus one.
            if (tool.CurrentLevel < 10)
            {
                progressBar.fillAmount = 0.1f * tool.CurrentLevel;
                currentTierMultiplierText.text = "x" + tool.CalculateTierMultiplier();
                nextTierMultiplierText.text = "x" + (tool.CalculateTierMultiplier() + 1);
            }
            else
            {
                // The division by 10 is already whole-number, so Floor changes nothing: level 23
                // gives 23 - 20 = 3, a fill of 0.3, and level 20 gives 0.
                progressBar.fillAmount = 0.1f * (tool.CurrentLevel - (10f * Mathf.Floor(tool.CurrentLevel / 10)));
                currentTierMultiplierText.text = "x" + tool.CalculateTierMultiplier();
                nextTierMultiplierText.text = "x" + (tool.CalculateTierMultiplier() + 1);
            }

            // The rotate button is shown only for a FishVacuum, which is the only type
            // RotateClicked can handle.
            if(tool is FishVacuum)
                rotateButton.gameObject.SetActive(true);
            else
            {
                rotateButton.gameObject.SetActive(false);
            }

            gameObject.SetActive(true);
        }

        public void Close()
        {
            if (WindowClosedEvent != null)
            {
                WindowClosedEvent();
            }

            // The event is raised before the inventory reopens and before selectedTool is cleared.
            UIManager.Instance.contraptionPanel.inventory.Open();

            // Closing a contraption returns its slot's visual effect to the pool and lets go of it.
            if(this.selectedTool != null && this.selectedTool is ContraptionBase)
            {
                Globals.Instance.Pools.ToolEffectPool.ReturnObjectToPool(this.selectedTool.Slot.VisualEffect);
                this.selectedTool.Slot.VisualEffect = null;
            }

            selectedTool = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Rechecks the fish count itself instead of relying on the button state set in Update.
        /// </summary>
        public void UpgradeClicked()
        {
            if (Globals.Instance.GameManager.GetFishCollected() >= selectedTool.CurrentCost)
            {
                Globals.Instance.Player.ContraptionManager.UpgradeTool(selectedTool);
                // Reopening with the same tool redraws the level, price, bar and tier texts after
                // the upgrade.
                Open(selectedTool);
                // The level is read after UpgradeTool, so levels 10, 20 and so on play the
                // PerkUpgradeMaxed clip and every other level plays PerkUpgrade.
                if(selectedTool.CurrentLevel % 10 != 0)
                    Globals.Instance.AudioManager.PlayAudio(_audioSource, "PerkUpgrade", AudioManager.AudioType.Effects);
                else
                {
                    Globals.Instance.AudioManager.PlayAudio(_audioSource, "PerkUpgradeMaxed", AudioManager.AudioType.Effects);
                }
            }
        }

        public void RotateClicked()
        {
            // The cast yields null unless the tool is a FishVacuum. Open shows the rotate button
            // only for that type.
            FishVacuum vac = selectedTool as FishVacuum;
            Globals.Instance.AudioManager.PlayAudio(_audioSource, "ButtonOpen", AudioManager.AudioType.Effects);

            vac.RotateClicked();
        }


    }
}
