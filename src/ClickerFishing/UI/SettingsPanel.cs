/*
 * Runs the settings popup. It toggles open and closed, shows the version string, toggles music and
 * sound with matching on/off icons, and opens the nested language panel. After a language switch
 * it re-translates its own labels and the language panel's, then raises LanguageChangedEvent so
 * other panels, such as InvestingPanel, can relabel themselves.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class SettingsPanel : MonoBehaviour, IPanel
    {
        /// <summary>
        /// Raised at the end of LanguageWasChanged; InvestingPanel subscribes to it in its Awake.
        /// </summary>
        public delegate void LanguageChanged();

        public event LanguageChanged LanguageChangedEvent;

        public GameObject iconAudioOn;
        public GameObject iconAudioOff;
        public GameObject iconMusicOn;
        public GameObject iconMusicOff;
        public TextMeshProUGUI titleSettings;
        public TextMeshProUGUI textVersion;

        private LanguagePanel languagePanel;

        private void Awake()
        {
            // Passing true finds the language panel even while it is inactive, which it stays
            // until LanguagePressed opens it.
            languagePanel = GetComponentInChildren<LanguagePanel>(true);
            textVersion.text = Language.GetWithParams("Settings_Version", Application.version);
        }


        public void Close()
        {
            if (!gameObject.activeInHierarchy)
                return;

            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose",
                AudioManager.AudioType.UI);
            gameObject.SetActive(false);

            // Closing settings also closes the nested language panel.
            if (languagePanel != null)
                languagePanel.Close();
        }

        public void Open()
        {
            // Acts as a toggle; the sound, title and icons below are refreshed only when this call
            // opens the panel.
            if (gameObject.activeInHierarchy)
            {
                Close();
                return;
            }
            else
            {
                // Other popups are closed only on the opening path; the toggle-close path leaves
                // them alone.
                if (UIManager.Instance.hud.ArePopupsOpen())
                    UIManager.Instance.hud.ClosePopups();

                gameObject.SetActive(true);
            }

            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", AudioManager.AudioType.UI);
            titleSettings.text = Language.Get("Settings_Title");
            UpdateIcons();
        }

        /// <summary>
        /// Called by LanguagePanel after Language.SwitchLanguage, and this object must carry a
        /// TMPLabelTranslate. The language panel's labels are collected without inactive children,
        /// so only the currently active ones are refreshed.
        /// </summary>
        public void LanguageWasChanged()
        {
            GetComponent<TMPLabelTranslate>().OnLanguageChange();
            textVersion.text = Language.GetWithParams("Settings_Version", Application.version);

            TMPLabelTranslate[] translates = languagePanel.GetComponentsInChildren<TMPLabelTranslate>();

            for (int i = 0; i < translates.Length; i++)
            {
                translates[i].OnLanguageChange();
            }

            // The null check skips the call when nothing has subscribed.
            if (LanguageChangedEvent != null)
                LanguageChangedEvent();
        }

        public void LanguagePressed()
        {
            languagePanel.Open();
        }

        public void MuteMusicPressed()
        {
            // The icon is updated after the toggle, so it shows the new state.
            Globals.Instance.AudioManager.ToggleMusic();
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen",
                AudioManager.AudioType.UI);
            UpdateMusicIcon();
        }

        public void MuteSoundPressed()
        {
            Globals.Instance.AudioManager.ToggleSound();
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen",
                AudioManager.AudioType.UI);
            UpdateSoundIcon();
        }

        public void UpdateIcons()
        {
            UpdateMusicIcon();
            UpdateSoundIcon();
        }

        /// <summary>
        /// The on and off icons are always opposite, driven by the audio manager's muted flags.
        /// </summary>
        private void UpdateMusicIcon()
        {
            iconMusicOn.SetActive(!Globals.Instance.AudioManager.MusicMuted);
            iconMusicOff.SetActive(Globals.Instance.AudioManager.MusicMuted);
        }

        private void UpdateSoundIcon()
        {
            iconAudioOn.SetActive(!Globals.Instance.AudioManager.SoundMuted);
            iconAudioOff.SetActive(Globals.Instance.AudioManager.SoundMuted);
        }
    }
}
