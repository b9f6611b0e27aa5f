/*
 * Decides the taxation red point from two server records, two game-config numbers and the role's
 * NextTaxationTime. While the collection record holds fewer rows than the configured free count,
 * the point is on once server time reaches NextTaxationTime. In that case a named timer schedules
 * a recheck, either after the configured cost time or at NextTaxationTime. When the free count is
 * used up, the point is on only while the decree record has fewer than 3 rows. Record callbacks,
 * the property binding and the timer all lead into UpdateVaule. Destroy tears down the binding,
 * the timer and both records.
 */
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using ClientNet.VirtualObejct;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.RedPoint
{
    public class TaxtionRedPoint : BaseRedPoint
    {
        /// <summary>
        /// Holds the configured free collection count, parsed with 0 as the parse default.
        /// </summary>
        private int mMaxFreeCount;
        TaxationGetRecord getRecord;
        TaxationDecreeRecord taxationDecreeRecord;
        public TaxtionRedPoint() : base(RedPointType.RED_TYPE_TAXTION)
        {
        }

        /// <summary>
        /// Holds the delay in seconds before rechecking after the point turns on, read from the
        /// FreeCostTime config.
        /// </summary>
        private int mCostTimer;
        /// <summary>
        /// This is a single timer key, so each reschedule destroys any pending timer first and at
        /// most one recheck is pending.
        /// </summary>
        private const string key_TaxtionRedPoint = "TaxtionRedPoint";

        public override bool Init()
        {
            Value = false;
            getRecord = new TaxationGetRecord();
            getRecord.QueryData();
            taxationDecreeRecord =new TaxationDecreeRecord();
            taxationDecreeRecord.QueryData();
            mMaxFreeCount =API.StringHelper.IntParse(API.Text.GetGameConfigString(GameConfigDefine.MaxFreeCount),0);
            mCostTimer = API.StringHelper.IntParse(API.Text.GetGameConfigString(GameConfigDefine.FreeCostTime),0);
            API.Role.BindProp("NextTaxationTime", UpdateVaule);
            getRecord.RegistCallback(OnRecordChange);
            taxationDecreeRecord.RegistCallback(OnTaxationDecreeChange);
            UpdateVaule();
            return true;
        }

        void OnTaxationDecreeChange(RecordMode mode, Record<TaxationDecreeData> record, TaxationDecreeData item,
            int row)
        {
            UpdateVaule();
        }

        void OnRecordChange(RecordMode mode, Record<TaxationData> record, TaxationData item, int row)
        {
            UpdateVaule();
        }

        private void UpdateVaule()
        {
            if (taxationDecreeRecord != null && taxationDecreeRecord.Data!=null && getRecord!=null)
            {
                // Free collections remain in this branch. For example, a MaxFreeCount of 5 with 3
                // rows collected takes it.
                if (getRecord.Data.Count<mMaxFreeCount)
                {
                    // Server time at or past NextTaxationTime means a collection is due now.
                    if (API.GameTime.GetServerTimestamp-API.Role.NextTaxationTime>=0)
                    {
                        Value = true;
                        if (Helper.Timer.IsHaveTimer(key_TaxtionRedPoint))
                        {
                            Helper.Timer.DestroyTimer(key_TaxtionRedPoint);
                        }
                        // Rechecks after mCostTimer, so the point is re-evaluated even when no
                        // property or record event arrives.
                        Helper.Timer.CreateNormalTimer(key_TaxtionRedPoint,mCostTimer,LaterFresh);
                        return;
                    }
                    else
                    {
                        // This branch sets no value and falls through to the final Value = false.
                        // For example, NextTaxationTime 1000 with server time 940 gives a
                        // 60-second timer.
                        if (Helper.Timer.IsHaveTimer(key_TaxtionRedPoint))
                        {
                            Helper.Timer.DestroyTimer(key_TaxtionRedPoint);
                        }
                        // Rechecks once NextTaxationTime is reached.
                        Helper.Timer.CreateNormalTimer(key_TaxtionRedPoint,
                            (int)(API.Role.NextTaxationTime - API.GameTime.GetServerTimestamp), LaterFresh);
                    }
                }
                else
                {
                    // With the free count used up, the point stays on while the decree record has
                    // 0, 1 or 2 rows. At 3 or more it falls through to false.
                    if (taxationDecreeRecord.Data.Count >= 0 && taxationDecreeRecord.Data.Count < 3)
                    {
                        Value = true;
                        return;
                    }
                }
            }
            // Reached when a record is missing, the collection is not yet due, or the decree
            // record has 3 or more rows.
            Value = false;
        }

        private void LaterFresh(VarStore varStore)
        {
            UpdateVaule();
        }

        public override void Destroy()
        {
            API.Role.UnBindProp("NextTaxationTime", UpdateVaule);
            if (Helper.Timer.IsHaveTimer(key_TaxtionRedPoint))
            {
                Helper.Timer.DestroyTimer(key_TaxtionRedPoint);
            }

            if (getRecord != null)
            {
                getRecord.UnRegistCallback(OnRecordChange);
                // Each record is unregistered, destroyed and nulled, so a later UpdateVaule finds
                // it missing and sets false.
                getRecord.Destory();
                getRecord = null;
            }

            if (taxationDecreeRecord != null)
            {
                taxationDecreeRecord.UnRegistCallback(OnTaxationDecreeChange);
                taxationDecreeRecord.Destory();
                taxationDecreeRecord = null;
            }
        }
    }
}
