/*
 * Caches map GameObjects in named pools, each an int-keyed dictionary of MapPoolItem, reached
 * through a lazily created shared instance. AddItem stores an object under its number. Once a pool
 * holds 30 items, AddItem replaces the item with the oldest mUseTime and returns it, so the caller
 * can handle the evicted object. GetFromPool hands an object back and removes it from the pool, so
 * a pooled object belongs either to the pool or to the caller. GetPoolNameByType maps a MapLevel
 * to its pool name.
 */
using Civilization.Launch.Helpers;
using System.Collections.Generic;
using UnityEngine;
using MapLevel = Civilization.GameLogic.Tools.MapTools.MapLevel;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 地图池缓存的物体
    /// </summary>
    public class MapPoolItem
    {
        /// <summary>
        /// 存入对象的物体
        /// </summary>
        public GameObject mGameobj;
        /// <summary>
        /// 编号
        /// </summary>
        public int mObjectNo = -1;
        /// <summary>
        /// 使用时间
        /// </summary>
        public float mUseTime;
        /// <summary>
        /// 構造方法
        /// </summary>
        /// <param name="number"></param>
        /// <param name="obj"></param>
        public MapPoolItem(int number, GameObject obj)
        {
            // The use time starts at creation; AddItem and AddOneItem refresh it when the same
            // number is added again, and GetOldKey compares it.
            mObjectNo = number; mGameobj = obj; mUseTime = Time.time;
        }
    }
    /// <summary>
    /// 地图池管理（只管理单个gameobject，所以要管理其隐藏等状态以及子对象）
    /// </summary>
    public class MapPoolManager
    {
        private static MapPoolManager mInstance = null;
        public static MapPoolManager INSTANCE
        {
            get
            {
                // Created on first access and kept for the rest of the run; ClearPool empties it
                // but never replaces it.
                if (mInstance != null) return mInstance;
                mInstance = new MapPoolManager();
                return mInstance;
            }
        }
        /// <summary>
        /// 地图碎片池名字
        /// </summary>
        public const string MAPFRAGMENTNAME = "MapFragmentName";
        /// <summary>
        /// 世界地图碎片池名字
        /// </summary>
        public const string WORLDAREAFRAGMENTNAME = "WorldAreaFragmentName";
        /// <summary>
        /// 省地图碎片池名字
        /// </summary>
        public const string PROVINCEAREAFRAGMENTNAME = "ProvinceAreaFragmentName";
        /// <summary>
        /// 市地图碎片池名字
        /// </summary>
        public const string CITYAREAFRAGMENTNAME = "CityAreaFragmentName";
        /// <summary>
        /// 县地图碎片池名字
        /// </summary>
        public const string COUNTYAFRAGMENTNAME = "CountyAreaFragmentName";
        /// <summary>
        /// 创建角色地图池名字
        /// </summary>
        public const string ROLEPROVINCAFRAGMENTNAME = "RoleAreaFragmentName";
        /// <summary>
        /// 创建角色(选省)地图池名字
        /// </summary>
        public const string ROLEPCHOOSEROVINCAFRAGMENTNAME = "RoleChooseAreaFragmentName";
        /// <summary>
        /// 雷达地图池名字
        /// </summary>
        public const string FOGFRAGMENTNAME = "FogFragmentName";
        /// <summary>
        /// 世界草图格子池名字
        /// </summary>
        public const string WorldFOGFRAGMENTNAME = "WorldFogFragmentName";
        public const string COUNTRY_SIDE_FRAGMENT_NAME = "CountrySideFragmentName";
        /// <summary>
        /// 池容纳最大个数
        /// </summary>
        private int mMaxCount = 30;
        /// <summary>
        /// 缓存池容器
        /// </summary>
        private Dictionary<string, Dictionary<int, MapPoolItem>> mPoolDic = new Dictionary<string, Dictionary<int, MapPoolItem>>();
        /// <summary>
        /// 获取缓存池名根据地图类型
        /// </summary>
        /// <param name="fMapType"></param>
        /// <returns></returns>
        public string GetPoolNameByType(MapLevel fMapType)
        {
            switch (fMapType)
            {
                case MapLevel.WOLRD:
                    return WORLDAREAFRAGMENTNAME;
                case MapLevel.PROVINCE:
                    return PROVINCEAREAFRAGMENTNAME;
                case MapLevel.CITY:
                    return CITYAREAFRAGMENTNAME;
                case MapLevel.COUNTY:
                    return COUNTYAFRAGMENTNAME;
                case MapLevel.SIDE:
                    return COUNTRY_SIDE_FRAGMENT_NAME;
                case MapLevel.CreateRole_ChooseProvince:
                    return ROLEPCHOOSEROVINCAFRAGMENTNAME;
                case MapLevel.WORLDFOG:
                    return WorldFOGFRAGMENTNAME;
                default:
                    // Any other level logs a warning and falls through to return an empty pool
                    // name.
                    LogHelper.LogWarning("GetPoolNameByType() mapLevel is error!");
                    break;
            }
            return string.Empty;
        }
        /// <summary>
        /// 添加某个物体到池内
        /// </summary>
        /// <param name="poolName">池名</param>
        /// <param name="number">添加的编号key</param>
        /// <param name="addObject">添加的物体</param>
        /// <returns></returns>
        public MapPoolItem AddItem(string poolName, int number, GameObject addObject)
        {
            if (mPoolDic.ContainsKey(poolName))
            {
                var tempItemDic = mPoolDic[poolName];
                MapPoolItem tempItem = null;
                // The number is already pooled: only its use time is refreshed, addObject is not
                // stored, and the caller keeps it.
                if (tempItemDic.TryGetValue(number, out tempItem))
                {
                    tempItem.mUseTime = Time.time;
                    return null;
                }
                // Below capacity, the object is simply added and nothing is evicted.
                if (tempItemDic.Count < mMaxCount)
                {
                    AddOneItem(ref tempItemDic, number, addObject);
                    return null;
                }
                // Full pool: the least recently used entry is swapped for the new one, keeping the
                // count at 30. For example, with use times 1.0 to 30.0, the entry stamped 1.0 is
                // removed and returned.
                int keyVal = GetOldKey(tempItemDic);
                MapPoolItem outitem = null;
                if (tempItemDic.TryGetValue(keyVal, out outitem))
                {
                    var newitem = new MapPoolItem(number, addObject);
                    // The new number cannot equal keyVal, since it was not in the pool, so adding
                    // before removing cannot collide.
                    tempItemDic.Add(number, newitem); tempItemDic.Remove(keyVal);
                    return outitem;
                }
                LogHelper.LogWarning("AddItem() this keyVal is error !!!keyVal:" + keyVal);
                return null;
            }
            // The first add for an unknown pool name creates that pool with this one item.
            var newdic = new Dictionary<int, MapPoolItem>();
            AddOneItem(ref newdic, number, addObject);
            mPoolDic.Add(poolName, newdic);
            return null;
        }
        /// <summary>
        /// 从池内拿取某个物体（注意，拿取了就会移除掉，主要是用来缓存）
        /// </summary>
        /// <param name="poolName">池名</param>
        /// <param name="number">拿取编号key</param>
        /// <returns></returns>
        public GameObject GetFromPool(string poolName, int number)
        {
            if (mPoolDic.ContainsKey(poolName))
            {
                var tempItemDic = mPoolDic[poolName];
                if (tempItemDic != null)
                {
                    MapPoolItem tempItem = null;
                    if (tempItemDic.TryGetValue(number, out tempItem))
                    {
                        // Taking an object removes it, so a second call for the same number
                        // returns null until the object is added again.
                        tempItemDic.Remove(number);
                        return tempItem.mGameobj;
                    }
                }
                else
                {
                    LogHelper.LogWarning("GetFromPool()  this pool is null !!!poolName:" + poolName);
                }
            }
            else
            {
                // An unknown pool name is registered as an empty pool, and null is returned.
                var newdic = new Dictionary<int, MapPoolItem>();
                mPoolDic.Add(poolName, newdic);
            }
            return null;
        }
        /// <summary>
        /// 清空数据
        /// </summary>
        public void ClearPool()
        {
            // Drops all pools and their references; the GameObjects themselves are not destroyed
            // here.
            mPoolDic.Clear();
        }
        /// <summary>
        /// 添加某个物体item到对应池
        /// </summary>
        /// <param name="tempItemDic">对应的池</param>
        /// <param name="number">编号key</param>
        /// <param name="addObject">添加的物体</param>
        private void AddOneItem(ref Dictionary<int, MapPoolItem> tempItemDic, int number, GameObject addObject)
        {
            MapPoolItem tempItem = null;
            // Refreshes an existing entry instead of adding it, since Dictionary.Add throws on a
            // duplicate key.
            if (tempItemDic.TryGetValue(number, out tempItem))
            {
                tempItem.mUseTime = Time.time;
                return;
            }
            tempItem = new MapPoolItem(number, addObject);
            tempItemDic.Add(number, tempItem);
        }
        /// <summary>
        /// 獲取對應池信息最久未使用的鍵
        /// </summary>
        /// <param name="fItemDic"></param>
        /// <returns></returns>
        private int GetOldKey(Dictionary<int, MapPoolItem> fItemDic)
        {
            int keyVal = -1;
            float mTime = float.MaxValue;
            foreach (var item in fItemDic)
            {
                // Strict less-than keeps the first entry met among equal times; an empty pool
                // yields -1.
                if (item.Value.mUseTime < mTime)
                {
                    keyVal = item.Key; mTime = item.Value.mUseTime;
                }
            }
            return keyVal;
        }
    }
}
