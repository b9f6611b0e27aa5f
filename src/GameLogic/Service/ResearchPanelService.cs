/*
 * Drives the resource search panel. It steps a MapQuery around a centre coordinate for a resource
 * type and level, collects the result tiles, asks the server for the owner names of those tiles
 * and jumps the world map to a chosen tile. Search settings, centre and results are static, so
 * they survive closing and reopening; Start restarts the query only while no centre type has been
 * chosen. Results flow from QueryCallback into a list and an "x-y" keyed dictionary, and
 * OnGridListBack writes names into those same objects. Each settings change calls MapQuery.Step
 * and then InitSearchCondition, which clears the results and pulls the first batch once the panel
 * has shown.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Event;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Core.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.SystemText;

namespace Civilization.GameLogic.Service
{
    public class ResearchPanelService : BaseService
    {
        private const int RequestNewPageEvent = 30009;

        private bool mContain;
        /// <summary>
        /// Stays None until the first centre choice; Start checks for None to decide whether to
        /// restart the query.
        /// </summary>
        private static ResearchPanel.PosType mPosType = ResearchPanel.PosType.None;
        private static int mLevel;
        /// <summary>
        /// True while a level was stored without querying, so the next resource type event queries
        /// even if the type is unchanged.
        /// </summary>
        private static bool mLevelUnqueried;
        private static int mResType;
        private static int centerX;
        private static int centerY;

        /// <summary>
        /// Results in arrival order, walked by GetNextResItem through CurrentIndex. The dictionary
        /// holds the same objects keyed as "x-y" so that name replies can find them.
        /// </summary>
        private static List<ResItem> mResItemData = new List<ResItem>();
        private static Dictionary<string, ResItem> mResItemDic = new Dictionary<string, ResItem>();

        /// <summary>
        /// Index of the last result jumped to; -1 means none, so the next search starts scanning at
        /// 0.
        /// </summary>
        private static int CurrentIndex = -1;
		
        /// <summary>
        /// 资源类型
        /// </summary>
        public enum ResType
        {
            /// <summary>
            /// 普通资源
            /// </summary>
            Normal = 1,
            /// <summary>
            /// 联盟钱粮
            /// </summary>
            AllianceGold = 2,
            /// <summary>
            /// 特殊资源 
            /// </summary>
            SpecialRes = 3,
            
            /// <summary>
            /// 是否解锁士兵
            /// </summary>
            SoldierUnlock = 4,
        }
        /// <summary>
        /// Looked up on each access, so it is null whenever the panel is not open; every use below
        /// checks for that.
        /// </summary>
        private ResearchPanel mResearchPanel
        {
            get
            {
                return Helper.GUI.GetPanel<ResearchPanel>();
            }
        }

        public ResearchPanelService()
        {
        }

        /// <summary>
        /// The centre used by the latest query, readable from outside this class.
        /// </summary>
        public static int CenterX
        {
            get
            {
                return centerX;
            }
        }

        public static int CenterY
        {
            get
            {
                return centerY;
            }
        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            // The map callback is registered here and removed in Stop, so name replies are handled
            // only while the service is running.
            if (base.Start())
            {
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnGridListBack);
                ResearchPanel panel = Helper.GUI.ShowPanel<ResearchPanel>(varStore);
                if (panel != null)
                {

                    panel.AddEventListener(ResearchPanel.researchPanelBtnClick, OnClickBtnClick);    //搜索结果面板关闭按钮点击事件
                    panel.AddEventListener(ResearchPanel.subViewtoggleChangeEvent, OnChooseTypeBtnClick);  //左上角选择按钮点击
                    panel.AddEventListener(ResearchPanel.researchPanelCenterPoschange, ResearchPanelCenterPosChange);   //左侧上方中心点类型改变选中事件
                    panel.AddEventListener(ResearchPanel.researchPanelContainTogglechange, ResearchPanelContainToggleChange); //左侧上方是否包含未知城池改变
                    panel.AddEventListener(ResearchPanel.researchPanelResSearch, ResearchPanelSearchList); //左侧上方搜索列表
                    panel.AddEventListener(ResearchPanel.researchPanelSearchOne, ResearchPanelSearchOne); //左侧跳转一至七搜索位置
                    panel.AddEventListener(ResearchPanel.researchPanelLevelChange, ResearchPanelLevel); //选择的资源等级
                    panel.AddEventListener(ResearchPanel.researchPanelResTypeChange,  ResearchPanelResType); //选择的资源类型
                    panel.AddEventListener(ResearchPanel.researchPanelResClose, ResultClose); //关闭界面
                    panel.AddEventListener(RequestNewPageEvent, RequestNewPageData); //换一批
                    panel.AddEventListener(ResearchPanel.researchPanelOnShow, ResearchPanelOnShow); //界面显示
                    panel.AddEventListener(ResearchPanel.scrollViewItemGoBtnClick, ResearchSubViewScrollItemGoBtnClick); //跳转到搜索结果位置

            }
                // With no centre type chosen yet, the query starts again around the stored centre,
                // which is 0,0 on the first open, and the results kept from before are dropped.
                if (mPosType == ResearchPanel.PosType.None)
                {
                    MapQuery.Step(centerX, centerY, mResType, mLevel, 20, QueryCallback);
                    InitSearchCondition();
                }

                // Asks for the names of all kept results, so a reopened panel gets current owners
                // for tiles found earlier. When the list is empty, the message carries only the
                // sub-type.
                VarStore msg = VarStore.CreateVarStore();
                msg.AddInt((int)CS_INFO.CS_GET_NAME);
                for (int i = 0; i < mResItemData.Count; i++)
                {
                    ResItem item = mResItemData[i];
                    if (item != null)
                    {
                        msg.AddInt(item.x);
                        msg.AddInt(item.y);
                    }
                }
                Helper.Net.SendCustom((int)COMMANDID.CD_INFO, msg);
                return true;
            }
            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Listeners are removed only if the panel can still be found, and the panel is
                // destroyed rather than hidden.
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_MAP, OnGridListBack);
                if (mResearchPanel != null)
                {
                    mResearchPanel.RemoveEventListener(ResearchPanel.researchPanelOnShow, ResearchPanelOnShow); //界面显示
                    mResearchPanel.RemoveEventListener(ResearchPanel.researchPanelBtnClick, OnClickBtnClick);
                    mResearchPanel.RemoveEventListener(ResearchPanel.subViewtoggleChangeEvent, OnChooseTypeBtnClick);
                    mResearchPanel.RemoveEventListener(ResearchPanel.researchPanelCenterPoschange, ResearchPanelCenterPosChange);
                    mResearchPanel.RemoveEventListener(ResearchPanel.researchPanelContainTogglechange, ResearchPanelContainToggleChange);
                    mResearchPanel.RemoveEventListener(ResearchPanel.researchPanelResSearch, ResearchPanelSearchList);
                    mResearchPanel.RemoveEventListener(ResearchPanel.researchPanelSearchOne, ResearchPanelSearchOne);
                    mResearchPanel.RemoveEventListener(ResearchPanel.researchPanelLevelChange, ResearchPanelLevel);
                    mResearchPanel.RemoveEventListener(ResearchPanel.researchPanelResTypeChange, ResearchPanelResType);
                    mResearchPanel.RemoveEventListener(ResearchPanel.researchPanelResClose, ResultClose);
                    mResearchPanel.RemoveEventListener(RequestNewPageEvent, RequestNewPageData);
                    mResearchPanel.RemoveEventListener(ResearchPanel.scrollViewItemGoBtnClick, ResearchSubViewScrollItemGoBtnClick);
                    Helper.GUI.DestroyPanel<ResearchPanel>();
                }
                return true;
            }
            return base.Stop();
        }


        public override bool Reset()
        {
            if (base.Reset())
            {
                // Restarts by calling Stop and then Start without a store, so the panel is rebuilt
                // with the static search state unchanged.
                Stop();
                Start();
                return true;
            }
            return base.Reset();
        }

        public override bool Destroy()
        {
            // Clearing bShow means InitSearchCondition on this instance stops calling Next until a
            // panel shows again.
            bShow = false;
            if (base.Destroy())
            {
                return true;
            }
            return base.Destroy();
        }

        /// <summary>
        /// 初始化搜索条件
        /// </summary>
        private void InitSearchCondition()
        {
            // Drops all results and the jump position. Next is called only once the panel has
            // shown; before that, ResearchPanelOnShow makes the first call.
            CurrentIndex = -1;
            mResItemData.Clear();
            mResItemDic.Clear();

            if (bShow)
            {
                MapQuery.Next();
            }

            if (mResearchPanel != null)
            {
                mResearchPanel.InitSelectResDesc(mResType, mLevel);
            }
        }

        /// <summary>
        /// 接收查询回调
        /// </summary>
        /// <param name="results"></param>
        public void QueryCallback(List<ResItem> results)
        {
            // Results are kept only while the panel exists. They are appended, so repeated Next
            // calls build one list. Only the new tiles go into the name request, and a tile whose
            // key is already present keeps its first entry; for example, a tile at 10,20 uses the
            // key "10-20".
            if (results != null && results.Count > 0)
            {
                if (mResearchPanel != null)
                {
                    mResItemData.AddRange(results);
                    mResearchPanel.FreshData(mResItemData);
                    VarStore msg = VarStore.CreateVarStore();
                    msg.AddInt((int)CS_INFO.CS_GET_NAME);
                    for (int i = 0; i < results.Count; i++)
                    {
                        ResItem item = results[i];
                        if (item != null)
                        {
                            msg.AddInt(item.x);
                            msg.AddInt(item.y);
                            string key = API.StringHelper.StringBuilder(item.x, "-", item.y);
                            if (!mResItemDic.ContainsKey(key))
                            {
                                mResItemDic.Add(key, item);
                            }
                        }
                    }
                    Helper.Net.SendCustom((int)COMMANDID.CD_INFO, msg);
                }
            }
        }
		
        public void OnGridListBack(VarStore args)
        {
            int p = 2;
            int type = args.GetInt(p++);
            // Only the SC_NAME reply is handled. It carries an int64 count and then four fields
            // per tile: x, y, name and alliance name. The loop also stops at the end of the store,
            // whichever comes first.
            if (type != (int)SC_INFO.SC_NAME)
            {
                return;
            }
            int count = args.GetCount();
            long size = args.GetInt64(p++);
            for (int i = 0; i < size && p < count; i++)
            {
                int x = args.GetInt(p++);
                int y = args.GetInt(p++);
                string name = args.GetWideStr(p++);
                string allianceName = args.GetWideStr(p++);

                // An empty name falls back to the alliance name, so a tile that has only an
                // alliance name still shows a name.
                if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(allianceName))
                {
                    name = allianceName;
                }
                string key = API.StringHelper.StringBuilder(x, "-", y);
                // Replies for tiles not in the dictionary are ignored, including tiles cleared by
                // a newer query.
                if (mResItemDic.ContainsKey(key))
                {
                    ResItem item = mResItemDic[key];
                    if (item != null)
                    {
                        item.playerName = name;
                        item.allianceName = allianceName;
                    }
                }
            }

            if (mResearchPanel != null)
            {
                mResearchPanel.FreshScrollData();
            }
        }

        /// <summary>
        /// The target is kept in fields because, outside the main scene, the jump waits for the
        /// scene change effect to finish.
        /// </summary>
        private int nJumpPosX;
        private int nJumpPosY;
        /// <summary>
        /// 跳转到指定坐标
        /// </summary>
        private void ResearchSubViewScrollItemGoBtnClick(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                ResItem item = evt.data.GetObject(0) as ResItem;
                
                if (item != null)
                {
                    // Moving CurrentIndex here makes the next search-one press continue after this
                    // tile; IndexOf returns -1 for an object not in the list, which restarts the
                    // scan from 0.
                    CurrentIndex = mResItemData.IndexOf(item);
                    nJumpPosX = item.x;
                    nJumpPosY = item.y;

                    ResearchDataSvr service = API.DataService.Get<ResearchDataSvr>();

                    if(service != null)
                    {
                        // Records the target tile with the research data service before any scene
                        // change happens.
                        service.RegisterRearchedTileRes(nJumpPosX, nJumpPosY);
                    }

                    if (API.UIService.StateRunning<RedeployPanelService>())
                    {
                        API.UIService.Close<RedeployPanelService>();
                    }
                    // Outside the main scene, the world scene first opens at the main city and the
                    // jump itself runs in OnEffectPlayCompleteReverse.
                    if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                    {
                        API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                        API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                    }
                    else
                    {
                        WorldMapManager.Instance.OnWorldMapGotoPos(nJumpPosX, nJumpPosY, setGridColor: true, autoScanToCenter: true, 
                            offsetZ: -2);
                    }
                }
            }

        }

        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            // The handler removes itself first, so it runs once for each registration.
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
            WorldMapManager.Instance.OnWorldMapGotoPos(nJumpPosX, nJumpPosY, true);
        }

        //点击换一批
        private void RequestNewPageData(BubbleEventBase bEvent)
        {
            // Fetches the next batch from the current query; QueryCallback appends those results
            // to the list.
            MapQuery.Next();
        }
        /// <summary>
        /// 资源类型
        /// </summary>
        private void ResearchPanelResType(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                // A repeated value sends no new query, unless a level came before it without one.
                // Step is called before the reset so the reset's Next fetches from the new query.
                if (mResType != evt.data.GetInt(0) || mLevelUnqueried)
                {
                    mResType = evt.data.GetInt(0);
                    mLevelUnqueried = false;
                    MapQuery.Step(centerX, centerY, mResType, mLevel, 20, QueryCallback);
                    InitSearchCondition();
                }
                
               
            }
        }
        private void ResultClose(BubbleEventBase bEvent)
        {
        }
        private void ResearchPanelLevel(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                // An unchanged level is ignored and leaves mLevelUnqueried as it was.
                if (mLevel != evt.data.GetInt(0))
                {
                    mLevel = evt.data.GetInt(0);
                    // When false the level is stored and the resource type event that follows
                    // runs the query, whether or not the type changes.
                    bool fetchData = evt.data.GetBool(1);
                    mLevelUnqueried = !fetchData;

                    if (fetchData)
                    {
                        MapQuery.Step(centerX, centerY, mResType, mLevel, 20, QueryCallback);
                        InitSearchCondition();
                    }
                }
            }
        }
        private void ResearchPanelCenterPosChange(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                // A new centre type takes either the main city or the current map coordinate.
                // Re-selecting the same type queries again only if that source has moved since the
                // last query.
                if (mPosType != (ResearchPanel.PosType)evt.data.GetInt(0))
                {
                    mPosType = (ResearchPanel.PosType)evt.data.GetInt(0);

                    if (mPosType == ResearchPanel.PosType.MyCityPos)
                    {
                        centerX = API.Role.MainCityPos.x;
                        centerY = API.Role.MainCityPos.y;
                    }
                    else
                    {
                        centerX = WorldMapManager.Instance.CurDataCoord.x;
                        centerY = WorldMapManager.Instance.CurDataCoord.y;
                    }

                    MapQuery.Step(centerX, centerY, mResType, mLevel, 20, QueryCallback);
                    InitSearchCondition();
                }
                else if(mPosType == ResearchPanel.PosType.MyCityPos)
                {
                    if (centerX != API.Role.MainCityPos.x || centerY != API.Role.MainCityPos.y)
                    {
                        centerX = API.Role.MainCityPos.x;
                        centerY = API.Role.MainCityPos.y;

                        MapQuery.Step(centerX, centerY, mResType, mLevel, 20, QueryCallback);
                        InitSearchCondition();
                    }
                }
                else
                {
                    if(centerX != WorldMapManager.Instance.CurDataCoord.x
                        || centerY != WorldMapManager.Instance.CurDataCoord.y)
                    {
                        centerX = WorldMapManager.Instance.CurDataCoord.x;
                        centerY = WorldMapManager.Instance.CurDataCoord.y;

                        MapQuery.Step(centerX, centerY, mResType, mLevel, 20, QueryCallback);
                        InitSearchCondition();
                    }
                }

            }
        }
        private void ResearchPanelContainToggleChange(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                mContain = evt.data.GetBool(0);
            }
        }

        /// <summary>
        /// 查询按钮
        /// </summary>
        /// <param name="bEvent"></param>
        private void ResearchPanelSearchList(BubbleEventBase bEvent)
        {
            

            // In screen mode the centre follows the map view, so a search after panning restarts
            // the query around the new view.
            if (mPosType == ResearchPanel.PosType.ScreenPos)
            {
                if (WorldMapManager.Instance.CurDataCoord.x != centerX 
                    || WorldMapManager.Instance.CurDataCoord.y != centerY)
                {
                    centerX = WorldMapManager.Instance.CurDataCoord.x;
                    centerY = WorldMapManager.Instance.CurDataCoord.y;
                    MapQuery.Step(centerX, centerY, mResType, mLevel, 20, QueryCallback);
                    InitSearchCondition();
                }
            }

            // An empty list asks for a batch. Those results reach the panel through QueryCallback,
            // while InitData here receives the list as it is now.
            if (mResItemData.Count == 0)
            {
                MapQuery.Next();
            }

            if (mResearchPanel != null)
            {
                mResearchPanel.InitData(mResItemData);
            }
        }

        /// <summary>
        /// 一至七跳转
        /// </summary>
        /// <param name="bEvent"></param>
        private void ResearchPanelSearchOne(BubbleEventBase bEvent)
        {
            // A null item means no free tile is left in the loaded results; GetNextResItem has
            // already asked for more, so a later press may find one.
            ResItem item = GetNextResItem();
            if (item == null)
            {
                string msg = API.Text.GetUIString("ResearchPanel001");
                API.CommonUI.ShowSystemText(msg, SystemType.Text, false);
            }
            else
            {
                nJumpPosX = item.x;
                nJumpPosY = item.y;

                // The panel closes before the jump, and the target stays in this instance's fields
                // for the deferred jump.
                API.UIService.Close<ResearchPanelService>();
                if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                {
                    API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                    API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                }
                else
                {
                    WorldMapManager.Instance.OnWorldMapGotoPos(nJumpPosX, nJumpPosY);
                }
            }
        }

        private bool bShow = false;
        private void ResearchPanelOnShow(BubbleEventBase bEvent)
        {
            // For a query stepped before the panel was ready, the first Next happens here.
            bShow = true;
            MapQuery.Next();
        }

        #region 响应事件


        /// <summary>
        /// 地图查询功能
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickBtnClick(BubbleEventBase bEvent)
        {
            // The close button shuts down the whole service through the UI service.
            API.UIService.Close<ResearchPanelService>();
        }
        /// <summary>
        /// 选择选择资源类型
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnChooseTypeBtnClick(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                // The int is cast to ResType and back, so GetResInfoList receives the value as it
                // arrived. The list reaches the panel only when both the serializer and the panel
                // exist.
                int type = evt.data.GetInt(0);
                ResType res = (ResType)type;
                DResourceSearchSer resInfo = API.Serial.GetXmlSerializer<DResourceSearchSer>();
                if (resInfo != null)
                {
                    List<DResourceSearchInfo> list = resInfo.GetResInfoList((int)res);
                    if (mResearchPanel != null)
                    {
                        mResearchPanel.FreshUIData(list);
                    }
                }
            }
        }
        #endregion
        #region 跳转功能
        /// <summary>
        /// 获取下一个搜索到的结果
        /// </summary>
        /// <returns></returns>
        private ResItem GetNextResItem()
        {
            // A tile counts as free when it has neither a player nor an alliance name, which
            // includes tiles whose names have not arrived yet. The scan starts after CurrentIndex
            // and stores the index of the hit there.
            ResItem item = null;
            int startIndex = CurrentIndex + 1;
            for (int i = startIndex; i < mResItemData.Count; i++)
            {
                ResItem tempItem = mResItemData[i];
                if (tempItem != null && string.IsNullOrEmpty(tempItem.playerName) && string.IsNullOrEmpty(tempItem.allianceName))
                {
                    item = tempItem;
                    CurrentIndex = i;
                    break;
                }
            }

            // When no free tile is found, CurrentIndex is unchanged and so stays below startIndex;
            // Next fetches more and null is returned.
            if (CurrentIndex < startIndex)
            {
                MapQuery.Next();
            }
            else
            {
                // After a hit, Next is also called when no other free tile follows, so the next
                // press has more results to search.
                bool need = false;
                for (int i = CurrentIndex + 1; i < mResItemData.Count; i++)
                {
                    ResItem tempItem = mResItemData[i];
                    if (tempItem != null && string.IsNullOrEmpty(tempItem.playerName) && string.IsNullOrEmpty(tempItem.allianceName))
                    {
                        need = true;
                        break;
                    }
                }

                if (!need)
                {
                    MapQuery.Next();
                }

                // Prefetches near the end of the list: with 12 results and a hit at index 8, 8 >=
                // 7 triggers Next. With 5 or fewer results this check never fires, and both Next
                // calls can happen in a single search.
                if (mResItemData.Count > 5 && CurrentIndex >= mResItemData.Count - 5)
                {
                    MapQuery.Next();
                }
            }

            return item;
        }
       
     
        #endregion

        /// <summary>
        /// Forwards the call to the panel only while it is open.
        /// </summary>
        public void PopRightSelecSubPanel()
        {
            if (mResearchPanel != null)
            {
                mResearchPanel.PopRightSelecSubPanel();
            }
        }

    }
}
