/*
 * Reads which button functions a city type offers in six situations: finished or unfinished, for
 * self or guild, and for enemy and neutral. Each comes from a ';'-separated attribute that Parse
 * turns into a list of integers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DPersonalBtnFunInfo : DInfoBase
    {

        public int CityType { get; private set; }

        public List<int> FSelfBtnFun { get; private set; }

        public List<int> FGuildBtnFun { get; private set; }

        public List<int> USelfBtnFun { get; private set; }

        public List<int> UGuildBtnFun { get; private set; }

        public List<int> EnemyBtnFun { get; private set; }

        public List<int> NeutralBtnFun { get; private set; }

        public DPersonalBtnFunInfo(Lanuch.XML.XMLNode table)
        {
            CityType = API.StringHelper.IntParse(table.GetValue("@CityType"), 0);
            // Attribute names use the spelling "Finshed" and "Unfinshed", which must match the XML
            // exactly.
            FSelfBtnFun = Parse(table.GetValue("@FinshedSelfBtnFun"));
            FGuildBtnFun = Parse(table.GetValue("@FinshedGuildBtnFun"));
            USelfBtnFun = Parse(table.GetValue("@UnfinshedSelfBtnFun"));
            UGuildBtnFun = Parse(table.GetValue("@UnfinshedGuildBtnFun"));
            EnemyBtnFun = Parse(table.GetValue("@EnemyBtnFun"));
            NeutralBtnFun = Parse(table.GetValue("@NeutralBtnFun"));
        }

        /// <summary>
        /// Splits on ';' and parses each part with fallback 0. For example "1;3;7" gives [1, 3, 7].
        /// An empty string still yields a one-element list, because Split returns one empty part.
        /// </summary>
        private List<int> Parse(string val)
        {
            List<int> funlist = new List<int>();
            string[] spVal = val.Split(';');
            for (int i = 0; i < spVal.Length; i++)
            {
                funlist.Add(API.StringHelper.IntParse(spVal[i], 0));
            }
            return funlist;
        }
    }

}
