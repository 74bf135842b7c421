/*
 * Shows this object for a given duration while running the input lock timer, the attached audio
 * and the rod's fish spawn effect, then hides it again.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing.UI
{
	public class TimeSkipEffect : MonoBehaviour
	{
		private AudioSource _audioSource;
		
		private void Awake()
		{
			_audioSource = GetComponent<AudioSource>();
		}

		public void PlayEffect(float duration)
		{
			// Deactivating an already active object stops its pending StopEffect, so a restart is
			// not hidden early.
			if (gameObject.activeInHierarchy
				) gameObject.SetActive(false);
			
			gameObject.SetActive(true);
			
			Globals.Instance.Player.InputManager.StartCoroutine(Globals.Instance.Player.InputManager.InputLockTimer(duration+1f));
			
			Globals.Instance.AudioManager.PlayAudio(_audioSource, false);
			
			StartCoroutine(Globals.Instance.Player.FishingRod.SpawnFishEffect(40));
			
			StartCoroutine(StopEffect(duration));
		}

		private System.Collections.IEnumerator StopEffect(float duration)
		{
			yield return new WaitForSeconds(duration);
			gameObject.SetActive(false);
		}
	}
}
