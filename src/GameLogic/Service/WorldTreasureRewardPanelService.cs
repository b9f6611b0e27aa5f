/*
 * Shows the reward panel for three kinds of reward. Each ShowAwardPanel overload writes a
 * RewardType tag first and then that kind's fields into a fresh VarStore, in the order the panel
 * reads them. ShowPanel opens the panel and registers the close listener once, and later calls
 * show it again with new data. Closing the panel only hides it and leaves the service running.
 * Stop hides the panel in the same way, and Destroy destroys it.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The reward panel of world treasures, gathering and big treasures. Each kind of reward is
    /// packed behind a RewardType tag in the order WorldTreasureRewardPanel reads it.
    /// </summary>
    public class WorldTreasureRewardPanelService : BaseService
    {
        /// <summary>
        /// The tag value is the first int in every store, so the panel knows which layout follows
        /// it.
        /// </summary>
        public enum RewardType
        {
            ItemStr = 0,    //文字与物品表
            HeroReward = 1, //采集奖励与武将加成
            RewardData = 2, //大宝藏奖励
        }

        private WorldTreasureRewardPanel mPanel;

        public WorldTreasureRewardPanelService()
        {
        }

        /// <summary>
        /// This overload and the two below only start the service and do not read their arguments;
        /// the rewards reach the panel through the matching ShowAwardPanel.
        /// </summary>
        public bool Start(Dictionary<string, int> rewardDic, string content)
        {
            return Start();
        }

        public bool Start(List<AwardItemCellData> list, int posX, int posY, int resType, int resLv, string heroUid, string heroConfig)
        {
            return Start();
        }

        public bool Start(List<AwardItemCellData> list, BigTreasureRewardData bigTreasureRewardData)
        {
            return Start();
        }

        /// <summary>
        /// Text key first, then the item id to count table.
        /// </summary>
        public void ShowAwardPanel(Dictionary<string, int> rewardDic, string content)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)RewardType.ItemStr);
            varStore.AddString(content);
            varStore.AddObject(rewardDic);
            ShowPanel(varStore);
        }

        /// <summary>
        /// The award count and awards, then the tile, the resource type and level, and the hero:
        /// its uid in the slot the panel skips, then its config id.
        /// </summary>
        public void ShowAwardPanel(List<AwardItemCellData> list, int posX, int posY, int resType, int resLv, string heroUid, string heroConfig)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)RewardType.HeroReward);
            // The awards come right after the tag here: a count, then that many objects.
            AddAwards(varStore, list);
            varStore.AddInt(posX);
            varStore.AddInt(posY);
            varStore.AddInt(resType);
            varStore.AddInt(resLv);
            varStore.AddString(heroUid);
            varStore.AddString(heroConfig);
            ShowPanel(varStore);
        }

        public void ShowAwardPanel(List<AwardItemCellData> list, BigTreasureRewardData bigTreasureRewardData)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)RewardType.RewardData);
            // For big treasures the reward data comes before the award list, which is the reverse
            // of the HeroReward layout.
            varStore.AddObject(bigTreasureRewardData);
            AddAwards(varStore, list);
            ShowPanel(varStore);
        }

        private static void AddAwards(VarStore varStore, List<AwardItemCellData> list)
        {
            // A null list writes a count of 0 and no objects. For example, a list of 3 writes 3
            // and then three objects, so the reader always finds the count first.
            int count = list != null ? list.Count : 0;
            varStore.AddInt(count);
            for (int i = 0; i < count; i++)
            {
                varStore.AddObject(list[i]);
            }
        }

        private void ShowPanel(VarStore varStore)
        {
            // The close listener is added only when no panel is held. A repeat call just shows the
            // panel again with the new store, so the handler is never registered twice.
            if (mPanel == null)
            {
                mPanel = Helper.GUI.ShowPanel<WorldTreasureRewardPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            }
            else
            {
                Helper.GUI.ShowPanel<WorldTreasureRewardPanel>(varStore);
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                HidePanel();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<WorldTreasureRewardPanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// HidePanel is shared by Stop and the close handler, so both unhook, hide and clear the
        /// panel in the same way.
        /// </summary>
        private void HidePanel()
        {
            if (mPanel != null)
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<WorldTreasureRewardPanel>();
                // Clearing the reference makes the next ShowPanel open the panel again and
                // register the listener again.
                mPanel = null;
            }
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing hides the panel without stopping the service, so later ShowAwardPanel calls
            // still work.
            HidePanel();
        }
    }
}
