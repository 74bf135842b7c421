/*
 * Drives the tapping-event popup. Open toggles it and fills its localized texts, and the launch
 * button starts the event and closes the popup. UpdateProgressBar turns elapsed and total time
 * into a fill amount and a minutes:seconds countdown.
 */
using UnityEngine.UI;
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class TappingEventsPanel : MonoBehaviour, IPanel
    {
        public UnityEngine.UI.Image progressBar;
        public Button launchEventButton;
        public TextMeshProUGUI timerText;
        public TextMeshProUGUI title;
        public TextMeshProUGUI description1;
        public TextMeshProUGUI description3;
        public TextMeshProUGUI buttonText;


        public void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose", AudioManager.AudioType.UI);
            gameObject.SetActive(false);
        }

        public void Open()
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
                Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", AudioManager.AudioType.UI);
            }

            // The texts are set on both toggle paths, including when this call closes the panel.
            title.text = Language.Get("TapEvent_Title");
            description1.text = Language.Get("TapEvent_Next");
            description3.text = Language.Get("TapEvent_Description");
            buttonText.text = Language.Get("TapEvent_Launch");
        }

        public void LaunchEventPressed()
        {
            Globals.Instance.EventManager.ActivateTappingEvent();
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", AudioManager.AudioType.UI);
            Close();
        }

        public void ToggleTappingEventButton()
        {
            // Flips the state instead of setting it, so callers must alternate their calls to keep
            // it in step.
            launchEventButton.interactable = !launchEventButton.interactable;
        }

        /// <summary>
        /// progress and cap share one unit, read as seconds. With cap 300 and progress 172.4, the
        /// fill is about 0.575, and 127.6 remaining rounds to 128. That gives mins 2 and secs 8,
        /// padded to "08", so the text reads "2:08". Once progress reaches cap, the ready text
        /// replaces the countdown.
        /// </summary>
        public void UpdateProgressBar(float progress, float cap)
        {
            progressBar.fillAmount = progress / cap;

            int remaining = Mathf.RoundToInt(cap - progress);
            float mins = Mathf.Floor(remaining / 60f);
            float secs = remaining % 60;
            string secsText = secs.ToString();
            if (secs < 10) secsText = "0" + secs;
            if (progress < cap) timerText.text = "<sprite=\"iconsUI\" name=\"clock\">" + mins + ":" + secsText;
            else timerText.text = Language.Get("TapEvent_Ready");
        }
    }
}
