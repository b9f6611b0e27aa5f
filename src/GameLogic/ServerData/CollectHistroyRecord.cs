/*
 * Reads the collect history record: each row becomes one CollectHistoryData, and ReadItemData
 * fills it by passing the row's store to SetData, which reads the gathered kind.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One past gathering of "collect_history_rec": the kind gathered.
    /// </summary>
    public class CollectHistoryData
    {
        public CollectType collectType { get; private set; }

        public void SetData(VarStore varStore)
        {
            // The cursor is rewound, so the single int always comes from the row's first column,
            // even if the store was read before; that int is cast straight to CollectType without
            // any range check.
            varStore.Position = 0;
            collectType = (CollectType)varStore.GetInt();
        }
    }

    public class CollectHistroyRecord : Record<CollectHistoryData>
    {
        public CollectHistroyRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_HISTROY_COLLECT)
        {
        }

        protected override void ReadItemData(int row, CollectHistoryData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
