/*
 * Loads the DrawRollsKind table one row per call and finds a row by item ID. Its file name is a
 * plain constant, not built through GetXMLName as in the other serializers here, and it does not
 * override DataIsEmpty.
 */
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 抽奖道具
    /// </summary>
    public class DrawRollsKindSerializer : XmlSerializer
    {
        public const string FileName = "DrawRollsKind";

        [SerializeField]
        DrawRollsKindInfo[] mArrays;

        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DrawRollsKindInfo[iMaxRows];
            }
            // The array is sized from iMaxRows on the first call only; later calls fill slot iRow.
            mArrays[iRow] = new DrawRollsKindInfo(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// 根据道具ID获取抽奖道具信息
        /// </summary>
        public DrawRollsKindInfo GetDrawRollsKindInfo(string id)
        {
            // Starts as null, so both "no data loaded" and "no match" yield null.
            DrawRollsKindInfo item = null;
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i)
                {
                    DrawRollsKindInfo line = mArrays[i];
                    // The first row whose ItemID equals id ends the loop; later rows with the same
                    // ID are never returned.
                    if (line.ItemID.Equals(id))
                    {
                        item = line;
                        break;
                    }
                }
            }

            return item;
        }
    }
}
