/*
 * Builds the reward popup and shows it on a higher layer. There are three ways in: a list of award
 * id strings (given to Start as the first object or passed directly), a ready list of
 * AwardItemCellData, or a dictionary of items. String ids are looked up in the DSerMgr award
 * config and turned into cell data, one category at a time. The panel payload starts with a
 * RewardType int. For RewardData it then holds a count followed by that many cell objects; for
 * ItemStr it holds the dictionary alone. Every show attaches a close handler that destroys the
 * panel. Stop removes that handler and hides the panel, and Destroy releases any serializer the
 * lazy properties loaded.
 */
using System.Collections.Generic;

using Civilization.Core.Var;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;



namespace Civilization.GameLogic.Service
{
    public class RewardPanelService : BaseService
    {

        /// <summary>
        /// Holds the last panel shown. Each show replaces it and attaches one more close listener.
        /// </summary>
        private RewardPanel mPanel = null;

        /// <summary>
        /// Stays null until the Buffer property is first read. Destroy releases it only if it was
        /// loaded.
        /// </summary>
        private BufferSerializer bufferSerializer = null;//加载buffer配置
        private HeroSerializer heroSerializer = null;//加载英雄配置
        /// <summary>
        /// Award ids read by OpenPanel. ShowAwardPanel replaces this list with the one it is given
        /// instead of copying it.
        /// </summary>
        List<string> mAwardList = new List<string>();

        /// <summary>
        /// Sent as the first int of the panel payload and tells RewardPanel which layout follows:
        /// RewardData is 0 and ItemStr is 1.
        /// </summary>
        public enum RewardType
        {
            RewardData,
            ItemStr
        }
        

        public BufferSerializer Buffer
        {
            get
            {
                if (bufferSerializer == null)
                {
                    // Loaded on first access. If GetSerializer returns null, the next access tries
                    // again.
                    bufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
                }
                return bufferSerializer;
            }
        }
        public HeroSerializer Hero
        {
            get
            {
                if (heroSerializer == null)
                {
                    heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                }
                return heroSerializer;
            }
        }
        
        public RewardPanelService()
            : base()
        { }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // With a null or empty varStore the service starts without a panel. If object 0 is
                // not a List<string>, the cast gives null and an empty reward panel is shown.
                if (varStore != null && varStore.GetCount() > 0)
                {
                    List<string> strAwardID = varStore.GetObject(0) as List<string>;

                    ShowAwardPanel(strAwardID);
                }
                return true;
            }
            return false;
        }


        void OpenPanel()
        {
            //展示奖励面板
            VarStore varStore = VarStore.CreateVarStore();

            List<AwardItemCellData> list = new List<AwardItemCellData>();
            // Example: two award ids that resolve to three cells give the payload [0, 3, cell1,
            // cell2, cell3].
            GetAwardItemCellData(mAwardList, ref list);

            //总计数
            varStore.AddInt((int)RewardType.RewardData);
            varStore.AddInt(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                varStore.AddObject(list[i]);
            }
            this.mPanel = API.GUI.ShowPanelHigher<RewardPanel>(varStore);
            this.mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
        }

        //展示奖励面板
        public void ShowAwardPanel(List<string> strAwardList)
        {
            // Clear empties the previous list before the new reference replaces it. A null
            // argument becomes an empty list, so the panel still opens with a count of 0.
            mAwardList.Clear();
            mAwardList = strAwardList ?? new List<string>();
            OpenPanel();
        }
        //展示奖励面板
        public void ShowAwardPanel(List<AwardItemCellData> list)
        {
            // A null list shows nothing, while an empty list shows a panel with a count of 0.
            if (list != null )
            {
                VarStore varStore = VarStore.CreateVarStore();
                //总计数
                varStore.AddInt((int)RewardType.RewardData);
                varStore.AddInt(list.Count);

                for (int i = 0; i < list.Count; i++)
                {
                    varStore.AddObject(list[i]);
                }
                this.mPanel = API.GUI.ShowPanelHigher<RewardPanel>(varStore);
                this.mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

            }
        }
        //展示奖励面板
        public void ShowAwardPanel(System.Collections.Generic.Dictionary<string,int> itemDic)
        {
            if (itemDic != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                //总计数
                varStore.AddInt((int)RewardType.ItemStr);
                varStore.AddObject(itemDic);
                this.mPanel = API.GUI.ShowPanelHigher<RewardPanel>(varStore);
                this.mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

            }
        }

        /// <summary>
        /// Appends to the caller's list and never clears it. Null or empty ids, and ids with no
        /// award config, are skipped. Null input, an empty input list or a null target list leaves
        /// the target unchanged.
        /// </summary>
        public void GetAwardItemCellData(List<string> strAwardList, ref List<AwardItemCellData> list)
        {
            if (strAwardList != null && strAwardList.Count > 0 && list != null)
            {
                string strAwardID = string.Empty;
                for (int i = 0; i < strAwardList.Count; i++)
                {
                    strAwardID = strAwardList[i];
                    if (string.IsNullOrEmpty(strAwardID))
                    {
                        continue;
                    }

                    DRewardInfo awardConfigInfo = DSerMgr.Ins.GetAwardConfigInfo(strAwardID);
                    if (awardConfigInfo != null)
                    {
                        GetAwardItemCellData(awardConfigInfo, ref list);
                    }
                }
            }
        }

        /// <summary>
        /// Cells are appended category by category in the order Capital, Resource, CardFavor, Hero,
        /// Buffer, Item, which sets the order the panel shows them in.
        /// </summary>
        public void GetAwardItemCellData(DRewardInfo awardConfigInfo, ref List<AwardItemCellData> list)
        {
            if (list != null && awardConfigInfo != null)
            {
                #region 太空仓物品奖励
                if (awardConfigInfo.Capital.HasItem())
                {
                    foreach (ItemInfo item in awardConfigInfo.Capital.List)
                    {
                        // Capital and Resource entries depend on GetItemConfig, so they are
                        // dropped when SuperItemSer is not loaded.
                        AwardItemCellData itemData = GetItemConfig(item.ItemID, item.Count);
                        if (itemData != null)
                        {
                            list.Add(itemData);
                        }
                    }
                }
                #endregion

                #region 资源点物品奖励
                if (awardConfigInfo.Resource.HasItem())
                {
                    foreach (ItemInfo item in awardConfigInfo.Resource.List)
                    {
                        AwardItemCellData itemData = GetItemConfig(item.ItemID, item.Count);
                        if (itemData != null)
                        {
                            list.Add(itemData);
                        }
                    }
                }
                #endregion

                #region 好感度卡片奖励
                if (awardConfigInfo.CardFavor.HasItem())
                {
                    foreach (ItemInfo item in awardConfigInfo.CardFavor.List)
                    {
                        // CardFavor entries are built the same way as hero cards, keeping only the
                        // id and count.
                        AwardItemCellData itemData = GetHeroItem(item.ItemID, item.Count);
                        if (itemData != null)
                        {
                            list.Add(itemData);
                        }
                    }
                }
                #endregion

                #region 英雄卡片奖励
                if (awardConfigInfo.Hero.HasItem())
                {
                    foreach (ItemInfo item in awardConfigInfo.Hero.List)
                    {
                        AwardItemCellData itemData = GetHeroItem(item.ItemID, item.Count);
                        if (itemData != null)
                        {
                            list.Add(itemData);
                        }
                    }
                }
                #endregion
                #region buff物品奖励
                if (awardConfigInfo.Buffer.HasItem())
                {
                    foreach (ItemInfo item in awardConfigInfo.Buffer.List)
                    {
                        AwardItemCellData itemData = GetBuffItem(item.ItemID, item.Count);
                        if (itemData != null)
                        {
                            list.Add(itemData);
                        }
                    }
                }
                #endregion

                #region 补充道具--产物中可能包括道具

                // An Item entry tries item, then hero, then buff. The item builder fails when the
                // id is empty or SuperItemSer is missing, while the other two fail only on an
                // empty id. So with SuperItemSer null, id "x" and count 2 give a cell ("x", 2)
                // through GetHeroItem, and an empty id yields nothing.
                if (awardConfigInfo.Item.HasItem())
                {
                    foreach (ItemInfo item in awardConfigInfo.Item.List)
                    {
                        AwardItemCellData itemData = GetItemConfig(item.ItemID, item.Count);
                        if (itemData != null)
                        {
                            list.Add(itemData);
                        }
                        else
                        {
                            itemData = GetHeroItem(item.ItemID, item.Count);
                            if (itemData != null)
                            {
                                list.Add(itemData);
                            }
                            else
                            {
                                itemData = GetBuffItem(item.ItemID, item.Count);
                                if (itemData != null)
                                {
                                    list.Add(itemData);
                                }
                            }
                        }
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// Only checks that SuperItemSer is loaded; the cell is built from the id and count alone.
        /// </summary>
        AwardItemCellData GetItemConfig(string strItemID, int Count)
        {
            if (DSerMgr.Ins.SuperItemSer != null)
            {
                if (string.IsNullOrEmpty(strItemID))
                {
                    return null;
                }
                return new AwardItemCellData(strItemID, Count);
            }
            else
            {
                LogHelper.LogWarning("itemConfigSerializer is Null:");
                return null;
            }
        }
        /// <summary>
        /// Does no config lookup, so any non-empty id gives a cell.
        /// </summary>
        AwardItemCellData GetHeroItem(string strHeroID, int Count)
        {
            if (string.IsNullOrEmpty(strHeroID))
            {
                return null;
            }
            return new AwardItemCellData(strHeroID, Count);
        }

        AwardItemCellData GetBuffItem(string strBufferID, int Count)
        {
            if (string.IsNullOrEmpty(strBufferID))
            {
                return null;
            }
            return new AwardItemCellData(strBufferID, Count);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {


                // mPanel is null if nothing was shown since Start; HidePanel is called either way.
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel = null;
                }
                API.GUI.HidePanel<RewardPanel>();
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Only serializers that the Buffer or Hero property actually loaded are destroyed
                // here.
                if (heroSerializer != null)
                {
                    heroSerializer.Destroy();
                }
                if (bufferSerializer != null)
                {
                    bufferSerializer.Destroy();
                }
                API.GUI.DestroyPanel<RewardPanel>();
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Destroys the panel without closing the service. mPanel and its listener registration
        /// stay in place until Stop.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.GUI.DestroyPanel<RewardPanel>();
        }
    }
}
