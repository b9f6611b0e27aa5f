/*
 * Holds one row of the hero level breach table read from an XMLNode: a base level limit, two
 * raised limits and two consume item strings. HeroLevelBreachSerializer matches a hero's level
 * against HeroLevelLimit or HeroLevelLimitBreach1 to pick the next limit and which consume string
 * to parse. The three levels therefore form a chain from the base limit to the first and then the
 * second breach.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class HeroLevelBreachInfo : DInfoBase
    {
        [SerializeField]
        private int mHeroLevelLimit = 0;
        [SerializeField]
        private int mHeroLevelLimitBreach1 = 0;
        [SerializeField]
        private int mHeroLevelLimitBreach2 = 0;
        [SerializeField]
        private string mBreachConsumeItem1 = null;
        [SerializeField]
        private string mBreachConsumeItem2 = null;

        public HeroLevelBreachInfo(XMLNode table)
        {
            // Level values pass 0 as the IntParse default. The consume item strings stay raw here;
            // the serializer later splits them on ':' into an item ID and an amount.
            this.mHeroLevelLimit = API.StringHelper.IntParse(table.GetValue("@HeroLevelLimit"), 0);
            this.mHeroLevelLimitBreach1 = API.StringHelper.IntParse(table.GetValue("@HeroLevelLimitBreach1"), 0);
            this.mHeroLevelLimitBreach2 = API.StringHelper.IntParse(table.GetValue("@HeroLevelLimitBreach2"), 0);
            this.mBreachConsumeItem1 = table.GetValue("@BreachConsumeItem1");
            this.mBreachConsumeItem2 = table.GetValue("@BreachConsumeItem2");
        }

        public int HeroLevelLimit
        {
            get
            {
                return this.mHeroLevelLimit;
            }
        }

        public int HeroLevelLimitBreach1
        {
            get
            {
                return this.mHeroLevelLimitBreach1;
            }
        }

        public int HeroLevelLimitBreach2
        {
            get
            {
                return this.mHeroLevelLimitBreach2;
            }
        }

        public string BreachConsumeItem1
        {
            get
            {
                return this.mBreachConsumeItem1;
            }
        }

        public string BreachConsumeItem2
        {
            get
            {
                return this.mBreachConsumeItem2;
            }
        }
    }
}
