/*
 * Turns one item-group record into an object, either from an XML node or from an ItemGroupConfInfo
 * launch record. The XML path keeps the three raw item strings and also parses each one through
 * ParseSubItem into a list of SubItem entries. The launch path copies only the scalar fields and
 * the primary and affiliate strings. After construction the values are read-only from outside.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DItemGroupInfo
	{
		public int ID { get; private set; }
		public int ItemGroupID { get; private set; }
		public string PrimaryItems { get; private set; }
		public string AffilateItems { get; private set; }
		public string RandomItems { get; private set; }

		public List<SubItem> PrimaryItemsList { get; private set; }
		public List<SubItem> AffilateItemsList { get; private set; }
		public List<SubItem> RandomItemsList { get; private set; }

		/// <summary>
		/// One parsed reward entry: a drop category, a subtype resolved from text (with the text
		/// kept as well), an amount and an optional percentage.
		/// </summary>
		public class SubItem
		{
			public GameLogic.Service.DropItemDataService.DROP_ITEM	itemType;
			public GameLogic.UI.AwardItemCellData.ItemType  itemSubType;
            public string itemSubTypeStr;
			public int	rewardAmount;
			/// <summary>
			/// Holds -1 when the entry gives no fourth field, so a real percentage can be told
			/// apart from an absent one.
			/// </summary>
			public float	rewardAmountPercent;
		}

		public DItemGroupInfo(Lanuch.XML.XMLNode table)
		{
			ID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			ItemGroupID = API.StringHelper.IntParse(table.GetValue("@ItemGroupID"), 0);
			PrimaryItems = table.GetValue("@PrimaryItems");
			AffilateItems = table.GetValue("@AffilateItems");
			RandomItems = table.GetValue("@RandomItem");

			// Each list is parsed from the raw string stored just above, so the string properties
			// must be assigned first.
			PrimaryItemsList = ParseSubItem(PrimaryItems);
			AffilateItemsList = ParseSubItem(AffilateItems);
			RandomItemsList	  = ParseSubItem(RandomItems);
		}

		public DItemGroupInfo(ItemGroupConfInfo launchData)
		{
            CopyFromLaunch(launchData);
		}
		/// <summary>
		/// A null argument returns at once and leaves every property unchanged.
		/// </summary>
		public void CopyFromLaunch(ItemGroupConfInfo launchData)
		{
			if (launchData == null)
				return;

			ID = launchData.ID;
			ItemGroupID = launchData.ItemGroupID;
			PrimaryItems = launchData.PrimaryItems;
			AffilateItems = launchData.AffilateItems;
		}

        /// <summary>
        /// Splits the text on ';' into entries and each entry on ':' into fields, in the order
        /// type, subtype, amount and optional percent. For example "1:Gold:100:0.5;2:Wood:50" gives
        /// two items, the first with percent 0.5 and the second with -1.
        /// </summary>
        public List<SubItem> ParseSubItem(string strSubItems)
        {
            List<SubItem> list = new List<SubItem>();
            // An empty string yields an empty list rather than one malformed entry.
            if(strSubItems == string.Empty)
                return list;

            string[] allSubItemStr = strSubItems.Split(';');
            for(int i=0; i<allSubItemStr.Length; ++i)
            {
                string[] thisItemStr = allSubItemStr[i].Split(':');
                // Entries with fewer than three fields are skipped, including the empty segment
                // left by a trailing ';'.
                if (thisItemStr.Length >= 3)
                {
                    SubItem thisItem = new SubItem();
                    thisItem.itemType       = (GameLogic.Service.DropItemDataService.DROP_ITEM)API.StringHelper.IntParse(thisItemStr[0], 0);
                    thisItem.itemSubTypeStr = thisItemStr[1];
                    thisItem.itemSubType    = UI.AwardItemCellData.GetItemType(thisItemStr[1]);
                    thisItem.rewardAmount   = API.StringHelper.IntParse(thisItemStr[2], 0);
                    if (thisItemStr.Length >= 4)
                        thisItem.rewardAmountPercent = API.StringHelper.FloatParse(thisItemStr[3], 0.0f);
                    else
                        thisItem.rewardAmountPercent = -1;
                    list.Add(thisItem);
                }
            }

            return list;
        }
    }
}
