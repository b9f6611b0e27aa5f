/*
 * Holds one miracle upgrade step, built either from an XML node or from a MiracleUpgradeInfo
 * launch record. Both paths fill the same properties. These are integer level, era, duration and
 * time values, a buff string, an enemy ID and a list of upgrade-cost items. The XML path parses
 * numbers with 0 as the fallback and turns the cost text into II_ItemInfo entries.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DMiracleUpgradeInfo : DInfoBase
    {
        public int ID { get; private set; }
        public int TypeLvl { get; private set; }
        public int Index { get; private set; }
        public int Era { get; private set; }
        public int CurrentLvl { get; private set; }
        public int UpgradeLvl { get; private set; }
        public int CurrentDuration { get; private set; }
        public int UpgradeTime { get; private set; }
        public string AddBuff { get; private set; }
        public int EnemyID { get; private set; }
        /// <summary>
        /// Item costs for this upgrade, one II_ItemInfo per entry of the source text.
        /// </summary>
        public List<II_ItemInfo> UpgradeCost { get; private set; }

        public DMiracleUpgradeInfo(Lanuch.XML.XMLNode table)
        {
            ID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            TypeLvl = API.StringHelper.IntParse(table.GetValue("@TypeLvl"), 0);
            Index = API.StringHelper.IntParse(table.GetValue("@Index"), 0);
            Era = API.StringHelper.IntParse(table.GetValue("@Era"), 0);
            CurrentLvl = API.StringHelper.IntParse(table.GetValue("@CurrentLvl"), 0);
            UpgradeLvl = API.StringHelper.IntParse(table.GetValue("@UpgradeLvl"), 0);
            CurrentDuration = API.StringHelper.IntParse(table.GetValue("@CurrentDuration"), 0);
            UpgradeTime = API.StringHelper.IntParse(table.GetValue("@UpgradeTime"), 0);
            AddBuff = table.GetValue("@AddBuff");
            EnemyID = API.StringHelper.IntParse(table.GetValue("@EnemyID"), 0);
            // The cost text is split on ',' and parsed by ParseListII into II_ItemInfo entries.
            UpgradeCost = ParseListII<II_ItemInfo>(table.GetValue("@UpgradeCost"), ',');
        }

        public DMiracleUpgradeInfo(MiracleUpgradeInfo launchData)
        {
            CopyFromLaunch(launchData);
        }

        /// <summary>
        /// Public so an existing object can be refreshed from launch data; a null argument returns
        /// early and keeps current values.
        /// </summary>
        public void CopyFromLaunch(MiracleUpgradeInfo launchData)
        {
            if (launchData == null)
                return;

            ID = launchData.ID;
            TypeLvl = launchData.TypeLvl;
            Index = launchData.Index;
            Era = launchData.Era;
            CurrentLvl = launchData.CurrentLvl;
            UpgradeLvl = launchData.UpgradeLvl;
            CurrentDuration = launchData.CurrentDuration;
            UpgradeTime = launchData.UpgradeTime;
            AddBuff = launchData.AddBuff;
            EnemyID = launchData.EnemyID;
            // The launch record already holds a parsed list, so no text parsing happens on this
            // path.
            UpgradeCost = launchData.UpgradeCost;
        }
    }
}
