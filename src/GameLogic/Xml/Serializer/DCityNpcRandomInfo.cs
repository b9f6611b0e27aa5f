/*
 * Describes a random city NPC entry: type, level, soldier level, count, and an array of Config and
 * Weight pairs. It can be filled in three ways: the XML constructor sets only the scalar fields,
 * CopyFromLaunch copies everything from a city_npc_randomInfo, and OnEditorExportXml is called
 * once per XML row to fill the pair array. After XML construction, Arrays stays null until
 * OnEditorExportXml runs.
 */
using System;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCityNpcRandomInfo
    {
        #region

        public DCityNpcRandomInfo(XMLNode table)
        {
            ID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            Type = API.StringHelper.IntParse(table.GetValue("@Type"), 0);
            Level = API.StringHelper.IntParse(table.GetValue("@Level"), 0);
            SoldierLevel = API.StringHelper.IntParse(table.GetValue("@SoldierLevel"), 0);
            Count = API.StringHelper.IntParse(table.GetValue("@Count"), 0);
        }

        public DCityNpcRandomInfo(city_npc_randomInfo launchData)
        {
            CopyFromLaunch(launchData);
        }
        #endregion

        #region define

        //ID
        public int ID { get; private set; }

        //处处城类型
        public int Type { get; private set; }

        //npc等级
        public int Level { get; private set; }

        //npc装备等级
        public int SoldierLevel { get; private set; }

        //出场城池数量
        public int Count { get; private set; }

        public CityNpcPropertyInfo[] Arrays { get; private set; }
        #endregion

        /// <summary>
        /// With null input the instance is left unchanged, so after the launch-data constructor
        /// every field keeps its default and Arrays stays null.
        /// </summary>
        public void CopyFromLaunch(city_npc_randomInfo launchData)
        {
            if (launchData == null)
            {
                return;
            }

            ID = launchData.ID;
            Type = launchData.Type;
            Level = launchData.Level;
            SoldierLevel = launchData.SoldierLevel;
            Count = launchData.Count;

            // A new array of new pair objects is built, so later changes to the source array are
            // not seen here. A null source array leaves Arrays as it was.
            if (launchData.Arrays != null)
            {
                Arrays = new CityNpcPropertyInfo[launchData.Arrays.Length];
                for (int i = 0; i < launchData.Arrays.Length; ++i)
                {
                    Arrays[i] = new CityNpcPropertyInfo(launchData.Arrays[i].Config, launchData.Arrays[i].Weight);
                }
            }
        }

        /// <summary>
        /// The first call sizes Arrays from iMaxRows and later calls reuse that array, so their
        /// iMaxRows is ignored and iRow must stay below the first size. Example: a first call with
        /// iMaxRows 3 gives slots 0 to 2.
        /// </summary>
        public void OnEditorExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (Arrays == null)
            {
                Arrays = new CityNpcPropertyInfo[iMaxRows];
            }

            Arrays[iRow] = new CityNpcPropertyInfo(table);
        }

        public class CityNpcPropertyInfo
        {
            public CityNpcPropertyInfo(XMLNode table)
            {
                Config = API.StringHelper.IntParse(table.GetValue("@Config"), 0);
                Weight = API.StringHelper.IntParse(table.GetValue("@Weight"), 0);
            }

            public CityNpcPropertyInfo(int c, int w)
            {
                Config = c;
                Weight = w;
            }

            public int Config { get; private set; }
            public int Weight { get; private set; }
        }
    }
}
