/*
 * Fills in a rating prompt's title, body and button text, then shows it; pressing the rate button
 * opens a store page, records that the game was rated and hides the panel.
 */
using System;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
	public class RateMePanel : MonoBehaviour, IPanel
	{
		public TextMeshProUGUI title;
		public TextMeshProUGUI description;
		public TextMeshProUGUI buttonText;
		
		public void Close()
		{
			gameObject.SetActive(false);
		}

		public void Open()
		{
			title.text = Language.Get("RateGame_Title");
			description.text = "Please take a moment to rate our game.";
			buttonText.text = Language.Get("RateGame_Button");
			
			gameObject.SetActive(true);
		}

		public void Open(int variance)
		{
			title.text = Language.Get("RateGame_Title");
			buttonText.text = Language.Get("RateGame_Button");
			// The key is built from variance plus one after a literal zero, so variance 2 looks up
			// "RateGame_Description_03".
			description.text = Language.Get("RateGame_Description_0" + (variance + 1));
			
			// If the lookup returns empty text or text containing "#!#", the panel is left hidden.
			if (description.text.Length == 0 || description.text.Contains("#!#")) return;
			
			gameObject.SetActive(true);
		}

		public void RateNowPressed()
		{
			Application.OpenURL("market://details?id=com.velleza.taptofish");
			Global.Instance.CurrentGameData.gameRated = true;
			Close();
		}
	}
}
