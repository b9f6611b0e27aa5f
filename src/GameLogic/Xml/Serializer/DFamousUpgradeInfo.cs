/*
 * Reads one row of the FamousUpgrade table into typed values. Each number falls back to 0 through
 * IntParse, AddBuff keeps the column's text, and UpgradeCost is parsed into II_ItemInfo entries
 * split on commas.
 */
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// One famous-city upgrade step: the era, the level it starts from and leads to, its time, the
    /// buff it adds, its enemy and its item cost.
    /// </summary>
    public class DFamousUpgradeInfo : DInfoBase
    {
        public int ID { get; private set; }
        public int Era { get; private set; }
        /// <summary>
        /// DFamousUpgradeSer.GetInfo matches on this value alone, so the first row wins when two
        /// rows share a level.
        /// </summary>
        public int CurrentLvl { get; private set; }
        public int UpgradeLvl { get; private set; }
        public int CurrentDuration { get; private set; }
        public int UpgradeTime { get; private set; }
        public string AddBuff { get; private set; }
        public int EnemyID { get; private set; }
        public List<II_ItemInfo> UpgradeCost { get; private set; }

        public DFamousUpgradeInfo(XMLNode table)
        {
            ID = StringHelper.IntParse(table.GetValue("@ID"), 0);
            Era = StringHelper.IntParse(table.GetValue("@Era"), 0);
            CurrentLvl = StringHelper.IntParse(table.GetValue("@CurrentLvl"), 0);
            UpgradeLvl = StringHelper.IntParse(table.GetValue("@UpgradeLvl"), 0);
            CurrentDuration = StringHelper.IntParse(table.GetValue("@CurrentDuration"), 0);
            UpgradeTime = StringHelper.IntParse(table.GetValue("@UpgradeTime"), 0);
            AddBuff = table.GetValue("@AddBuff");
            EnemyID = StringHelper.IntParse(table.GetValue("@EnemyID"), 0);
            UpgradeCost = ParseListII<II_ItemInfo>(table.GetValue("@UpgradeCost"), ',');
        }
    }
}
