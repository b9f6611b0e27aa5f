/*
 * Reads one custom formation row from its VarStore into a CustomFormationRecData. The fields come
 * in a fixed order: a UID, five hero strings, a wide-string name and a short formation id.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using System.Collections.Generic;

namespace Civilization.GameLogic.UI
{
    public class CustomFormationRecData
    {
        public  string UID;                   // 营阵uid
        public  int FormationID;              // 阵型
        public  List<string> heroList;        // 武将
        public  string Name;                  // 名字
    }
    /// <summary>
    /// 自建阵型库  每一个武将集合对应系统的一个阵型
    /// </summary>
    public class CustomFormationRec : Record<CustomFormationRecData>
    {
        public CustomFormationRec()
            : base("CustomFormationRec")
        {

        }

        protected override void ReadItemData(int row, CustomFormationRecData item, VarStore varStore)
        {
            // Rewinding to zero lets the same store be read again from its first field.
            varStore.Position = 0;
            item.UID = varStore.GetString();
            // An existing hero list is cleared and reused, so re-reading a row never appends to
            // old entries.
            if (item.heroList == null)
            {
                item.heroList = new List<string>(5);
            }
            else
            {
                item.heroList.Clear();
            }
            for (int i = 0; i < 5; i++)
            {
                item.heroList.Add(varStore.GetString());
            }
            item.Name = varStore.GetWideStr();
            item.FormationID = varStore.GetShort();
        }
    }
}
