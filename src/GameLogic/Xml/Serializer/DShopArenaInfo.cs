/*
 * Holds one arena shop entry, built either from an XML node or by copying a ShopArenaInfo. Integer
 * fields such as Weight and Discount are parsed directly, while CostRes and GetRes become
 * MarketItem values built from their attribute strings.
 */
using System;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DShopArenaInfo  
	{
		public DShopArenaInfo(XMLNode table) 
		{
            ID = API.StringHelper.IntParse(table.GetValue("@ID"));
            Index = API.StringHelper.IntParse(table.GetValue("@Index"));
            GradeLevel = API.StringHelper.IntParse(table.GetValue("@GradeLevel"));
			Weight = API.StringHelper.IntParse(table.GetValue("@Weight"));
            CostRes = new MarketItem(table.GetValue("@CostRes"));
            GetRes = new MarketItem(table.GetValue("@GetRes"));
            Discount = API.StringHelper.IntParse(table.GetValue("@Discount"));
            PurchaseDes = table.GetValue("@PurchaseDes");
		}

        /// <summary>
        /// If launchData is null, all properties keep their defaults, because CopyFromLaunch
        /// returns before assigning.
        /// </summary>
        public DShopArenaInfo(ShopArenaInfo launchData)
        {
            CopyFromLaunch(launchData);
        }
        public int ID { get; private set; }
        public int Index { get; private set; }
        public int GradeLevel { get; private set; }
        public int Weight { get; private set; }
        public MarketItem CostRes { get; private set; }
        public MarketItem GetRes { get; private set; }
        public int Discount { get; private set; }
        public string PurchaseDes { get; private set; }

        /// <summary>
        /// Copies every field from the launch object. CostRes and GetRes are assigned directly
        /// rather than rebuilt from attribute text.
        /// </summary>
        public void CopyFromLaunch(ShopArenaInfo launchData)
        {
            if(launchData == null)
                return;

            this.ID = launchData.ID;
            this.Index = launchData.Index;
            this.GradeLevel = launchData.GradeLevel;
            this.Weight = launchData.Weight;
            this.CostRes = launchData.CostRes;
            this.GetRes = launchData.GetRes;
            this.Discount = launchData.Discount;
            this.PurchaseDes = launchData.PurchaseDes;
        }
	}
}
