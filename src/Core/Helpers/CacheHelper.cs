/*
 * Sends object creation and destruction through a CacheSystem pool while the game is playing. In
 * edit mode, or when no cache exists, it uses plain Unity Instantiate and Destroy instead. The
 * constructor allocates the system and registers it with BaseHelper through Init, so the lifecycle
 * calls reach it, and then calls OnSystemCreate. Update forwards each frame's tick to the pool. In
 * play mode, objects made by the pooled Instantiate are meant to be released through this helper
 * so that the pool takes them back.
 */
using UnityEngine;
using Civilization.Core.Cache;
using Civilization.Launch.Helpers;
using Civilization.Core.Interface;

namespace Civilization.Core.Helpers
{
    public class CacheHelper : BaseHelper, IUpdate
    {
        private CacheSystem mCache;
        public CacheHelper()
        {
            // The order is allocate, register as the base handler, then create, so Prior and the
            // lifecycle calls forward to this same instance.
            mCache = AllocHelper.CreateVar<CacheSystem>();
            Init(mCache);
            mCache.OnSystemCreate();
        }

        /// <summary>
        /// 判断是否为缓存池中的对象
        /// </summary>
        public bool IsPrefabUsing(Transform oAsset)
        {
            // A null asset or a missing cache answers false without asking the pool.
            if (oAsset == null || mCache == null)
            { return false; }

            return mCache.IsPrefabUsing(oAsset);
        }

        #region Destroy
        /// <summary>
        /// 销毁对象
        /// </summary>
        public void Destroy(Object o, bool bOnlyClear = false)
        {
            if(o == null)
            {
                return;
            }

            if (o is GameObject)
            {
                GameObject comp = o as GameObject;
                // Unity's deferred Destroy cannot be used outside play mode, so DestroyImmediate
                // is used there, and also when no cache exists.
                if (!Application.isPlaying || mCache == null)
                {
                    UnityEngine.Object.DestroyImmediate(o);
                }
                else
                {
                    UnityEngine.Object.Destroy(o);
                }
            }
            else
            {
                // Any other UnityEngine.Object, such as a component or a plain asset, goes to
                // Helper.Asset.Destroy instead.
                Helper.Asset.Destroy(o);
            }
        }

        /// <summary>
        /// 销毁克隆对象
        /// </summary>
        public void DestroyClone(Object oAsset)
        {
            GameObject comp = null;
            // Reduces a Behaviour or another Component to its owning GameObject and tries any
            // other type as a GameObject. A null result returns without destroying anything.
            if (oAsset is Behaviour)
            {
                comp = (oAsset as Behaviour).gameObject;
            }
            else if (oAsset is Component)
            {
                comp = (oAsset as Component).gameObject;
            }
            else
            {
                comp = oAsset as GameObject;
            }

            if(comp == null)
            {
                return;
            }

            // The fallback destroys the owning GameObject, immediately in edit mode, while the
            // cache path despawns the whole owning transform.
            if (!Application.isPlaying || mCache == null)
            {
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(comp);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(comp);
                }
            }
            else
            {
                mCache.DespawnClone(comp.transform);
            }
        }
        #endregion Destroy

        #region Instantiate
        /// <summary>
        /// 用于创建预设体
        /// [注意] 使用此方法后,必须搭配缓存池的Destroy使用,否则正常的删除方法会报错
        /// </summary>
        public GameObject Instantiate(Object oPrefab)
        {
            GameObject prefab = oPrefab as GameObject;
            // Anything that is not a GameObject returns null, with nothing created.
            if (prefab == null)
            {
                return null;
            }

            Transform t = null;
            // The fallback makes a fresh Unity clone of the prefab's Transform, while play mode
            // with a cache asks the pool's Spawn for the instance.
            if (!Application.isPlaying || mCache == null)
            {
                t = UnityEngine.Object.Instantiate(prefab.transform);
            }
            else
            {
                t = mCache.Spawn(prefab.transform);
            }

            if (t != null)
            {
                // Detaches the instance to the scene root, so the caller gets a root-level object
                // whichever path created it.
                t.SetParent(null);
                return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// 用于创建预设体
        /// [注意] 使用此方法后,必须搭配缓存池的Destroy使用,否则正常的删除方法会报错
        /// </summary>
        public Object Instantiate(Object oPrefab, Vector3 postion, Quaternion rotation)
        {
            GameObject prefab = oPrefab as GameObject;
            if (prefab == null)
            {
                return null;
            }

            Transform t = null;
            if (!Application.isPlaying || mCache == null)
            {
                // The fallback applies position and rotation at creation. The cache path spawns
                // without them, so they are applied after spawning.
                t = UnityEngine.Object.Instantiate<Transform>(prefab.transform, postion, rotation);
            }
            else
            {
                t = mCache.Spawn(prefab.transform);
            }

            if (t != null)
            {
                t.SetParent(null);
                // Assigned for both paths, so the fallback sets the same values twice with no
                // change in result.
                t.position = postion;
                t.rotation = rotation;
                return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// 用于创建预设的克隆对象
        /// </summary>
        public GameObject InstantiateClone(Object o)
        {
            GameObject prefab = o as GameObject;
            if (prefab == null)
            {
                return null;
            }

            Transform t = null;
            if (!Application.isPlaying || mCache == null)
            {
                t = UnityEngine.Object.Instantiate(prefab.transform);
            }
            else
            {
                // Unlike Instantiate, this uses the pool's Clone and does no reparenting, so the
                // object keeps whatever parent Clone gave it.
                t = mCache.Clone(prefab.transform);
            }
            if (t != null)
            {
                return t.gameObject;
            }
            return null;
        }
        #endregion Instantiate

        #region PoolObject
        /// <summary>
        /// 判断obj是否是可用预设
        /// </summary>
        public bool IsPoolObject(GameObject poolObject)
        {
            if (poolObject == null || mCache == null)
            { return false; }

            // The pool decides by the object's transform, and a null object or missing cache
            // answers false.
            return mCache.IsPoolObject(poolObject.transform);
        }
        #endregion PoolObject

        public void Update()
        {
            // The per-frame pool update is skipped when no cache exists.
            if (mCache != null)
            {
                mCache.OnSystemUpdate();
            }
        }

    }
}
