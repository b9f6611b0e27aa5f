/*
 * Maps a city type to lists of button function IDs, one list for each guild-related state.
 * CityType is read as a single int. Every other attribute goes through Parse, which splits on ';'
 * rather than the ',' used by the other row classes. The lists are not reassigned after
 * construction.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DAllianceButtonFun :DInfoBase
    {
        public DAllianceButtonFun(XMLNode table)
        {
            CityType = API.StringHelper.IntParse(table.GetValue("@CityType"));
            FPeaceGuildBtnFun = Parse(table.GetValue("@FinshedPeaceGuildBtnFun"));
            FGuildBtnFun = Parse(table.GetValue("@FinshedGuildBtnFun"));
            UGuildBtnFun = Parse(table.GetValue("@UnfinshedGuildBtnFun"));
            UPeaceGuildBtnFun = Parse(table.GetValue("@UnfinshedPeaceGuildBtnFun"));
            FPeaceManageGuildBtnFun = Parse(table.GetValue("@FinshedPeaceManageGuildBtnFun"));
            FManageGuildBtnFun = Parse(table.GetValue("@FinshedManageGuildBtnFun"));
            UManageGuildBtnFun = Parse(table.GetValue("@UnfinshedManageGuildBtnFun"));
            DestroyGuildBtnFun = Parse(table.GetValue("@DestroyGuildBtnFun"));
            EnemyBtnFun = Parse(table.GetValue("@EnemyBtnFun"));
        }

        public int CityType { get; private set; }

        public List<int> FPeaceGuildBtnFun { get; private set; }

        public List<int> FGuildBtnFun { get; private set; }

        public List<int> UGuildBtnFun { get; private set; }

        public List<int> UPeaceGuildBtnFun { get; private set; }

        public List<int> FPeaceManageGuildBtnFun { get; private set; }

        public List<int> FManageGuildBtnFun { get; private set; }

        public List<int> UManageGuildBtnFun { get; private set; }

        public List<int> DestroyGuildBtnFun { get; private set; }
        public List<int> EnemyBtnFun { get; private set; }

        /// <summary>
        /// Splits on ';' and converts each piece with IntParse, keeping order and duplicates:
        /// "2;5;5" gives [2, 5, 5]. An empty string still yields a one-element list, and a null
        /// value makes Split throw a NullReferenceException.
        /// </summary>
        private List<int> Parse(string val)
        {
            List<int> ret = new List<int>();
            var vals = val.Split(';');
            for (int i = 0; i < vals.Length; i++)
            {
                ret.Add(API.StringHelper.IntParse(vals[i]));
            }
            return ret;
        }

    }
}
