/*
 * Handles salvaging a placed tool. OpenSalvagePanel records a grid slot and an inventory item,
 * then shows half the tool's last upgrade cost as the refund. OnSalvagePressed pays that refund,
 * removes the tool, and puts a fresh tool of the item's type in the same slot, charging its base
 * cost. Close clears the stored slot and item, so salvaging must happen while the panel is open.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class SalvagePanel : MonoBehaviour, IPanel
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI refundText;
        public TextMeshProUGUI description1;
        public TextMeshProUGUI description2;

        private GridSlot gridSlotToHandle;
        private InventoryItem itemToHandle;

        public void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            // Dropped so that a later open cannot act on a stale slot.
            gridSlotToHandle = null;
            itemToHandle = null;
            gameObject.SetActive(false);
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose",
                AudioManager.AudioType.UI);
        }

        public void Open()
        {
            gameObject.SetActive(true);
            title.text = Language.Get("Salvage_Title");
            description1.text = Language.Get("Salvage_Description_1");
            description2.text = Language.Get("Salvage_Description_2");
        }

        /// <summary>
        /// Both arguments are stored before UpdateInfo, which reads the slot's tool to compute the
        /// refund.
        /// </summary>
        public void OpenSalvagePanel(GridSlot gridSlot, InventoryItem item)
        {
            gridSlotToHandle = gridSlot;
            itemToHandle = item;

            UpdateInfo();

            Open();
        }

        public void OnSalvagePressed()
        {
            ToolBase currentTool = gridSlotToHandle.tool;

            // Decimal division keeps fractions: a last upgrade cost of 25 refunds 12.5.
            decimal refundAmount = currentTool.LastUpgradeCost / 2;
            Globals.Instance.GameManager.AddFish(refundAmount);

            // The old tool leaves the player's list and its object is destroyed before the slot is
            // cleared and slot types are recomputed, so the new tool is placed on an empty slot.
            Globals.Instance.Player.ContraptionManager.playerTools.Remove(currentTool);
            gridSlotToHandle.DestroyContraption();
            Globals.Instance.GridManager.ClearSlot(gridSlotToHandle, true);
            Globals.Instance.GridManager.UpdateSlotTypes();
            ToolBase tool = Globals.Instance.Player.ContraptionManager.CreateTool(itemToHandle.toolType, gridSlotToHandle, null);
            Globals.Instance.GridManager.PlaceContraptionToSlot(gridSlotToHandle, tool);
            // With a last upgrade cost of 1000 and a base cost of 50, the player gains 500 and
            // then pays 50, a net gain of 450.
            Globals.Instance.GameManager.DecreaseFishCollected((decimal)tool.baseCost);

            Close();
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ContraptionSelect05", AudioManager.AudioType.Effects);
        }

        private void UpdateInfo()
        {
            decimal costRefund = gridSlotToHandle.tool.LastUpgradeCost / 2;
            refundText.text = string.Format("<sprite=\"iconsUI\" name=\"fish02\">{0}", NumberFormatter.FormatNumber(costRefund));
        }
    }
}
