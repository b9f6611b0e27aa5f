/*
 * Loads per-card favor rows into CardFavor objects and reports the favor held for a given card
 * config. The record also exposes a static favor cap, parsed from a game config string when the
 * class is first used.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.ServerData
{
    public class CardFavor
    {
        public string strConfig = null;
        /// <summary>
        /// 好感度
        /// </summary>
        public int nFavor = 0;
        /// <summary>
        /// 任务ID
        /// </summary>
        public string strTask = null;

        public CardFavor()
        {

        }
    }
    /// <summary>
    /// 卡片好感度列表
    /// </summary>
    public class PubFavorRecord : Record<CardFavor>
    {
		/// <summary>
		/// 携带武将好感度最大累计 
		/// </summary>
		public static int FavorMaxNum = API.StringHelper.IntParse(API.Text.GetGameConfigString(GameConfigDefine.FavorTotal), 0);

        public PubFavorRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_PUBFAVORREC_RECORD)
        {
            // QueryData is called as part of construction, before the constructor returns to the
            // caller.
            QueryData();
        }

        protected override void ReadItemData(int row, CardFavor item, VarStore varStore)
        {
            int nIdex = 0;
            item.strConfig = varStore.GetString(nIdex++);
            // Favor is stored as a short in column 1 and widened to int; the config and task
            // strings sit at columns 0 and 2.
            item.nFavor = varStore.GetShort(nIdex++);
            item.strTask = varStore.GetString(nIdex++);
        }

		/// <summary>
		/// 获取好感值
		/// </summary> 
        public int GetRecruitFavor(string strConfig)
        {
            // The loop does not stop at a match, so when several rows share a config the last
            // one's favor is returned; no match gives 0.
            int favor = 0;
            for(int nIdx = 0;nIdx < Data.Count;nIdx ++)
            {
                CardFavor item = Data[nIdx];
                if( item.strConfig == strConfig )
                {
                    favor = item.nFavor;
                }
            }
            return favor;
        }
    }

	
	
}
