/*
 * Promotes another app. Open toggles a popup whose button layout depends on whether the one-time
 * cross-promotion reward was already granted. CheckForApp tries to launch the app through
 * Android's package manager and falls back to this popup when that throws. OpenStoreURL grants the
 * reward once, records analytics and opens the store page.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class CrossPromotionPopup : MonoBehaviour, IPanel
    {
        public string bundleId;
        public string playStoreURL;
        public string iosURL;

        public TextMeshProUGUI title;
        public TextMeshProUGUI buttonText;
        public TextMeshProUGUI rewardText;
        public GameObject note;
        public RectTransform buttonTransform;
        
        public void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose", Audio.AudioManager.AudioType.UI);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            // Open toggles; sound, text and layout below run only when this call opens the popup.
            if (gameObject.activeInHierarchy)
            {
                Close();
                return;
            }
            else
            {
                if (UIManager.Instance.hud.ArePopupsOpen())
                    UIManager.Instance.hud.ClosePopups();

                gameObject.SetActive(true);
            }

            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", Audio.AudioManager.AudioType.UI);
            UpdateTextFields();

            // Once rewarded, the reward note is hidden and the button moves to x 340; otherwise
            // the button sits at x 184.1 beside the note.
            if (Global.Instance.CurrentGameData.crossPromoRewarded)
            {
                note.gameObject.SetActive(false);
                Vector2 newPosition = buttonTransform.anchoredPosition;
                newPosition.x = 340f;
                buttonTransform.anchoredPosition = newPosition;
            }
            else
            {
                Vector2 newPosition = buttonTransform.anchoredPosition;
                newPosition.x = 184.1f;
                buttonTransform.anchoredPosition = newPosition;
            }
        }

        public void CheckForApp()
        {

            // Reference to the UnityPlayer class
            var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            // Reference to the activity the UnityPlayer provide (i.e. your app main activity)
            var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");


            // .... Something to get a reference to the PackageManager instance
            var packageManager = activity.Call<AndroidJavaObject>("getPackageManager");

            // .... Something to to check for an application with a given package name
            AndroidJavaObject intent = null;
            // A failure in either Java call lands in the catch, which logs the message and shows
            // the popup instead.
            try
            {
                intent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleId);
                activity.Call("startActivity", intent);
                // The true flag records a successful app launch; OpenStoreURL reports false.
                Globals.Instance.FrameworkBindings.Analytics.IdleAnimalsOpened(true, Global.Instance.CurrentGameData.landsTransformed);
            }
            catch(System.Exception e)
            {
                Debug.Log(e.Message);
                // Open toggles, so if the popup is already showing, this call closes it.
                Open();
            }

            
        }

        public void OpenStoreURL()
        {
            // The saved flag makes the 10 gold fish reward a one-time grant, however often the
            // store page is opened.
            if (!Global.Instance.CurrentGameData.crossPromoRewarded)
            {
                Global.Instance.CurrentGameData.crossPromoRewarded = true;
                Globals.Instance.GameManager.GoldFish += 10;
            }
            Globals.Instance.FrameworkBindings.Analytics.IdleAnimalsOpened(false, Global.Instance.CurrentGameData.landsTransformed);
            Application.OpenURL(playStoreURL);
            UIManager.Instance.idleAnimalsPopup.Close();
        }

        private void UpdateTextFields()
        {
            title.text = Language.Get("Promotion_Title");
            buttonText.text = Language.Get("Promotion_Button");
            rewardText.text = Language.Get("Promotion_Reward");
        }
    }
}
