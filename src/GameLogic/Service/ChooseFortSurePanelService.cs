/*
 * Confirms a march from one chosen fort. Start takes the FortItemCellData in slot 0 of the store
 * and shows ChooseFortSurePanel. It listens for the march click, guild info events and
 * WCS_WAR_FORT replies. The march click recomputes the route and, when a path is found, sends a
 * WC_START_MARCH battle request carrying the whole path; it then closes the fort list unless a
 * setting keeps it open. Guild info updates the panel's alliance order amount, and fort list
 * replies refresh the panel with the latest entry for the same fort.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class ChooseFortSurePanelService : BaseService
    {
        ChooseFortSurePanel mPanel;
        /// <summary>
        /// The fort picked in the list; its position selects the matching entry in later fort list
        /// replies.
        /// </summary>
        FortItemCellData mFortItemCellData;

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
                mFortItemCellData = varStore.GetObject(0) as FortItemCellData;
                mPanel = Helper.GUI.ShowPanel<ChooseFortSurePanel>(varStore);
                mPanel.AddEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                mPanel.AddEventListener((int)ChooseFortUIEvent.CLICK_FORT_MARCH, OnSendSureGroupFun);
                API.Event.Add(EventDefine.SC_GUILD_GUILD_INFO, OnAllianceInfo);
                // ChooseFortPanelService also registers for WCS_WAR_FORT, so while both are open
                // one fort list reply refreshes both the list and this panel.
                API.Recived.RegistCustomCallback(NetSProtoType.WCS_WAR_FORT, OnRecWarFortInfoHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener((int)ChooseFortUIEvent.CLICK_FORT_MARCH, OnSendSureGroupFun);
                API.Event.Remove(EventDefine.SC_GUILD_GUILD_INFO, OnAllianceInfo);
                API.Recived.UnRegistCustomCallback(NetSProtoType.WCS_WAR_FORT, OnRecWarFortInfoHandler);

                Helper.GUI.HidePanel<ChooseFortSurePanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<ChooseFortSurePanel>();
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
        /// Uses the fort data carried by the click event rather than mFortItemCellData. The route
        /// is recomputed from its FortPos to its DesPos with its march type and troop speed.
        /// </summary>
        void OnSendSureGroupFun(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null)
            {
                if (uiEvent.data != null)
                {
                    FortItemCellData data = uiEvent.data.GetObject(0) as FortItemCellData;
                    if (data == null)
                        return;
                    long OneWaytime = 0;

                    List<IntVector2> path = null;
                    int result = FighterHelper.Instance.GetReachTime(new IntVector2(data.FortPos.x, data.FortPos.y), new IntVector2(data.DesPos.x, data.DesPos.y), data.marchType, data.mTroopsSpeed, ref OneWaytime, ref path);
                    // Only a result of 1 sends the march request; any other result sends nothing.
                    if (result == 1)
                    {
                        VarStore varStoreData = VarStore.CreateVarStore();
                        varStoreData.AddInt((int)C2SWarMsg.WC_START_MARCH);
                        varStoreData.AddInt((int)data.marchType);
                        varStoreData.AddInt(data.FortPos.x);
                        varStoreData.AddInt(data.FortPos.y);
                        // The path is sent as a count of coordinates followed by x, y pairs, so a
                        // 3-point path sends 6 and then six ints.
                        varStoreData.AddInt(path.Count * 2);
                        for (int j = 0; j < path.Count; j++)
                        {
                            varStoreData.AddInt(path[j].x);
                            varStoreData.AddInt(path[j].y);
                        }
                        Helper.Net.SendCustom(NetCProtoType.CS_BATTLE, varStoreData);
                    }
                }
            }
            // Runs whether or not a march was sent: unless NotCloseChoArmyPanel is set, a running
            // fort list is closed.
            if (!API.Setting.NotCloseChoArmyPanel && API.UIService.StateRunning<ChooseFortPanelService>())
                API.UIService.Close<ChooseFortPanelService>();
        }

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<ChooseFortSurePanelService>();
        }

        /// <summary>
        /// Decodes the guild info event from slot 3 onward in a fixed order. Every earlier field
        /// must be read to reach AllianceOrderAmount, the only value passed to the panel.
        /// CurrentExp is read as a 64-bit value and the rest as ints or wide strings.
        /// </summary>
        void OnAllianceInfo(ObjectEvent oEvent)
        {
            VarStore varStoreData = oEvent.data;
            if (varStoreData == null)
            {
                return;
            }
            int index = 3;
            AllianceInfo data = new AllianceInfo();
            data.Name = varStoreData.GetWideStr(index++);
            data.LeaderName = varStoreData.GetWideStr(index++);
            data.Level = varStoreData.GetInt(index++);
            data.CurrentNum = varStoreData.GetInt(index++);
            data.MaxNum = varStoreData.GetInt(index++);
            data.CurrentExp = varStoreData.GetInt64(index++);
            data.MaxExp = varStoreData.GetInt(index++);
            data.Notice = varStoreData.GetWideStr(index++);
            data.ApplyNum = varStoreData.GetInt(index++);
            data.UnderLeaderTrans = varStoreData.GetInt(index++);
            data.State = varStoreData.GetInt(index++);
            data.DiplomacyApplyNum = varStoreData.GetInt(index++);
            data.ColorId = varStoreData.GetInt(index++);
            data.shortName = varStoreData.GetWideStr(index++);
            data.CityCount = varStoreData.GetInt(index++);
            data.Region = varStoreData.GetInt(index++);
            data.PlayerApplyLv = varStoreData.GetInt(index++);
            data.CloseDiplomacy = varStoreData.GetInt(index++);
            data.AllianceOrderAmount = varStoreData.GetInt(index++);
            data.AncientCountry = varStoreData.GetInt(index++);
            if (mPanel != null)
            {
                mPanel.UpdateAllianceOrder(data.AllianceOrderAmount);
            }
        }

        /// <summary>
        /// Uses the same reply layout as the fort list: sub-message in slot 2, count in slot 3,
        /// then 16 slots per fort. Entries are decoded in order until one matches the chosen fort's
        /// position. That entry updates the panel, and the loop stops without reading later
        /// entries.
        /// </summary>
        void OnRecWarFortInfoHandler(VarStore varStore)
        {
            if (varStore == null || varStore.GetCount() == 0)
            {
                return;
            }
            int index = 2;
            S2CWarFortSubMsg sMsg = (S2CWarFortSubMsg)varStore.GetInt(index++);
            if (sMsg != S2CWarFortSubMsg.S2CWF_QUERY_ALL_WAR_FORT_INFO)
            {
                return;
            }
            int count = varStore.GetInt(index++);
            for (int i = 0; i< count; i++)
            {
                FortItemCellData data = new FortItemCellData(varStore.GetWideStr(index++),//每一个要塞（土地）的唯一id
                                        new Vector2Int(varStore.GetInt(index++), varStore.GetInt(index++)),//要塞的坐标
                                        varStore.GetString(index++),//土地名字
                                        varStore.GetInt(index++),//当前健康度
                                        varStore.GetInt(index++),//最大健康度
                                        varStore.GetInt(index++),//可调用的总军队
                                        varStore.GetInt(index++),//可调用的骑兵
                                        varStore.GetFloat(index++),//距离目标地的距离
                                        varStore.GetInt(index++),//已使用的骑兵
                                        varStore.GetInt(index++),//已使用的步兵
                                        varStore.GetInt(index++),//已使用的远程
                                        varStore.GetInt(index++),//已使用炮车
                                        varStore.GetInt(index++),//部队速度
                                        varStore.GetInt(index++),//野堡类型
                                        varStore.GetInt(index++),
                                        i);
                // With no chosen fort, every entry is decoded and nothing is shown.
                if(mFortItemCellData != null)
                {
                    if(data.FortPos == mFortItemCellData.FortPos)
                    {
                        if (mPanel != null)
                        {
                            mPanel.UpdateUI(data);
                        }
                        break;
                    }
                }
            }
        }
    }
}
