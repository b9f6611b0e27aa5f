using System.Collections.Generic;
using Civilization.Core.Interface;
using UnityEngine;

namespace Civilization.Core.Cache
{
    /// <summary>
    /// Instances of prefabs kept for reuse. Spawn hands out an idle instance of the prefab or a new
    /// one, Clone always makes a new one, and DespawnClone puts an instance back, inactive, for the
    /// next Spawn of its prefab.
    /// </summary>
    public class CacheSystem : ISystem
    {
        private readonly Dictionary<Transform, Transform> mPrefabOf = new Dictionary<Transform, Transform>();
        private readonly Dictionary<Transform, Stack<Transform>> mIdle = new Dictionary<Transform, Stack<Transform>>();
        private readonly HashSet<Transform> mUsing = new HashSet<Transform>();

        public Transform Spawn(Transform prefab)
        {
            if (prefab == null)
            {
                return null;
            }
            Stack<Transform> idle;
            if (mIdle.TryGetValue(prefab, out idle))
            {
                while (idle.Count > 0)
                {
                    Transform t = idle.Pop();
                    if (t != null)
                    {
                        t.gameObject.SetActive(true);
                        mUsing.Add(t);
                        return t;
                    }
                }
            }
            return Clone(prefab);
        }

        public Transform Clone(Transform prefab)
        {
            if (prefab == null)
            {
                return null;
            }
            Transform t = Object.Instantiate(prefab);
            mPrefabOf[t] = prefab;
            mUsing.Add(t);
            return t;
        }

        /// <summary>
        /// An object that the cache did not make is destroyed.
        /// </summary>
        public void DespawnClone(Transform instance)
        {
            if (instance == null)
            {
                return;
            }
            Transform prefab;
            if (!mPrefabOf.TryGetValue(instance, out prefab) || prefab == null)
            {
                mPrefabOf.Remove(instance);
                mUsing.Remove(instance);
                Object.Destroy(instance.gameObject);
                return;
            }
            if (!mUsing.Remove(instance))
            {
                return;
            }
            instance.gameObject.SetActive(false);
            Stack<Transform> idle;
            if (!mIdle.TryGetValue(prefab, out idle))
            {
                idle = new Stack<Transform>();
                mIdle.Add(prefab, idle);
            }
            idle.Push(instance);
        }

        /// <summary>
        /// True for an instance that the cache made.
        /// </summary>
        public bool IsPoolObject(Transform instance)
        {
            return instance != null && mPrefabOf.ContainsKey(instance);
        }

        /// <summary>
        /// True for an instance of the cache that is handed out and not yet put back.
        /// </summary>
        public bool IsPrefabUsing(Transform instance)
        {
            return instance != null && mUsing.Contains(instance);
        }

        public override void OnSystemDestroy()
        {
            foreach (Transform t in mPrefabOf.Keys)
            {
                if (t != null)
                {
                    Object.Destroy(t.gameObject);
                }
            }
            mPrefabOf.Clear();
            mIdle.Clear();
            mUsing.Clear();
        }
    }
}
