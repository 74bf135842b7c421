/*
 * Pools tool effects of several kinds in one list, built from a default prefab plus set numbers of
 * amplifier and humidifier effects, and hands them out by tool type. Init sizes the lists and
 * fills them; GetEffectByType then claims the first free effect of the requested type.
 */
using System.Collections.Generic;

using UnityEngine;

using ClickerFishing.Systems;

namespace ClickerFishing.Pooling
{
    public class ToolEffectPool : PoolBase<ToolEffect>
    {
        [SerializeField] private ToolEffect _amplifierEffectPrefab = null;
        [SerializeField] private ToolEffect _humidifierEffectPrefab = null;

        [SerializeField] private int _amplifierEffectCount = 0;
        [SerializeField] private int _humidifierEffectCount = 0;

        public override void Init()
        {
            // One default effect plus the two configured counts; e.g. 2 amplifier and 3 humidifier
            // effects give 6.
            _objectAmount = 1 + _amplifierEffectCount + _humidifierEffectCount;
            _pool = new List<ToolEffect>(_objectAmount);
            _isActive = new List<bool>(_objectAmount);
            AddItemsToPool();
        }
        
        /// <summary>
        /// Returns null when no free effect of the requested type exists and _shouldGrow is false,
        /// so callers must check the result.
        /// </summary>
        public ToolEffect GetEffectByType(ToolBase.Tool type)
        {
            ToolEffect effect = null;
            for (int i = 0; i < _isActive.Count; i++)
            {
                // _pool and _isActive are index-aligned, so setting _isActive[i] claims _pool[i];
                // nothing in this class marks an item free again.
                if (!_isActive[i] && _pool[i].type == type)
                {
                    effect = _pool[i];
                    _isActive[i] = true;
                    break;
                }
            }
            if (effect == null)
            {
                if (_shouldGrow)
                {
                    // Growth goes through the single-item AddItemToPool(true), and the item it
                    // adds is returned without checking its type.
                    effect = AddItemToPool(true);
                }
            }
            return effect;
        }

        /// <summary>
        /// Fills the pool in a fixed order: the default prefab at index 0, then the amplifier
        /// effects, then the humidifier effects, so counts 2 and 3 give indices 0, 1–2 and 3–5.
        /// Each item goes into both lists together and is then deactivated, which keeps the lists
        /// the same length.
        /// </summary>
        protected void AddItemsToPool(bool activate = false)
        {
            ToolEffect item = null;
            item = Instantiate(_objectPrefab, _objectParent);
            _pool.Add(item);
            _isActive.Add(activate);
            Deactivate(item);

            for (int i = 0; i < _amplifierEffectCount; i++)
            {
                item = Instantiate(_amplifierEffectPrefab, _objectParent);
                _pool.Add(item);
                _isActive.Add(activate);
                Deactivate(item);
            }

            for (int i = 0; i < _humidifierEffectCount; i++)
            {
                item = Instantiate(_humidifierEffectPrefab, _objectParent);
                _pool.Add(item);
                _isActive.Add(activate);
                Deactivate(item);
            }
        }

    }
}
