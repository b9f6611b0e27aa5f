/*
 * Lists the player's forts that could march to a target tile and lets the player pick one. Start
 * reads the target x, y, march type and name from the incoming store, shows ChooseFortPanel and
 * subscribes to WCS_WAR_FORT replies. Once the panel reports it is shown, a query for all forts is
 * sent. The reply is decoded, sorted by distance and handed to the panel. Clicking an item
 * computes the one-way march time and opens ChooseFortSurePanelService, and clicking a fort jumps
 * the world map to it. Stopping or destroying the service brings the main panel's parts back.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Core.Helpers;
using Civilization.Lanuch.SystemText;
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Service
{
    public class ChooseFortPanelService : BaseService
    {
        ChooseFortPanel mPanel;

        /// <summary>
        /// Target tile and march parameters taken in Start. They are sent with the fort query and
        /// copied into every decoded fort entry.
        /// </summary>
        int mTargetPosX;
        int mTargetPosY;
        MarchType mMarchType;
        string mTargetName;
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
                // The caller must pass a non-null store holding x, y, march type and target name
                // in slots 0 to 3, in that order.
                mTargetPosX = varStore.GetInt(0);
                mTargetPosY = varStore.GetInt(1);
                mMarchType = (MarchType)varStore.GetInt(2);
                mTargetName = varStore.GetString(3);
                mPanel = Helper.GUI.ShowPanel<ChooseFortPanel>(varStore);
                mPanel.AddEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                mPanel.AddEventListener((int)ChooseFortUIEvent.ClickFort, OnClickFortHandler);
                mPanel.AddEventListener((int)ChooseFortUIEvent.CLICK_FORT_ITEM, OnClickItemHandler);
                mPanel.AddEventListener((int)InnerUIEvent.AFTER_SHOW, OnAfterShow);
                API.Recived.RegistCustomCallback(NetSProtoType.WCS_WAR_FORT, OnRecWarFortInfoHandler);

                // While this panel is open, the main panel's left-middle part is shown if the main
                // panel is running.
                if (API.UIService.StateRunning<MainPanelService>())
                {
                    API.UIService.Get<MainPanelService>().ShowMainLeftMidPart();
                }
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener((int)ChooseFortUIEvent.ClickFort, OnClickFortHandler);
                mPanel.RemoveEventListener((int)ChooseFortUIEvent.CLICK_FORT_ITEM, OnClickItemHandler);
                mPanel.RemoveEventListener((int)InnerUIEvent.AFTER_SHOW, OnAfterShow);

                API.Recived.UnRegistCustomCallback(NetSProtoType.WCS_WAR_FORT, OnRecWarFortInfoHandler);

                Helper.GUI.HidePanel<ChooseFortPanel>();
                mPanel = null;
                // Runs after the panel is hidden to show or reopen the main panel's parts.
                OnClose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the fort query only once the panel has been shown; the reply then fills it through
        /// OnRecWarFortInfoHandler.
        /// </summary>
        public void OnAfterShow(BubbleEventBase b)
        {
            QueryAllFortInfo();
        }

        /// <summary>
        /// Request layout: the C2SWF_QUERY_ALL_WAR_FORT_INFO sub-message, then the target x and y.
        /// </summary>
        public void QueryAllFortInfo()
        {
            VarStore data = VarStore.CreateVarStore();
            data.AddInt((int)C2SWarFortSubMsg.C2SWF_QUERY_ALL_WAR_FORT_INFO);
            data.AddInt(mTargetPosX);
            data.AddInt(mTargetPosY);
            Helper.Net.SendCustom(NetCProtoType.WC_WAR_FORT, data);
        }

        /// <summary>
        /// Computes the route from the clicked fort to the target using that fort's troop speed;
        /// GetReachTime fills the one-way time and path through its ref arguments. A result of 0
        /// shows the path-blocked notice. The confirmation panel still opens, receiving the fort
        /// data, the one-way time and the target name in that order.
        /// </summary>
        public void OnClickItemHandler(BubbleEventBase b)
        {
            UIEvent eve = b as UIEvent;
            if (eve != null)
            {
                FortItemCellData data = eve.data.GetObject(0) as FortItemCellData;
                if (data != null)
                {
                    List<IntVector2> path = new List<IntVector2>();
                    IntVector2 start = new IntVector2(data.FortPos.x, data.FortPos.y);
                    IntVector2 end = new IntVector2(mTargetPosX, mTargetPosY); 
                    long OneWaytime = 0;
                    int result = FighterHelper.Instance.GetReachTime(start, end, mMarchType, data.mTroopsSpeed, ref OneWaytime, ref path);
                    if (result == 0)
                    {
                        API.CommonUI.ShowSystemText(API.Text.GetUIString("ChooseArmyPanel_PathBlock"), SystemType.Text, false);
                    }
                    VarStore parameter = VarStore.CreateVarStore();
                    parameter.AddObject(data);
                    parameter.AddInt64(OneWaytime);
                    parameter.AddString(mTargetName);
                    API.UIService.Open<ChooseFortSurePanelService>(parameter);
                }
            }
        }

        /// <summary>
        /// Acts only in the main scene. It closes this service, shows or opens the main panel, then
        /// moves the world map to the fort's coordinates.
        /// </summary>
        public void OnClickFortHandler(BubbleEventBase b)
        {
            UIEvent eve = b as UIEvent;
            if (eve != null)
            {
                FortItemCellData data = eve.data.GetObject(0) as FortItemCellData;
                if (data != null && API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainScene)
                {
                    API.UIService.Close<ChooseFortPanelService>();
                    if (API.UIService.StateRunning<MainPanelService>())
                    {
                        API.UIService.Get<MainPanelService>().ShowPart();
                    }
                    else
                    {
                        API.UIService.OpenGround<MainPanelService>();
                    }
                   WorldMapManager.Instance.OnWorldMapGotoPos(data.FortPos.x, data.FortPos.y, true);
                }
            }
        }

        /// <summary>
        /// Decodes the fort list reply. Slot 2 holds the sub-message and slot 3 the fort count;
        /// each fort then takes 16 consecutive slots. With a count of 2, the first fort uses slots
        /// 4 to 19 and the second slots 20 to 35. Replies with any other sub-message are ignored.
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
            List<FortItemCellData> datas = new List<FortItemCellData>();
            int count = varStore.GetInt(index++);
            for (int i = 0; i < count; i++)
            {
                // C# evaluates arguments left to right, so the argument order here must match the
                // order of values in the reply; the loop index i is passed in, not read from the
                // store.
                FortItemCellData data = new FortItemCellData( varStore.GetWideStr(index++),//每一个要塞（土地）的唯一id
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
                                            varStore.GetInt(index++),//已使用的炮车
                                            varStore.GetInt(index++),//部队速度
                                            varStore.GetInt(index++),//要塞类型，可以用来区分要塞图片
                                            varStore.GetInt(index++),
                                            i);
                // Every entry carries the target and march type, so the confirmation step can
                // recompute the route from the entry alone.
                data.DesPos = new Vector2Int(mTargetPosX, mTargetPosY);
                data.marchType = mMarchType;
                datas.Add(data);
            }
            // The panel receives the list sorted by SortItemCell, closest fort first.
            datas.Sort(SortItemCell);
            mPanel.UpdateFort(datas);
        }

        /// <summary>
        /// Orders by Distance ascending, then by mUseableTroopsCount ascending. For example,
        /// distances 5, 3, 5 with usable troops 200, 900, 100 become 3, then 5 with 100, then 5
        /// with 200. A null on either side compares as equal.
        /// </summary>
        int SortItemCell(FortItemCellData l,FortItemCellData r)
        {
            if(l == null || r == null)
                return 0;
            int sort = l.Distance.CompareTo(r.Distance);
            if (sort == 0)
                sort = l.mUseableTroopsCount.CompareTo(r.mUseableTroopsCount);
            return sort;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<ChooseFortPanel>();
                OnClose();
                return true;
            }
            return false;
        }

        /// <summary>
        /// If the main panel is running, this only shows its parts. Otherwise it opens the main
        /// panel and, if it can then be fetched, shows its parts as well.
        /// </summary>
        void OnClose()
        {
            if (API.UIService.StateRunning<MainPanelService>())
            {
                API.UIService.Get<MainPanelService>().ShowPart();
            }
            else
            {
                API.UIService.OpenGround<MainPanelService>();
                MainPanelService s = API.UIService.Get<MainPanelService>();
                if (s != null)
                {
                    s.ShowPart();
                }
            }
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<ChooseFortPanelService>();
        }
    }
}
