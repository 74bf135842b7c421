using System;
using System.IO;
using ClickerFishing.Host;
using ClickerFishing.Pooling;
using UnityEngine;
using Xunit;

namespace ClickerFishing.Tests
{
    /// <summary>
    /// A2: the game's pool (FloatingTextPool over PoolBase) hands out inactive copies, grows when
    /// all are out and takes them back.
    /// </summary>
    public class PoolTests
    {
        [Fact]
        public void PoolHandsOutGrowsAndTakesBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "clickerfishing-pool-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("CLICKERFISHING_DATA", dir);
            Engine.Reset();

            var prefabObject = new GameObject("FloatingTextPrefab");
            prefabObject.AddComponent<CanvasGroup>();
            FloatingText prefab = prefabObject.AddComponent<FloatingText>();
            prefabObject.SetActive(false);

            var parent = new GameObject("PoolParent").transform;
            FloatingTextPool pool = new GameObject("FloatingTextPool").AddComponent<FloatingTextPool>();
            SceneKit.Set(pool, "_objectPrefab", prefab);
            SceneKit.Set(pool, "_objectParent", parent);
            SceneKit.Set(pool, "_objectAmount", 2);
            SceneKit.Set(pool, "_shouldGrow", true);

            pool.Init();
            Assert.Equal(2, parent.childCount);
            Assert.False(parent.GetChild(0).gameObject.activeSelf);
            Assert.False(parent.GetChild(1).gameObject.activeSelf);

            FloatingText first = pool.GetPooledObject();
            FloatingText second = pool.GetPooledObject();
            Assert.NotSame(first, second);
            Assert.NotSame(prefab, first);
            Assert.True(first.gameObject.activeSelf);
            Assert.Same(parent, first.transform.parent);

            // Both are out, so the pool grows by one.
            FloatingText third = pool.GetPooledObject();
            Assert.Equal(3, parent.childCount);
            Assert.True(third.gameObject.activeSelf);

            // A returned copy is hidden and handed out again before any new one is made.
            pool.ReturnObjectToPool(second);
            Assert.False(second.gameObject.activeSelf);
            Assert.Same(second, pool.GetPooledObject());
            Assert.Equal(3, parent.childCount);

            // Null and objects from elsewhere are ignored.
            pool.ReturnObjectToPool(null);
            pool.ReturnObjectToPool(prefab);
            Assert.Equal(3, parent.childCount);
        }
    }
}
