/*
 * Builds display rows for two client activities, the login gift and the army reward, from
 * configuration data. Each builder reads its source list and copies the ID, reward ID, name and
 * description of each entry into a ClientActivityItem. It then resolves the reward ID through
 * AwardItemCellDataModel.GetAwardItemCellData and copies the icon, name, type, count and color of
 * the first resolved award item onto the row. GetLoginActivityItem does the same for a single
 * login reward found by ID. The list builders append to the caller's list and never clear it, so
 * calling one twice on the same list duplicates rows.
 */
using System.Collections.Generic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.Model
{
    // 活动 奖励item
    public class ActivityAward
    {
        public int Index;
        public int ActivityID;
        public ACT_DYNAMIC_TYPE ActivityType;
        public int AwardID;
        public string Name;
        public List<AwardItemData> AwardContent;
        public int AwardCondition;
        public float AwardCurCondition;
        public GetAwardState GState;
        public int GetCount;
        public string ClientAwardID;
    }

    // client活动-个人活动领取情况
    public class ClientActivityReward
    {
        public int ID;
        public GetAwardState State;
    }

    // client活动-item(登录有礼/军队荣耀)
    public class ClientActivityItem
    {
        /// <summary>
        /// Position of the entry in its source config list. Null entries are skipped but still use
        /// up an index, so rows can have gaps. GetLoginActivityItem leaves it at 0.
        /// </summary>
        public int Index;
        public int ClientActivityID;
        /// <summary>
        /// Reward config ID. Only the first award item it resolves to fills the item fields below,
        /// so a reward with several items shows just one of them.
        /// </summary>
        public string AwardID;
        public string Name;
        public string ItemID;
        public string ItemNameStr;
        public ItemType ItemType;
        public string ItemResPath;
        public int ItemCount;
        public string Desc;
        public GetAwardState State;
        /// <summary>
        /// Copied from the first award item. It is -1 for config items and buffs, the config color
        /// for type-0 hero entries, and 0 if the reward resolved to nothing.
        /// </summary>
        public int Color;
    }


    //////////////////////////////////////////////////////////////////////////////////
    // 活动-item相关业务
    public class ActivityItemDataModel
    {
        /// <summary>
        ///  获取登陆礼包--活动项数据
        /// </summary>
        public static void GetLoginActivityItems(ref List<ClientActivityItem> list)
        {
            var loginRewards = new List<DLoginRewardInfo>();
            // The world service fills this fresh list, and the loop index over it is what each row
            // records as Index.
            WorldConveSer.Ins.GetLoginRewards(ref loginRewards);
            for (var i = 0; i < loginRewards.Count; ++i)
            {
                var info = loginRewards[i];
                if (null != info)
                {
                    var clItem = new ClientActivityItem();
                    clItem.Index = i;
                    clItem.ClientActivityID = info.ID;
                    clItem.AwardID = info.RewardID;
                    // The title is a localized template with the reward's day filled in, unlike
                    // army rows, which take Name straight from config.
                    clItem.Name = API.Text.GetUIString("UI_LoginActivity_05", info.Day);
                    clItem.Desc = info.Desc;

                    var rewardIDs = new List<string>();
                    rewardIDs.Add(info.RewardID);

                    var awardItemDatas = new List<AwardItemData>();
                    AwardItemCellDataModel.GetAwardItemCellData(rewardIDs, ref awardItemDatas, false);
                    // When the reward ID resolves to no items, the row is still added with its
                    // item fields left at their defaults.
                    if (awardItemDatas.Count > 0)
                    {
                        var data = awardItemDatas[0];
                        if (null != data)
                        {
                            clItem.ItemID = data.ItemID;
                            clItem.ItemNameStr = data.ItemNameStr;
                            clItem.ItemType = data.itemType;
                            clItem.ItemResPath = data.ItemResPath;
                            clItem.ItemCount = data.ItemCount;
                            clItem.Color = data.Color;
                        }
                    }
                    list.Add(clItem);
                }
            }
        }

        /// <summary>
        ///  获取登陆礼包--活动项数据
        /// </summary>
        public static ClientActivityItem GetLoginActivityItem(int ClientActivityID)
        {
            // Stays null when no login reward carries the ID, so callers must check the result.
            ClientActivityItem item = null;
            var loginRewards = new List<DLoginRewardInfo>();
            WorldConveSer.Ins.GetLoginRewards(ref loginRewards);
            var info = GetLoginRewardInfoByID(ClientActivityID,loginRewards);
            if (null != info)
            {
                item = new ClientActivityItem();
                item.ClientActivityID = info.ID;
                item.AwardID = info.RewardID;
                item.Name = API.Text.GetUIString("UI_LoginActivity_05", info.Day);
                item.Desc = info.Desc;

                var rewardIDs = new List<string>();
                rewardIDs.Add(info.RewardID);

                var awardItemDatas = new List<AwardItemData>();
                AwardItemCellDataModel.GetAwardItemCellData(rewardIDs, ref awardItemDatas, false);
                if (awardItemDatas.Count > 0)
                {
                    var data = awardItemDatas[0];
                    if (null != data)
                    {
                        item.ItemID = data.ItemID;
                        item.ItemNameStr = data.ItemNameStr;
                        item.ItemType = data.itemType;
                        item.ItemResPath = data.ItemResPath;
                        item.ItemCount = data.ItemCount;
                        item.Color = data.Color;
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Scans the whole list without stopping, so when several entries share the ID the last one
        /// wins. Returns null when none match.
        /// </summary>
        private static DLoginRewardInfo GetLoginRewardInfoByID(int ClientActivityID,List<DLoginRewardInfo> list)
        {
            DLoginRewardInfo reward = null;
            for(int i = 0;i < list.Count;i++)
            {
                var info = list[i];
                if(info.ID == ClientActivityID)
                {
                    reward = info;
                }
            }
            return reward;
        }

        /// <summary>
        ///  获取军队奖励--活动项数据
        /// </summary>
        public static void GetArmyActivityItems(ref List<ClientActivityItem> list)
        {
            // Army rows come from the capacity reward config. If that serializer is missing, the
            // caller's list is left unchanged.
            var capacityRewardSerializer = API.Serial.GetXmlSerializer<DCapacityRewardSer>();
            if (null != capacityRewardSerializer)
            {
                var rewarInfos = capacityRewardSerializer.GetCapacityRewards();
                for (var i = 0; i < rewarInfos.Length; i++)
                {
                    var info = rewarInfos[i];
                    if (null != info)
                    {
                        var clItem = new ClientActivityItem();
                        clItem.Index = i;
                        clItem.ClientActivityID = info.ID;
                        clItem.AwardID = info.RewardID;
                        // Name is used exactly as config gives it, with no localization lookup
                        // here.
                        clItem.Name = info.Name;
                        clItem.Desc = info.Desc;

                        var rewardIDs = new List<string>();
                        rewardIDs.Add(info.RewardID);

                        var awardItemDatas = new List<AwardItemData>();
                        AwardItemCellDataModel.GetAwardItemCellData(rewardIDs, ref awardItemDatas, false);
                        if (awardItemDatas.Count > 0)
                        {
                            var data = awardItemDatas[0];
                            if (null != data)
                            {
                                clItem.ItemID = data.ItemID;
                                clItem.ItemNameStr = data.ItemNameStr;
                                clItem.ItemType = data.itemType;
                                clItem.ItemResPath = data.ItemResPath;
                                clItem.ItemCount = data.ItemCount;
                                clItem.Color = data.Color;
                            }
                        }
                        list.Add(clItem);
                    }
                }
            }
        }
    }
}
