/*
 * Holds the display data for one award cell. There are two ways to build it. The first takes
 * explicit name, type, path, description and count, and rewrites the resource path for "UI_Item"
 * names. The second takes a string ID and a count, derives the type through GetItemType and takes
 * the description from HeroManager. AwardItemCell reads itemType to choose between the hero photo
 * and the raw image.
 */
using System;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{
    public class AwardItemCellData
    {
        /// <summary>
        /// None is -1, so RoleExp is 0 and each later member counts up by one. Inserting a member
        /// shifts the value of every member after it.
        /// </summary>
        public enum ItemType
        {
            None = -1,               //未定义类型
            RoleExp,                    //经验
            Crop,                       //谷物
            Wood,                       //木头
            Metal,                      //铁矿
            Stone,                      //石料
            Hero,                       //英雄
            Redif,                      //士兵
            Build,                      //建筑
            Copper,                     //铜
            Buff,                       //Buff
            GuildExp,                   //联盟经验
            Silver,                     //银币
            StaminaLimitAdd,            //体力上限提升
            StaminaUnLimitAdd,          //立即恢复体力
            HeroExpAdd,                  //卡牌经验
            Other,                    //未知类型
            Precious,              //珍贵品类型
            HeroFragment3,              //卡牌碎片3
            HeroFragment4,              //卡牌碎片4
            HeroFragment5,              //卡牌碎片5
            HeroEvoFragment3,           //卡牌晋升碎片3
            HeroEvoFragment4,           //卡牌晋升碎片4
            HeroEvoFragment5,           //卡牌晋升碎片5
            RandomArmCard,              //随机装备卡
            WorldRefreshCard,           //道具刷新卡
        }

        public AwardItemCellData(string itemName, ItemType type, string resPath, string desc, int count, string bg = "")
        {
            ItemName = itemName;
            itemType = type;
            ItemDesc = desc;
            ItemCount = count;


            // This has to come after ItemName is assigned, because ConvertResPath reads ItemName.
            ItemResPath = ConvertResPath(resPath);
        }

        /// <summary>
        /// Sets only strID, the count, the type and the description. ItemName and ItemResPath keep
        /// their default of null.
        /// </summary>
        public AwardItemCellData(string strID, int count)
        {
            this.strID = strID;
            ItemCount = count;
            itemType = GetItemType(strID);
            ItemDesc = HeroManager.Instance.GetDesc(strID);
        }

        public string ItemResPath { get; private set; }

        public string ItemDesc { get; private set; }
        public int ItemCount { get; private set; }

        public string ItemName { get; private set; }

        public string strID { get; private set; }

        public ItemType itemType { get; private set; }


        /// <summary>
        /// Swaps the texture folder only for names that contain "UI_Item". For example,
        /// "Textures/Item/a" becomes "Textures/WorldResNpc/a". Every other path is returned
        /// unchanged.
        /// </summary>
        private string ConvertResPath(string resPath)
        {
            if (ItemName.Contains("UI_Item"))
            {
                return resPath.Replace("Textures/Item", "Textures/WorldResNpc");
            }

            return resPath;
        }

        /// <summary>
        /// Matches exact IDs first. The three city soldier IDs all map to Redif. The fragment IDs
        /// map with an offset: HeroCardFragment01 gives HeroFragment4, and EvolveCardFragment01
        /// gives HeroEvoFragment3. No branch returns Hero or HeroFragment3.
        /// </summary>
        public static ItemType GetItemType(string itemName)
        {
            switch (itemName)
            {
                case "Copper":
                    return ItemType.Copper;
                case "Silver":
                    return ItemType.Silver;
                case "ResCrop":
                    return ItemType.Crop;
                case "ResWood":
                    return ItemType.Wood;
                case "ResMetal":
                    return ItemType.Metal;
                case "ResStone":
                    return ItemType.Stone;
                case "CityResInfantry":
                case "CityResCavalry":
                case "CityResArcher":
                    return ItemType.Redif;
                case "StaminaLimitAdd":
                    return ItemType.StaminaLimitAdd;
                case "StaminaUnLimitAdd":
                    return ItemType.StaminaUnLimitAdd;
                case "HeroExpAdd":
                    return ItemType.HeroExpAdd;
                case "HeroCardFragment01":
                    return ItemType.HeroFragment4;
                case "HeroCardFragment02":
                    return ItemType.HeroFragment5;
                case "EvolveCardFragment01":
                    return ItemType.HeroEvoFragment3;
                case "EvolveCardFragment02":
                    return ItemType.HeroEvoFragment4;
                case "EvolveCardFragment03":
                    return ItemType.HeroEvoFragment5;
                case "RandomArmCard":
                    return ItemType.RandomArmCard;
                case "WorldRefreshCard":
                    return ItemType.WorldRefreshCard;
                default:
                    // Both the keyword group and the final fall-through return Other, so only
                    // "UI_Item" changes the result. "UI_ItemGold" yields Precious, but
                    // "UI_ItemExp" yields Other because "Exp" is checked first. A null name
                    // reaches this branch and throws on Contains.
                    if (itemName.Contains("Exp") ||
                        itemName.Contains("Resources") ||
                        itemName.Contains("Reserve") ||
                        itemName.Contains("PayCard") ||
                        itemName.Contains("SpeedUp"))
                    {
                        return ItemType.Other;
                    }
                    else if (itemName.Contains("UI_Item"))
                    {
                        return ItemType.Precious;
                    }
                    return ItemType.Other;
            }
        }
    }
}
