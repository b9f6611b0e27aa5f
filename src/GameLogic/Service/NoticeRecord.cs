/*
 * Reads the rows of the push event record into NoticeData items. NoticeRecord names the record,
 * and for each row it passes the row's VarStore to SetData, which reads the notice id and then its
 * state.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// One push notice setting of "push_event_rec": the notice and its state (0 on).
    /// </summary>
    public class NoticeData
    {
        public int NoticeID { get; private set; }
        public int NoticeState { get; private set; }

        public void SetData(VarStore varStore)
        {
            // Reading starts again from position 0, so the id is always the first int in the store
            // and the state is always the second.
            varStore.Position = 0;
            NoticeID = varStore.GetInt();
            NoticeState = varStore.GetInt();
        }
    }

    public class NoticeRecord : Record<NoticeData>
    {
        public NoticeRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.PUSH_EVENT_REC)
        {
        }

        protected override void ReadItemData(int row, NoticeData item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
