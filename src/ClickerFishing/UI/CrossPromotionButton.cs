/*
 * On Android, tries to launch another installed app by the bundle id held by the parent
 * CrossPromotionPopup, and opens that popup instead when launching fails.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class CrossPromotionButton : MonoBehaviour
    {
        private CrossPromotionPopup popup;

        private void Awake()
        {
            popup = GetComponentInParent<CrossPromotionPopup>();
        }

        // On Button Pressed
        public void OnPlayClicked()
        {
            CheckForApp();
        }

        /// <summary>
        /// Uses Unity's AndroidJavaClass bridge to reach the current activity's PackageManager. Any
        /// Java-side failure, such as the package not being installed, lands in the catch, which
        /// opens the popup.
        /// </summary>
        public void CheckForApp()
        {
            var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

            AndroidJavaObject launchIntent = null;
            try
            {
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", popup.bundleId);
                ca.Call("startActivity", launchIntent);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
                popup.Open();
            }
        }
    }
}
