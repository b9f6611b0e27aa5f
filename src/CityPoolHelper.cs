/*
 * Keeps one GameObject per string key, parented under a single "CityPool" object that Init creates
 * beneath Helper.Pool.PoolRoot. Every query and store is ignored until Init has run. After Destroy
 * the dictionary is null, so those calls return false or null or do nothing. PopItem hands back
 * the stored object but leaves it in the pool, while Clear removes the entry and destroys the
 * object through Helper.Asset.Destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Helpers;
public class CityPoolHelper {
    Dictionary<string, GameObject> dictionary;
    /// <summary>
    /// 初始化标记
    /// </summary>
    public bool bInit { get; private set; }

    /// <summary>
    /// 池的父物体
    /// </summary>
    GameObject mCityPool;

    public CityPoolHelper()
    {
        dictionary = new Dictionary<string, GameObject>();
    }

    // 初始化
    public void Init()
    {
        // Guarded by bInit so repeated Init calls create only one pool parent.
        if(!bInit)
        {
            mCityPool = new GameObject("CityPool");
            mCityPool.transform.SetParent(Helper.Pool.PoolRoot);
            mCityPool.transform.position = Vector3.zero;
            mCityPool.transform.rotation = Quaternion.identity;
            mCityPool.transform.localScale = Vector3.one;
            bInit = true;
        }
    }

    // 销毁
    public void Destroy()
    {
        dictionary.Clear();
        // Once this is null, Contains, Clear, PopItem and PushItem all take their no-op path.
        dictionary = null;
        if(mCityPool != null)
        {
            GameObject.Destroy(mCityPool);
        }
    }

    // 是否包含一个key
    public bool Contains(string key)
    {
        if(bInit && dictionary != null)
        {
            return dictionary.ContainsKey(key);
        }
        return false;
    }
    

    public void Clear(string key)
    {
        if (bInit && dictionary != null)
        {
            GameObject go = null;
            if (dictionary.TryGetValue(key, out go))
            {
                dictionary.Remove(key);
                if (go != null)
                    Helper.Asset.Destroy(go);
            }
        }
            
    }
    /// <summary>
    /// 从池中拿取
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public GameObject PopItem(string key)
    {
        if (bInit && dictionary != null)
        {
            GameObject go = null;
            if (dictionary.TryGetValue(key, out go))
            {
                // The entry stays in the dictionary, so a second PopItem with the same key returns
                // the same object.
                return go;
            }
        }
        return null;
    }

    /// <summary>
    /// 放入池中
    /// </summary>
    /// <param name="key"></param>
    /// <param name="go"></param>
    public void PushItem(string key, GameObject go)
    {
        if (bInit && dictionary != null)
        {
            if (dictionary.ContainsKey(key))
            {
                // Overwriting drops the previous object from the dictionary without destroying or
                // reparenting it.
                dictionary[key] = go;
            }
            else
            {
                dictionary.Add(key, go);
            }
            if (go != null)
                go.transform.SetParent(mCityPool.transform);
        }
    }

}
