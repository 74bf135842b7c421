/*
 * Returns this particle effect to the gold-fish effect pool once the effect stops playing.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing
{
    public class GoldFishEffectDespawner : MonoBehaviour
    {
        private ParticleSystem _particleSystem;

        private void Awake()
        {
            _particleSystem = GetComponent<ParticleSystem>();
        }

        private void Update()
        {
            // Checked every frame, so the effect goes back to the pool on the first frame after it
            // stops.
            if (!_particleSystem.isPlaying)
            {
                Globals.Instance.Pools.GoldFishEffectPool.ReturnObjectToPool(_particleSystem);
            }
        }
    }
}
