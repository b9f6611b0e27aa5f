using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One hero the player has had, from "hero_history_rec": the hero card id and its state.
    /// </summary>
    public class HistoryHeroCardID
    {
        public string mCardID;
        public int ActiveState { get; private set; }

        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            mCardID = varStore.GetString();
            ActiveState = varStore.GetInt();
        }
    }

    public class HistoryHeroCardRecord : Record<HistoryHeroCardID>
    {
        public HistoryHeroCardRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_HeroHistory)
        {
        }

        protected override void ReadItemData(int row, HistoryHeroCardID item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
