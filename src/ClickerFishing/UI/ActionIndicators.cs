/*
 * Holds two public references, a perk panel and a grid manager, with no behaviour.
 */
using UnityEngine;

namespace ClickerFishing.UI
{
    public class ActionIndicators : MonoBehaviour
    {
        public UpgradeViewPanel perkPanel;
        public GridManager gridManager;
    }
}
