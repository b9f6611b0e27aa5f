/*
 * An exit-confirmation panel that also lists the current tasks. OnShow fills a
 * LoopVerticalScrollRect with DQQTaskSer.GetCurrentTask entries drawn by QQTaskItemCell, and a
 * cell click bubbles back to QQTaskItemCellClick. That handler switches on the task's Local value
 * to jump the inner-city camera, move the world map, open activity panels, or open a service panel
 * created by reflection from a class name, and it closes this panel for every kind except None.
 * Yes quits the game, either through Helper.mQQMsgHelper when LaunchInfo.bQQ is set or through
 * Application.Quit, while Close and No both dispatch UIEVENT_CLOSE. The NPC serializer and scene
 * point list serve only to resolve inner-city positions.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic;
using Civilization.Logic.InnerCity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// QQ退出界面
    /// </summary>
    public class QQExitPanel : IPanel
    {
        /// <summary>
        /// Backing field for npcSerializer; stays null until the first inner-city lookup that falls
        /// back to NPC data.
        /// </summary>
        private NpcSerializer m_npcSerializer;
        private Button mCloseBtn;
        private CButton mYesBtn;
        private CButton mNoBtn;
        private LoopVerticalScrollRect mLoopVerticalScrollRect;

        /// <summary>
        /// Scene point table loaded in OnStart; LocalInnerCity needs it to turn an NPC's birth area
        /// and point IDs into a position.
        /// </summary>
        private ScenePointList scenePointArray = null;
        public QQExitPanel()
            : base("QQExitPanel", true)
        {
        }
        private NpcSerializer npcSerializer
        {
            get
            {
                if (m_npcSerializer == null)
                {
                    // The path joins XMLPath, the name of the role's current BuildStyle and
                    // "/Npc", so the NPC set matches the inner-city style at first access; the
                    // cached serializer is then kept even if the style changes later.
                    m_npcSerializer = API.Serial.GetSerializer<NpcSerializer>(API.StringHelper.StringBuilder(ResourceDefine.XMLPath, ((BuildStyle)API.Role.InnerCityStyle).ToString(), "/", "Npc"));
                }
                return m_npcSerializer;
            }
        }


        public override void OnStart()
        {
            mCloseBtn = GetChild<Button>("Area/Close");
            if (mCloseBtn!=null)
            {
                mCloseBtn.onClick.AddListener(this.OnCloseBtnClick);
            }

            mYesBtn = GetChild<CButton>("Area/Yes");
            if (mYesBtn != null)
            {
                mYesBtn.onClick.AddListener(this.OnYesBtnClick);
            }
            mNoBtn = GetChild<CButton>("Area/No");
            if (mNoBtn != null)
            {
                // No shares the close handler, so it only closes the panel and never quits.
                mNoBtn.onClick.AddListener(this.OnCloseBtnClick);
            }
            mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("Area/Loop Vertical Scroll Rect");
            if (mLoopVerticalScrollRect != null)
            {
                // Cells are QQTaskItemCell instances; their Go button raises QQTaskItemCellClick
                // with the cell's data, which the listener registered next receives.
                mLoopVerticalScrollRect.SetCellClass<QQTaskItemCell>();
                mLoopVerticalScrollRect.AddEventListener(QQTaskItemCell.QQTaskItemCellClick, this.QQTaskItemCellClick);
            }

            scenePointArray = Helper.Asset.LoadAsset<ScenePointList>(API.StringHelper.StringBuilder(ResourceDefine.Serializer_Path,"ScenePoint"));
        }

        /// <summary>
        /// Expects a BubbleEvent whose VarStore holds a DQQTaskInfo at index 0, as
        /// QQTaskItemCell.GoBtnClick builds it. Tasks with an empty TargetPos, and Local values
        /// outside LocalType, do nothing.
        /// </summary>
        public void QQTaskItemCellClick(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent!=null)
            {
                if (bubbleEvent.data!=null)
                {
                    DQQTaskInfo taskInfo = bubbleEvent.data.GetObject(0) as DQQTaskInfo;
                    if (taskInfo!=null)
                    {
                        if (!string.IsNullOrEmpty(taskInfo.TargetPos))
                        {
                            switch ((LocalType)(taskInfo.Local))
                            {
                                // None is the only kind that leaves this panel open after acting.
                                case LocalType.None:
                                    this.LocalCityWar(taskInfo.TargetPos);
                                    break;
                                case LocalType.LocalInner:
                                    this.LocalInnerCity(taskInfo.TargetPos);
                                    // The panel closes right after the jump is started, without
                                    // waiting for the camera or scene change to finish.
                                    API.UIService.Close<QQExitPanelService>();
                                    break;
                                case LocalType.LocalWorld:
                                    this.LocalWorld(taskInfo.TargetPos);
                                    API.UIService.Close<QQExitPanelService>();
                                    break;
                                case LocalType.OpenPanel:
                                    this.OpenPanel(taskInfo.TargetPos);
                                    API.UIService.Close<QQExitPanelService>();
                                    break;
                                case LocalType.LocalInnerOpenPanel:
                                    this.LocalInnerCityOpenPanel(taskInfo.TargetPos);
                                    API.UIService.Close<QQExitPanelService>();
                                    break;
                                case LocalType.LocalWorldOpenPanel:
                                    this.LocalWorldOpenPanel(taskInfo.TargetPos);
                                    API.UIService.Close<QQExitPanelService>();
                                    break;
                                case LocalType.SpecialType:
                                    {
                                        // The alliance panel is launched only while
                                        // AllianceService is running, but this panel is closed
                                        // either way.
                                        if (API.DataService.StateRunning<AllianceService>())
                                        {
                                            API.DataService.Get<AllianceService>().LaunchPanelService(false);
                                        }
                                        API.UIService.Close<QQExitPanelService>();
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 活动5大任务点击
        /// </summary>
        /// <param name="pos"></param>
        private void LocalCityWar(string pos)
        {
            if (!string.IsNullOrEmpty(pos))
            {
                // TargetPos is parsed as an int with fallback 0, so a non-numeric value such as
                // "abc" becomes 0 and is treated as CityWar.
                AllianceActivityPosType allianceActivityPosType = (AllianceActivityPosType)(API.StringHelper.IntParse(pos, 0));
                switch (allianceActivityPosType)
                {
                    case AllianceActivityPosType.AllianceWar:
                        {
                            // The activity ID chosen depends on the role's world, checked as
                            // IsOldWorld first, then IsNewWorld2, otherwise the third ID; its
                            // index in the activity panel becomes that panel's only VarStore int.
                            int index = 0;
                            if (API.Role.IsOldWorld)
                            {
                                index = AllianceActivityPanelService.GetActivityIndex("18");
                            }
                            else if (API.Role.IsNewWorld2)
                            {
                                index = AllianceActivityPanelService.GetActivityIndex("20");
                            }
                            else
                            {
                                index = AllianceActivityPanelService.GetActivityIndex("19");
                            }
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddInt(index);
                            API.UIService.Open<AllianceActivityPanelService>(varStore);
                            // OperationActivityService is closed after the alliance activity panel
                            // has been opened.
                            API.UIService.Close<OperationActivityService>();
                        }
                        break;
                    case AllianceActivityPosType.CityWar:
                        {
                            int index = 0;
                            if (API.Role.IsOldWorld)
                            {
                                index = AllianceActivityPanelService.GetActivityIndex("21");

                            }
                            else if (API.Role.IsNewWorld2)
                            {
                                index = AllianceActivityPanelService.GetActivityIndex("23");
                            }
                            else
                            {
                                index = AllianceActivityPanelService.GetActivityIndex("22");
                            }
                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddInt(index);
                            API.UIService.Open<AllianceActivityPanelService>(varStore);
                            API.UIService.Close<OperationActivityService>();
                        }
                        break;
                    case AllianceActivityPosType.BigGold:
                        {
                            // BigGold opens nothing new: it only switches the
                            // OperationActivityService returned here to the BigTreasureWelfare
                            // page, and does nothing when that lookup returns null.
                            OperationActivityService ois = API.UIService.Get<OperationActivityService>();
                            if (ois != null)
                            {
                                ois.SelectIndex(ACT_DYNAMIC_TYPE.BigTreasureWelfare);
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// 在内城定位到指定 建筑或者 NPC
        /// </summary>
        /// <param name="ChunkID"></param>
        private void LocalInnerCity(string ChunkID)
        {
            if (!string.IsNullOrEmpty(ChunkID))
            {
                int igChunkID = API.StringHelper.IntParse(ChunkID);
                Vector3 pos = Vector3.zero;
                if (API.DataService.StateRunning<TaskDataService>())
                {
                    TaskDataService taskSer = API.DataService.Get<TaskDataService>();
                    if (taskSer != null)
                    {
                        // First source for the position: task data for the chunk, used only while
                        // TaskDataService is running.
                        pos = taskSer.GetInnerCityChunckPosition(igChunkID);
                    }
                }
                // Vector3.zero is the not-found marker, so any zero result, including the case
                // where TaskDataService is not running, falls back to treating the ID as an NPC ID
                // and using its birth point from scenePointArray; if that also fails, the target
                // stays at zero.
                if (pos == Vector3.zero)
                {
                    if (npcSerializer != null)
                    {
                        NpcInfo nPCInfo = npcSerializer.GetNpcInfo(API.StringHelper.IntParse(ChunkID));
                        if (nPCInfo != null && scenePointArray != null)
                        {
                            ScenePointData scenePointData = scenePointArray.GetPointData(nPCInfo.BronAreaID, nPCInfo.BronPointID);
                            if (scenePointData != null)
                            {
                                pos = scenePointData.Position;
                            }
                        }
                    }
                }

                // Inside the main city the existing camera is moved directly; anywhere else the
                // city scene is entered with pos as its start position.
                if (API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainCityScene)
                {
                    Camera mainCityCamera = API.Camera.MainCityCamera;
                    if (mainCityCamera != null)
                    {
                        // RtsCameraControl is added on demand when the camera lacks one, so JumpTo
                        // can run; only x and y of pos are kept.
                        RtsCameraControl rtsCameraControl = mainCityCamera.GetComponent<RtsCameraControl>();
                        if (rtsCameraControl == null)
                        {
                            rtsCameraControl = mainCityCamera.gameObject.AddComponent<RtsCameraControl>();
                        }
                        if (rtsCameraControl != null)
                        {
                            rtsCameraControl.JumpTo(new Vector3(pos.x, pos.y, 0), false);
                        }
                    }
                }
                else
                {
                    API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, pos);
                }

            }
        }
        /// <summary>
        ///  世界地图 定位到 某个 点
        /// </summary>
        /// <param name="TargetPos"></param>
        private void LocalWorld(string TargetPos)
        {
            if (!string.IsNullOrEmpty(TargetPos))
            {
                // TargetPos is only checked for being non-empty; the destination is the role's
                // main city position.
                int cityPosX = API.Role.MainCityPos.x;
                int cityPosY = API.Role.MainCityPos.y;
                //关闭华夏无双界面 否则会卡界面
                API.UIService.Close<ResearchPanelService>();
                // Outside the world scene the move is deferred: the scene switch starts here, and
                // OnEffectPlayCompleteReverse issues the map move once that effect event fires.
                if (API.Scene.CurSceneType != SceneManager.SceneType.MainScene)
                {
                    API.CommonUI.GotoWorldScene(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
                    API.Event.Add(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
                }
                else
                {
                    WorldMapManager.Instance.OnWorldMapGotoPos(cityPosX, cityPosY);
                }


            }
        }

        private void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
        {
            int cityPosX = API.Role.MainCityPos.x;
            int cityPosY = API.Role.MainCityPos.y;
            // Unsubscribes before moving, so later occurrences of the event no longer move the
            // map; the city position is read again at this moment.
            API.Event.Remove(EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
            WorldMapManager.Instance.OnWorldMapGotoPos(cityPosX, cityPosY);
        }
        /// <summary>
        /// 直接打开 panel
        /// </summary>
        /// <param name="TargetPos"></param>
        private void OpenPanel(string TargetPos)
        {
            if (!string.IsNullOrEmpty(TargetPos))
            {
                //反射 拿到对应Panel并且打开
                string panelClass = API.StringHelper.StringBuilder("Civilization.GameLogic.Service.", TargetPos);
                // TargetPos is a bare class name, so for example "ItemDetailPanelService" becomes
                // Civilization.GameLogic.Service.ItemDetailPanelService. CreateInstance searches
                // only the executing assembly and needs a parameterless constructor; a name that
                // does not resolve yields null and is logged instead of thrown.
                System.Object newPanelInstance = Assembly.GetExecutingAssembly().CreateInstance(panelClass);
                if (newPanelInstance == null)
                {
                    Launch.Helpers.LogHelper.LogError("Open Panel is Error! by PanelName=" + panelClass);
                    return;
                }
                // The instance is created only to obtain its Type, which UIService.Open takes.
                Type panelType = newPanelInstance.GetType();
                API.UIService.Open(panelType);
            }
        }
        /// <summary>
        /// 定位内城 某个位置 并且打开panel
        /// </summary>
        /// <param name="TargetPos"></param>
        private void LocalInnerCityOpenPanel(string TargetPos)
        {
            if (!string.IsNullOrEmpty(TargetPos))
            {
                // TargetPos has the form "chunkId:ServiceClass", so "12:ItemDetailPanelService"
                // gives chunk 12 and that service class. Empty pieces are dropped, and any count
                // other than two does nothing.
                string[] arr = API.StringHelper.Split(TargetPos, ':', StringSplitOptions.RemoveEmptyEntries);
                if (arr.Length == 2)
                {
                    int chunkID = API.StringHelper.IntParse(arr[0], 0);
                    string panelClass = API.StringHelper.StringBuilder("Civilization.GameLogic.Service.", arr[1]);
                    Vector3 pos = Vector3.zero;
                    // Unlike LocalInnerCity there is no NPC fallback here, so an unknown chunk
                    // leaves pos at zero.
                    if (API.DataService.StateRunning<TaskDataService>())
                    {
                        TaskDataService taskSer = API.DataService.Get<TaskDataService>();
                        if (taskSer != null)
                        {
                            pos = taskSer.GetInnerCityChunckPosition(chunkID);
                        }
                    }
                    if (API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainCityScene)
                    {
                        Camera mainCityCamera = API.Camera.MainCityCamera;
                        if (mainCityCamera != null)
                        {
                            RtsCameraControl rtsCameraControl = mainCityCamera.GetComponent<RtsCameraControl>();
                            if (rtsCameraControl == null)
                            {
                                rtsCameraControl = mainCityCamera.gameObject.AddComponent<RtsCameraControl>();
                            }
                            if (rtsCameraControl != null)
                            {
                                rtsCameraControl.JumpTo(new Vector3(pos.x, pos.y, 0), false);
                            }
                        }

                        // In the main city the camera jump and the panel open happen in the same
                        // call.
                        System.Object newPanelInstance = Assembly.GetExecutingAssembly().CreateInstance(panelClass);
                        if (newPanelInstance == null)
                        {
                            Launch.Helpers.LogHelper.LogError("Open Panel is Error! by PanelName=" + panelClass);
                            return;
                        }
                        Type panelType = newPanelInstance.GetType();
                        API.UIService.Open(panelType);

                    }
                    else
                    {
                        // Otherwise the scene change starts now, and the full class name is handed
                        // to API.NextFrame with the value 10, so NetxOpenPanle opens the panel on
                        // a later frame.
                        API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, pos);
                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddString(panelClass);
                        API.NextFrame.Add(10, this.NetxOpenPanle, varStore);
                    }
                }

            }
        }
        private void NetxOpenPanle(VarStore varStore)
        {
            // Removes its own API.NextFrame registration before opening; the class name is read
            // from index 0, where LocalInnerCityOpenPanel stored it.
            API.NextFrame.Remove(this.NetxOpenPanle);
            if (varStore != null && varStore.GetCount() > 0)
            {
                string panelClass = varStore.GetString(0);
                System.Object newPanelInstance = Assembly.GetExecutingAssembly().CreateInstance(panelClass);
                if (newPanelInstance == null)
                {
                    Launch.Helpers.LogHelper.LogError("Open Panel is Error! by PanelName=" + panelClass);
                    return;
                }
                Type panelType = newPanelInstance.GetType();
                API.UIService.Open(panelType);
            }
        }


        private void LocalWorldOpenPanel(string TargetPos)
        {
        }
        /// <summary>
        /// Values parsed from TargetPos in LocalCityWar; the numbers must match the task data, so
        /// renumbering changes which activity a task opens.
        /// </summary>
        enum AllianceActivityPosType
        {
            //抢城战
            CityWar = 0,
            //联盟战
            AllianceWar = 1,
            /// <summary>
            /// 大奖福利
            /// </summary>
            BigGold = 2,
        }

        /// <summary>
        /// Cast from DQQTaskInfo.Local in QQTaskItemCellClick; the numeric values must match the
        /// task data.
        /// </summary>
        public enum LocalType
        {
            /// <summary>
            /// 打开活动界面
            /// </summary>
            None = 0,
            /// <summary>
            /// 跳转本地内城
            /// 参数：建筑ID或npcid、address
            /// </summary>
            LocalInner = 1,
            /// <summary>
            /// 跳转本地世界
            /// 参数：地块ID
            /// </summary>
            LocalWorld = 2,
            /// <summary>
            /// 打开界面
            /// 参数：打开哪个界面
            /// </summary>
            OpenPanel = 3,
            /// <summary>
            /// 跳转内城并且打开建筑界面
            /// </summary>
            LocalInnerOpenPanel = 4,
            /// <summary>
            /// 跳转世界并且打开建筑界面
            /// </summary>
            LocalWorldOpenPanel = 5,
            /// <summary>
            /// 特殊类型
            /// </summary>
            SpecialType = 6,
        }
        /// <summary>
        /// Ignores the incoming VarStore. Each show rebuilds the list from GetCurrentTask, clearing
        /// old cells first so entries from an earlier show do not linger; a null task list leaves
        /// the previous cells in place.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            DQQTaskSer taskSer = API.Serial.GetXmlSerializer<DQQTaskSer>(string.Empty);
            if (taskSer != null)
            {
                List<DQQTaskInfo> currTask = taskSer.GetCurrentTask();
                if (currTask != null && mLoopVerticalScrollRect != null)
                {
                    mLoopVerticalScrollRect.ClearCells(false);
                    mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(currTask));
                    mLoopVerticalScrollRect.RefillCells();
                }

            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(this.OnCloseBtnClick);
                mCloseBtn = null;
            }
            if (mYesBtn != null)
            {
                mYesBtn.onClick.RemoveListener(this.OnYesBtnClick);
                mYesBtn = null;
            }
            if (mNoBtn != null)
            {
                mNoBtn.onClick.RemoveListener(this.OnCloseBtnClick);
                mNoBtn = null;
            }
            if (mLoopVerticalScrollRect != null)
            {
                // Cells are cleared before the click listener is detached, and the same delegate
                // that was added in OnStart is removed.
                mLoopVerticalScrollRect.ClearCells(false);
                mLoopVerticalScrollRect.RemoveEventListener(QQTaskItemCell.QQTaskItemCellClick, QQTaskItemCellClick);
                mLoopVerticalScrollRect = null;
            }

        }

        private void OnCloseBtnClick()
        {
            BubbleEvent bEvent = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            this.DispatchEvent(bEvent);
        }

        private void OnYesBtnClick()
        {
            // When LaunchInfo.bQQ is set, the exit goes through Helper.mQQMsgHelper and nothing
            // happens if that helper is null; otherwise API.ForceQuit is set before
            // Application.Quit.
            if (LaunchInfo.bQQ)
            {
                if (Helper.mQQMsgHelper != null)
                    Helper.mQQMsgHelper.GameExit();
            }
            else
            {
                API.ForceQuit = true;
                Application.Quit();
            }
        }
    }
}
