using System.Collections.Generic;

using UnityEngine;

namespace ClickerFishing.Pooling
{
    /// <summary>
    /// Keeps copies of one prefab under a parent and hands them out instead of instantiating.
    /// _pool and _isActive run in step: _isActive[i] tells whether _pool[i] is handed out.
    /// </summary>
    public class PoolBase<T> : MonoBehaviour where T : Component
    {
        [SerializeField] protected T _objectPrefab = null;
        [SerializeField] protected Transform _objectParent = null;
        [SerializeField] protected int _objectAmount = 0;
        [SerializeField] protected bool _shouldGrow = true;

        protected List<T> _pool;
        protected List<bool> _isActive;

        /// <summary>
        /// Fills the pool with _objectAmount inactive copies of the prefab.
        /// </summary>
        public virtual void Init()
        {
            _pool = new List<T>(_objectAmount);
            _isActive = new List<bool>(_objectAmount);
            for (int i = 0; i < _objectAmount; i++)
            {
                AddItemToPool(false);
            }
        }

        /// <summary>
        /// Hands out the first free item, activated. When every item is out, a new one is added if
        /// the pool may grow; otherwise the result is null.
        /// </summary>
        public T GetPooledObject()
        {
            T item = null;
            for (int i = 0; i < _isActive.Count; i++)
            {
                if (!_isActive[i])
                {
                    item = _pool[i];
                    _isActive[i] = true;
                    break;
                }
            }

            if (item == null && _shouldGrow)
            {
                item = AddItemToPool(true);
            }

            if (item != null)
            {
                item.gameObject.SetActive(true);
            }
            return item;
        }

        /// <summary>
        /// Takes an item back and hides it. Items the pool does not hold, and null, are ignored.
        /// </summary>
        public void ReturnObjectToPool(T item)
        {
            if (item == null)
            {
                return;
            }

            int index = _pool.IndexOf(item);
            if (index >= 0)
            {
                _isActive[index] = false;
                Deactivate(item);
            }
        }

        /// <summary>
        /// Adds one copy, marked as handed out when activate is true. The object itself starts
        /// inactive either way.
        /// </summary>
        protected T AddItemToPool(bool activate)
        {
            T item = Instantiate(_objectPrefab, _objectParent);
            _pool.Add(item);
            _isActive.Add(activate);
            Deactivate(item);
            return item;
        }

        protected void Deactivate(T item)
        {
            item.gameObject.SetActive(false);
        }
    }
}
