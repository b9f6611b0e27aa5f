/*
 * Wraps an AchievementRecord and ties it to the service lifecycle. Create builds the record and
 * queries its data, Start subscribes to its change callback, Stop unsubscribes and clears it, and
 * Destroy destroys it and drops the reference. Record UPDATE and REMOVE changes are rebroadcast as
 * OnAchievementUpdate and OnAchievementDelete events that carry the changed item. RedPoint is a
 * one-way flag that raises an update event the first time it is set, and GetAchievementAward scans
 * the rows for any achievement in the done state.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Net;


namespace Civilization.GameLogic.Service
{
    public class AchievementRecordService:BaseService
    {
        /// <summary>
        /// Null until Create runs and again after Destroy, so AchievementDatas and
        /// GetAchievementAward need Create to have run first.
        /// </summary>
        private AchievementRecord mAchievementRecord;
        public List<AchievementData> AchievementDatas
        {
            get
            {
                return mAchievementRecord.Data;
            }
        }
        /// <summary>
        /// Backing value for RedPoint; it starts false and nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool bFlag;
        public AchievementRecordService()
        {

        }
        public override bool Create()
        {
            if (base.Create()==true)
            {
                mAchievementRecord = new AchievementRecord();
                mAchievementRecord.QueryData();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mAchievementRecord.RegistCallback(OnAchievementRecordChange);

                return true;
            }
            return false;
        }
        public override bool Stop()
        {
            if (base.Stop() == true)
            {

                mAchievementRecord.UnRegistCallback(OnAchievementRecordChange);
                mAchievementRecord.Clear();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                mAchievementRecord.Destory();
                mAchievementRecord = null;
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                // Reset removes the callback and registers it again through Stop and Start;
                // QueryData is called only in Create, so Start does not request the data again.
                Stop();
                Start();
                return true;
            }
            return false;
        }
        public bool RedPoint
        {
            get
            {
                return bFlag;
            }
            // The assigned value is ignored, so setting true or false both turn the flag on. The
            // event, with a null payload, is sent only on the first change from false to true.
            set
            {
                if (bFlag == false)
                {
                    bFlag = true;
                    API.Event.Send(EventDefine.OnAchievementUpdate, null);
                }
            }
        }
        /// <summary>
        /// Returns true on the first row in the done state. An empty list or a list with no done
        /// rows gives false.
        /// </summary>
        public bool GetAchievementAward()
        {
            for (int i = 0; i < mAchievementRecord.Data.Count; i++)
            {
                AchievementData item = mAchievementRecord.Data[i];
                if (item.eState == AchievementState.ACHIEVEMENT_STATE_DONE)
                {
                    return true;
                }
            }
            return false;
        }
    
        /// <summary>
        /// Only UPDATE and REMOVE send an event, each wrapping just the changed item in a new
        /// VarStore; any other mode sends nothing.
        /// </summary>
        private void OnAchievementRecordChange(RecordMode mode, Record<AchievementData> record, AchievementData item, int row)
        {
            if (mode == RecordMode.UPDATE)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(item);
                API.Event.Send(EventDefine.OnAchievementUpdate, varStore);
            }else if (mode == RecordMode.REMOVE)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(item);
                API.Event.Send(EventDefine.OnAchievementDelete, varStore);
            }
        }
     }
    }
