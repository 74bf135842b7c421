using System.Collections.Generic;
using ClickerFishing;
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using ClickerFishing.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
	// GUI items
	[SerializeField] private TextMeshProUGUI tackleTitle;
	[SerializeField] private TextMeshProUGUI contraptionTitle;
	
	public List<InventoryItem> items;

	void Awake()
	{
		UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
	}

	/// <summary>
	/// Re-evaluated on every enable, so the contraptions heading appears once any vacuum, amplifier
	/// or humidifier item becomes unlocked.
	/// </summary>
	private void OnEnable()
	{
		foreach (InventoryItem item in items)
		{
			if (item.toolType == ToolBase.Tool.FishVacuum || item.toolType == ToolBase.Tool.Amplifier || item.toolType == ToolBase.Tool.Humidifier)
			{
				if (item.Unlocked)
				{
					contraptionTitle.enabled = true;
					// One unlocked contraption suffices; returning skips the hide below.
					return;
				}
			}
		}
		
		contraptionTitle.enabled = false;
	}

	/// <summary>
	/// Open the inventory once the tutorial has progressed far enough or has been finished.
	/// </summary>
	public void Open()
	{
		// Opens if the live tutorial state has reached RemoveTile, or CurrentGameData records it
		// Finished; otherwise the call does nothing.
		if (Globals.Instance.GameManager.TutorialManager.currentStateType >= TutorialManager.TutorialStateType.RemoveTile ||
		    Global.Instance.CurrentGameData.tutorialState == TutorialManager.TutorialStateType.Finished)
		    	gameObject.SetActive(true);
	}

	/// <summary>
	/// Updates the text for misc. text components based on user language changes.
	/// </summary>
	private void UpdateTextFields()
	{
		tackleTitle.text = Language.Get("Grid_Tackles");
		contraptionTitle.text = Language.Get("Grid_Contraptions");
	}
}
