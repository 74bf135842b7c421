/*
 * Shows the gold fish bowl shop panel, which Open toggles only once in-app purchasing reports it
 * is initialized. Purchases of the bowl go to the bowl object, and every other purchase type goes
 * to the shop.
 */
using ClickerFishing.Audio;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class BowlPanel : MonoBehaviour, IPanel
    {
        public GoldFishBowl bowl;

        public void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            gameObject.SetActive(false);
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose", AudioManager.AudioType.UI);
        }

        public void Open()
        {
            // Until purchasing is initialized, calls to Open are ignored.
            if (Globals.Instance.FrameworkBindings.InAppPurchase.Initialized)
            {
                if (UIManager.Instance.hud.ArePopupsOpen())
                    UIManager.Instance.hud.ClosePopups();

                if (gameObject.activeInHierarchy)
                {
                    Close();
                }
                else if (!gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(true);
                }
            }
        }

        private void OnEnable()
        {
            // The opening sound plays from this panel's own AudioSource on every activation, not
            // from the HUD source that Close uses.
            Globals.Instance.AudioManager.PlayAudio(GetComponent<AudioSource>(), false);
        }

        public void PurchasePressed(Shop.Shop.PurchaseType typeToPurchase)
        {
            if (typeToPurchase == Shop.Shop.PurchaseType.FishBowl)
                bowl.OnPurchasePressed();
            else
                Shop.Shop.PurchaseGoldFish(typeToPurchase);
        }
    }
}
