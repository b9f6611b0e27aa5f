/*
 * Stores one inner sea trade row: an integer level and its description string. Both are read once
 * in the constructor and exposed through read-only properties.
 */
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DInnerSeaTradeInfo : DInfoBase
    {
        private int mLevel;
        private string mDes;
        public DInnerSeaTradeInfo(XMLNode table)
        {
            // Level is the only parsed value; Des is kept as the raw attribute text.
            this.mLevel = API.StringHelper.IntParse(table.GetValue("@Level"),0);
            this.mDes = table.GetValue("@Des");
        }
        public int Level
        {
            get
            {
                return this.mLevel;
            }
        }
        public string Des
        {
            get
            {
                return this.mDes;
            }
        }
    }
}
