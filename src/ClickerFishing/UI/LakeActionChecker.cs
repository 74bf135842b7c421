/*
 * Polls the lake every checkInterval seconds and counts the actions the player can currently
 * afford. These are buying a new water slot, clearing the gold slot that is set to clear, and
 * buying each player tool. The notification badge shows that count, or is hidden when the count is
 * zero.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class LakeActionChecker : MonoBehaviour
    {
        public float checkInterval = 2f;
        public Transform notification;
        public GridManager gridManager;
        public ToolManager toolManager;
        
        private float _eventTime;
        private int _actionsAvailableCount;

        private void Awake()
        {
            // Starting the clock here delays the first check by one full interval after the object
            // wakes.
            _eventTime = Time.time;
        }

        private void Update()
        {
            if (Time.time - _eventTime >= checkInterval)
            {
                // The count is rebuilt from zero on every check, so it never accumulates across
                // intervals.
                _actionsAvailableCount = 0;
                
                CheckTiles();
                CheckTools();
                UpdateIndicator();
                _eventTime = Time.time;
            }
        }

        private void CheckTiles()
        {
            // A new water slot counts only while more slots are still required to move and its
            // price fits the current fish.
            if (gridManager.SlotsRequiredToMove > 0 && gridManager.NewWaterSlotPrice <= Globals.Instance.GameManager.GetFishCollected())
            {
                _actionsAvailableCount++;
            }

            // The gold slot adds at most one action: either it is ready to break, or its price
            // fits the player's gold fish.
            if(gridManager.GoldSlotSetToClear != null && gridManager.GoldSlotSetToClear.ReadyToBreak ||
            gridManager.GoldSlotSetToClear != null && gridManager.GoldSlotSetToClear.GoldSlotPrice <= Globals.Instance.GameManager.GoldFish) 
            {
                _actionsAvailableCount++;
            }
        }

        private void CheckTools()
        {
            // Every affordable player tool adds one, so three affordable tools add three to the
            // badge count.
            foreach (var tool in toolManager.playerTools)
            {
                if (tool.CurrentCost <= Globals.Instance.GameManager.GetFishCollected())
                {
                    _actionsAvailableCount++;
                }
            }
        }

        private void UpdateIndicator()
        {
                        
            if (_actionsAvailableCount < 1)
            {
                notification.gameObject.SetActive(false);
            }
            else
            {
                notification.gameObject.SetActive(true);
                notification.GetComponentInChildren<TextMeshProUGUI>(true).text = _actionsAvailableCount.ToString();
            }
        }
    }
}
