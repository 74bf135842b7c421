/*
 * Shows how many fish were produced while the player was away and offers a rewarded video that
 * adds a bonus on top. Open closes any HUD popups and, if no video is ready, starts RequestAds,
 * which retries the request and listens for the provider's availability event. SetFishesGained
 * decides whether the ad button shows. WatchAdPressed either plays a ready video, with the bonus
 * credited in AdFinished, or starts another request behind a loading icon.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using FyberPlugin;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class FishGainedAfkPanel : MonoBehaviour, IPanel
    {
        [SerializeField]
        private TextMeshProUGUI fishesText;

        [SerializeField]
        private TextMeshProUGUI adDescriptionText;

        [SerializeField]
        private GameObject okButton;

        [SerializeField]
        private GameObject adButton;

        [SerializeField]
        private RectTransform container;

        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI caughtText;

        [SerializeField]
        private TextMeshProUGUI buttonText;

        [SerializeField]
        private Image adIcon;

        [SerializeField]
        private Transform loadingIcon;

        [SerializeField]
        private TextMeshProUGUI multiplierText;

        /// <summary>
        /// These hold the amount shown and the bonus credited after an ad. Once the bonus is paid,
        /// SetFishesGained is called again with the sum and a zero bonus, which hides the ad
        /// button.
        /// </summary>
        private decimal _fishGained;
        private decimal _adBonus;

        /// <summary>
        /// True only while the retry loop in RequestAds runs. While it is set, a press of the ad
        /// button only shows the loading icon.
        /// </summary>
        private bool _requestingAd;

        public bool RequestingAd
        {
            get { return this._requestingAd; }
        }

        private void OnDisable()
        {
            this.StopAllCoroutines();
        }

        public void Open()
        {
            if (UIManager.Instance.hud.ArePopupsOpen())
            {
                UIManager.Instance.hud.ClosePopups();
            }

            this.gameObject.SetActive(true);

            // A null Ads object skips the request entirely, and a video that is already loaded
            // needs no request.
            if (Global.Instance.AdManager.Ads != null && !Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                this.StartCoroutine(this.RequestAds());
            }
            this.titleText.text = Language.Get("IdleProduction_Title");
            this.caughtText.text = Language.Get("IdleProduction_Caught");
            this.buttonText.text = Language.Get("IdleProduction_Button");
        }

        public void Close()
        {
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose", AudioManager.AudioType.UI);
            this.gameObject.SetActive(false);
        }

        public void SetFishesGained(decimal fishGained, decimal adBonus)
        {
            this._fishGained = fishGained;
            this._adBonus = adBonus;
            this.fishesText.text = "<sprite=\"iconsUI\" name=\"fish02\">" +
                                   NumberFormatter.FormatNumber(this._fishGained);

            var showAdButton = false;
            if (Global.Instance.AdManager != null)
            {
                // The button only appears when there is a positive bonus to pay; with a bonus of 0
                // it stays hidden.
                showAdButton = this._adBonus > 0;
            }

            this.ShowAdButton(showAdButton);
        }

        private IEnumerator RequestAds()
        {
            this.ShowAdButton(true);
            if (Global.Instance.AdManager.Ads.AdRequestCallback != null)
            {
                Global.Instance.AdManager.Ads.AdRequestCallback.AdAvailableEvent += this.AdAvailable;
            }

            if (Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                yield break;
            }

            Debug.Log("FISHGAINS: REQUESTING STARTED");
            this._requestingAd = true;
            var requestCount = 0;
            // Waits three seconds before each request and gives up after three requests, so the
            // button is hidden after about nine seconds without a video.
            while (!Global.Instance.AdManager.Ads.CanShowRewarded && requestCount < 3)
            {
                yield return new WaitForSeconds(3);
                Debug.Log("FISHGAINS: REQUEST");
                Global.Instance.AdManager.Ads.RequestVideo();
                requestCount++;
            }

            if (Global.Instance.AdManager.Ads.CanShowRewarded)
            {
                this.ShowAdButton(true);
            }
            else
            {
                // On failure the availability listener is removed, so a later ad no longer changes
                // this panel.
                this.ShowLoadingIcon(false);
                this.ShowAdButton(false);
                if (Global.Instance.AdManager.Ads.AdRequestCallback != null)
                {
                    Global.Instance.AdManager.Ads.AdRequestCallback.AdAvailableEvent -= this.AdAvailable;
                }
            }
            this._requestingAd = false;
        }

        private void ShowLoadingIcon(bool show)
        {
            this.loadingIcon.gameObject.SetActive(show);
            this.adIcon.enabled = !show;
            this.multiplierText.enabled = !show;
        }

        private void ShowAdButton(bool show)
        {
            this.adButton.SetActive(show);
            adDescriptionText.text = Language.Get("IdleProduction_Description");
            this.adDescriptionText.gameObject.SetActive(show);
            // The panel is 38 units taller when the ad description is shown, and the OK button
            // moves 120 units left to sit beside the ad button instead of centred.
            this.container.sizeDelta = new Vector2(this.container.sizeDelta.x, show ? 576.6f : 538.6f);
            this.okButton.transform.localPosition = new Vector3(show ? -120 : 0, this.okButton.transform.localPosition.y, 0);
        }

        public void OkPressed()
        {
            this.Close();
        }

        public void WatchAdPressed()
        {
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", AudioManager.AudioType.UI);
            if (!this._requestingAd && Global.Instance.AdManager.Ads != null)
            {
                // With a completion callback available, the bonus is paid in AdFinished; without
                // one, it is paid at once before the video is shown.
                if (Global.Instance.AdManager.Ads.AdCallback != null && Global.Instance.AdManager.Ads.CanShowRewarded)
                {
                    Global.Instance.AdManager.Ads.AdCallback.AdFinishedEvent += this.AdFinished;
                }
                else
                {
                    if (Global.Instance.AdManager.Ads.CanShowRewarded)
                    {
                        Globals.Instance.GameManager.AddFish(this._adBonus);
                        this.SetFishesGained(this._fishGained + this._adBonus, 0);
                    }
                }

                if (Global.Instance.AdManager.Ads.CanShowRewarded)
                {
                    Global.Instance.AdManager.Ads.ShowVideo();
                    this.ShowLoadingIcon(false);
                }
                else
                {
                    // No video is ready, so another request loop starts and the loading icon
                    // replaces the ad icon and multiplier text until AdAvailable hides it.
                    this.StartCoroutine(this.RequestAds());
                    this.ShowLoadingIcon(true);
                }
            }
            else if (Global.Instance.AdManager.Ads != null)
            {
                // A press during an active request only shows the loading icon.
                this.ShowLoadingIcon(true);
            }
        }

        private void AdAvailable(AdFormat format)
        {
            Debug.Log("Ad available in afk gain popup!");
            // Only rewarded video availability ends the request early. StopAllCoroutines cancels
            // the RequestAds loop, so this handler resets the flag and unsubscribes itself.
            if (format == AdFormat.REWARDED_VIDEO)
            {
                this.StopAllCoroutines();
                Debug.Log("Ad format = rewarded video");
                this._requestingAd = false;
                this.ShowLoadingIcon(false);
                Global.Instance.AdManager.Ads.AdRequestCallback.AdAvailableEvent -= this.AdAvailable;
            }
        }

        private void AdFinished(AdResult result)
        {
            // Only a view reported as closed after finishing pays the bonus. The handler
            // unsubscribes whatever the result, so one ad pays at most once.
            if (result.Message == "CLOSE_FINISHED")
            {
                Globals.Instance.GameManager.AddFish(this._adBonus);
                this.SetFishesGained(this._fishGained + this._adBonus, 0);
            }

            Global.Instance.AdManager.Ads.AdCallback.AdFinishedEvent -= this.AdFinished;
        }
    }
}
