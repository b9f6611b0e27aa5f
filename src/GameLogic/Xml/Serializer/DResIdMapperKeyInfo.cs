/*
 * Defines a pair of row types for a resource ID mapping. A key row carries Type, Level, Climate
 * and StyleID plus a semicolon-separated MapID list. Value rows carry an ID, an offset, a size and
 * a prefab path. MapValueInfoList starts as an empty list and only gains entries when a caller
 * passes a list to SetMapValueInfoList, which replaces it instead of merging.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using System.Collections.Generic;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DResIdMapperKeyInfo : DInfoBase
    {
        public DResIdMapperKeyInfo(XMLNode table)
        {
            Type = API.StringHelper.IntParse(table.GetValue("@Type"));
            Level = API.StringHelper.IntParse(table.GetValue("@Level"));
            Climate = API.StringHelper.IntParse(table.GetValue("@Climate"));
            StyleID = API.StringHelper.IntParse(table.GetValue("@StyleID"));

            // MapID is split on ';' and each piece is parsed with API.Tools.IntParse, so "3;7"
            // gives MapIDList [3, 7].
            string[] arrMapID = table.GetValue("@MapID").Split(';');
            if (arrMapID != null)
            {
                MapIDList = new List<int>();
                MapValueInfoList = new List<DResIdMapperValueInfo>();
                for (int i = 0; i < arrMapID.Length; i++)
                {
                    MapIDList.Add(API.Tools.IntParse(arrMapID[i]));
                }
            }
        }

        public int Type { get; private set; }
        public int Level { get; private set; }
        public int Climate { get; private set; }
        public int StyleID { get; private set; }
        public List<int> MapIDList { get; private set; }
        public List<DResIdMapperValueInfo> MapValueInfoList { get; private set; }

        /// <summary>
        /// Stores the caller's list object itself, so later changes to that list show up through
        /// this key.
        /// </summary>
        public void SetMapValueInfoList(List<DResIdMapperValueInfo> mapValueInfoList)
        {
            this.MapValueInfoList = mapValueInfoList;
        }
    }

    public class DResIdMapperValueInfo : DInfoBase
    {
        public DResIdMapperValueInfo(XMLNode table)
        {
            ID = API.StringHelper.IntParse(table.GetValue("@ID"));
            OffsetPos = API.StringHelper.ParseVector2(table.GetValue("@OffsetPos"));
            Size = API.StringHelper.ParseVector2(table.GetValue("@Size"));
            PrefabPath = table.GetValue("@PrefabPath");
        }

        public int ID { get; private set; }
        public UnityEngine.Vector2 OffsetPos { get; private set; }
        public UnityEngine.Vector2 Size { get; private set; }
        public string PrefabPath { get; private set; }
    }
}
