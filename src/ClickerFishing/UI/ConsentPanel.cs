/*
 * Shows the consent dialog by activating its parent canvas and filling the description with the
 * two serialized link strings as its {0} and {1} placeholders. Accepting stores the acceptance in
 * the save data, passes consent to the ad manager and hides this object.
 */
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class ConsentPanel : MonoBehaviour
    {
		[SerializeField]
		private string termsOfUseURL;
        [SerializeField]
		private string privacyPolicyURL;
        [SerializeField]
		private Canvas parentCanvas;
        [SerializeField]
		private TextMeshProUGUI descriptionText;

        public void Open()
        {
            parentCanvas.gameObject.SetActive(true);
            descriptionText.text = Language.Get("Consent_Description");
            descriptionText.text = string.Format(descriptionText.text, termsOfUseURL, privacyPolicyURL);
        }

        public void AcceptPressed()
        {
            Global.Instance.CurrentGameData.termsAccepted = true;
            Global.Instance.AdManager.SetUserConsent(true);
            gameObject.SetActive(false);
        }

        public void TermsOfUsePressed()
        {
            Application.OpenURL("https://legal.example/terms-of-use");
        }

        public void PrivayPolicyPressed()
        {
            Application.OpenURL("https://legal.example/privacy-policy");
        }
    }
}
