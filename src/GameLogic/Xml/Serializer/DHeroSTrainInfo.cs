/*
 * Holds one hero training row as integers for era, level, resource, soldier level and evolve flag.
 * ConsumeItem is kept as the raw attribute string.
 */
using System;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// Marked [Serializable] and not derived from DInfoBase, so it has no list parsers. ConsumeItem
    /// is left unsplit for its reader to interpret.
    /// </summary>
    [Serializable]
    public class DHeroSTrainInfo
    {
        public DHeroSTrainInfo(XMLNode table)
        {
            this.Era = API.StringHelper.IntParse(table.GetValue("@Era"), 0);
            this.Level = API.StringHelper.IntParse(table.GetValue("@Level"), 0);
            this.ResProp = API.StringHelper.IntParse(table.GetValue("@ResProp"), 0);
            this.SoldierLevel = API.StringHelper.IntParse(table.GetValue("@SoldierLevel"), 0);
            this.ConsumeItem = table.GetValue("@ConsumeItem");
            this.EvolveFlag = API.StringHelper.IntParse(table.GetValue("@EvolveFlag"), 0);
        }
        public int Era { get; private set; }
        public int Level { get; private set; }
        public int ResProp { get; private set; }
        public int SoldierLevel { get; private set; }
        public string ConsumeItem { get; private set; }
        public int EvolveFlag { get; private set; }
    }
}
