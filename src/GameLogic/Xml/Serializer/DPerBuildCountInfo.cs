/*
 * Reads one building-count rule from an XML node: building type, base count, two float bonuses, a
 * condition description and a per-world list of extra counts. NewWorldAdd picks from that list the
 * entry matching the current API.Role.WorldType at read time.
 */
using System.Collections.Generic;
using System.Xml;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DPerBuildCountInfo : DInfoBase
    {
        /// <summary>
        /// 建筑类型
        /// </summary>
        public int BuildingType { get; private set; }
        /// <summary>
        /// 基础数量
        /// </summary>
        public  int BaseCount { get; private set; }
        /// <summary>
        /// 爵位加成
        /// </summary>
        public float AdvLevel { get; private set; }
        /// <summary>
        /// 爵位贵族加成
        /// </summary>
        public float AdvNobility { get; private set; }


        /// <summary>
        /// Each entry pairs an ItemName, compared against the world type, with an ItemVaule count.
        /// </summary>
        public List<II_ItemInfo> NewWorldAddList {get; private set;}

        /// <summary>
        /// 条件描述
        /// </summary>
        public string CondDesc { get; private set; }

        public DPerBuildCountInfo(Lanuch.XML.XMLNode table)
            : base()
        {
            BuildingType = API.StringHelper.IntParse(table.GetValue("@BuildingType"), 0);
            BaseCount = API.StringHelper.IntParse(table.GetValue("@BaseCount"), 0);
            AdvLevel = API.StringHelper.FloatParse(table.GetValue("@AdvLevel"), 0);
            AdvNobility = API.StringHelper.FloatParse(table.GetValue("@AdvNobility"), 0);
            // The new-world text is split on ';' into II_ItemInfo entries.
            NewWorldAddList = ParseListII<II_ItemInfo>(table.GetValue("@NewWorldAdd"), ';');
            CondDesc = table.GetValue("@CondDesc");
        }

        /// <summary>
        /// 新大陆数量
        /// </summary>
        public int NewWorldAdd
        {
            get
            {
                if (NewWorldAddList == null)
                    return 0;
                for (int i = 0; i < NewWorldAddList.Count; i++)
                {
                    if (API.Role.WorldType == NewWorldAddList[i].ItemName)
                        return NewWorldAddList[i].ItemVaule;
                }
                return 0;

            }
        }
     
    }
}
