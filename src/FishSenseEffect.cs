/*
 * Plays the attached sound and shows the FishSense perk multiplier on the tap-event button when
 * created, then destroys its GameObject once the particles stop.
 */
using ClickerFishing;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

public class FishSenseEffect : MonoBehaviour
{
	private ParticleSystem _particleSystem;

	void Awake()
	{
		_particleSystem = GetComponent<ParticleSystem>();
		Globals.Instance.AudioManager.PlayAudio(GetComponent<AudioSource>(), false);
		UIManager.Instance.mainPanel.tapEventButton.ShowFishSenseEffect(Globals.Instance.Player.PerkManager.GetMultiplier(PerkBase.PerkType.FishSense));
	}

	void Update()
	{
		if (!_particleSystem.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
