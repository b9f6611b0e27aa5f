/*
 * Holds the rows of "BattleField_Hero_Rec", each filled into a BattleFieldGuaHeroExpData giving a
 * hero id and its experience.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One hero of "BattleField_Hero_Rec" and the experience idle battles gave it.
    /// </summary>
    public class BattleFieldGuaHeroExpData
    {
        public string strHeroId { get; private set; }
        public int exp { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The read position is reset, then the hero id string and the experience int are read
            // in column order.
            varStore.Position = 0;
            strHeroId = varStore.GetString();
            exp = varStore.GetInt();
        }
    }

    public class BattleFieldGuaHeroExpRecord : Record<BattleFieldGuaHeroExpData>
    {
        public BattleFieldGuaHeroExpRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.BATTLEFIELD_HERO_REC)
        {
        }

        protected override void ReadItemData(int row, BattleFieldGuaHeroExpData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
