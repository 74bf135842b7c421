/*
 * Adds nothing to ViewButton, so it behaves exactly like its base.
 */
using ClickerFishing.UI;
using ClickerFishing.Systems;
using UnityEngine.UI;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class LakeViewButton : ViewButton
    {
        // Does not override OnButtonPressed
    }
}
