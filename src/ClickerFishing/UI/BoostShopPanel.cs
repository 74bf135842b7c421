/*
 * Runs the rain boost panel, which shows the rain time left, the rain multiplier and a rewarded-ad
 * offer that adds rain for each video, up to five ads. Open loads the saved ad count and toggles
 * the panel. When no video is ready, Open starts RequestAds, which retries up to three times and
 * hands off to AdAvailable when a video arrives. WatchAdPressed either counts an ad at once or
 * subscribes AdFinished, which counts it after the video closes. Both paths write the count back
 * to the save data and refresh the text through SetAdString, and _requestingAd blocks ad presses
 * while requests are pending.
 */
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class BoostShopPanel : MonoBehaviour, IPanel
    {
        public string multiplierText;

		[SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
		private TextMeshProUGUI multiplierTextField;
        [SerializeField]
		private RectTransform adButtonContainer;
        [SerializeField]
		private GameObject adButton;
        public Transform rain1hButton;
        [SerializeField]
		private TextMeshProUGUI rainDurationText;
        [SerializeField]
		private TextMeshProUGUI watchAdsText;
        [SerializeField]
		private string watchAdsMultipleString;
        [SerializeField]
		private string watchAdsOneString;
        [SerializeField]
		private Transform loadingIcon;
        [SerializeField]
		private Image adIcon;
        public Transform closeButton;

        /// <summary>
        /// Cached in Awake; Update polls it every frame for the time left, and the ad paths call
        /// ActivateBuff on it.
        /// </summary>
        private Rain rainEvent;

        private int adsWatchedCount;
        /// <summary>
        /// Cap on counted ads: WatchAdPressed stops counting once adsWatchedCount reaches it, and
        /// the ad that brings the count to it gets the longer bonusRainDuration.
        /// </summary>
        private const int adsForBonusRain = 5;
        private const float bonusRainDuration = 72000;

        /// <summary>
        /// Starts at -1 so the first Update writes the text unless the rain reports exactly -1;
        /// after that the label is rewritten only when the value changes.
        /// </summary>
        private float rainDurationLeft = -1;

        public bool RequestingAd { get { return _requestingAd; } }

        /// <summary>
        /// Set while RequestAds is retrying and cleared when it ends or AdAvailable fires; while it
        /// is set, WatchAdPressed only shows the spinner.
        /// </summary>
        bool _requestingAd;

        public delegate void PanelOpened(bool opened);
        /// <summary>
        /// Raised with true just before Open activates the panel, and with false in Close before
        /// the panel is deactivated.
        /// </summary>
        public event PanelOpened PanelOpenedEvent;

        private void Awake()
        {
            rainEvent = Globals.Instance.EventManager.rainEvent;
        }

        private void Update()
        {
            var rainDuration = rainEvent.GetDurationLeft();

            if(rainDurationLeft != rainDuration)
            {
                rainDurationLeft = rainDuration;
                rainDurationText.text = Language.GetWithParams("Rain_Remaining", new object[] { NumberFormatter.FormatTimeLeft(rainDurationLeft, 3) });
            }
        }

        public void Close()
        {
            // Returning early keeps the close sound and PanelOpenedEvent(false) from firing when
            // the panel is already hidden.
            if (!gameObject.activeInHierarchy)
                return;

            if (PanelOpenedEvent != null)
            {
                PanelOpenedEvent(false);
            }

            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose", Audio.AudioManager.AudioType.UI);

            gameObject.SetActive(false);
        }

        public void Open()
        {

            // The ad count is loaded first so that SetAdString at the end shows the saved
            // progress.
            Load();

            if (UIManager.Instance.hud.ArePopupsOpen())
                UIManager.Instance.hud.ClosePopups();

            // Open toggles: a second call closes the panel, yet the ad request and text setup
            // below still run in both cases.
            if (gameObject.activeInHierarchy)
            {
                Close();
            }
            else if (!gameObject.activeInHierarchy)
            {
                if (PanelOpenedEvent != null)
                {
                    PanelOpenedEvent(true);
                }

                gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", Audio.AudioManager.AudioType.UI);
            }

            // Requests start only when the ad system exists and no rewarded video is ready yet.
            if (Systems.Global.Instance.AdManager.Ads != null && Systems.Global.Instance.AdManager.Ads.CanShowRewarded == false)
                StartCoroutine(RequestAds());

            title.text = Language.Get("Rain_Title");
            multiplierTextField.text = FormatDescription();
            RefreshAdButton();
            SetAdString();
        }

        private void RefreshAdButton()
        {
            // With a video ready, the container is 247.7 high and the rain button sits at y 58.8
            // to make room for the ad button. Without one, the container shrinks to 150, the rain
            // button moves to y 3 and the ad button is hidden.
            bool canShow = Systems.Global.Instance.AdManager.Ads.CanShowRewarded;
            adButtonContainer.sizeDelta = new Vector2(adButtonContainer.sizeDelta.x, canShow ? 247.7f : 150f);
            rain1hButton.localPosition = new Vector2(rain1hButton.localPosition.x, canShow ? 58.8f : 3);
            adButton.SetActive(canShow);
        }

        /// <summary>
        /// Asks for a rewarded video up to three times, waiting 3 seconds after each request, so it
        /// gives up after about 9 seconds. The loop ends early once a video is ready. If none
        /// arrives, the ad button and its text are hidden and the AdAvailable handler is removed;
        /// on success the handler stays subscribed and removes itself when it fires.
        /// </summary>
        private IEnumerator RequestAds()
        {
            if (Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
                yield break;

            // Subscribed so that an availability callback can end the waiting state before the
            // loop does.
            if (Systems.Global.Instance.AdManager.Ads.AdRequestCallback != null)
                Systems.Global.Instance.AdManager.Ads.AdRequestCallback.AdAvailableEvent += AdAvailable;

            Debug.Log("RAINPANEL: REQUESTING STARTED");
            _requestingAd = true;
            int requestCount = 0;
            while (Systems.Global.Instance.AdManager.Ads.CanShowRewarded == false && requestCount < 3)
            {
                Debug.Log("RAINPANEL: REQUEST");
                Systems.Global.Instance.AdManager.Ads.RequestVideo();
                requestCount++;
                yield return new WaitForSeconds(3f);
            }

            if (Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
                ShowLoadingIcon(false);
            else
            {
                ShowLoadingIcon(false);
                adButton.gameObject.SetActive(false);
                watchAdsText.text = string.Empty;
                if (Systems.Global.Instance.AdManager.Ads.AdRequestCallback != null)
                    Systems.Global.Instance.AdManager.Ads.AdRequestCallback.AdAvailableEvent -= AdAvailable;
            }

            _requestingAd = false;

        }

        /// <summary>
        /// Only rewarded video availability is handled; other formats are ignored. It clears the
        /// request flag, hides the spinner, refreshes the ad text and unsubscribes itself.
        /// </summary>
        private void AdAvailable(FyberPlugin.AdFormat format)
        {
            if (format == FyberPlugin.AdFormat.REWARDED_VIDEO)
            {
                _requestingAd = false;
                ShowLoadingIcon(false);
                SetAdString();
                StopCoroutine(RequestAds());
                Systems.Global.Instance.AdManager.Ads.AdRequestCallback.AdAvailableEvent -= AdAvailable;
            }
        }

        /// <summary>
        /// The spinner and the ad icon are shown alternately, never both at once.
        /// </summary>
        public void ShowLoadingIcon(bool show)
        {
            adIcon.enabled = !show;
            loadingIcon.gameObject.SetActive(show);
        }

        private void SetAdString()
        {
            if (watchAdsText != null)
            {
                // Example: with 0 ads watched the difference is 5 and Rain_Time_Adds1 is used; 2
                // to 4 remaining use Rain_Time_Adds2, and 1 remaining uses Rain_Time_Adds3. At 5
                // watched the difference is 0, which falls to default, clears the text and hides
                // the ad button.
                int adDifference = adsForBonusRain - adsWatchedCount;
                switch (adDifference)
                {
                    case 5:
                        watchAdsText.text = Language.GetWithParams("Rain_Time_Adds1", new object[] { adDifference });
                        adButton.gameObject.SetActive(true);
                        break;
                    case 2:
                    case 3:
                    case 4:
                        watchAdsText.text = Language.GetWithParams("Rain_Time_Adds2", new object[] { adDifference });
                        adButton.gameObject.SetActive(true);
                        break;
                    case 1:
                        watchAdsText.text = Language.GetWithParams("Rain_Time_Adds3", new object[] { adDifference });
                        adButton.gameObject.SetActive(true);
                        break;
                    default:
                        watchAdsText.text = string.Empty;
                        adButton.gameObject.SetActive(false);
                        break;
                }
            }
        }

        private string FormatDescription()
        {
            // Shows twice the RainHat perk multiplier as a positive number with up to two
            // decimals: a multiplier of 1.25 gives "2.5", and 1 gives "2".
            float multiplier = Mathf.Abs(2 * Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.RainHat));
            return string.Format(Language.Get("Rain_Description"), multiplier.ToString("0.##"));
        }

        public void OnClosePressed()
        {
            Close();
        }

        public void WatchAdPressed()
        {
            // Presses made during a pending request, or with no ad system, only show the spinner.
            if (!_requestingAd && Systems.Global.Instance.AdManager.Ads != null)
            {
                if (adsWatchedCount < adsForBonusRain)
                {
                    if (Systems.Global.Instance.AdManager.Ads.AdCallback != null)
                    {
                        // Added once, and only when this press shows a video, so another panel's
                        // video never counts here.
                        if (Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
                        {
                            // Removing before adding keeps AdFinished subscribed at most once,
                            // even after repeated presses.
                            Systems.Global.Instance.AdManager.Ads.AdCallback.AdFinishedEvent -= AdFinished;
                            Systems.Global.Instance.AdManager.Ads.AdCallback.AdFinishedEvent += AdFinished;
                        }
                    }
                    else
                    {
                        // Without an ad callback the ad is counted at once. The count is below 5
                        // before the increment, so it runs from 1 to 5: counts 1 to 4 give a
                        // normal buff, and the fifth gives 5 % 5 == 0 and the bonusRainDuration
                        // buff.
                        if (++adsWatchedCount % adsForBonusRain > 0)
                            rainEvent.ActivateBuff();
                        else
                            rainEvent.ActivateBuff(bonusRainDuration);

                        Systems.Global.Instance.CurrentGameData.rainAdsWatched = adsWatchedCount;
                        SetAdString();
                    }
                    // The video is shown after the handler is attached, so its finish event
                    // reaches AdFinished.
                    if (Systems.Global.Instance.AdManager.Ads.CanShowRewarded)
                    {
                        Systems.Global.Instance.AdManager.Ads.ShowVideo();
                        ShowLoadingIcon(false);
                    }
                    multiplierTextField.text = FormatDescription();

                }
            }
            else
                ShowLoadingIcon(true);
        }

        private void AdFinished(FyberPlugin.AdResult result)
        {
            // Only a video closed after finishing is counted; the same 1-to-5 increment rule as in
            // WatchAdPressed picks the normal or the bonus buff.
            if (result.Message == "CLOSE_FINISHED")
            {
                if (++adsWatchedCount % adsForBonusRain > 0)
                    rainEvent.ActivateBuff();
                else
                    rainEvent.ActivateBuff(bonusRainDuration);

                Systems.Global.Instance.CurrentGameData.rainAdsWatched = adsWatchedCount;
                SetAdString();
            }
            // Unsubscribing whatever the result means each subscription handles a single video.
            Systems.Global.Instance.AdManager.Ads.AdCallback.AdFinishedEvent -= AdFinished;
        }

        public void BoostPurchasePressed(Shop.Shop.BoostType type)
        {
            // Buys with no callback and refreshes the multiplier text at once.
            Shop.Shop.PurchaseBoost(type, null);
            multiplierTextField.text = FormatDescription();
        }

        public void ResetAdsWatched(bool forceReset = false)
        {
            // Resets when forced, or when the saved exit time falls on an earlier local calendar
            // day than now, which makes the five-ad cap daily; the reset is also written to the
            // save data.
            if (forceReset || Systems.Global.Instance.CurrentGameData.timeAtAppExit.Date < DateTime.Now.Date)
            {
                adsWatchedCount = 0;
                Systems.Global.Instance.CurrentGameData.rainAdsWatched = adsWatchedCount;
            }
        }

        public void Load()
        {
            // The count comes from the save data; WatchAdPressed and AdFinished write it back
            // after each counted ad.
            adsWatchedCount = Systems.Global.Instance.CurrentGameData.rainAdsWatched;
        }
    }
}
