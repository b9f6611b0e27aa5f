/*
 * Turns a jump entry (a DGoToInfo, looked up by ID or passed in) into scene moves and UI actions.
 * GoTo branches on the entry's Local field. The default case acts in place. The inner-city case
 * centres the main-city camera on a chunk or loads the city scene. The world and trade cases
 * choose map coordinates and either load the world scene or move the map. The activity case
 * selects or opens an activity panel. Most branches finish with shared helpers that close listed
 * panels, show message or system text and open listed panels; after a scene load they get the
 * entry back from index 0 of a VarStore.
 */
using UnityEngine;
using System;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Service;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Tools;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Tools
{
    /// <summary>
    /// 根据跳转配置切换场景并打开界面
    /// </summary>
    public class GoToTools
    {

        /// <summary>
        /// Cache behind InnerCityChunkSer; stays null until the property first loads it
        /// successfully.
        /// </summary>
        private InnerCityChunkSerializer _InnerCityChunkSer;
        private InnerCityChunkSerializer InnerCityChunkSer
        {
            get
            {
                // Path is XMLPath + the role's inner-city style name + "/InnerCityChunk". A null
                // result is retried on the next access. After a successful load the style is not
                // read again, so a later style change keeps the old table.
                if(_InnerCityChunkSer == null)
                    _InnerCityChunkSer = API.Serial.GetSerializer<InnerCityChunkSerializer>(API.StringHelper.StringBuilder(ResourceDefine.XMLPath, ((BuildStyle)API.Role.InnerCityStyle).ToString(), "/", "InnerCityChunk"));
                return _InnerCityChunkSer; 
            }

        }

        /// <summary>
        /// 先关闭所有界面
        ///  然后可以选择：显示浮动窗口，显示系统提示文本
        ///  打开界面，引导气泡等，如果这些都没有，则根据传入的坐标进入某个场景
        /// </summary>
        public bool GoTo(int gotoID, OtherGoToData otherGoToData = null)
        {
            // Jump table loaded with an empty path; without it no entry can be resolved and GoTo
            // reports false.
            DGoToSer xmlSerializer = API.Serial.GetXmlSerializer<DGoToSer>(string.Empty);
            if (xmlSerializer != null)
            {
                // GetByID may return null, in which case the overload below returns false.
                return GoTo(xmlSerializer.GetByID(gotoID), otherGoToData);
            }
            return false;
        }

        /// <summary>
        /// True means only that an entry existed and was dispatched, not that anything opened; a
        /// Local value with no case still returns true.
        /// </summary>
        public bool GoTo(DGoToInfo data, OtherGoToData otherGoToData = null)
        {
            if (data != null)
            {
                switch (data.Local)
                {
                    case LocalTypeEnum.None:
                        LocalDefault(data, otherGoToData);
                        break;
                    case LocalTypeEnum.LocalInner:
                        LocalInnerCity(data, otherGoToData);
                        break;
                    case LocalTypeEnum.LocalWorld:
                        LocalWorld(data, otherGoToData);
                        break;
                    case LocalTypeEnum.LocalWorldTrade:
                        LocalWorldTrade(data, otherGoToData);
                        break;
                    case LocalTypeEnum.LocalOperationActivity:
                        {
                            // If the activity service already exists, just switch its tab;
                            // otherwise open it with the tab index as its first int. TargetPos
                            // parses to 0 when it is not a number.
                            OperationActivityService service = API.UIService.Get<OperationActivityService>();
                            if (service != null)
                            {
                                service.SelectIndex((ACT_DYNAMIC_TYPE)API.Tools.IntParse(data.TargetPos, 0));
                            }
                            else
                            {
                                VarStore varStore = VarStore.CreateVarStore();
                                varStore.AddInt(API.Tools.IntParse(data.TargetPos, 0));
                                API.UIService.Open<OperationActivityService>(varStore);
                            }
                        }
                        break;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// No scene change: close, message box, system text, then open, in that order.
        /// </summary>
        private void LocalDefault(DGoToInfo data, OtherGoToData otherGoToData = null)
        {
            ClosePanel(data);
            ShowMsgBox(data);
            ShowSystemText(data);
            OpenPanel(data);
        }

        /// <summary>
        /// TargetPos doubles as chunk ID and building ID; empty or non-numeric gives 0.
        /// </summary>
        private void LocalInnerCity(DGoToInfo gotoData, OtherGoToData otherGoToData = null)
        {
            if (gotoData == null)
                return;
            int chunkID = 0;
            if (!string.IsNullOrEmpty(gotoData.TargetPos))
            {
                chunkID = API.StringHelper.IntParse(gotoData.TargetPos, 0);
            }
            // The after-move callback is built only when the entry lists panels to open, so
            // entries without OpenPanel get no close, message or open step here.
            OnNextEnterFrameDelegate onLoaded = null;
            VarStore varStore = VarStore.CreateVarStore();
            // Entry stored at index 0 so the callback can read it back after an asynchronous scene
            // load.
            varStore.AddObject(gotoData);
            if (gotoData.OpenPanel != null)
            {
                onLoaded = delegate (VarStore var)
                {
                    if (var == null)
                    {
                        return;
                    }
                    MainCityDataService mainCityDataSvr = API.DataService.Get<MainCityDataService>();
                    if (mainCityDataSvr == null)
                        return;
                    // Same object as gotoData, recovered from the store the callback receives.
                    DGoToInfo data = var.GetObject(0) as DGoToInfo;
                    //关闭指定的界面
                    ClosePanel(data);
                    //指定文本提示
                    ShowMsgBox(data);
                    //系统浮动提示
                    ShowSystemText(data);
                    //chunkID与内城建筑ID相同--而并不是主城ChunkID
                    int innerCityID = API.StringHelper.IntParse(gotoData.TargetPos, 0);
                    // Looked up before OpenPanel runs. The construction guide starts only when
                    // nothing opened and no building exists with that ID.
                    SBuildingInfo innerCityBuild = mainCityDataSvr.GetSBuildingInfo(innerCityID);
                    if (OpenPanel(gotoData))
                    {

                    }
                    else if (innerCityBuild == null)
                    {
                        ToOpenPanelAfter_AutoConstructingInnerBuild(data);
                    }
                };
            }
            // Position stays at zero unless TaskDataService is running and retrievable, so the
            // camera then targets the origin.
            Vector3 pos = Vector3.zero;
            if (API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService service = API.DataService.Get<TaskDataService>();
                if (service != null)
                {
                    pos = service.GetInnerCityChunckPosition(chunkID);
                }
            }
            // Already in the main city: move the camera now, adding the control component if
            // absent, and run the callback at once. The z of pos is dropped because the camera
            // jumps in x/y. In any other scene the city scene is loaded with the same position,
            // callback and store.
            if (API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainCityScene)
            {
                Camera cam = API.Camera.MainCityCamera;
                if (cam != null)
                {
                    RtsCameraControl ctrl = cam.GetComponent<RtsCameraControl>();
                    if (ctrl == null)
                    {
                        ctrl = cam.gameObject.AddComponent<RtsCameraControl>();
                    }
                    if (ctrl != null)
                    {
                        ctrl.JumpTo(new UnityEngine.Vector3(pos.x, pos.y, 0f),false);
                    }
                }
                if (onLoaded != null)
                    onLoaded(varStore);
            }
            else
                API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, pos, onLoaded, varStore);
        }

        #region 新手第一级建造引导
        /// <summary>
        /// Guide for a building not yet built: opens the construction dialogue or upgrade panel for
        /// the chunk, then reacts when the dialog reports button 0. Needs a non-zero chunk ID and
        /// the build-levelup function switch on.
        /// </summary>
        void ToOpenPanelAfter_AutoConstructingInnerBuild(DGoToInfo data)
        {
            MainCityDataService mainCityDataSvr = API.DataService.Get<MainCityDataService>();
            if (mainCityDataSvr == null || data == null)
            {
                return;
            }
            int chunkID = API.StringHelper.IntParse(data.TargetPos, 0);
            if (chunkID == 0)
            {
                return;
            }

            if (API.GameFunc.GetGameFuncSate(SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_LEVELUP))
            {
                InnerCityChunkInfo chunkInfo = mainCityDataSvr.GetInnerCityChunkInfo(chunkID);
                // Only the first build type listed for the chunk is used.
                if (chunkInfo != null && chunkInfo.BuildTypeList != null && chunkInfo.BuildTypeList.Count > 0)
                {
                    //升级
                    VarStore upgradeArgs = VarStore.CreateVarStore();
                    // Arguments: build type, chunk ID, 0. If OnShowDialogue returns false, the
                    // upgrade panel opens directly with the same store.
                    upgradeArgs.AddInt(chunkInfo.BuildTypeList[0]);
                    upgradeArgs.AddInt(chunkInfo.ChunkID);
                    upgradeArgs.AddInt(0);
                    if (!API.UITools.OnShowDialogue(upgradeArgs, chunkInfo.BuildTypeList[0], 0, 0, DCDialogInnerBuildKVInfo.EnumFunType.Construct))
                    {
                        API.UIService.Open<UpgradeBuildPanelService>(upgradeArgs);
                    }

                    // The listener attaches only if the dialog service exists right now. With no
                    // service the guide stops after showing the panel.
                    CDialogPanelService service = API.UIService.Get<CDialogPanelService>();
                    if (service != null)
                    {
                        service.AddEventListener(DispatchEventDefine.SERVER_STATE_CHANGE, delegate (BubbleEventBase bEvent)
                        {
                            if (bEvent == null)
                            {
                                return;
                            }
                            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
                            if (bubbleEvent == null || bubbleEvent.data == null)
                            {
                                return;
                            }
                            // Rewind the event payload before reading it: string panel name at
                            // index 0, int button at index 1.
                            bubbleEvent.data.Position = 0;
                            //气泡->打开CDialogPanel->
                            string panelName = bubbleEvent.data.GetString(0);
                            int button = bubbleEvent.data.GetInt(1);
                            // Matches any panel name containing "CDialogPanel", not just an exact
                            // match, and only button 0.
                            if (panelName.Contains("CDialogPanel") && button == 0)
                            {
                                API.UIService.Hide<OperationActivityService>();
                                // Activity panel hidden while the guide runs. The level check is
                                // queued on NextFrame with argument 6.
                                API.NextFrame.Add(6, delegate (VarStore xxx)
                                {
                                    // chunkID is used as the building ID, matching the lookup in
                                    // LocalInnerCity; a level of 1 or less counts as not yet
                                    // upgraded.
                                    SBuildingInfo sInfo = mainCityDataSvr.GetSBuildingInfo(chunkID);
                                    if (sInfo != null && sInfo.mBuildLevel <= 1)
                                    {


                                        // Request payload in order: operation code, build type,
                                        // chunk ID, -2, main-city UID, sent as a default custom
                                        // message.
                                        VarStore gfh = VarStore.CreateVarStore();
                                        gfh.AddInt((int)CommonSvrOpe.OPE_BUILD_UPGRADE);
                                        gfh.AddInt(sInfo.mBuildType);
                                        gfh.AddInt(sInfo.mChunkID);
                                        gfh.AddInt(-2);
                                        gfh.AddString(API.Role.MainCityUID);
                                        Helper.Net.SendCustom((int)ISvrCustomType.CUSTOM_TYPE_DEFAULT, gfh);

                                        //继续指引
                                        API.NextFrame.Add(10, delegate (VarStore b)
                                        {
                                            ClosePanel(data);
                                            ShowMsgBox(data);
                                            ShowSystemText(data);
                                            OpenPanel(data);
                                        });
                                    }
                                    // The activity panel is shown again whether or not the level
                                    // check passed.
                                    API.NextFrame.Add(11, delegate (VarStore f)
                                        {
                                            API.UIService.Show<OperationActivityService>();
                                        });
                                });
                            }
                        });
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Coordinate precedence: TargetPos, then defaultGotoPos, then the main-city position. The
        /// role's y is used as the map z. A zero vector counts as unset at both levels, so (0,0)
        /// cannot be targeted. Example: empty TargetPos and defaultGotoPos (12.7, 30) give x=12,
        /// z=30 by truncation.
        /// </summary>
        void LocalWorld(DGoToInfo data, OtherGoToData otherGoToData = null)
        {
            if (data == null)
                return;

            int x = API.Role.MainCityPos.x;
            int z = API.Role.MainCityPos.y;
            if (otherGoToData != null && otherGoToData.defaultGotoPos != Vector2.zero)
            {
                x = (int)otherGoToData.defaultGotoPos.x;
                z = (int)otherGoToData.defaultGotoPos.y;
            }

            if (!string.IsNullOrEmpty(data.TargetPos))
            {
                Vector2 pos = API.StringHelper.ParseVector2(data.TargetPos);
                if (pos != Vector2.zero)
                {
                    x = (int)pos.x;
                    z = (int)pos.y;
                }
            }

            // Outside the world scene, the scene loads with this entry at index 0, and
            // OnLoadSceneCompleteHandler runs the helpers afterwards.
            if (API.Scene.CurSceneType != Manager.SceneManager.SceneType.MainScene)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(data);
                API.CommonUI.GotoWorldScene(x, z, OnLoadSceneCompleteHandler, varStore);
                // The handler removes itself on its first call, so each registration is consumed
                // by one event.
                API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
            }
            else
            {
                // Already on the world map: move there and run the helpers at once. Here opening
                // comes before closing, unlike LocalDefault.
                GameLogic.Scene.World.WorldMapManager.Instance.OnWorldMapGotoPos(x, z, true, true);
                OpenPanel(data);
                ClosePanel(data);
                ShowMsgBox(data);
                ShowSystemText(data);
            }

        }

        /// <summary>
        /// Same flow as LocalWorld, with one more fallback when TargetPos is empty: the source
        /// trade house of a trade task.
        /// </summary>
        void LocalWorldTrade(DGoToInfo data, OtherGoToData otherGoToData = null)
        {
            if (data == null)
                return;
            

            int x = API.Role.MainCityPos.x;
            int z = API.Role.MainCityPos.y;
            // A non-zero caller position replaces the main-city default.
            if (otherGoToData != null && otherGoToData.defaultGotoPos != Vector2.zero)
            {
                x = (int)otherGoToData.defaultGotoPos.x;
                z = (int)otherGoToData.defaultGotoPos.y;
            }
             
            if (!string.IsNullOrEmpty(data.TargetPos))
            {
                Vector2 pos = API.StringHelper.ParseVector2(data.TargetPos);
                if (pos != Vector2.zero)
                {
                    x = (int)pos.x;
                    z = (int)pos.y;
                }
            }
            else if (otherGoToData != null && otherGoToData.taskID > 0)
            {
                DTradeHouseBaseDataSer baseSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>(string.Empty);
                SearborneTradeDataService searborneService = API.DataService.Get<SearborneTradeDataService>();
                TaskDataService taskService = API.DataService.Get<TaskDataService>();
                if (baseSer != null && searborneService != null && taskService != null)
                {
                    var tk = taskService.GetTaskMainInfo(otherGoToData.taskID);
                    // Only the first trade-house task type qualifies. The new-task record is
                    // searched by task UID using taskID.
                    if (tk != null && tk.Type == (int)Task.TaskTypes.TASK_TYPE_TRADE_HOUSE_TASK1 && searborneService.mTradeHouseNewTaskUIDRec != null)
                    {
                        var task = searborneService.mTradeHouseNewTaskUIDRec.GetDataByTaskUID(otherGoToData.taskID);
                        if (task != null && tk != null)
                        {
                            // The task's source trade ID gives the trade-house record, whose
                            // PosX/PosZ become the target.
                            DTradeHouseBaseDataInfo info = baseSer.GetByTradeID(task.SrcTradeID);
                            if (info != null)
                            {
                                x = info.PosX;
                                z = info.PosZ;
                            }
                        }
                    }
                }
            }

            // Scene handling matches LocalWorld: load and defer the helpers, or move the map and
            // run them now.
            if (API.Scene.CurSceneType != Manager.SceneManager.SceneType.MainScene)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(data);
                API.CommonUI.GotoWorldScene(x, z, OnLoadSceneCompleteHandler, varStore);
                API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
            }
            else
            {
                GameLogic.Scene.World.WorldMapManager.Instance.OnWorldMapGotoPos(x, z, true, true);
                OpenPanel(data);
                ClosePanel(data);
                ShowMsgBox(data);
                ShowSystemText(data);
            }
        }

        /// <summary>
        /// 载入场景完成事件
        /// </summary>
        void OnLoadSceneCompleteHandler(VarStore var)
        {
            // Expects the DGoToInfo at index 0, as stored by LocalWorld and LocalWorldTrade. Any
            // other payload is ignored.
            if (var != null)
            {
                DGoToInfo data = var.GetObject(0) as DGoToInfo;
                if (data != null)
                {
                    OpenPanel(data);
                    ClosePanel(data);
                    ShowMsgBox(data);
                    ShowSystemText(data);
                }
            }

        }

        void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            // Unsubscribes itself and does nothing else.
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
        }

        bool ShowMsgBox(DGoToInfo data)
        {
            // False when there is no text key; otherwise the key goes through GetStringPlus before
            // display.
            if (data == null || string.IsNullOrEmpty(data.ShowMsgBox))
            {
                return false;
            }

            API.CommonUI.ShowMsgBox(API.Text.GetStringPlus(data.ShowMsgBox));
            return true;
        }

        bool ShowSystemText(DGoToInfo data)
        {
            // Same pattern as ShowMsgBox, but shown as floating system text.
            if (data == null || string.IsNullOrEmpty(data.ShowSystemText))
            {
                return false;
            }
            API.CommonUI.ShowSystemText(API.Text.GetStringPlus(data.ShowSystemText));
            return true;
        }

        bool ClosePanel(DGoToInfo data)
        {
            // Returns true even for an empty list; the result only says a list existed.
            if (data == null || data.ClosePanel == null)
            {
                return false;
            }
            for (int i = 0; i < data.ClosePanel.Count; i++)
            {
                API.UIService.Close(data.ClosePanel[i]);
            }
            return true;
        }

        bool OpenPanel(DGoToInfo data)
        {
            if (data == null || data.OpenPanel == null)
            {
                return false;
            }
            // Results are OR-ed, so one successful open is enough for true. This result decides
            // whether LocalInnerCity starts the construction guide.
            bool opened = false;
            for (int i = 0; i < data.OpenPanel.Count; i++)
            {
                opened |= OpenPanel(data.OpenPanel[i], data.GetPanelParams(data.OpenPanel[i]));
            }
            // The inner-build dialogue is tried after the named panels, and only when the list is
            // non-null, since a null list returns false earlier.
            if (data.CDialogInnerBuildKVID > 0)
            {
                opened |= OpenPanelByInnerBuildKVInfo(data);
            }
            return opened;
        }

        bool OpenPanel(string panelName, VarStore var = null)
        {

            // "CDialogPanel" goes through the dialog table rather than a direct open; its params
            // start with the dialog ID.
            if (panelName == "CDialogPanel")
            {
                return OpenCDialogPanel(var);
            }
            if (!string.IsNullOrEmpty(panelName))
            {
                return API.UIService.Open(panelName, var);
            }
            return false;
        }

        /// <summary>
        /// Wraps a bare dialog ID as the single int the VarStore overload expects.
        /// </summary>
        bool OpenCDialogPanel(int dialogID)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(dialogID);
            return OpenCDialogPanel(varStore);
        }

        /// <summary>
        /// 按对话方式打开
        /// </summary>
        bool OpenCDialogPanel(VarStore varParams = null)
        {
            // Parameter layout: index 0 dialog ID, index 1 optional sub-panel name, index 2 onward
            // forwarded to the sub-panel. Example: [5, "X", 7, 8] opens dialog 5 with sub-panel
            // "X" and sub-params [7, 8]. Missing store, empty store or unknown ID returns false.
            DCDialogSer dialogBoxSer = API.Serial.GetXmlSerializer<DCDialogSer>(string.Empty);
            if (dialogBoxSer != null && varParams != null && varParams.GetCount() > 0)
            {
                int dialogBoxID = varParams.GetInt(0);
                DCDialogInfo dialog = dialogBoxSer.GetByID(dialogBoxID);
                if (dialog == null)
                {
                    return false;
                }
                string subPanelName = string.Empty;
                if (varParams.GetCount() > 1)
                {
                    subPanelName = varParams.GetString(1);
                }

                //CDialogPanel新建变量
                VarStore subVarParams = VarStore.CreateVarStore();
                if (varParams.GetCount() > 2)
                {
                    for (int i = 2; i < varParams.GetCount(); i++)
                        subVarParams.AddVar(varParams.GetVar(i));
                }

                VarStore var = VarStore.CreateVarStore();
                // Last constructor argument is passed as null.
                var.AddObject(new CDialogDataFromOuter(dialogBoxID, subPanelName, subVarParams, null));
                API.UIService.Open<CDialogPanelService>(var);
                return true;
            }
            return false;

        }

        /// <summary>
        /// Opens the dialogue type named by a KV entry for a building. It first uses TargetPos as
        /// the building ID, then falls back to any chunk that allows the entry's building type.
        /// </summary>
        bool OpenPanelByInnerBuildKVInfo(DGoToInfo data)
        {
            if (data == null)
            {
                return false;
            }
            DCDialogInnerBuildKVSer kvSer = API.Serial.GetXmlSerializer<DCDialogInnerBuildKVSer>(string.Empty);
            MainCityDataService mainCityDataSvr = API.DataService.Get<MainCityDataService>();
            if (mainCityDataSvr == null || kvSer == null)
            {
                return false;
            }
            DCDialogInnerBuildKVInfo kvInfo = kvSer.GetByID(data.CDialogInnerBuildKVID);
            if (kvInfo == null)
            {
                return false;
            }
            int innerBuildUID = API.Tools.IntParse(data.TargetPos, 0);
            SBuildingInfo buildInfo = mainCityDataSvr.GetSBuildingInfo(innerBuildUID);
            if (buildInfo == null)
            {
                //在内地图中找寻对应建筑
                if (InnerCityChunkSer != null)
                {
                    // Dictionary order decides which chunk wins; the first chunk that allows the
                    // type and has a built building is taken.
                    var innerChunkDic = InnerCityChunkSer.GetDic();
                    if (innerChunkDic != null)
                    {
                        foreach (var chunkInfo in innerChunkDic)
                        {
                            if (chunkInfo.Value != null && chunkInfo.Value.BuildTypeList != null && chunkInfo.Value.BuildTypeList.Contains(kvInfo.InnerBuildType))
                            {
                                buildInfo = mainCityDataSvr.GetSBuildingInfo(chunkInfo.Value.ChunkID);
                                if (buildInfo != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (buildInfo == null)
            {
                return false;
            }
            // Arguments: build type, chunk ID, main-city UID, virtual city object. The outcome of
            // OnShowDialogue becomes the result.
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(buildInfo.mBuildType);
            var.AddInt(buildInfo.mChunkID);
            var.AddString(API.Role.MainCityUID);
            var.AddObject(mainCityDataSvr.GetVirtualCityObject());

            if (API.UITools.OnShowDialogue(var
                , buildInfo.mBuildType, buildInfo.mBuildLevel, buildInfo.mChunkID, kvInfo.FunType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Optional caller context. taskID is read only by the trade branch, and a zero
        /// defaultGotoPos means no default.
        /// </summary>
        public class OtherGoToData
        {
            public int taskID = 0;
            public Vector2 defaultGotoPos = Vector2.zero;
        }
    }
}
