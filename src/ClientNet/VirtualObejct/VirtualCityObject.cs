/*
 * Gives the client a view of one city object: named integer properties plus ten server-synced
 * record sets. The constructor maps each record name to its record class. Create later looks each
 * record up by that name, caches it in a field, and subscribes a change handler. Each handler
 * repackages a row change into a VarStore and sends it on API.Event for UI code to consume.
 * OnDestroy reverses this by unsubscribing and destroying each cached record. The property getters
 * read values by key on demand and fall back to 0.
 */
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using System;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace ClientNet.VirtualObejct
{
    //城市
    //任何对象必须继承自VirtualObject
    public class VirtualCityObject : VirtualObject
    {

        /// <summary>
        /// Property-name keys. Each getter passes its key to QueryPropInt or QueryPropInt64 by
        /// name, so a key that does not match the stored property leaves the getter's default in
        /// place.
        /// </summary>
        public const string PubFreeCountUsed = "PubFreeCount";       //已使用的免费酒馆次数        
        public const string PubCopperCountUsed = "PubCopperCount";     //已使用的铜币酒馆次数

        /// <summary>
        /// The refresh count is read as a 32-bit int. The refresh end time is read through
        /// QueryPropInt64 into a long by MarketOpenTime.
        /// </summary>
        public const string MARKETFRESHCOUNT = "MarketRefresh";       //市场每次刷新物品
        public const string MARKETTOTIME = "MarketToTime";           //市场刷新结束时间

        #region 5个NPC的属性站位符
        /// <summary>
        /// Each key in this region has a matching getter in the region of the same name further
        /// down, following the same read-with-default pattern.
        /// </summary>
        public const string INFRECRUITSPEEDADD = "InfRecruitSpeedAdd";   //步兵训练速度增
        public const string INFRECRUITCOSTRED = "InfRecruitCostRed";     //步兵训练费用减

        public const string CAVRECRUITSPEEDADD = "CavRecruitSpeedAdd";   //骑兵训练速度增
        public const string CAVRECRUITCOSTRED = "CavRecruitCostRed";     //骑兵训练费用减

        public const string ARCRECRUITSPEEDADD = "ArcRecruitSpeedAdd";   //弓兵训练速度增
        public const string ARCRECRUITCOSTRED = "ArcRecruitCostRed";     //弓兵训练费用减

        public const string DURADD = "DurAdd";                         //兵营耐久增
        public const string CURDUR = "CurDur";                     //兵营耐久


        public const string INFRECRUITEXTLIMIT = "InfRecruitExtLimit";   //步兵营外城增加招募上限
        public const string CAVRECRUITEXTLIMIT = "CavRecruitExtLimit";   //骑兵营外城增加招募上限
        public const string ARCRECRUITEXTLIMIT = "ArcRecruitExtLimit";   //弓兵营外城增加招募上限

        /// <summary>
        /// Read by the CityStable and CityBoom getters directly below the constructor.
        /// </summary>
        public const string CITYSTABLE = "CityStable";//可归附
        public const string CITYBOOM = "CityBoom";//可掠夺
        #endregion

        //解锁区域记录集
        private UnlockAreaRecord mUnlockAreaRecord = null;
        //建造索引记录集
        private InnerCityBuildingRecord mCityBuildingRecord = null;
        //建造队列记录集
        private InnerCityBuildQueueRecord mCityBuildQueueRecord = null;
        //招募队列记录集
        private BuildingRecruitRecord mBuildingRecruitRecord = null;
        //资源记录
        private CityResourceRecord mCityResourceRecord = null;
        //市场商品记录集
        private MarketGoodRecord mMarketGoodRecord = null;
        //解锁路线
        private UnlockLineRecord mUnlockLineRecord = null;
        //战报
        private CityArmyRecord mcityArmyRecord = null;
        //战争迷雾战报 
        private TransferArmyRecord mtransferArmyRecord = null;
        /// <summary>
        /// Like the other record fields, this stays null until Create finds the record, and it is
        /// set back to null in OnDestroy.
        /// </summary>
        private CityBaseResourceRecord mCityBaseResourceRecord;

        /// <summary>
        /// The name-to-type pairs registered here must agree with the casts in Create. If a record
        /// were registered under another class, the `as` cast there would give null, and that
        /// record would get no callback.
        /// </summary>
        public VirtualCityObject() : base()
        {
            RegisterRecord(RecordNameDefine.RECORDNAME_UNLOCK_AREA, typeof(UnlockAreaRecord));
            RegisterRecord(RecordNameDefine.RECORDNAME_BUILD_CONSTRUCT_AND_UPGRADE, typeof(InnerCityBuildingRecord));
            RegisterRecord(RecordNameDefine.RECORDNAME_BUILD_QUEUE, typeof(InnerCityBuildQueueRecord));
            RegisterRecord(RecordNameDefine.BUILDING_RECRUIT_RECORD, typeof(BuildingRecruitRecord));
            RegisterRecord(RecordNameDefine.RECORDNAME_CITY_RESOURCE_REC, typeof(CityResourceRecord));
            RegisterRecord(RecordNameDefine.RECORDNAME_MARKETRECORD, typeof(MarketGoodRecord));
            RegisterRecord(RecordNameDefine.RECORDNAME_UNLOCKLINEREC, typeof(UnlockLineRecord));
            RegisterRecord(RecordNameDefine.RECORDNAME_CITY_ARMY_REC, typeof(CityArmyRecord));
            RegisterRecord(RecordNameDefine.RECORDNAME_TRANSFER_ARMY_REC, typeof(TransferArmyRecord));
            RegisterRecord(RecordNameDefine.RECORDNAME_CITY_Base_REC, typeof(CityBaseResourceRecord));
        }

        //据点属性
        //城市归附度
        public int CityStable
        {
            // Starts at 0 and lets QueryPropInt overwrite it by ref, so 0 is returned whenever the
            // query leaves the value unset.
            get
            {
                int cityStable = 0;
                this.QueryPropInt(CITYSTABLE, ref cityStable);
                return cityStable;
            }
        }
        //城市繁荣度
        public int CityBoom
        {
            get
            {
                int boom = 0;
                this.QueryPropInt(CITYBOOM, ref boom);
                return boom;
            }
        }

        //市场商品刷新时间
        public long MarketOpenTime
        {
            // The property name and the key differ: this reads MARKETTOTIME as a 64-bit value, so
            // the time is not truncated to int.
            get
            {
                long time = 0;
                this.QueryPropInt64(MARKETTOTIME, ref time);
                return time;
            }
        }
        //市场商品刷新次数
        public int MarketFreshCount
        {
            get
            {
                int time = 0;
                this.QueryPropInt(MARKETFRESHCOUNT, ref time);
                return time;
            }
        }
        #region 城营NPC属性
        //步兵训练速度增
        public int InfRecruitSpeedAdd
        {
            // Same pattern as the city getters: a default of 0, overwritten by ref when the
            // property is found.
            get
            {
                int add = 0;

                QueryPropInt(INFRECRUITSPEEDADD, ref add);



                return add;
            }
        }
        //步兵训练费用减
        public int InfRecruitCostRed
        {
            get
            {
                int add = 0;

                QueryPropInt(INFRECRUITCOSTRED, ref add);


                return add;
            }
        }
        //骑兵训练速度增
        public int CavRecruitSpeedAdd
        {
            get
            {
                int add = 0;

                QueryPropInt(CAVRECRUITSPEEDADD, ref add);


                return add;
            }
        }
        //骑兵训练费用减
        public int CavRecruitCostRed
        {
            get
            {
                int add = 0;

                QueryPropInt(CAVRECRUITCOSTRED, ref add);


                return add;
            }
        }
        //弓兵训练速度增
        public int ArcRecruitSpeedAdd
        {
            get
            {
                int add = 0;

                QueryPropInt(ARCRECRUITSPEEDADD, ref add);


                return add;
            }
        }
        //弓兵训练费用减
        public int ArcRecruitCostRed
        {
            get
            {
                int add = 0;

                QueryPropInt(ARCRECRUITCOSTRED, ref add);


                return add;
            }
        }

        //兵营当前耐久
        public int CurDur
        {
            // Reads the current durability value itself. DurAdd below reads the separate increase
            // value under its own key.
            get
            {
                int dur = 0;

                QueryPropInt(CURDUR, ref dur);


                return dur;
            }
        }

        //兵营耐久增加
        public int DurAdd
        {
            get
            {
                int dur = 0;

                QueryPropInt(DURADD, ref dur);


                return dur;
            }
        }

        //步兵营外城增加招募上限
        public int InfRecruitExtLimit
        {
            get
            {
                int add = 0;

                QueryPropInt(INFRECRUITEXTLIMIT, ref add);


                return add;
            }
        }

        //骑兵营外城增加招募上限
        public int CavRecruitExtLimit
        {
            get
            {
                int add = 0;

                QueryPropInt(CAVRECRUITEXTLIMIT, ref add);


                return add;
            }
        }
        //弓兵营外城增加招募上限
        public int ArcRecruitExtLimit
        {
            get
            {
                int add = 0;

                QueryPropInt(ARCRECRUITEXTLIMIT, ref add);


                return add;
            }
        }

        #endregion

        /// <summary>
        /// These accessors hand out the cached record fields. They are null before Create runs,
        /// after OnDestroy, or when FindRecord did not return the expected type, so callers must
        /// check for null.
        /// </summary>
        public UnlockAreaRecord GetUnlockAreaRecord
        {
            get { return mUnlockAreaRecord; }
        }

        public InnerCityBuildingRecord GetBuildingRecord
        {
            get { return mCityBuildingRecord; }
        }

        public InnerCityBuildQueueRecord GetInnerCityBuildQueueRecord
        {
            get { return mCityBuildQueueRecord; }
        }
        public BuildingRecruitRecord GetBuildingRecruitRecord
        {
            get { return mBuildingRecruitRecord; }
        }
        public CityResourceRecord GetCityResourceRecord
        {
            get { return mCityResourceRecord; }
        }

        public MarketGoodRecord GetMarketGoodRecord
        {
            get { return mMarketGoodRecord; }
        }
        public UnlockLineRecord GetUnlockLineRecord
        {
            get { return mUnlockLineRecord; }
        }
        public CityArmyRecord GetCityArmyRecord
        {
            get { return mcityArmyRecord; }
        }
        public TransferArmyRecord GetTransferArmyRecord
        {
            get { return mtransferArmyRecord; }
        }
        public CityBaseResourceRecord CityBaseResRecord
        {
            get { return mCityBaseResourceRecord; }
        }

        /// <summary>
        /// Returns a fixed type tag for this object kind, independent of any instance data.
        /// </summary>
        public override string GetObjectType()
        {
            return "CityNpc";
        }

        //清理删除的数据记录
        public override void OnDestroy()
        {
            // Each record is unsubscribed before it is destroyed so no change handler fires during
            // or after teardown. The field is then nulled so the accessors report null.
            if (mUnlockAreaRecord != null)
            {
                mUnlockAreaRecord.UnRegistCallback(OnUnLockAreaRecordChange);
                mUnlockAreaRecord.Destroy();
                mUnlockAreaRecord = null;
            }
            if (mCityBuildingRecord != null)
            {
                mCityBuildingRecord.UnRegistCallback(OnCityBuildingRecordChange);
                mCityBuildingRecord.Destroy();
                mCityBuildingRecord = null;
            }
            if (mCityBuildQueueRecord != null)
            {
                mCityBuildQueueRecord.UnRegistCallback(OnCityBuildQueueRecordChange);
                mCityBuildQueueRecord.Destroy();
                mCityBuildQueueRecord = null;
            }
            if (mBuildingRecruitRecord != null)
            {
                mBuildingRecruitRecord.UnRegistCallback(OnBuildingRecruitRecordChange);
                mBuildingRecruitRecord.Destroy();
                mBuildingRecruitRecord = null;
            }
            if (mMarketGoodRecord != null)
            {
                mMarketGoodRecord.UnRegistCallback(OnMarketGoodRecord);
                mMarketGoodRecord.Destory();
                mMarketGoodRecord = null;
            }
            if (mUnlockLineRecord != null)
            {
                mUnlockLineRecord.UnRegistCallback(OnUnlockLineRecord);
                mUnlockLineRecord.Destory();
                mUnlockLineRecord = null;
            }
            if (mcityArmyRecord != null)
            {

                mcityArmyRecord.UnRegistCallback(OnCityArmyRecordChange);
                mcityArmyRecord.Destory();
                mcityArmyRecord = null;
            }
            if (mtransferArmyRecord != null)
            {
                mtransferArmyRecord.UnRegistCallback(OnTranferArmyRecordChange);
                mtransferArmyRecord.Destory();
                mtransferArmyRecord = null;
            }
            if (mCityBaseResourceRecord != null)
            {

                mCityBaseResourceRecord.UnRegistCallback(OnCityBaseResourceRecordChange);
                mCityBaseResourceRecord.Destory();
                mCityBaseResourceRecord = null;
            }
            // The base teardown runs last, after every record owned here has been released.
            base.OnDestroy();

        }
        /// <summary>
        /// Looks up each record by the same name the constructor registered. A missing record or a
        /// type mismatch leaves the field null and skips subscribing.
        /// </summary>
        protected override void Create()
        {
            //解锁区域
            mUnlockAreaRecord = FindRecord(RecordNameDefine.RECORDNAME_UNLOCK_AREA) as UnlockAreaRecord;
            if (mUnlockAreaRecord != null)
            {
                mUnlockAreaRecord.RegistCallback(OnUnLockAreaRecordChange);
            }
            //建造索引记录集
            mCityBuildingRecord = FindRecord(RecordNameDefine.RECORDNAME_BUILD_CONSTRUCT_AND_UPGRADE) as InnerCityBuildingRecord;
            if (mCityBuildingRecord != null)
            {
                mCityBuildingRecord.RegistCallback(OnCityBuildingRecordChange);
            }

            mCityBuildQueueRecord = FindRecord(RecordNameDefine.RECORDNAME_BUILD_QUEUE) as InnerCityBuildQueueRecord;
            if (mCityBuildQueueRecord != null)
            {
                mCityBuildQueueRecord.RegistCallback(OnCityBuildQueueRecordChange);
            }

            //招募队列记录集
            mBuildingRecruitRecord = FindRecord(RecordNameDefine.BUILDING_RECRUIT_RECORD) as BuildingRecruitRecord;
            if (mBuildingRecruitRecord != null)
            {
                mBuildingRecruitRecord.RegistCallback(OnBuildingRecruitRecordChange);
            }

            //资源记录
            mCityResourceRecord = FindRecord(RecordNameDefine.RECORDNAME_CITY_RESOURCE_REC) as CityResourceRecord;
            // The resource record is cached without a change callback. The Redif getters read it
            // on demand instead.
            mMarketGoodRecord = FindRecord(RecordNameDefine.RECORDNAME_MARKETRECORD) as MarketGoodRecord;
            if (mMarketGoodRecord != null)
            {
                //市场商品记录集
                mMarketGoodRecord.RegistCallback(OnMarketGoodRecord);
            }
            // 解锁路线
            mUnlockLineRecord = FindRecord(RecordNameDefine.RECORDNAME_UNLOCKLINEREC) as UnlockLineRecord;
            if (mUnlockLineRecord != null)
            {
                mUnlockLineRecord.RegistCallback(OnUnlockLineRecord);
            }
            // 战报
            mcityArmyRecord = FindRecord(RecordNameDefine.RECORDNAME_CITY_ARMY_REC) as CityArmyRecord;
            if (mcityArmyRecord != null)
            {
                mcityArmyRecord.RegistCallback(OnCityArmyRecordChange);
            }
            //战争迷雾战报  
            mtransferArmyRecord = FindRecord(RecordNameDefine.RECORDNAME_TRANSFER_ARMY_REC) as TransferArmyRecord;
            if (mtransferArmyRecord != null)
            {
                mtransferArmyRecord.RegistCallback(OnTranferArmyRecordChange);
            }

            mCityBaseResourceRecord = FindRecord(RecordNameDefine.RECORDNAME_CITY_Base_REC) as CityBaseResourceRecord;

            if (mCityBaseResourceRecord != null)
            {
                mCityBaseResourceRecord.RegistCallback(OnCityBaseResourceRecordChange);
            }
        }

        /// <summary>
        /// Every handler builds the payload in the same order: the RecordMode as an int at slot 0,
        /// then the changed item at slot 1. Listeners must read it in that order. The record and
        /// row arguments are not forwarded.
        /// </summary>
        private void OnCityBaseResourceRecordChange(RecordMode mode, VirtualObjectRecord<CitybaseResInfo> record, CitybaseResInfo item, int row)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)mode);
            vs.AddObject(item);

            API.Event.Send(EventDefine.OnCityBaseResChange, vs);
        }

        private void OnTranferArmyRecordChange(RecordMode mode, VirtualObjectRecord<TransferArmyData> record, TransferArmyData item, int row)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)mode);
            vs.AddObject(item);
            API.Event.Send(EventDefine.OnTranferArmyRecordChange, vs);
        }
        private void OnCityArmyRecordChange(RecordMode mode, VirtualObjectRecord<CityArmyData> record, CityArmyData item, int row)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)mode);
            vs.AddObject(item);
            API.Event.Send(EventDefine.OnCityArmyRecordChange, vs);
        }

        private void OnUnlockLineRecord(RecordMode mode, VirtualObjectRecord<UnlockLineData> record, UnlockLineData item, int row)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)mode);
            vs.AddObject(item);
            API.Event.Send(EventDefine.OnUnlockLineRecordChange, vs);
        }
        //市场商品记录集
        private void OnMarketGoodRecord(RecordMode mode, VirtualObjectRecord<MarketData> record, MarketData item, int row)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)mode);
            vs.AddObject(item);
            API.Event.Send(EventDefine.MarketGoodRecord_Change, vs);
        }

        //国策记录集
        private void OnTaxationDecreeRecord(RecordMode mode, VirtualObjectRecord<TaxationDecreeData> record, TaxationDecreeData item, int row)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)mode);
            vs.AddObject(item);
            API.Event.Send(EventDefine.TaxationDecreeRecord_Change, vs);
        }
        //解锁区域记录集

        private void OnUnLockAreaRecordChange(RecordMode mode, VirtualObjectRecord<UnLockData> record, UnLockData item, int row)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)mode);
            vs.AddObject(item);
            API.Event.Send(EventDefine.UnLockAreaRecord_Change, vs);
        }

        //建造索引记录集
        private void OnCityBuildingRecordChange(RecordMode mode, VirtualObjectRecord<SBuildingInfo> record, SBuildingInfo item, int row)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt((int)mode);
            vs.AddObject(item);
            API.Event.Send(EventDefine.BuildingRecord_Change, vs);
        }

        /// <summary>
        /// Unlike the other handlers, this sends the item's mBlankID as the second int rather than
        /// the item itself, and it sends nothing when the item is null.
        /// </summary>
        private void OnCityBuildQueueRecordChange(RecordMode mode, VirtualObjectRecord<BuildQueueData> record, BuildQueueData item, int row)
        {
            if (item != null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt((int)mode);
                vs.AddInt(item.mBlankID);//队列的BlankID不可变
                API.Event.Send(EventDefine.BuildQueueRecord_Change, vs);
            }
        }

        /// <summary>
        /// Skips the event entirely when the changed item is null, so listeners never receive a
        /// null recruit entry.
        /// </summary>
        private void OnBuildingRecruitRecordChange(RecordMode mode, VirtualObjectRecord<BuildingRecruitData> record, BuildingRecruitData item, int row)
        {
            if (item != null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt((int)mode);
                vs.AddObject(item);
                API.Event.Send(EventDefine.BuildingRecruitRecord_Change, vs);
            }
        }



        //判断主城是否为本城
        public bool MainCity()
        {
            // Compares the role's main-city UID with this object's UID. When no role is loaded
            // yet, every city is treated as the main city.
            if (API.Role != null)
            {
                return API.Role.MainCityUID.Equals(GetUID());
            }

            return true;
        }
        /// <summary>
        /// Reads through the cached resource record and returns 0 while that record is absent. The
        /// same holds for RedifArcher and RedifCavalry.
        /// </summary>
        public long RedifInfantry
        {
            get { return mCityResourceRecord != null ? mCityResourceRecord.RedifInfantry : 0; }
        }
        public long RedifArcher
        {
            get { return mCityResourceRecord != null ? mCityResourceRecord.RedifArcher : 0; }
        }
        public long RedifCavalry
        {
            get { return mCityResourceRecord != null ? mCityResourceRecord.RedifCavalry : 0; }
        }
    }
}
