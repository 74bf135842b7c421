/*
 * Checks each frame whether the particle system on this object has stopped playing, and once it
 * has, returns the system to the shared fish-effect pool.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing
{
	public class FishEffectDespawner : MonoBehaviour
	{
		#region ### P R I V A T E    V A R I A B L E S ### (Private variables)
		private ParticleSystem _particleSystem;
		#endregion

		#region ### E V E N T    F U N C T I O N S ### (Event functions)
		void Awake()
		{
			// A ParticleSystem must be on the same GameObject.
			_particleSystem = GetComponent<ParticleSystem>();
		}

		void Update()
		{
			if (!_particleSystem.isPlaying)
			{
				Globals.Instance.Pools.FishEffectPool.ReturnObjectToPool(_particleSystem);
			}
		}
		#endregion
	}
}
