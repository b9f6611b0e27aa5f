/*
 * Reads the style record into OuterStyle rows of two shorts, a config ID and a level. It answers
 * whether a style ID is present and returns its entry. CanUse and GetOuterStyle both scan Data in
 * order and stop at the first row whose nID equals the given id.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
namespace Civilization.GameLogic.ServerData {
    public class OuterStyle {
        /// <summary> 配置ID </summary>
        public short nID;

        /// <summary> 等级 </summary>
        public short Level;


        public OuterStyle()
        {
        }
    }

    public class OuterStyleRecord : Record<OuterStyle> {
        public OuterStyleRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.STYLE_RECORD) {
        }

        protected override void ReadItemData(int row, OuterStyle item, VarStore varStore) {
            // Columns are read by position with GetShort: 0 is nID and 1 is Level.
            int pos = 0;
            item.nID = varStore.GetShort(pos++);
            item.Level = varStore.GetShort(pos++);
        }

        public bool CanUse(int id) {
            // Data must be non-null here, and so must every row checked, because both are accessed
            // directly. The short nID is widened to int for the comparison, so an id such as
            // 70000, outside the short range, never matches.
            for (int i = 0; i < Data.Count; i++) {
                if (Data[i].nID == id) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        ///  取得东西;
        /// </summary>
        public OuterStyle GetOuterStyle(int id) {
            // Unlike CanUse, this method skips null rows, though Data itself must still be
            // non-null. It returns null when nothing matches.
            OuterStyle _styleData = null;
            for (int i = 0; i < Data.Count; i++) {
                    OuterStyle item = Data[i];
                if (null != item) {
                    if (item.nID == id)
                        return item;
                }
            }
            return _styleData;
        }
    }
}
