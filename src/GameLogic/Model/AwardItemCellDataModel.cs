/*
 * Turns reward and drop configuration into AwardItemData lists for display, and checks whether the
 * player can afford an item given as a cost. GetAwardItemCellData resolves reward IDs through
 * DSerMgr into reward configs and walks each config's resource, favor, hero, buff, item and
 * capital sections. It builds entries with GetItemConfig, GetHeroItem or GetBuffItem and tags each
 * with the section it came from. GetDropItemCellData expands drop groups into item groups and
 * builds one entry per fixed, extra and random sub-item, along with its weight. Both can merge
 * entries that share an ItemID by summing counts, and BeNoStatics later reads the section tag to
 * pick which holding to compare.
 */
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.Launch.Helpers;
using System.Collections.Generic;

namespace Civilization.GameLogic.Model
{
    public class AwardItemCellDataModel
    {

        static Dictionary<string, int> yj;
        public AwardItemCellDataModel()
        {

        }

        /// <summary>
        /// 是否条件不满足显示红色
        /// </summary>
        /// <param name="awardItem"></param>
        /// <returns></returns>
        public static bool BeNoStatics(AwardItemData awardItem)
        {
            // True when the player holds fewer than ItemCount of the item. Capital checks copper
            // or silver, Item checks the material card count for ItemID, and Resource checks
            // stone, wood, crop or metal. Any other tag or type, a null item, or a missing service
            // gives false. Example: holding 50 copper against a Capital copper entry of count 100
            // gives true.
            bool BeNo = false;
            if (awardItem != null)
            {
                if (awardItem.mConditionType == AwardItemData.ConditionType.Capital)
                {
                    CapitalService capitalService = API.DataService.Get<CapitalService>();
                    if (capitalService != null)
                    {
                        if (awardItem.itemType == ItemType.Copper)
                        {
                            if (capitalService.Copprer < awardItem.ItemCount)
                                BeNo = true;
                            else
                                BeNo = false;
                        }
                        else if (awardItem.itemType == ItemType.Silver)
                        {
                            if (capitalService.Silver < awardItem.ItemCount)
                                BeNo = true;
                            else
                                BeNo = false;
                        }
                    }
                }
                else if (awardItem.mConditionType == AwardItemData.ConditionType.Item)
                {
                    MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
                    if (materialInfoService != null)
                    {
                        // Compares each entry against the full holding for its ItemID, so two
                        // entries with the same ID do not share one total.
                        int num = materialInfoService.GetMaterialCardCount(awardItem.ItemID);
                        if (num < awardItem.ItemCount)
                            BeNo = true;
                        else
                            BeNo = false;

                    }
                }
                else if (awardItem.mConditionType == AwardItemData.ConditionType.Resource)
                {
                    ResourceInfoService resourceInfoService = API.DataService.Get<ResourceInfoService>();
                    if (resourceInfoService != null)
                    {
                        if (awardItem.itemType == ItemType.Stone)
                        {
                            if (resourceInfoService.Stone < awardItem.ItemCount)
                                BeNo = true;
                            else
                                BeNo = false;
                        }
                        else if (awardItem.itemType == ItemType.Wood)
                        {
                            if (resourceInfoService.Wood < awardItem.ItemCount)
                                BeNo = true;
                            else
                                BeNo = false;
                        }
                        else if (awardItem.itemType == ItemType.Crop)
                        {
                            if (resourceInfoService.Crop < awardItem.ItemCount)
                                BeNo = true;
                            else
                                BeNo = false;
                        }
                        else if (awardItem.itemType == ItemType.Metal)
                        {
                            if (resourceInfoService.Metal < awardItem.ItemCount)
                                BeNo = true;
                            else
                                BeNo = false;
                        }
                    }
                }
            }
            return BeNo;
        }

        /// <summary>
        /// Appends to awardList, creating it if null. Nothing is added when dropIDList is null or
        /// empty or any of the three serializers is missing.
        /// </summary>
        public static void GetDropItemCellData(List<int> dropIDList, ref List<AwardItemData> awardList, bool combineItemNum = false)
        {
            if (awardList == null)
                awardList = new List<AwardItemData>();

            if (dropIDList == null || dropIDList.Count <= 0)
                return;


            var dropGroupSer = API.Serial.GetXmlSerializer<DDropGroupSerializer>(string.Empty);
            var itemGroupSer = API.Serial.GetXmlSerializer<DItemGroupSerializer>(string.Empty);
            var itemPropInfoSer = API.Serial.GetXmlSerializer<DItemPropInfoSer>(string.Empty);

            if (dropGroupSer == null || itemGroupSer == null || itemPropInfoSer == null)
                return;

            DDropGroupInfo             dropGroupInfo;
            var                        itemGroupInfo      = default(DItemGroupInfo);
            DItemGroupInfo.SubItem     subItemData        = null;
            // Sub-items from every group of every drop ID are gathered here first, then turned
            // into award entries in a single pass.
            List<DItemGroupInfo.SubItem> subItemDataList  = new List<DItemGroupInfo.SubItem>();
            for (int i = 0; i < dropIDList.Count; i++)
            {
                dropGroupInfo = dropGroupSer.GetByItemGroupID(dropIDList[i]);
                // A drop ID with no group config, or a group without an item list, ends the method
                // before anything is appended, including sub-items already gathered for earlier
                // drop IDs.
                if (dropGroupInfo == null || dropGroupInfo.ItemGroupList == null)
                    return;

                for (int j = 0; j < dropGroupInfo.ItemGroupList.Count; j++)
                {
                    itemGroupInfo = itemGroupSer.GetByItemGroupID(dropGroupInfo.ItemGroupList[j].ItemName);
                    // Item groups missing from config are skipped and the rest are still read.
                    if (itemGroupInfo == null)
                        continue;
                      
                    var preItemInfo  = itemGroupInfo.PrimaryItemsList;   //固定奖励 
                    var afIteminfo   = itemGroupInfo.AffilateItemsList;  //额外奖励 
                    var randomItem   = itemGroupInfo.RandomItemsList;    //随机奖励

                    // Within each group the order is fixed rewards, then extra rewards, then
                    // random rewards.
                    subItemDataList.AddRange(preItemInfo);
                    subItemDataList.AddRange(afIteminfo);
                    subItemDataList.AddRange(randomItem);
                }
            }

            for (int i = 0; i < subItemDataList.Count; i++)
            {
                subItemData = subItemDataList[i];
                if (subItemData == null)
                    continue;

                // Sub-items are looked up only as config items, not as heroes or buffs, with
                // rewardAmount as the count.
                var awardItemData = GetItemConfig(subItemData.itemSubTypeStr, subItemData.rewardAmount);

                if (awardItemData != null)
                {
                    // WeightPercent comes from the sub-item's rewardAmountPercent and is set only
                    // on this drop path.
                    awardItemData.WeightPercent = subItemDataList[i].rewardAmountPercent;
                }

                // A failed lookup still appends null, so callers that do not combine may receive
                // null entries. The combining loop below skips them.
                awardList.Add(awardItemData);
            }

            //相同的ID合并 比较省流量
            if (combineItemNum)
            {
                // Merges across the whole awardList, including entries the caller passed in. The
                // first entry for an ID is kept and its count raised in place, so counts 3 and 5
                // for one ID leave a single entry with 8.
                var combineAwardItemDict = new Dictionary<string, AwardItemData>();
                for (int i = 0; i < awardList.Count; i++)
                {
                    if (awardList[i] == null)
                        continue;
                    if (combineAwardItemDict.ContainsKey(awardList[i].ItemID))
                    {
                        combineAwardItemDict[awardList[i].ItemID].ItemCount = combineAwardItemDict[awardList[i].ItemID].ItemCount + awardList[i].ItemCount;
                    }
                    else
                    {
                        combineAwardItemDict.Add(awardList[i].ItemID, awardList[i]);
                    }
                }

                awardList.Clear();
                awardList.AddRange(combineAwardItemDict.Values);
            }
        }

        /// <summary>
        /// 根据奖励ID获取奖励列表
        /// </summary>
        /// <param name="strAwardList"></param>
        /// <param name="list"></param>
        public static void GetAwardItemCellData(List<string> strAwardList, ref List<AwardItemData> list, bool combineItemNum = false)
        {
            // Appends to list, creating it if null. Null or empty reward IDs, and IDs with no
            // reward config, are skipped.
            if (list == null)
                list = new List<AwardItemData>();

            if (strAwardList != null && strAwardList.Count > 0)
            {
                string strAwardItem = string.Empty;
                for (int i = 0; i < strAwardList.Count; i++)
                {
                    strAwardItem = strAwardList[i];
                    if (!string.IsNullOrEmpty(strAwardItem))
                    {
                        var awardInfo = DSerMgr.Ins.GetAwardConfigInfo(strAwardItem);
                        if (awardInfo != null)
                        {
                            // The per-config overload below does the section walk, so entries
                            // arrive grouped by reward ID in input order.
                            GetAwardItemCellData(awardInfo, ref list);
                        }
                    }
                }

                //相同的ID合并 比较省流量
                if (combineItemNum)
                {
                    // Runs only when at least one reward ID was given. It merges the same way as
                    // the drop path, keeping the first entry per ItemID with the summed count.
                    var combineAwardItemDict = new Dictionary<string, AwardItemData>();
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (combineAwardItemDict.ContainsKey(list[i].ItemID))
                        {
                            combineAwardItemDict[list[i].ItemID].ItemCount = combineAwardItemDict[list[i].ItemID].ItemCount + list[i].ItemCount;
                        }
                        else
                        {
                            combineAwardItemDict.Add(list[i].ItemID, list[i]);
                        }
                    }

                    list.Clear();
                    list.AddRange(combineAwardItemDict.Values);
                }
            }
        }

        public static void GetAwardItemCellData(DRewardInfo awardConfigInfo, ref List<AwardItemData> list)
        {
            // Does nothing when either argument is null. Sections are read in a fixed order
            // (resource, card favor, hero, buff, item, capital), which sets the output order
            // within one reward.
            if (awardConfigInfo != null && list != null)
            {
                if (awardConfigInfo.Resource.HasItem())
                {
                    foreach (var kv in awardConfigInfo.Resource.List)
                    {
                        // Resource and Capital entries are looked up as config items. Their tag
                        // later selects the holding that BeNoStatics compares.
                        AwardItemData awardItem = GetItemConfig(kv.ItemID, kv.Count);
                        if (awardItem != null)
                        {
                            awardItem.mConditionType = AwardItemData.ConditionType.Resource;
                            list.Add(awardItem);
                        }

                    }
                }
                if (awardConfigInfo.CardFavor.HasItem())
                {
                    foreach (var kv in awardConfigInfo.CardFavor.List)
                    {
                        // Card favor and hero entries both go through GetHeroItem and differ only
                        // in their tag.
                        AwardItemData awardItem = GetHeroItem(kv.ItemID, kv.Count);
                        if (awardItem != null)
                        {
                            awardItem.mConditionType = AwardItemData.ConditionType.CardFavor;
                            list.Add(awardItem);
                        }
                    }
                }
                if (awardConfigInfo.Hero.HasItem())
                {
                    foreach (var kv in awardConfigInfo.Hero.List)
                    {
                        AwardItemData awardItem = GetHeroItem(kv.ItemID, kv.Count);
                        if (awardItem != null)
                        {
                            awardItem.mConditionType = AwardItemData.ConditionType.Hero;
                            list.Add(awardItem);
                        }
                    }
                }
                if (awardConfigInfo.Buffer.HasItem())
                {
                    foreach (var kv in awardConfigInfo.Buffer.List)
                    {
                        AwardItemData awardItem = GetBuffItem(kv.ItemID, kv.Count);
                        if (awardItem != null)
                        {
                            awardItem.mConditionType = AwardItemData.ConditionType.Buffer;
                            list.Add(awardItem);
                        }
                    }
                }
                if (awardConfigInfo.Item.HasItem())
                {
                    foreach (var kv in awardConfigInfo.Item.List)
                    {
                        // Item-section IDs try a config item, then a hero, then a buff, and
                        // whichever succeeds is tagged Item. An ID none of them finds is left out.
                        AwardItemData awardItem = GetItemConfig(kv.ItemID, kv.Count);
                        if (awardItem != null)
                        {
                            awardItem.mConditionType = AwardItemData.ConditionType.Item;
                            list.Add(awardItem);
                        }
                        else
                        {
                            awardItem = GetHeroItem(kv.ItemID, kv.Count);
                            if (awardItem != null)
                            {
                                awardItem.mConditionType = AwardItemData.ConditionType.Item;
                                list.Add(awardItem);

                            }
                            else
                            {
                                awardItem = GetBuffItem(kv.ItemID, kv.Count);
                                if (awardItem != null)
                                {
                                    awardItem.mConditionType = AwardItemData.ConditionType.Item;
                                    list.Add(awardItem);
                                }
                            }
                        }
                    }
                }

                if (awardConfigInfo.Capital.HasItem())
                {
                    foreach (var kv in awardConfigInfo.Capital.List)
                    {
                        AwardItemData awardItem = GetItemConfig(kv.ItemID, kv.Count);
                        if (awardItem != null)
                        {
                            awardItem.mConditionType = AwardItemData.ConditionType.Capital;
                            list.Add(awardItem);
                        }

                    }
                }

            }

        }
        /// <summary>
        /// Same item, hero, buff fallback for a single ID, but the entry keeps its default None
        /// tag. The list passed in must not be null.
        /// </summary>
        public static void GetAwardItemCellData(string itemID, int count, ref List<AwardItemData> list)
        {
            AwardItemData awardItem = GetItemConfig(itemID, count);
            if (awardItem != null)
            {
                list.Add(awardItem);
            }
            else
            {
                awardItem = GetHeroItem(itemID, count);
                if (awardItem != null)
                {
                    list.Add(awardItem);
                }
                else
                {
                    awardItem = GetBuffItem(itemID, count);
                    if (awardItem != null)
                    {
                        list.Add(awardItem);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null on a missing serializer, an empty ID or an unknown ID, logging a warning
        /// for the first and last cases. The entry's name is the config Name, its type is
        /// GetItemType of that name, its color is -1, and its icon path is ResourceDefine.ItemIcon
        /// followed by Photo.
        /// </summary>
        private static AwardItemData GetItemConfig(string strItemID, int Count)
        {
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                if (string.IsNullOrEmpty(strItemID))
                    return null;

                DSuperItemInfo item = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(strItemID);
                if (item != null)
                {
                    return new AwardItemData(item.ID, item.Name, -1, GetItemType(item.Name), API.StringHelper.StringBuilder(ResourceDefine.ItemIcon, item.Photo), item.Desc, Count);
                }
                else
                {
                    LogHelper.LogWarning("GetItemConfig Faild Item ID:", strItemID);
                }
            }
            else
            {
                LogHelper.LogWarning("itemConfigSerializer is Null:");
            }
            return null;
        }

        /// <summary>
        /// Uses the same SuperItemSer lookup as GetItemConfig. For ItemType 0, the entry's name
        /// becomes "HeroSuit_" plus CharacterSuitID and its color comes from config; otherwise the
        /// name is the item ID and the color is -1. The config Name goes into the description, and
        /// the icon path is HeroPhotoPath followed by ImgBg.
        /// </summary>
        private static AwardItemData GetHeroItem(string strHeroID, int Count)
        {
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                if (string.IsNullOrEmpty(strHeroID))
                    return null;

                DSuperItemInfo item = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(strHeroID);
                if (item != null)
                {
                    string iconPath = string.Empty;
                    int color = -1;
                    if (item.ItemType == 0)
                    {
                        iconPath = API.StringHelper.StringBuilder("HeroSuit_", item.CharacterSuitID);
                        color = item.Color;
                    }
                    else
                        iconPath = item.ID;
                    return new AwardItemData(item.ID, iconPath, color, ItemType.Hero, API.StringHelper.StringBuilder(ResourceDefine.HeroPhotoPath, item.ImgBg), item.Name, Count);
                }
                else
                {
                    LogHelper.LogWarning("GetHeroItem Faild HeroID :", strHeroID);
                }

            }
            else
            {
                LogHelper.LogWarning("itemConfigSerializer is Null:");
            }
            return null;
        }

        /// <summary>
        /// Builds a Buff entry whose ID and name are both the BuffID, with BuffDes as description
        /// and BuffIcon under ResourceDefine.BuffIcon. Returns null on a missing serializer or an
        /// empty or unknown ID.
        /// </summary>
        private static AwardItemData GetBuffItem(string strBufferID, int Count)
        {
            BufferSerializer bufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
            if (bufferSerializer != null)
            {
                if (string.IsNullOrEmpty(strBufferID))
                    return null;
                BufferInfo item = bufferSerializer.GetBufferInfo(strBufferID);
                if (item != null)
                {
                    return new AwardItemData(item.BuffID, item.BuffID, -1, ItemType.Buff, API.StringHelper.StringBuilder(ResourceDefine.BuffIcon, item.BuffIcon), item.BuffDes, Count);
                }
                else
                {
                    LogHelper.LogWarning("GetBuffItem Faild HeroID :", strBufferID);
                }

            }
            else
            {
                LogHelper.LogWarning("itemConfigSerializer is Null:");
            }
            return null;
        }

        /// <summary>
        /// Exact names are matched first, then substrings in a fixed order, so order decides
        /// overlaps. "HeroExpAdd" matches exactly before the "Exp" rule, and a name containing both
        /// "UI_Item" and "Exp" becomes HeroExpCard because "Exp" is tested first. Null or empty
        /// names give None, and anything unmatched gives Other.
        /// </summary>
        public static ItemType GetItemType(string itemName)
        {
            if (string.IsNullOrEmpty(itemName))
                return ItemType.None;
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
                // All three city reserve names map to the same Redif type.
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
            }
            if (itemName.Contains("TalentBook"))
            {
                return ItemType.TalentBook;
            }
            else if (itemName.Contains("Exp"))
            {
                return ItemType.HeroExpCard;
            }
            else if (itemName.Contains("GradeBreakthrough"))
            {
                return ItemType.HeroLevelBreach;
            }
            else if (itemName.Contains("Resources") || itemName.Contains("Reserve") || itemName.Contains("PayCard") || itemName.Contains("SpeedUp"))
            {
                return ItemType.Other;
            }
            else if (itemName.Contains("ArmEvolutionCard"))
            {
                return ItemType.SoldierEvoCard;
            }
            else if (itemName.Contains("UI_Item"))//特殊道具（新手引导等需要使用到） 背包中排序靠前
            {
                return ItemType.Precious;
            }
            else
                return ItemType.Other;
        }
    }
}
