/*
 * Plays the Animator state named after the chosen effect type, restarting it from its start; Null
 * and unlisted values do nothing.
 */
using UnityEngine;

/// <summary>
/// Plays transition effect animations.
/// </summary>
public class TransitionEffects : MonoBehaviour
{
	private Animator _animator;
		
	public enum EffectType
	{
		Null = 0,
		CloudsUp,
		CloudsDown,
		BubblesUp,
		BubblesDown,
	}
	
	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	public void PlayEffect(EffectType typeToPlay)
	{
		switch (typeToPlay)
		{
			case EffectType.CloudsUp:
				// Layer -1 plays the first state with that name; normalized time 0 restarts it
				// even mid-play.
				_animator.Play("CloudsUp", -1, 0f);
				break;
			case EffectType.CloudsDown: 
				_animator.Play("CloudsDown", -1, 0f);
				break;
			case EffectType.BubblesUp: 
				_animator.Play("BubblesUp", -1, 0f);
				break;
			case EffectType.BubblesDown: 
				_animator.Play("BubblesDown", -1, 0f);
				break;
		}
	}
}
