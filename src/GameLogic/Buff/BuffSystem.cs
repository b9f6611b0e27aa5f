/*
 * Caches buff data for each object on the client and gives access to the buff-related config
 * tables. Init clears state, starts async loads of each table and subscribes OnBuffSyn to the
 * CT_BUFFSYN custom message; each table getter fetches synchronously if its field is still null.
 * The Query methods park an optional callback under the uid, then send a query to the server. When
 * a CTV_BUFF reply arrives, OnReceiveBuff creates or refills the uid's BuffObject, then runs and
 * drops the callbacks parked for it. Destroy undoes all of this, and Reset runs Destroy and then
 * Init.
 */
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using System.Collections.Generic;
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Net;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Buff
{
    public class BuffSystem : IDestroy
    {
        /// <summary>
        /// Called with the uid and its BuffObject once a CTV_BUFF reply for that uid has been
        /// applied.
        /// </summary>
        public delegate void OnCreateCallBack(string strUID, BuffObject obj);

        /// <summary>
        /// Pending callbacks per uid. Each list is one-shot: ExecuteInvoke removes the whole entry
        /// after running it.
        /// </summary>
        private Dictionary<string, List<OnCreateCallBack>> mOnCreateDic = new Dictionary<string, List<OnCreateCallBack>>();

        private BufferSerializer mBufferSerializer;

        private EffectTypeSerializer mEffectTypeSerializer;

        private ClimateBuffSerializer mClimateBuffSerializer;

        private TerrainBuffSerializer mTerrainBuffSerializer;       //地形加成表         

        private CityPropPackSerializer mCityPropPackSerializer;     //城池效果礼包表

        private DCityPropPackInfoSerializer mDCityPropPackSerializer;//对象效果礼包表

        /// <summary>
        /// Every BuffObject received so far, keyed by uid. Later replies refill entries in place,
        /// and only Destroy drops them.
        /// </summary>
        private Dictionary<string, BuffObject> mBuffObjectSet = new Dictionary<string, BuffObject>();

        /// <summary>
        /// Property name GetArmySpeedMul looks for in a pack's PropList; the string comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        private readonly string CityPropPack_ArmySpeedMul = "ArmySpeedMul";

        public BuffSystem()
        {
        }

        public void Init()
        {
            // Clearing first lets Reset reuse the instance. The serializer fields below are filled
            // only by the load callbacks, so until those run the getters have to fetch on demand.
            mOnCreateDic.Clear();
            mBuffObjectSet.Clear();
            API.Serial.GetSerializerAsync<EffectTypeSerializer>(OnEffectTypeSerializerLoad);
            API.Serial.GetSerializerAsync<BufferSerializer>(OnBufferSerializerLoad);
            API.Serial.GetSerializerAsync<ClimateBuffSerializer>(OnClimateSerializerLoad);
            API.Serial.GetSerializerAsync<TerrainBuffSerializer>(OnTerrainSerializerLoad);
            API.Serial.GetSerializerAsync<CityPropPackSerializer>(OnCityPropPackSerializerLoad);
            RegistCallback();
        }

        private void OnEffectTypeSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            // A null serializer leaves the field as it was; the getters then try to fetch the
            // table when first used.
            if (serializer != null)
            {
                mEffectTypeSerializer = serializer as EffectTypeSerializer;
            }
        }

        private void OnBufferSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            if (serializer != null)
            {
                mBufferSerializer = serializer as BufferSerializer;
            }
        }

        private void OnClimateSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            if (serializer != null)
            {
                mClimateBuffSerializer = serializer as ClimateBuffSerializer;
            }
        }

        private void OnTerrainSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            if (serializer != null)
            {
                mTerrainBuffSerializer = serializer as TerrainBuffSerializer;
            }
        }

        private void OnCityPropPackSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore)
        {
            if (serializer != null)
            {
                mCityPropPackSerializer = serializer as CityPropPackSerializer;
            }
        }

        public BufferInfo GetBufferInfo(string strBufferID)
        {
            // If the async load has not filled the field yet, fetch the table synchronously and
            // keep it. If that also yields null, the error is logged and null is returned, so
            // callers must handle a null result. The other table getters follow the same pattern.
            if (mBufferSerializer == null)
            {
                mBufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
            }
            if (mBufferSerializer == null)
            {
                LogHelper.LogError("BufferSerializer is NULL at BuffSystem.GetBufferInfo()");
                return null;
            }
            return mBufferSerializer.GetBufferInfo(strBufferID);
        }

        public EffectTypeInfo GetEffectTypeInfo(int nEffectID)
        {
            if (mEffectTypeSerializer == null)
            {
                mEffectTypeSerializer = API.Serial.GetSerializer<EffectTypeSerializer>();
            }
            if (mEffectTypeSerializer == null)
            {
                LogHelper.LogError("EffectTypeSerializer is NULL at BuffSystem.GetEffectTypeInfo()");
                return null;
            }
            return mEffectTypeSerializer.GetEffectTypeInfo(nEffectID);
        }

        public CityPropPackInfo GetPackInfo(int id)
        {
            if (mCityPropPackSerializer == null)
            {
                mCityPropPackSerializer = API.Serial.GetSerializer<CityPropPackSerializer>();
            }
            if (mCityPropPackSerializer == null)
            {
                LogHelper.LogError("CityPropPackSerializer is NULL at BuffSystem.GetEffectTypeInfo()");
                return null;
            }
            return mCityPropPackSerializer.GetPackInfo(id);
        }
        public TerrainBuffInfo GetTerrainBuffInfo(int id)
        {
            if (mTerrainBuffSerializer == null)
            {
                mTerrainBuffSerializer = API.Serial.GetSerializer<TerrainBuffSerializer>();
            }
            if (mTerrainBuffSerializer == null)
            {
                LogHelper.LogError("TerrainBuffSerializer is NULL at BuffSystem.GetEffectTypeInfo()");
                return null;
            }

            return mTerrainBuffSerializer.GetTerrainBuffInfo(id);
        }
        public ClimateBuffInfo GetClimateBuff(int ID)
        {
            if (mClimateBuffSerializer == null)
            {
                mClimateBuffSerializer = API.Serial.GetSerializer<ClimateBuffSerializer>();
            }
            if (mClimateBuffSerializer == null)
            {
                LogHelper.LogError("ClimateBuffSerializer is NULL at BuffSystem.GetEffectTypeInfo()");
                return null;
            }

            return mClimateBuffSerializer.GetClimateBuff(ID);
        }

        public float GetArmySpeedMul(CityPropPackInfo info)
        {
            // Returns the value of the first prop whose name equals ArmySpeedMul, or 0 when none
            // does. Example: props [("Foo", 1.2), ("ArmySpeedMul", 0.5)] return 0.5.
            for (int i = 0; i < info.PropList.Count; i++)
            { 
                if (info.PropList[i].PropName.Equals(CityPropPack_ArmySpeedMul))
                {
                    return info.PropList[i].PropVaule;
                }
            }
            return 0.0f;
        }

        #region 收包相关

        private void RegistCallback()
        {
            // UnRegistCallback must pass the same OnBuffSyn method so Destroy can remove this
            // subscription.
            API.Recived.RegistCustomCallback(CustomType.CT_BUFFSYN, OnBuffSyn);
        }

        private void UnRegistCallback()
        {
            API.Recived.UnRegistCustomCallback(CustomType.CT_BUFFSYN, OnBuffSyn);
        }

        private void OnBuffSyn(VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() == 0)
            {
                return;
            }
            // Reading starts at slot 2, so the message's first two entries are not read here. Slot
            // 2 then decides whether this is a full reply or an effect update.
            int index = 2;
            int IDtype = varStore.GetInt(index++);
            if (IDtype == (int)CT_VALUE.CTV_BUFF)
            {
                // index is passed by value, so each handler advances its own copy of the cursor
                // from here.
                OnReceiveBuff(index, varStore);
            }
            else if (IDtype == (int)CT_VALUE.CTV_BUFF_EFFECT)
            {
                OnUpdateBuff(index, varStore);
            }
        }

        private void OnReceiveBuff(int index, VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() == 0)
            {
                return;
            }
            // The uid follows the type slot; BuffObject.SetData then reads the object type, the
            // query type and the payload after it.
            string uid = varStore.GetString(index++);
            
            if (mBuffObjectSet != null)
            {
                BuffObject obj = null;
                // A first reply creates and stores a new BuffObject, and later replies refill the
                // existing one. If the stored entry is null, nothing is refilled and the callbacks
                // receive null.
                if (!mBuffObjectSet.ContainsKey(uid))
                {
                    obj = new BuffObject(uid);
                    obj.SetData(ref index, varStore);
                    mBuffObjectSet.Add(uid, obj);
                }
                else
                {
                    obj = mBuffObjectSet[uid];
                    if (obj != null)
                    {
                        obj.SetData(ref index, varStore);
                    }
                }
                // Callbacks run for known uids too, so a query for a cached uid still completes on
                // the next reply.
                ExecuteInvoke(uid, obj);
            }
        }

        private void ExecuteInvoke(string uid, BuffObject buffObject)
        {
            List<OnCreateCallBack> list = null;
            // Callbacks run in the order they were added. The uid's entry is then removed whether
            // or not any ran, so each registration runs once at most.
            if (mOnCreateDic.TryGetValue(uid, out list))
            {
                if (list != null && list.Count > 0)
                {
                    OnCreateCallBack callback = null;
                    for (int i = 0; i < list.Count; ++i)
                    {
                        callback = list[i];                        
                        if (callback != null)
                        {
                            callback.Invoke(uid, buffObject);
                        }
                    }
                }
                mOnCreateDic.Remove(uid);
            }
        }
        
        private void AddCallBack(string uid, OnCreateCallBack callBack)
        {
            // Empty uids and null callbacks are ignored, so a query sent without a callback leaves
            // no pending entry. Several queries for one uid before its reply share one list.
            if (string.IsNullOrEmpty(uid))
            {
                return; 
            }
            if (callBack == null)
            {
                return;
            }
            List<OnCreateCallBack> list = null;
            if (mOnCreateDic.TryGetValue(uid, out list))
            {
                list.Add(callBack);
            }
            else
            {
                list = new List<OnCreateCallBack>();
                list.Add(callBack);
                mOnCreateDic.Add(uid, list);
            }
        }

        private void OnUpdateBuff(int index, VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() == 0)
            {
                return;
            }
            // Updates only refill objects already in the set. An unknown uid is ignored, nothing
            // is created and no parked callbacks run.
            string uid = varStore.GetString(index++);
            if (mBuffObjectSet != null)
            {
                if (mBuffObjectSet.ContainsKey(uid))
                {
                    BuffObject obj = mBuffObjectSet[uid];
                    if (obj != null)
                    {
                        obj.SetData(ref index, varStore);
                    }
                }
            }
        }
        #endregion

        #region Query

        private bool QueryBuff(string uid, EFFECT_OBJECT_TYPE objType, QUERYTYPE type)
        {
            if(string.IsNullOrEmpty(uid))
            {
                return false;
            }
            // Message layout: CTV_BUFF, uid, object type, query type, sent as CCT_QUERYBUFF. The
            // result is whatever SendCustom reports.
            VarStore vs = new VarStore();
            vs.AddInt((int)CT_VALUE.CTV_BUFF);//增加查询类型

            vs.AddString(uid);
            vs.AddInt((int)objType);//增加查询状态的objtype
            vs.AddInt((int)type);//查询状态的类型;
            return Helper.Net.SendCustom((int)ClientCustomType.CCT_QUERYBUFF, vs);
        }

        /// <summary>
        /// The callback is registered before sending and stays registered even when the send
        /// returns false, so it can still fire on a later reply for that uid. The other Query
        /// methods differ only in the object type sent.
        /// </summary>
        public bool QueryRoleBuff(string uid, QUERYTYPE type, OnCreateCallBack callBack = null)
        {
            if (string.IsNullOrEmpty(uid))
            {
                return false;
            }
            AddCallBack(uid, callBack);
            return QueryBuff(uid, EFFECT_OBJECT_TYPE.EFFECT_OBJECT_TYPE_PLAYER, type);
        }
        public bool QueryCityBuff(string uid, QUERYTYPE type, OnCreateCallBack callBack = null)
        {
            if (string.IsNullOrEmpty(uid))
            {
                return false;
            }
            AddCallBack(uid, callBack);
            return QueryBuff(uid, EFFECT_OBJECT_TYPE.EFFECT_OBJECT_TYPE_CITY, type);
        }
        public bool QueryHeroBuff(string uid, QUERYTYPE type, OnCreateCallBack callBack = null)
        {
            if (string.IsNullOrEmpty(uid))
            {
                return false;
            }
            AddCallBack(uid, callBack);
            return QueryBuff(uid, EFFECT_OBJECT_TYPE.EFFECT_OBJECT_TYPE_HERO, type);
        }
        public bool QueryArmyBuff(string uid, QUERYTYPE type, OnCreateCallBack callBack = null)
        {
            if (string.IsNullOrEmpty(uid))
            {
                return false;
            }
            BuffObject obj = null;
            mBuffObjectSet.TryGetValue(uid, out obj);
            AddCallBack(uid, callBack);
            return QueryBuff(uid, EFFECT_OBJECT_TYPE.EFFECT_OBJECT_TYPE_ARMY, type);
        }
        #endregion

        /// <summary>
        /// The order matters: Destroy unsubscribes and drops the serializers, then Init subscribes
        /// again and restarts the loads.
        /// </summary>
        public void Reset()
        {
            Destroy();
            Init();
        }

        public void Destroy()
        {
            UnRegistCallback();

            if (mBuffObjectSet != null)
            {
                // Each BuffObject is destroyed before the set is cleared, so any caller still
                // holding one sees null lists afterward.
                foreach (BuffObject info in mBuffObjectSet.Values)
                {
                    if (info != null)
                    {
                        info.Destroy();
                    }
                }
                mBuffObjectSet.Clear();
            }
            // Setting each serializer field to null makes its getter fetch the table again on the
            // next call.
            if (mBufferSerializer != null)
            {
                mBufferSerializer.Destroy();
                mBufferSerializer = null;
            }
            if (mEffectTypeSerializer != null)
            {
                mEffectTypeSerializer.Destroy();
                mEffectTypeSerializer = null;
            }
            if (mClimateBuffSerializer != null)
            {
                mClimateBuffSerializer.Destroy();
                mClimateBuffSerializer = null;
            }
            if (mTerrainBuffSerializer != null)
            {
                mTerrainBuffSerializer.Destroy();
                mTerrainBuffSerializer = null;
            }
            if (mCityPropPackSerializer != null)
            {
                mCityPropPackSerializer.Destroy();
                mCityPropPackSerializer = null;
            }
            if (mDCityPropPackSerializer != null)
            {
                mDCityPropPackSerializer.Destroy();
                mDCityPropPackSerializer = null;
            }
            if (mOnCreateDic != null)
            {
                // Pending callbacks are dropped without being invoked.
                mOnCreateDic.Clear();
            }
        }
    }
}
