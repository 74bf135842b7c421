/*
 * Holds the main view's HUD buttons for other code to reach; Open and Close only show or hide the
 * whole view.
 */
using ClickerFishing.Systems;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class MainViewPanel : MonoBehaviour, IPanel
    {
        public InvestingButton investingButton;

        public GoldenLandButton goldenLandButton;

        public RainButton rainButton;

        public TapEventButton tapEventButton;

        public LakeButton lakeButton;

        public PopupButton timeSkipButton;

        public PopupButton ascensionButton;

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }
    }
}
