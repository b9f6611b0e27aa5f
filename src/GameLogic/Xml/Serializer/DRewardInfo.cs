/*
 * Holds one reward entry as named AwardItemGroup buckets (Capital, Resource, CardFavor, Hero and
 * Buffer) plus private Item and Property groups. It can be built from an XML node, from raw
 * attribute strings, or by copying a RewardInfo. The Item property merges the two private groups
 * into a single new group each time it is read.
 */
using System;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DRewardInfo  
	{ 
		public DRewardInfo(XMLNode table) 
		{
            this.ID = table.GetValue("@ID");
            this.Name = table.GetValue("@Name");
            this.Capital = new AwardItemGroup("Capital", table.GetValue("@Capital"));
            this.Resource = new AwardItemGroup("Resource", table.GetValue("@Resource"));
            this.CardFavor = new AwardItemGroup("CardFavor", table.GetValue("@CardFavor"));
            this.Hero = new AwardItemGroup("Hero", table.GetValue("@Hero"));
            this.Buffer = new AwardItemGroup("Buffer", table.GetValue("@Buffer"));
            PrivateItem = new AwardItemGroup("Item", table.GetValue("@Item"));//临时物品ItemType
            PrivateProperty = new AwardItemGroup("Property", table.GetValue("@Property"));//Item随机物品专属道具
        }

        /// <summary>
        /// Mirrors the XML constructor with the same group names but takes each attribute string
        /// directly. Property defaults to an empty string when it is omitted.
        /// </summary>
        public DRewardInfo(string ID, string Name, string Capital, string Resource,string CardFavor,string Hero,string Buffer,string Item, string Property = "")
        {
            this.ID = ID;
            this.Name = Name;
            this.Capital = new AwardItemGroup("Capital", Capital);
            this.Resource = new AwardItemGroup("Resource", Resource);
            this.CardFavor = new AwardItemGroup("CardFavor", CardFavor);
            this.Hero = new AwardItemGroup("Hero", Hero);
            this.Buffer = new AwardItemGroup("Buffer", Buffer);
            this.PrivateItem = new AwardItemGroup("Item", Item);
            this.PrivateProperty = new AwardItemGroup("Property", Property);
        }

        /// <summary>
        /// If launchData is null, every property keeps its default value, because CopyFromLaunch
        /// returns before assigning anything.
        /// </summary>
        public DRewardInfo(RewardInfo launchData)
        {
            CopyFromLaunch(launchData);
        }

        public string ID { get; private set; }
        public string Name { get; private set; }
        public AwardItemGroup Capital { get; private set; }
        public AwardItemGroup Resource { get; private set; }
        public AwardItemGroup CardFavor { get; private set; }
        public AwardItemGroup Hero { get; private set; }
        public AwardItemGroup Buffer { get; private set; }

        /// <summary>
        /// These two groups are not exposed directly; their contents reach callers only through
        /// Item.
        /// </summary>
        AwardItemGroup PrivateItem;
        AwardItemGroup PrivateProperty;

        /// <summary>
        /// Builds a new group on every read, with the PrivateItem entries first and then the
        /// PrivateProperty entries. For example, two items and one property give a three-entry
        /// list. A null group, or a group with a null list, is skipped.
        /// </summary>
        public AwardItemGroup Item
        {
            get 
            {
                AwardItemGroup ag = new AwardItemGroup("Item", string.Empty);
                if(PrivateItem!=null && PrivateItem.List!=null)
                    ag.List.AddRange(PrivateItem.List);
                if(PrivateProperty!=null && PrivateProperty.List!=null)
                    ag.List.AddRange(PrivateProperty.List);
                return ag;
            }
        }

        /// <summary>
        /// Assigns the launch object's groups directly instead of building new ones, so both
        /// objects refer to the same AwardItemGroup instances. A null argument changes nothing.
        /// </summary>
        public void CopyFromLaunch(RewardInfo launchData)
        {
            if (launchData == null)
                return;
            
            this.ID = launchData.ID;
            this.Name = launchData.Name;
            this.Capital = launchData.Capital;
            this.Resource = launchData.Resource;
            this.CardFavor = launchData.CardFavor;
            this.Hero = launchData.Hero;
            this.Buffer = launchData.Buffer;
            this.PrivateItem = launchData.Item;
            this.PrivateProperty = launchData.Property;
        }
	}
}
