/*
 * Loads and caches the battle scene's resources: lookup tables for skills, camera effects, soldier
 * types, battle effects and terrain, a prefab cache, and object pools for the cavalry run effect
 * keyed by asset name. Start loads the current run effect asynchronously and builds its pool in
 * OnEffectCavalryLoadComplete. If a pool for that name already exists, Start reports completion at
 * once, so both paths end by dispatching PROGRESSEVENT_COMPLETE. SetTerrainType changes which
 * effect name Start loads and which pool PopSmokeItem and PushSmokeItem use, so it belongs before
 * Start. ClearWhenLeaveFightScene destroys the tables and pools, and the lazy getters fetch the
 * tables again on next use.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Pools;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.LoadUtils;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// 战场资源工具类
    /// </summary>
    public class BattleResUtils : BaseLoader, IDestroy
    {
        /// <summary>
        /// 技能信息
        /// </summary>
        Lanuch.Serializer.SkillInfoSerializer _SkillInfoSer;

        /// <summary>
        /// 相机效果数据
        /// </summary>
        Lanuch.Serializer.CameraEffectSerializer _cameraEffectSerializer;

        /// <summary>
        /// 兵种信息
        /// </summary>
        DSubSoldierTypeInfoSer _soldierSer;

        /// <summary>
        /// 特效信息
        /// </summary>
        DBattleEffectSer _battleEffectSerializer;
       
        /// <summary>
        /// 战场地形类型
        /// </summary>
        DBattleTerrainTypeSer _terrainSer;

        /// <summary>
        /// 预设字典
        /// </summary>
        Dictionary<string, GameObject> prefabDic;

        const float rate = 0.2f;

        /// <summary>
        /// 游戏对象池管理类
        /// </summary>
        public Dictionary<string, SmokePools> smokePoolDic;

        /// <summary>
        /// 骑兵特效
        /// </summary>
        string mEffectCavalryManRun = "Effect_Cavalryman_Run_2";
    
        /// <summary>
        /// Both dictionaries are created here, so the pool and prefab lookups never see a null map;
        /// ClearWhenLeaveFightScene gives smokePoolDic a fresh empty map.
        /// </summary>
        public BattleResUtils()
        {
            prefabDic = new Dictionary<string, GameObject>();
            smokePoolDic = new Dictionary<string, SmokePools>();
            weight = 1f;
        }

        /// <summary>
        /// Keeps the first non-null serializer from API.Serial; while the result is null it asks
        /// again on every access. Unlike the XML-backed getters below, it never checks DataIsEmpty.
        /// </summary>
        Lanuch.Serializer.SkillInfoSerializer SkillInfoSer
        {
            get
            {
                if (_SkillInfoSer != null)
                {
                    return _SkillInfoSer;
                }
                _SkillInfoSer = API.Serial.GetSerializer<Lanuch.Serializer.SkillInfoSerializer>();
                return _SkillInfoSer;
            }
        }

        /// <summary>
        /// Same lazy caching as SkillInfoSer: a null result is fetched again on the next access.
        /// </summary>
        Lanuch.Serializer.CameraEffectSerializer cameraEffectSerializer
        {
            get
            {
                if (_cameraEffectSerializer != null)
                {
                    return _cameraEffectSerializer;
                }
                _cameraEffectSerializer = API.Serial.GetSerializer<Lanuch.Serializer.CameraEffectSerializer>();
                return _cameraEffectSerializer;
            }
        }

        /// <summary>
        /// Fetches again when the cache is null or holds no data, so the first access after
        /// ClearWhenLeaveFightScene, or after an empty load, reloads the table.
        /// </summary>
        DSubSoldierTypeInfoSer SoldierSer
        {
            get
            {
                if (_soldierSer == null || _soldierSer.DataIsEmpty())
                {
                    _soldierSer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>(string.Empty);
                }
                return _soldierSer;
            }
        }

        /// <summary>
        /// Same reload rule as SoldierSer: null or empty data triggers a fresh fetch.
        /// </summary>
        DBattleEffectSer battleEffectSerializer
        {
            get
            {
                if (_battleEffectSerializer == null || _battleEffectSerializer.DataIsEmpty())
                {
                    _battleEffectSerializer = API.Serial.GetXmlSerializer<DBattleEffectSer>(string.Empty);
                }
                return _battleEffectSerializer;
            }
        }

        /// <summary>
        /// Same reload rule as SoldierSer, used by SetTerrainType to pick the run effect.
        /// </summary>
        DBattleTerrainTypeSer terrainSer
        {
            get
            {
                if (_terrainSer == null || _terrainSer.DataIsEmpty())
                {
                    _terrainSer = API.Serial.GetXmlSerializer<DBattleTerrainTypeSer>(string.Empty);
                }
                return _terrainSer;
            }
        }

        public override string AssetPath
        {
            get { return "BattleRes"; }
        }

        public override void Start()
        {
            // The load callback keys the pool by the loaded asset's name, so this check only finds
            // it when that name equals mEffectCavalryManRun.
            if (!smokePoolDic.ContainsKey(mEffectCavalryManRun))
            {
                // The path is EffectSkillPathNew joined with the effect name, and completion
                // arrives through OnEffectCavalryLoadComplete.
                Helper.Asset.LoadAssetAsync(API.StringHelper.StringBuilder(ResourceDefine.EffectSkillPathNew, mEffectCavalryManRun), OnEffectCavalryLoadComplete, null);
            }
            else
            {
                // A pool from an earlier Start is reused, so completion is reported synchronously
                // and the listener gets the same event as after a load.
                DispatchEvent(new BubbleEvent(DispatchEventDefine.PROGRESSEVENT_COMPLETE, null));
            }
        }

        /// <summary>
        /// 设置是地形类型
        /// </summary>
        /// <param name="terrainType"></param>
        public void SetTerrainType(uint terrainType)
        {
            // Unknown terrain types, or a missing table, leave the current effect name unchanged.
            if (terrainSer != null)
            {
                DBattleTerrainTypeInfo info = terrainSer.GetByType((int)terrainType);
                if (info != null)
                {
                    // Only renames the effect: nothing loads until the next Start, and until then
                    // PopSmokeItem returns null if no pool has that name.
                    mEffectCavalryManRun = info.EffectRunEffect;                  
                }
            }
        }

        /// <summary>
        /// 骑兵特效加载完成
        /// </summary>
        /// <param name="oAsset"></param>
        /// <param name="strFileName"></param>
        /// <param name="varStore"></param>
        private void OnEffectCavalryLoadComplete(Object oAsset, string strFileName, VarStore varStore)
        {
            //创建骑兵对象池
            if (oAsset != null)
            {
                // One instance is made from the loaded asset and handed to the new pool as its
                // template through CreatePrefab.
                GameObject prefab = Helper.Asset.Instantiate(oAsset) as GameObject;
                SmokePools smokePool = Helper.Pool.Create<SmokePools>(oAsset.name);
                // Dictionary.Add throws if the name is already a key; Start only begins a load
                // when the current name is absent.
                smokePoolDic.Add(oAsset.name, smokePool);
                smokePool.CreatePrefab(prefab);
            }
            // Dispatched even when oAsset is null, so a failed load still completes the progress
            // step but leaves no pool, and the Pop methods then return null.
            DispatchEvent(new BubbleEvent(DispatchEventDefine.PROGRESSEVENT_COMPLETE, null));
        }

        /// <summary>
        /// 从骑兵对象池中取出对象
        /// </summary>
        /// <returns></returns>
        public GameObject PopSmokeItem()
        {
            // Uses whatever effect name SetTerrainType last set; returns null when that name has
            // no pool.
            if (smokePoolDic.ContainsKey(mEffectCavalryManRun))
            {
                return smokePoolDic[mEffectCavalryManRun].PopItem();
            }
            return null;
        }

        /// <summary>
        /// 从对象池中取出对象
        /// </summary>
        /// <param name="prefabName"></param>
        /// <returns></returns>
        public GameObject PopItem(string prefabName)
        {
            // Keys are the asset names given to pools in OnEffectCavalryLoadComplete; an unknown
            // key gives null.
            if (smokePoolDic.ContainsKey(prefabName))
            {
                return smokePoolDic[prefabName].PopItem();
            }
            return null;
        }

        /// <summary>
        /// 将骑兵对象重新放回对象池
        /// </summary>
        /// <param name="gameObj"></param>
        public void PushSmokeItem(GameObject gameObj)
        {
            // A null object or a missing pool is ignored, and the object is then neither pooled
            // nor destroyed.
            if (gameObj != null && smokePoolDic.ContainsKey(mEffectCavalryManRun))
            {
                smokePoolDic[mEffectCavalryManRun].PushItem(gameObj);
            }
        }

        /// <summary>
        /// 将对象重新放回对象池
        /// </summary>
        /// <param name="gameObj"></param>
        public void PushItem(string prefabName,GameObject gameObj)
        {
            if (gameObj != null && smokePoolDic.ContainsKey(prefabName))
            {
                smokePoolDic[prefabName].PushItem(gameObj);
            }
        }

        /// <summary>
        /// 获取预设
        /// </summary>
        /// <param name="prefabName">资源包名</param>
        /// <returns></returns>
        public GameObject GetPrefab(string prefabName)
        {
            // A null or empty name returns null without logging or loading.
            if (string.IsNullOrEmpty(prefabName))
            {
                return null;
            }

            GameObject prefab = null;
            // A cache hit returns the same object every time; only a miss loads.
            if (prefabDic.TryGetValue(prefabName, out prefab))
            {
                return prefab;
            }

            // The load is synchronous. A failed load is not cached, so each later call with the
            // same missing name loads again and logs again.
            prefab = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.EffectSkillPathNew, prefabName)) as GameObject;
            if (null != prefab)
            {
                prefabDic.Add(prefabName, prefab);
                // Cached prefabs are deactivated before the first return, so every caller receives
                // them inactive.
                prefab.SetActive(false);
                return prefab;
            }
            LogHelper.LogWarning("BattleResUtils::GetPrefab not found prefabName = ", prefabName);
            return null;
        }

        /// <summary>
        /// 获取预设
        /// </summary>
        /// <param name="prefabName">资源包名</param>
        /// <returns></returns>
        public GameObject GetPrefab(string prefabName,string path)
        {
            if (string.IsNullOrEmpty(prefabName))
            {
                return null;
            }

            GameObject prefab = null;
            // The cache is keyed by name only, so a name already cached from any path returns that
            // object and ignores this path.
            if (prefabDic.TryGetValue(prefabName, out prefab))
            {
                return prefab;
            }

            prefab = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(path, prefabName)) as GameObject;
            if (null != prefab)
            {
                prefabDic.Add(prefabName, prefab);
                prefab.SetActive(false);
                return prefab;
            }
            LogHelper.LogWarning("BattleResUtils::GetPrefab not found prefabName = ", prefabName);
            return null;
        }

        /// <summary>
        /// 获取相机效果信息
        /// </summary>
        /// <param name="effectId"></param>
        /// <returns></returns>
        public Lanuch.Serializer.CameraEffectInfo GetCameraEffectInfo(string effectId)
        {
            // No null check here, unlike GetEffect, so a null serializer from the getter would
            // throw.
            return cameraEffectSerializer.GetCameraEffectInfo(effectId);
        }

        /// <summary>
        /// 获取Buff特效信息
        /// </summary>
        /// <param name="buffId"></param>
        /// <returns></returns>
        public DBattleEffectInfo GetEffect(string buffId)
        {
            // Returns null when the effect table can't be fetched.
            if (battleEffectSerializer != null)
            {
                return battleEffectSerializer.GetEffect(buffId);
            }
            return null;
        }

        /// <summary>
        /// 根据技能ID获取技能信息
        /// </summary>
        /// <param name="skillId"></param>
        /// <returns></returns>
        public Lanuch.Serializer.SkillInfo GetSkillInfoById(string skillId)
        {
            return SkillInfoSer.GetSkillInfoById(skillId);
        }

        /// <summary>
        /// 获取兵种类型
        /// </summary>
        /// <param name="subSoldierType"></param>
        /// <returns></returns>
        public GameDefine.SoldierType GetSoldierType(int subSoldierType)
        {
            if (SoldierSer != null)
            {
                // The serializer's number is cast straight to SoldierType; if the table is
                // missing, FOOTMAN is the fallback below.
                return (GameDefine.SoldierType)SoldierSer.GetSoldierType(subSoldierType);
            }
            LogHelper.LogWarning("BattleResUtils::GetSoldierType SoldierSer is null.");
            return GameDefine.SoldierType.SOLDIER_TYPE_FOOTMAN;
        }

        /// <summary>
        /// 获取兵种模型类型
        /// </summary>
        /// <param name="subSoldierType"></param>
        /// <returns></returns>
        public int GetActorType(int subSoldierType)
        {
            if (SoldierSer != null)
            {
                // Falls back to 0 when the table is missing.
                return SoldierSer.GetActorType(subSoldierType);
            }
            LogHelper.LogWarning("BattleResUtils::GetActorType SoldierSer is null.");
            return 0;
        }

        /// <summary>
        /// 获取兵种模型类型
        /// </summary>
        /// <param name="soldierType"></param>
        /// <param name="euroModel"></param>
        /// <param name="asiaModel"></param>
        public void GetSoldierModel(int soldierType, ref string euroModel, ref string asiaModel)
        {
            if (SoldierSer != null)
            {
                // When the table is missing, the ref strings keep whatever values the caller
                // passed in.
                SoldierSer.GetSoldierModel(soldierType, ref euroModel, ref asiaModel);
            }
            else
            {
                LogHelper.LogWarning("BattleResUtils::GetSoldierModel SoldierSer is null.");
            }
        }
        /// <summary>
        /// 获取军队转阵模型信息
        /// </summary>
        /// <param name="soldierType"></param>
        /// <returns></returns>
        public string GetTransformSoldierModel(int soldierType)
        {
            if (SoldierSer != null)
            {
                // Falls back to an empty string when the table is missing.
                return SoldierSer.GetTransformSoldierModel(soldierType);
            }
            LogHelper.LogWarning("BattleResUtils::GetTransformSoldierModel SoldierSer is null.");
            return string.Empty;
        }

        /// <summary>
        /// 离开战斗场景时调用清理对象
        /// </summary>
        public void ClearWhenLeaveFightScene()
        {
            // Works on the backing fields rather than the getters, so cleanup never triggers a
            // load; each field is nulled so the next battle fetches fresh tables.
            if (_SkillInfoSer != null)
            {
                _SkillInfoSer.Destroy();
                _SkillInfoSer = null;
            }
            if (_cameraEffectSerializer != null)
            {
                _cameraEffectSerializer.Destroy();
                _cameraEffectSerializer = null;
            }
            if (_battleEffectSerializer != null)
            {
                _battleEffectSerializer.Destroy();
                _battleEffectSerializer = null;
            }

            if (_soldierSer != null)
            {
                _soldierSer.Destroy();
                _soldierSer = null;
            }

            if (_terrainSer != null)
            {
                _terrainSer.Destroy();
                _terrainSer = null;
            }

            //释放骑兵对象池
            if (smokePoolDic != null)
            {             
                // Each pool is handed to Helper.Pool.Destroy; null entries are skipped.
                foreach (var item in smokePoolDic)
                {
                    if (item.Value != null)
                    {
                        Helper.Pool.Destroy(item.Value);
                    }
                }
                smokePoolDic.Clear();
                // A fresh empty map is kept so PopItem, PushItem, Start and the load callback
                // still work in the next battle.
                smokePoolDic = new Dictionary<string, SmokePools>();
            }
        }

        /// <summary>
        /// Does nothing; battle resources are released only by ClearWhenLeaveFightScene.
        /// </summary>
        public override void Destroy()
        {

        }
    }
}
