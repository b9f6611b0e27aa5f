/*
 * Maps each row of the rank challenge reward record onto a RankChalRewardData that holds win
 * sessions, difficulty and reward state as ints.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// 服务器发送显示排行关卡奖励领取数据
    /// </summary>
    public class RankChalRewardData
    {
        public RankChalRewardData()
        {

        }

        public int WinSessions
        {
            get;
            private set;
        }
        public int ChallengeDifficult
        {
            get;
            private set;
        }
        public int ObtainRewardState
        {
            get;
            private set;
        }
       
       
        public void SetData(VarStore varStore)
        {
            if (varStore != null)
            {
                // Rewinds to column 0 so the three sequential GetInt calls read columns 0, 1 and 2
                // in that order; a null store leaves all three at 0.
                varStore.Position = 0;
                WinSessions = varStore.GetInt();
                ChallengeDifficult = varStore.GetInt();
                ObtainRewardState = varStore.GetInt();
            }
        }

    }

    // 排行VO记录 
    public class RankChalRewardRecord : Record<RankChalRewardData>
    {
        public RankChalRewardRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_RANK_CHA_REWARD_REC)
        {

        }
        protected override void ReadItemData(int row, RankChalRewardData item, VarStore varStore)
        {
            // A null item is skipped without error instead of being filled.
            if (item != null)
                item.SetData(varStore);
        }
    }
}
