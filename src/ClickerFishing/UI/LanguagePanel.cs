/*
 * Lets the player pick a language: each LanguageButton forwards its serialized code to the
 * LanguagePanel above it. The panel switches the active language, then tells the settings panel
 * and the tutorial to refresh.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class LanguageButton : MonoBehaviour
    {
        [SerializeField]
        private LanguageCode languageCode;

        private void OnEnable()
        {
        }

        public void OnButtonPressed()
        {
            // The panel is looked up on every press, so the button must sit somewhere under a
            // LanguagePanel.
            GetComponentInParent<LanguagePanel>().OnLanguageButtonPressed(languageCode);
        }
    }
    public class LanguagePanel : MonoBehaviour, IPanel
    {
        public TextMeshProUGUI titleText;

        private SettingsPanel settingsPanel;

        private void Awake()
        {
            // Requires this panel to be nested under a SettingsPanel; its LanguageWasChanged is
            // called after every switch.
            settingsPanel = GetComponentInParent<SettingsPanel>();
        }
        public void Close()
        {
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose",
                AudioManager.AudioType.UI);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen",
                AudioManager.AudioType.UI);
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Order matters: the language is switched first so that the title, the settings labels,
        /// its event listeners and the tutorial all read the new strings.
        /// </summary>
        public void OnLanguageButtonPressed(LanguageCode langCode)
        {
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen", AudioManager.AudioType.UI);
            Language.SwitchLanguage(langCode);
            titleText.text = Language.Get("Settings_Language_Title");
            settingsPanel.LanguageWasChanged();
            Globals.Instance.GameManager.TutorialManager.LanguageChanged();
        }
    }
}
