/*
 * Holds the scene's four pools (floating text, fish effects, gold fish effects and tool effects)
 * and exposes them as read-only properties. Init must run before any pool is used: it fills
 * missing references, then initialises all four pools.
 */
using UnityEngine;

namespace ClickerFishing.Pooling
{
    public class Pools : MonoBehaviour
    {
        [SerializeField] private FloatingTextPool _floatingTextPool = null;
        public FloatingTextPool FloatingTextPool => _floatingTextPool;

        [SerializeField] private FishEffectPool _fishEffectPool = null;
        public FishEffectPool FishEffectPool => _fishEffectPool;

        [SerializeField] private FishEffectPool _goldFishEffectPool = null;
        public FishEffectPool GoldFishEffectPool => _goldFishEffectPool;

        [SerializeField] private ToolEffectPool _toolEffectPool = null;
        public ToolEffectPool ToolEffectPool => _toolEffectPool;

        public void Init()
        {
            // Unassigned fields fall back to the first matching component on this object or its
            // children, so with two FishEffectPool children the fish pool takes whichever is found
            // first; the gold fish pool has no fallback and must be assigned in the inspector
            // before its Init call.
            if (_floatingTextPool == null)
            {
                _floatingTextPool = GetComponentInChildren<FloatingTextPool>();
            }
            if (_fishEffectPool == null)
            {
                _fishEffectPool = GetComponentInChildren<FishEffectPool>();
            }
            if (_toolEffectPool == null)
            {
                _toolEffectPool = GetComponentInChildren<ToolEffectPool>();
            }
            _floatingTextPool.Init();
            _fishEffectPool.Init();
            _goldFishEffectPool.Init();
            _toolEffectPool.Init();
        }
    }

    /// <summary>
    /// Pool of FloatingText objects with no members of its own.
    /// </summary>
    public class FloatingTextPool : PoolBase<FloatingText>
    {

    }
}
