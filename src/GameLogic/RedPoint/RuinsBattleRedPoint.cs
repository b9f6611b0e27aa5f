/*
 * Red point for the ruins battle. It is on once the current era has reached the earliest
 * configured region era and at least one of three reasons holds: a ruins battle task can be
 * submitted (or unfinished tasks exist before the battle panel has opened), a battle phase has
 * begun and that panel has not opened, or the server record flags it. Init subscribes to the
 * battle-open, task-record and opened-subsystem events and computes Value once; each event
 * recomputes it. Destroy removes the same three handlers before the base teardown.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.UI;

namespace Civilization.GameLogic.RedPoint
{
    public class RuinsBattleRedPoint : BaseRedPoint
    {
        public RuinsBattleRedPoint():base(RedPointType.RED_TYPE_RUINSBATTLE)
        {

        }

        /// <summary>
        /// Looked up from the service registry on every access, not cached.
        /// </summary>
        private Service.RuinsBattleDataService mRuinsBattleDataService { get { return API.DataService.Get<Service.RuinsBattleDataService>(); } }

        public override bool Init()
        {
            API.Event.Add(Launch.Event.EventDefine.RuinsBattleOpenEvent, OnRuinsBattleOpen);
            API.Event.Add(Launch.Event.EventDefine.OnTaskRecordChange, OnTaskRecordChange);
            // RedPointManager sends Reserved_Message_Define_15 when a subsystem name is first
            // recorded as opened, so Value is recomputed after the RuinsBattlePart panel opens.
            API.Event.Add(Launch.Event.EventDefine.Reserved_Message_Define_15,OnOpendSvrChanged);

            UpdateValue();

            return true;
        }

        public override void Destroy()
        {
            API.Event.Remove(Launch.Event.EventDefine.RuinsBattleOpenEvent, OnRuinsBattleOpen);
            API.Event.Remove(Launch.Event.EventDefine.OnTaskRecordChange, OnTaskRecordChange);
            API.Event.Remove(Launch.Event.EventDefine.Reserved_Message_Define_15, OnOpendSvrChanged);
            base.Destroy();
        }

        private void OnRuinsBattleOpen(ObjectEvent oEvent)
        {
            UpdateValue();
        }

        private void OnTaskRecordChange(ObjectEvent oEvent)
        {
            UpdateValue();
        }


        private void OnOpendSvrChanged(ObjectEvent oEvent)
        {
            UpdateValue();
        }

        void UpdateValue()
        {
            // EraCond is checked first and the && stops on false, so none of the other checks run
            // before the era threshold is met.
            Value = EraCond() && (HasRuinsBattleTask() || RuinsBattleOpened() || RedPointStateFromSvr());
        }

        //检查时代开启所需条件
        bool EraCond()
        {
            // Without the world-trend service, the current era stays ERA_INDEX_NONE.
            WorldTrendHelper.EraIndex cur_eraidx = WorldTrendHelper.EraIndex.ERA_INDEX_NONE;
            Service.WorldTrendDataService  mWorldTrendDataService = API.DataService.Get<Service.WorldTrendDataService>();
            if(mWorldTrendDataService != null)
            {
                cur_eraidx = mWorldTrendDataService.CurAgeId;
            }
            // The threshold starts at ERA_INDEX_CASTLE and is lowered to the smallest Era in the
            // region table; it is never raised. For example, table eras 4 and 6 with
            // ERA_INDEX_CASTLE above 4 give a threshold of 4, so era 3 gives false and era 4 gives
            // true.
            WorldTrendHelper.EraIndex mCondEraIdx = WorldTrendHelper.EraIndex.ERA_INDEX_CASTLE;
            Xml.Serializer.DEraRegionSer mEraRegionSer = API.Serial.GetXmlSerializer<Xml.Serializer.DEraRegionSer>(string.Empty);
            if (mEraRegionSer != null)
            {
                System.Collections.Generic.List<Xml.Serializer.DEraRegionInfo> mErieInfos = mEraRegionSer.GetEraRegionInfo();
                if (mErieInfos != null)
                {
                    for (int i = 0; i < mErieInfos.Count; i++)
                    {
                        if (mErieInfos[i].Era < (int)mCondEraIdx)
                        {
                            mCondEraIdx = (WorldTrendHelper.EraIndex)mErieInfos[i].Era;
                        }
                    }
                }
            }
          
            return ((int)mCondEraIdx <= (int)cur_eraidx) ;
        }
        //判断服务器的红点状态
        bool RedPointStateFromSvr()
        {
            // Reads one flag of the server red-point record; returns false when the service or the
            // record is absent.
            Service.RedPointDataService mRedPointDataService = API.DataService.Get<Service.RedPointDataService>();
            if (mRedPointDataService != null && mRedPointDataService.mRedPointRecord != null)
            {
                return mRedPointDataService.mRedPointRecord.GetRedFlag(9);
            }
            return false;
        }

        //废墟战的报名开启任务会被屏蔽
        bool RuinsBattleOpened()
        {
            bool bValue = false;
            if (mRuinsBattleDataService != null)
            {
                long battle_id = 0;
                Service.RuinsBattleDataService.BATTLE_MODEL_STATUS mBattle_Status = mRuinsBattleDataService.GetBattleModelStatus(ref battle_id);
                // Only the four *_BEGIN statuses count. The point then shows until OpenedSvr
                // matches the RuinsBattlePart panel's full type name.
                if (mBattle_Status == Service.RuinsBattleDataService.BATTLE_MODEL_STATUS.RUINS_BEGIN ||
                    mBattle_Status == Service.RuinsBattleDataService.BATTLE_MODEL_STATUS.OCEANIA_BEGIN ||
                    mBattle_Status == Service.RuinsBattleDataService.BATTLE_MODEL_STATUS.AMERICA_BEGIN ||
                    mBattle_Status == Service.RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_BEGIN)
                {
                    bool isOpened = API.RedPoint.OpenedSvr(typeof(RuinsBattlePart).ToString());
                    if (!isOpened)
                    {
                        bValue = true;
                    }

                }

            }

            return bValue;
        }

        //检查任务是否完成
        bool HasRuinsBattleTask()
        {
            Xml.Serializer.TaskMainSerializer mTaskMainSerializer = API.Serial.GetXmlSerializer<Xml.Serializer.TaskMainSerializer>(string.Empty);
            Service.TaskDataService mTaskDataService = API.DataService.Get<Service.TaskDataService>();
            if (mTaskDataService != null && mTaskMainSerializer != null)
            {
                System.Collections.Generic.Dictionary<int, GameLogic.ServerData.TaskData> mTasData_Dic = mTaskDataService.GetTaskData(Task.TaskTypes.TASK_TYPE_RUINS_BATTLE);
                if (mTasData_Dic != null && mTasData_Dic.Count > 0)
                {
                    foreach (KeyValuePair<int, GameLogic.ServerData.TaskData> kvps in mTasData_Dic)
                    {
                        // Any submittable task turns the point on, whether or not the panel has
                        // been opened.
                        if (kvps.Value.TaskState == Task.TaskStatusTypes.TASK_STATUS_CANSUBMIT)
                        {
                           
                            return true;
                        }
                    }
                    //废墟战的报名开启任务会被屏蔽
                    bool isOpened = API.RedPoint.OpenedSvr(typeof(RuinsBattlePart).ToString());
                    return !isOpened;

                }
            }
            return false;
        }
    }
}
