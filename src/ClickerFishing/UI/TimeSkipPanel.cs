/*
 * Runs the time-skip popup, which offers the skip either as a normal button or as a rewarded-ad
 * button. When fewer than three ads have been watched and no video is ready, Open starts a
 * coroutine that requests a video up to three times, three seconds apart. If none arrives, the ad
 * option is hidden until the next Open; AdAvailable ends the wait early when a rewarded video
 * becomes available. PanelOpenedEvent reports opening and closing to listeners, and PlayEffect
 * locks player input for the effect's duration.
 */
using ClickerFishing.Audio;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using ClickerFishing.Shop;
using UnityEngine;
using UnityEngine.UI;
using ClickerFishing.Systems;

namespace ClickerFishing.UI
{
    public class TimeSkipPanel : MonoBehaviour, IPanel
    {
        /// <summary>
        /// Raised with true just before the panel activates, and with false when Close runs on an
        /// active panel.
        /// </summary>
        public delegate void PanelOpened(bool opened);

        public event PanelOpened PanelOpenedEvent;
        [SerializeField]
        private TextMeshProUGUI titleText;
        public TimeSkipEffect timeSkipEffect;

        public GameObject skip01Normal;
        public GameObject skip01Ad;
        public Transform loadingIcon;
        public Image adIcon;

        /// <summary>
        /// Set when ad requests give up; Open resets it, so each opening tries again.
        /// </summary>
        private bool dontShowAd = false;

        /// <summary>
        /// True while RequestAds is waiting; cleared when it finishes or when AdAvailable sees a
        /// rewarded video.
        /// </summary>
        bool _requestingAd = false;
        public bool RequestingAd { get { return _requestingAd; } }

        public void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            if (PanelOpenedEvent != null)
                PanelOpenedEvent(false);

            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose", AudioManager.AudioType.UI);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            dontShowAd = false;

            if (UIManager.Instance.hud.ArePopupsOpen())
                UIManager.Instance.hud.ClosePopups();

            if (gameObject.activeInHierarchy)
            {
                Close();
            }
            else if (!gameObject.activeInHierarchy)
            {
                if (PanelOpenedEvent != null)
                    PanelOpenedEvent(true);

                gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", AudioManager.AudioType.UI);
            }

            titleText.text = Language.Get("Time_Skip_Title");

            // Uses the same watched-count cap of 3 that RefreshButtons uses to offer the ad
            // button.
            if (!Systems.Global.Instance.AdManager.Ads.CanShowRewarded && Systems.Global.Instance.CurrentGameData.timeSkipAdsWatched < 3) StartCoroutine(RequestAds());
            RefreshButtons();
        }

        /// <summary>
        /// Runs as a coroutine on this panel, so Unity stops it if the panel is deactivated. Each
        /// pass waits three seconds before requesting, giving at most three requests over about
        /// nine seconds.
        /// </summary>
        IEnumerator RequestAds()
        {
            if (Systems.Global.Instance.AdManager.Ads.CanShowRewarded) yield break;
            if(Systems.Global.Instance.AdManager.Ads.AdRequestCallback != null) Systems.Global.Instance.AdManager.Ads.AdRequestCallback.AdAvailableEvent += AdAvailable;

            Debug.Log("TIMESKIPPANEL: REQUESTING STARTED");
            _requestingAd = true;
            int requestCount = 0;

            while (!Systems.Global.Instance.AdManager.Ads.CanShowRewarded && requestCount < 3)
            {
                yield return new WaitForSeconds(3f);
                Debug.Log("TIMESKIPPANEL: REQUEST");
                Systems.Global.Instance.AdManager.Ads.RequestVideo();
                requestCount++;
            }

            // If no video became available, dontShowAd makes RefreshButtons show the normal
            // button, and the availability listener is removed.
            if (Systems.Global.Instance.AdManager.Ads.CanShowRewarded) ShowLoadingIcon(false);
            else
            {
                ShowLoadingIcon(false);
                dontShowAd = true;
                RefreshButtons();
                if (Systems.Global.Instance.AdManager.Ads.AdRequestCallback != null) Systems.Global.Instance.AdManager.Ads.AdRequestCallback.AdAvailableEvent -= AdAvailable;
            }

            _requestingAd = false;
        }

        /// <summary>
        /// Only rewarded videos count; any other format leaves the listener attached.
        /// </summary>
        void AdAvailable(FyberPlugin.AdFormat format)
        {
            if (format == FyberPlugin.AdFormat.REWARDED_VIDEO)
            {
                _requestingAd = false;
                ShowLoadingIcon(false);
                Systems.Global.Instance.AdManager.Ads.AdRequestCallback.AdAvailableEvent -= AdAvailable;
                RefreshButtons();
            }
        }

        public void ShowLoadingIcon(bool show)
        {
            loadingIcon.gameObject.SetActive(show);
            adIcon.enabled = !show;
        }

        public void PlayEffect(float duration)
        {
            timeSkipEffect.PlayEffect(duration);
            // The lock timer runs on the input manager rather than on this panel, so it keeps
            // running if the panel closes.
            Globals.Instance.Player.InputManager.StartCoroutine(Globals.Instance.Player.InputManager.InputLockTimer(duration));
        }

        public void BoostPurchasePressed(Shop.Shop.BoostType type)
        {
            // RefreshButtons is passed to the shop as a callback, so the skip buttons can be
            // redrawn after the purchase.
            Shop.Shop.PurchaseBoost(type, RefreshButtons);
        }

        private void RefreshButtons()
        {
            // The ad button is shown while fewer than 3 ads have been watched and the requests
            // have not given up.
            if(Systems.Global.Instance.CurrentGameData.timeSkipAdsWatched < 3 && !dontShowAd)
            {
                skip01Normal.SetActive(false);
                skip01Ad.SetActive(true);
            }
            else
            {
                skip01Normal.SetActive(true);
                skip01Ad.SetActive(false);
            }
        }
    }
}
