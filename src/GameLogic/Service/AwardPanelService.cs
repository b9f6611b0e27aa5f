/*
 * Turns a list of reward IDs into display cells and shows them in an award panel. Start takes the
 * ID list from slot 0 of the start store. ShowAwardPanel keeps that list, and OpenPanel expands
 * each reward config into cells and opens the panel with them. Expansion looks each reward up
 * through DSerMgr and walks its categories in a fixed order. Plain items and heroes become
 * ID-and-count cells, and buffs become cells built from buffer data. The buffer and hero
 * serializers are fetched lazily and destroyed in Destroy when they were fetched.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class AwardPanelService : BaseService
    {
        private const int EventClose = 99001;

        private AwardPanel mPanel = null;
        /// <summary>
        /// Holds the list last passed to ShowAwardPanel rather than a copy, so the caller's own
        /// list is the one kept and later cleared.
        /// </summary>
        private List<string> mAwardList = new List<string>();
        private BufferSerializer bufferSerializer = null;
        private HeroSerializer heroSerializer = null;

        public AwardPanelService()
        {

        }
        /// <summary>
        /// Fetched on first access and cached; if the lookup returns null, it is tried again on the
        /// next access.
        /// </summary>
        public BufferSerializer Buffer
        {
            get
            {
                if (bufferSerializer == null)
                {
                    bufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
                }

                return bufferSerializer;
            }
        }
        /// <summary>
        /// Uses the same lazy caching as Buffer and is released only in Destroy.
        /// </summary>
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
        public override bool Create()
        {
            if (!base.Create())
            {
                return false;
            }

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return false;
            }

            // A missing or empty store opens nothing and leaves mPanel null, which is why Stop
            // checks it. A slot 0 that is not a List<string> still opens the panel, just with no
            // cells.
            if (varStore != null && varStore.GetCount() > 0)
            {
                List<string> awardList = varStore.GetObject(0) as List<string>;
                ShowAwardPanel(awardList);
            }

            return true;
        }

        /// <summary>
        /// Builds a fresh cell list from mAwardList on every call and passes it to the panel as
        /// slot 0 of a new store.
        /// </summary>
        private void OpenPanel()
        {
            VarStore var = VarStore.CreateVarStore();
            List<AwardItemCellData> sList = new List<AwardItemCellData>();
            GetAwardItemCellData(mAwardList,ref sList);
            var.AddObject(sList);
            mPanel = Helper.GUI.ShowPanelHigher<AwardPanel>(var, true, string.Empty);
            // 关闭界面
            mPanel.AddEventListener(EventClose, OnCloseHandler);
        }

        public void ShowAwardPanel(List<string> strAwardList)
        {
            // When a different list arrives, the previous one is emptied first; passing the same
            // instance again keeps its contents and reopens the panel.
            if (mAwardList != null && mAwardList != strAwardList)
                mAwardList.Clear();
            mAwardList = strAwardList;
            OpenPanel();
        }

        /// <summary>
        /// Appends to list rather than replacing it, so any cells already there remain. A null or
        /// empty ID list, or a null target, adds nothing, and empty IDs or IDs with no reward
        /// config are skipped. For example, take IDs "a" and "b", where "a" has two capital entries
        /// and one buffer entry and "b" has one hero entry. They give two capital cells, then the
        /// buff cell if its buffer info exists, then the hero cell.
        /// </summary>
        public void GetAwardItemCellData(List<string> strAwardList, ref List<AwardItemCellData> list)
        {
            if (strAwardList != null && strAwardList.Count > 0 && list != null)
            {
                string AwardID = string.Empty;

                for (int i = 0; i < strAwardList.Count; i++)
                {
                    AwardID = strAwardList[i];
                    if(!string.IsNullOrEmpty(AwardID))
                    {
                        DRewardInfo info = DSerMgr.Ins.GetAwardConfigInfo(AwardID);
                        if (info != null)
                        {
                            // Categories are added in this order: capital, resource, card favor,
                            // hero, buffer, then general items. That order sets the order of cells
                            // in the panel.
                            if (info.Capital.HasItem())
                            {
                                foreach (ItemInfo tempInfo in info.Capital.List)
                                {
                                    AwardItemCellData temp =  GetItemConfig(tempInfo.ItemID, tempInfo.Count);
                                    if (temp != null)
                                    {
                                        list.Add(temp);
                                    }
                                }
                            }

                            if (info.Resource.HasItem())
                            {
                                foreach (ItemInfo tempInfo in info.Resource.List)
                                {
                                    AwardItemCellData temp = GetItemConfig(tempInfo.ItemID, tempInfo.Count);
                                    if (temp != null)
                                    {
                                        list.Add(temp);
                                    }
                                }
                            }

                            if (info.CardFavor.HasItem())
                            {
                                foreach (ItemInfo tempInfo in info.CardFavor.List)
                                {
                                    AwardItemCellData temp = GetHeroItem(tempInfo.ItemID, tempInfo.Count);
                                    if (temp != null)
                                    {
                                        list.Add(temp);
                                    }
                                }
                            }

                            if (info.Hero.HasItem())
                            {
                                foreach (ItemInfo tempInfo in info.Hero.List)
                                {
                                    AwardItemCellData temp = GetHeroItem(tempInfo.ItemID, tempInfo.Count);
                                    if (temp != null)
                                    {
                                        list.Add(temp);
                                    }
                                }
                            }

                            if (info.Buffer.HasItem())
                            {
                                foreach (ItemInfo tempInfo in info.Buffer.List)
                                {
                                    AwardItemCellData temp = GetBuffItem(tempInfo.ItemID,tempInfo.Count);
                                    if (temp != null)
                                    {
                                        list.Add(temp);
                                    }
                                }
                            }

                            // Each entry is tried as a plain item first. GetItemConfig returns
                            // null only for an empty ID, so any non-empty ID becomes a plain item
                            // cell. An empty ID falls through all three lookups and is skipped.
                            if (info.Item.HasItem())
                            {
                                foreach (ItemInfo tempInfo in info.Item.List)
                                {
                                    AwardItemCellData temp = GetItemConfig(tempInfo.ItemID, tempInfo.Count);
                                    if (temp != null)
                                    {
                                        list.Add(temp);
                                        continue;
                                    }

                                    temp = GetHeroItem(tempInfo.ItemID, tempInfo.Count);
                                    if (temp != null)
                                    {
                                        list.Add(temp);
                                        continue;
                                    }

                                    temp = GetBuffItem(tempInfo.ItemID, tempInfo.Count);
                                    if (temp != null)
                                    {
                                        list.Add(temp);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a cell from the ID and count alone; the only rejected input is a null or empty
        /// ID.
        /// </summary>
        private AwardItemCellData GetItemConfig(string strItemID,int Count)
        {
            if (string.IsNullOrEmpty(strItemID))
                return null;
            return new AwardItemCellData(strItemID, Count);
        }

        private AwardItemCellData GetHeroItem(string strHeroID,int Count)
        {
            if (string.IsNullOrEmpty(strHeroID))
                return null;
            return new AwardItemCellData(strHeroID, Count);
        }

        /// <summary>
        /// Unlike the other builders, this one needs the buffer config. The icon path is
        /// ResourceDefine.BuffIcon joined with the entry's icon name, and the name and description
        /// come from the config. A missing serializer or an unknown ID logs a warning and returns
        /// null, so the entry is dropped.
        /// </summary>
        private AwardItemCellData GetBuffItem(string strBufferID, int Count)
        {
            if (Buffer != null)
            {
                if (string.IsNullOrEmpty(strBufferID))
                    return null;
                BufferInfo info = Buffer.GetBufferInfo(strBufferID);
                if (info != null)
                {
                    return new AwardItemCellData(  info.Name,  AwardItemCellData.ItemType.Buff, API.StringHelper.StringBuilder(ResourceDefine.BuffIcon, info.BuffIcon)  , info.BuffDes, Count, string.Empty);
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
        /// mPanel can be null here when Start had no award list.
        /// </summary>
        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }

            if (mPanel != null)
                mPanel.RemoveEventListener(EventClose, OnCloseHandler);

            Helper.GUI.HidePanel<AwardPanel>();
            mPanel = null;
            return true;
        }
        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }

            // Only serializers that were actually fetched through the properties are destroyed.
            if (heroSerializer != null)
            {
                heroSerializer.Destroy();
            }

            if (bufferSerializer != null)
            {
                bufferSerializer.Destroy();
            }

            Helper.GUI.DestroyPanel<AwardPanel>();

            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
            {
                return false;
            }
            return true;
        }

        #region MyRegion
        /// <summary>
        /// Destroys the panel directly; this handler does not close the service and leaves mPanel
        /// set.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            Helper.GUI.DestroyPanel<AwardPanel>();
        }
        #endregion
    }
}
