/*
 * Shows the name, base cost, icon and localized description of one tool type, found by scanning
 * the player's tackle or contraption list for the first entry of that type. Open(type) closes the
 * land tile window and the upgrade panel, fills the fields and hides the inventory while the panel
 * is shown. Close raises WindowClosedEvent, clears the remembered type and reopens the inventory.
 * The remembered type lets a language change rebuild the texts, and Tool.Null marks a closed panel
 * so that rebuild is skipped.
 */
using ClickerFishing.Data;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class ContraptionInfoPanel : MonoBehaviour, IPanel
    {
        public delegate void WindowClosed();
        public event WindowClosed WindowClosedEvent;

        public TextMeshProUGUI toolName;
        public TextMeshProUGUI costText;
        public TextMeshProUGUI toolCost;
        public TextMeshProUGUI toolLevel;
        public TextMeshProUGUI contraptionMainStat;
        public TextMeshProUGUI toolDescription;

        public Image toolIcon;

        /// <summary>
        /// Set by each lookup and reset to Tool.Null by Close, so UpdateTextFields only redraws
        /// while a type is shown.
        /// </summary>
        private ToolBase.Tool _currentToolType;

        private void Awake()
        {
            // The handler stays registered after the panel is deactivated; UpdateTextFields relies
            // on the Tool.Null check to do nothing then.
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
        }
        private void UpdateTextFields()
        {
            if (_currentToolType != ToolBase.Tool.Null)
            {
                GetRelatedContraptionInfo(_currentToolType);
            }
        }

        public void Close()
        {
            if (WindowClosedEvent != null)
            {
                WindowClosedEvent();
            }
            // Reset after the event is raised, so handlers still see the shown type.
            _currentToolType = ToolBase.Tool.Null;
            gameObject.SetActive(false);
            UIManager.Instance.contraptionPanel.inventory.Open();
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Open(ToolBase.Tool type)
        {
            // The upgrade panel's Close reopens the inventory, so the inventory is hidden only
            // after these closes have run.
            UIManager.Instance.contraptionPanel.landTileInfoWindow.Close();
            UIManager.Instance.contraptionPanel.contraptionUpgradePanel.Close();
            GetRelatedContraptionInfo(type);
            gameObject.SetActive(true);
            UIManager.Instance.contraptionPanel.inventory.gameObject.SetActive(false);
        }

        private void GetRelatedContraptionInfo(ToolBase.Tool type)
        {

            _currentToolType = type;
            ToolBase selectedTool = null;

            switch (type)
            {
                case ToolBase.Tool.FishHook:
                case ToolBase.Tool.FishTrap:
                case ToolBase.Tool.FishNet:
                {
                    // Takes the first tackle whose toolType matches; the inner break stops the
                    // scan there.
                    foreach (FishingTackleBase tackle in Globals.Instance.Player.ContraptionManager.toolList.fishingTackleList)
                    {
                        if (tackle.toolType == type)
                        {
                            selectedTool = tackle;
                            // The description is built in three passes: wrap it in the info
                            // material, wrap its own {0} and {1} in the stat material, then put in
                            // the numbers.
                            string text = "<material=\"contraptionInfo\">{0}</material>";
                            text = string.Format(text, 
                                Language.Get(selectedTool.descriptionKey));
                            // Passing placeholder strings as the arguments keeps {0} and {1} in
                            // the text. For example, "Adds {0} per tap" becomes "Adds
                            // <material="ContraptionStat">{0}</material> per tap" inside the outer
                            // material tag.
                            text = string.Format(text,
                                "<material=\"ContraptionStat\">{0}</material>",
                                "<material=\"ContraptionStat\">{1}</material>");
                            // The last pass fills {0} with the per-tap change and {1} with the
                            // per-second change, e.g. 2 gives "...ContraptionStat">2</material>
                            // per tap".
                            text = string.Format(text, 
                                (selectedTool as FishingTackleBase).fishPerTapChange,
                                (selectedTool as FishingTackleBase).fishPerSecondChange);
                            toolDescription.text = text;
                            costText.text = Language.Get("Grid_Cost");
                            // Line-break markers from the localized text are turned into real
                            // newlines only after formatting.
                            toolDescription.text = toolDescription.text.Replace("<NEWLINE>", "\n");
                            break;
                        }
                    }

                    break;
                }
                case ToolBase.Tool.FishVacuum:
                case ToolBase.Tool.Amplifier:
                case ToolBase.Tool.Humidifier:
                {
                    // Same first-match search as for tackle, over the contraption list.
                    foreach (ContraptionBase contraption in Globals.Instance.Player.ContraptionManager.toolList.contraptionList)
                    {
                        if (contraption.toolType == type)
                        {
                            selectedTool = contraption;
                            // The boost a level adds fills the text's {0}, as the tackle's changes do above.
                            toolDescription.text = string.Format(Language.Get(selectedTool.descriptionKey), contraption.levelBoostChange);
                            costText.text = Language.Get("Grid_Cost");
                            toolDescription.text = toolDescription.text.Replace("<NEWLINE>", "\n");
                            break;
                        }
                    }

                    break;
                }
            }

            // This needs a match above: for Tool.Null or any type without a list entry,
            // selectedTool is still null here.
            toolName.text = Language.Get(selectedTool.toolNameKey);
            // Shows the base cost, not the cost at any level; the cast drops the fraction, so
            // 1500.7 shows as 1500.
            toolCost.text = NumberFormatter.FormatNumber((long)selectedTool.baseCost);
            toolIcon.sprite = selectedTool.icon;
        }
    }
}
