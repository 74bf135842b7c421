/*
 * Hosts the lake grid view, whose title names the current lake and is refreshed on every language
 * change. Closing the view also closes its tile, upgrade and info windows, and the salvage panel
 * if it is shown. It then clears the selected grid slot.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class ContraptionViewPanel : MonoBehaviour, IPanel
    {
        public TextMeshProUGUI title;
        public Inventory inventory;
        public ContraptionUpgradePanel contraptionUpgradePanel;
        public ContraptionInfoPanel contraptionInfoPanel;
        public LandTileInfoWindow landTileInfoWindow;
        public SalvagePanel salvagePanel;

        private void Awake()
        {
            // The child lookups include inactive objects and replace whatever the inspector set,
            // so both panels are found even while hidden.
            contraptionUpgradePanel = GetComponentInChildren<ContraptionUpgradePanel>(true);
            contraptionInfoPanel = GetComponentInChildren<ContraptionInfoPanel>(true);
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
        }

        private void UpdateTextFields()
        {
            title.text = string.Format(Language.Get("Grid_Lake"), Globals.Instance.GridManager.currentLake);
        }

        public void Close()
        {
            landTileInfoWindow.Close();
            contraptionUpgradePanel.Close();
            contraptionInfoPanel.Close();
            if (salvagePanel.gameObject.activeInHierarchy)
                salvagePanel.Close();

            Globals.Instance.GridManager.SelectedSlot = null;
            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);
            title.text = string.Format(Language.Get("Grid_Lake"), Globals.Instance.GridManager.currentLake);
        }

        public void ToggleInventory()
        {
            inventory.gameObject.SetActive(!inventory.gameObject.activeInHierarchy);
        }
    }
}
