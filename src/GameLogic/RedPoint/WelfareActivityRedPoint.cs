/*
 * Shows the hero welfare red point while any row of a HeroWelfareRecord is in the can-get state.
 * Init creates the record, registers the change callback before querying it, and computes the
 * value once. Each record change rescans every row.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.RedPoint
{
    /// <summary>
    /// 英雄福利红点
    /// </summary>
    public class WelfareActivityRedPoint : BaseRedPoint
    {
        Dictionary<int,ClientActivityReward> dic = new Dictionary<int, ClientActivityReward>();
        protected HeroWelfareRecord mHeroWelfareRecord;

        public WelfareActivityRedPoint(): base(RedPointType.RED_TYPE_WELFARE_ACTIVITY)
        {
        }

        public override bool Init()
        {
            mHeroWelfareRecord = new HeroWelfareRecord();
            mHeroWelfareRecord.RegistCallback(OnHeroWelfareRecordChange);
            mHeroWelfareRecord.QueryData();
            FreshRedPoint();
            return true;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        private void OnHeroWelfareRecordChange(RecordMode mode, Record<HeroWelfareData> record, HeroWelfareData item, int row)
        {
            FreshRedPoint();
        }

        void FreshRedPoint()
        {
            // Starts false and is set true by any matching row. The scan does not stop early, and
            // the result is the same either way.
            Value = false;
            if (mHeroWelfareRecord != null)
            {
                for (int i = 0; i < mHeroWelfareRecord.Data.Count; i++)
                {
                    var m = mHeroWelfareRecord.Data[i];
                    if (m.mHeroWelfareState == HeroWelfareState.HERO_WELFARE_STATE_CAN_GET)
                    {
                        Value = true;
                    }
                }
            }
        }
    }
}
