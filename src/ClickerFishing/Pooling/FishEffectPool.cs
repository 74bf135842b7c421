/*
 * Pool of ParticleSystem fish effects that adds nothing to PoolBase.
 */
using UnityEngine;

namespace ClickerFishing.Pooling
{
    public class FishEffectPool : PoolBase<ParticleSystem>
    {

    }
}
