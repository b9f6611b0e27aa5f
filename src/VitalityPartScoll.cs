/*
 * Renders one daily task as a row in a scrolling list: a title with current and maximum counts, a
 * description, a value, and a Go button that is enabled or disabled by completion and feature
 * checks. SetData fills the row from a VitalityPartScollData and stores it. The click handler
 * reads that data back and sends the player by LocalType to the inner city, the world map, a UI
 * panel or an operation-activity tab. When a scene change is needed, a one-shot handler for the
 * transition-complete event finishes the move. The mtip and panelName fields carry the target
 * across that wait. RewardReview is a separate sub-UI that lists the items of one award ID.
 */
using Civilization.Core.Var;
using API = Civilization.GameLogic.API;
using Civilization.GameLogic;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.Define;

/// <summary>
/// 活力值之部分滚动条
/// </summary>
public class VitalityPartScoll : ScrollCellBase
{
    /// <summary>
    /// Child widgets are found by path in Init, so SetData and the click handler need Init to have
    /// run first; only BtnGo is null-checked later, because Destroy clears it.
    /// </summary>
    private CText txtTitle;
    private CText txtDesc;
    private CText txtCountNum;
    private CButton BtnGo;
    private CText BtnGoTxt;
    /// <summary>
    /// Target panel name stored by LocalWorldOpenPanel, so that OnEffectPlayCompleteReverse3 can
    /// open it after the world transition; locals with the same name hide this field, which is why
    /// that handler reads this.panelName.
    /// </summary>
    private string panelName;

    /// <summary>
    /// UI string key stored by LocalWorldTip so OnEffectPlayCompleteReverse2 can show the toast
    /// once the world scene is up; each call overwrites it, including with an empty tip.
    /// </summary>
    private string mtip = string.Empty;
    /// <summary>
    /// 联盟活动 显示类型
    /// </summary>
    private enum AllianceActivityPosType
    {
        CityWar,
        AllianceWar,
        BigGold
    }

    /// <summary>
    /// Wires the Go button once; Destroy removes this same listener, so the two must stay paired.
    /// </summary>
    public override void Init()
    {
        txtTitle = GetChild<CText>("txtTitle");
        txtDesc = GetChild<CText>("txtDesc");
        txtCountNum = GetChild<CText>("txtCountNum");
        BtnGo = GetChild<CButton>("BtnGo");
        BtnGoTxt = GetChild<CText>("BtnGo/Text");
        BtnGo.onClick.AddListener(OnButtonClikHandler);
    }

    //刷新数据
    public override void SetData(object value)
    {
        // The base class keeps the value so OnButtonClikHandler can fetch it again through
        // GetData.
        base.SetData(value);
        // A null value or any other type leaves every text and the button exactly as they were.
        VitalityPartScollData data = value as VitalityPartScollData;
        if (data != null)
        {
            // The title key gets Count and MaxCount as format arguments, e.g. 2 and 5 for a task
            // done twice out of five.
            txtTitle.text = API.Text.GetUIString(data.Tile, data.Count, data.MaxCount);
            txtDesc.text = API.Text.GetUIString(data.Des);
            // Vaule is shown through the UI_DailyActivity_11 format string.
            txtCountNum.text = API.Text.GetUIString("UI_DailyActivity_11", data.Vaule);

            // GotoActive only matters for unfinished tasks; it starts true and only the two checks
            // below can change it.
            bool GotoActive = true;
            switch (data.localType)
            {
                

                // For operation-activity rows, LocalPos holds an integer ACT_DYNAMIC_TYPE, e.g.
                // "7" parsed to 7; the button is enabled only when OpenDynamicFun reports that
                // type as open.
                case LocalType.LocalOperationActivity:
                    GotoActive = false;
                    if (OperationActivityService.OpenDynamicFun((ACT_DYNAMIC_TYPE)API.Tools.IntParse(data.LocalPos)))
                    {
                        GotoActive = true;
                    }
                    break;
            }

            // Alliance-activity rows start disabled and become enabled as soon as one Params entry
            // maps to a switch that GetGameFuncSate reports as false; the switch is ItemVaule plus
            // 22, e.g. "3" checks switch 25. Empty Params keeps the button disabled, and int.Parse
            // throws on a non-integer ItemVaule.
            if (data.localType != LocalType.LocalOperationActivity && data.LocalPos.Contains("AllianceActivityPanelService"))
            {
                GotoActive = false;
                for (int i = 0; i < data.Params.Count; i++)
                {
                    if (Civilization.GameLogic.API.GameFunc.GetGameFuncSate((SWITCH_FUNCTION)(int.Parse(data.Params[i].ItemVaule) + 22)) == false)
                    {
                        GotoActive = true;
                        break;
                    }
                }
            }
            // A finished task always gets a disabled UI_HeroGPInter02 button, whatever GotoActive
            // is; otherwise GotoActive picks between an enabled UICollect8 label and a disabled
            // UI_HeroGPInter04 label.
            if (BtnGo != null)
            {
                if (data.FinishedTask)
                {
                    BtnGo.interactable = false;
                    BtnGoTxt.text = API.Text.GetUIString("UI_HeroGPInter02");
                }
                else
                {
                    if (GotoActive)
                    {
                        BtnGo.interactable = true;
                        BtnGoTxt.text = API.Text.GetUIString("UICollect8");
                    }
                    else
                    {
                        BtnGo.interactable = false;
                        BtnGoTxt.text = API.Text.GetUIString("UI_HeroGPInter04");
                    }
                }
            }
        }
    }

    //释放监听
    public override void Destroy()
    {
        // Clearing BtnGo after removing the listener makes any later SetData skip the button
        // block.
        if (BtnGo != null)
        {
            BtnGo.onClick.RemoveListener(OnButtonClikHandler);
            BtnGo = null;
        }
        base.Destroy();
    }

    //点击按钮处理
    void OnButtonClikHandler()
    {
        // Uses the row stored by SetData; a cell without row data ignores the click.
        VitalityPartScollData data = GetData() as VitalityPartScollData;
        if (data != null)
        {
            // The row's item list becomes one VarStore, which is passed to whichever route takes
            // parameters.
            VarStore store = API.UITools.ParseParams(data.Params);

            // An empty LocalPos skips all navigation, but the CloseActivity check below still
            // runs.
            if (!string.IsNullOrEmpty(data.LocalPos))
            {
                switch (data.localType)
                {
                    // Both inner-city types share one path; LocalPos there is "functionID" or
                    // "functionID:PanelServiceName".
                    case LocalType.LocalInner:
                    case LocalType.LocalInnerOpenPanel://内城
                        LocalInnerCityOpenPanel(data.LocalPos, store);
                        break;
                    // The operation-activity UI is closed as soon as the world jump starts,
                    // regardless of CloseActivity.
                    case LocalType.LocalWorld://世界场景
                        LocalWorld(data.LocalPos);
                        API.UIService.Close<OperationActivityService>();
                        break;
                    case LocalType.OpenPanel://UI面板
                        OpenPanel(data.LocalPos, store);
                        break;

                    // Switches the open operation-activity UI to the tab parsed from LocalPos;
                    // nothing happens if that service is not available.
                    case LocalType.LocalOperationActivity:
                        OperationActivityService svr = API.UIService.Get<OperationActivityService>();
                        if (svr != null)
                        {
                            svr.SelectIndex((ACT_DYNAMIC_TYPE)API.Tools.IntParse(data.LocalPos));
                        }
                        break;

                    case LocalType.LocalWorldOpenPanel:
                        LocalWorldOpenPanel(data.LocalPos, store);
                        break;
                    case LocalType.LocalWorldTip:
                        LocalWorldTip(data.LocalPos);
                        break;
                    default:
                        break;
                }
            }
            // A CloseActivity of 1 closes the operation-activity UI after any navigation; any
            // other value leaves it as the route left it.
            if (data.CloseActivity == 1)
            {
                API.UIService.Close<OperationActivityService>();
            }
        }
    }

    /// <summary>
    /// 跳转世界
    /// </summary>
    /// <param name="TargetPos"></param>
    void LocalWorld(string TargetPos)
    {
        // The destination is always the player's main city; TargetPos is only checked for
        // emptiness and is never read as a coordinate.
        if (!string.IsNullOrEmpty(TargetPos))
        {
            int posx = Civilization.GameLogic.API.Role.MainCityPos.x;
            int posy = Civilization.GameLogic.API.Role.MainCityPos.y;
            // The research panel is closed before jumping, on both branches below.
            API.UIService.Close<ResearchPanelService>();
            // Outside the world scene, the scene change starts here and the camera move waits for
            // OnEffectPlayCompleteReverse after the transition effect; inside it, the map centres
            // at once.
            if (API.Scene.CurSceneType != Civilization.GameLogic.Manager.SceneManager.SceneType.MainScene)
            {
                Civilization.GameLogic.API.CommonUI.GotoWorldScene(Civilization.GameLogic.API.Role.MainCityPos.x, Civilization.GameLogic.API.Role.MainCityPos.y, null, null);
                Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);

            }
            else
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(posx, posy, true, true);
            }
        }
    }

    /// <summary>
    /// 弹出提示 是否到达主城 第一种方式 带toast 回调
    /// </summary>
    /// <param name="tip"></param>
    void LocalWorldTip(string tip)
    {
        // The key is saved before the emptiness check so the deferred handler reads the value from
        // this call.
        mtip = tip;
        if (!string.IsNullOrEmpty(tip))
        {
            int posx = Civilization.GameLogic.API.Role.MainCityPos.x;
            int posy = Civilization.GameLogic.API.Role.MainCityPos.y;
            // Same split as LocalWorld. Already in the world, only the toast is shown and the
            // camera does not move; otherwise OnEffectPlayCompleteReverse2 moves the camera and
            // shows the toast after the transition.
            if (API.Scene.CurSceneType != Civilization.GameLogic.Manager.SceneManager.SceneType.MainScene)
            {
                Civilization.GameLogic.API.CommonUI.GotoWorldScene(Civilization.GameLogic.API.Role.MainCityPos.x, Civilization.GameLogic.API.Role.MainCityPos.y, null, null);
                Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse2);

            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString(tip));
            }
        }
    }

    /// <summary>
    /// One-shot handler: it unregisters itself first so later transition effects don't move the
    /// camera again, then centres the world map on the main city position read at event time.
    /// </summary>
    void OnEffectPlayCompleteReverse(ObjectEvent oEvent)
    {
        int posx = Civilization.GameLogic.API.Role.MainCityPos.x;
        int posy = Civilization.GameLogic.API.Role.MainCityPos.y;
        Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse);
        WorldMapManager.Instance.OnWorldMapGotoPos(posx, posy, true, true);
    }
    /// <summary>
    /// OnEffectPlayCompleteReverse2弹出Toast
    /// </summary>
    /// <param name="oEvent"></param>
    void OnEffectPlayCompleteReverse2(ObjectEvent oEvent)
    {
        int posx = Civilization.GameLogic.API.Role.MainCityPos.x;
        int posy = Civilization.GameLogic.API.Role.MainCityPos.y;
        // Unregisters itself like OnEffectPlayCompleteReverse and centres on the main city, then
        // shows the toast from the key LocalWorldTip left in mtip.
        Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse2);
        WorldMapManager.Instance.OnWorldMapGotoPos(posx, posy, true, true);
        API.CommonUI.ShowSystemText(API.Text.GetUIString(mtip));
    }

    /// <summary>
    /// 打开UI
    /// </summary>
    /// <param name="TargetPos"></param>
    void OpenPanel(string TargetPos, VarStore var = null)
    {
        if (!string.IsNullOrEmpty(TargetPos))
        {
            // TargetPos is a bare class name under Civilization.GameLogic.Service, e.g.
            // "ResearchPanelService". Reflection builds a throwaway instance only to get its Type,
            // so the class needs a public parameterless constructor; an unknown name is logged and
            // nothing opens.
            string panelName = "Civilization.GameLogic.Service." + TargetPos;
            object obj = Assembly.GetExecutingAssembly().CreateInstance(panelName);
            if (obj == null)
            {
                LogHelper.LogError("Open Panel is Error! by PanelName=" + panelName);
                return;
            }
            // Dialog targets are not opened by type; instead a CDialogDataFromOuter is built from
            // the first two params, an int dialog ID and a string.
            if (TargetPos.Contains("CDialogPanel"))
            {
                VarStore varCdi = VarStore.CreateVarStore();
                varCdi.AddObject(new CDialogDataFromOuter(var.GetInt(0), var.GetString(1), null, null));

                API.UIService.Open<CDialogPanelService>(varCdi);
            }
            else
            {
                Type type = obj.GetType();
                API.UIService.Open(type, var);
            }

        }
    }


    /// <summary>
    /// 打开内城对话框界面以及其它所有界面..同意由OperationActivityService来统一管理
    /// </summary>
    /// <param name="varChunkID"></param>
    /// <param name="varParams"></param>
    private bool OpenInnerCityFunUI(int varChunkID, VarStore varParams = null)
    {
        //集中式管理，此处所有弹框全部统一在此处添加
        MainCityDataService svr = API.DataService.Get<MainCityDataService>();
        // Without main-city data nothing is opened and false is returned.
        if (svr == null)
        {
            return false;
        }
        // This may be null, e.g. for an unbuilt plot; the branches below handle both cases.
        SBuildingInfo sBuildingInfo = svr.GetSBuildingInfo(varChunkID);

        // First route: param 0 is an inner NPC dialog ID, param 1 an optional string, and params
        // from index 2 on go into varMisc; e.g. (101, "x", 5) gives dialog 101, string "x" and
        // varMisc holding 5. The dialog opens only if 101 exists in the NPC dialog table;
        // otherwise the building routes below are tried.
        if (varParams != null && varParams.GetCount() > 0)
        {
            int innerDialogId = varParams.GetInt(0); //内城对话框Id
            string logstr = string.Empty;
            if (varParams.GetCount() > 1)
            {
                logstr = varParams.GetString(1);
            }
            VarStore varMisc = VarStore.CreateVarStore();
            if (varParams.GetCount() > 2) //从2开始是附加参数. .的部分整体传入varMisc
            {
                for (int i = 2; i < varParams.GetCount(); i++)
                {
                    varMisc.AddVar(varParams.GetVar(i));
                }
            }
            DCDialogInnerNPCKVSer serializer = API.Serial.GetXmlSerializer<DCDialogInnerNPCKVSer>("");
            if (serializer != null)
            {
                DCDialogInnerNPCKVInfo info = serializer.GetByID(innerDialogId);
                if (info != null) //id在内城npc表中有效
                {
                    VarStore varCdi = VarStore.CreateVarStore();
                    varCdi.AddObject(new CDialogDataFromOuter(innerDialogId, logstr, varMisc, null));
                    API.UIService.Open<CDialogPanelService>(varCdi);

                    return true;
                }
            }
        }

        // Fixed chunk IDs get their own panels before the generic building dialog: chunk 22 only
        // when it has no building info, chunk 6 always.
        if(sBuildingInfo==null && varChunkID == 22)
        {
            API.UIService.Open<AssistInteractPanelService>(null);
            return true;
        }
        if(varChunkID == 6)
        {
            API.UIService.Open<PubRecruitPanelService>(null);
            return true;
        }
        
        if (sBuildingInfo != null)
        {
            // OnShowDialogue receives varShow in this order: build type, chunk ID, city UID,
            // virtual city object, then every caller param appended after them.
            VarStore varShow = VarStore.CreateVarStore();
            varShow.AddInt(sBuildingInfo.mBuildType);
            varShow.AddInt(sBuildingInfo.mChunkID);
            varShow.AddString(API.Role.MainCityUID);
            varShow.AddObject(svr.GetVirtualCityObject());
            if (varParams != null)
            {
                for (int i = 0; i < varParams.GetCount(); i++)
                {
                    varShow.AddVar(varParams.GetVar(i));
                }
            }
            DCDialogInnerBuildKVInfo.EnumFunType funType = DCDialogInnerBuildKVInfo.EnumFunType.Main1;
            // A third param equal to 5 selects Main2 instead of Main1; fewer than three params
            // keep Main1.
            if (varParams != null && varParams.GetCount() > 2)
            {
                int type = varParams.GetInt(2); //从2开始是附加参数
                if (type == 5)
                {
                    //流亡者的营地专享一个界面类型，走引导流亡者记录界面
                    funType = DCDialogInnerBuildKVInfo.EnumFunType.Main2;
                }
            }

            // True only if OnShowDialogue reports a dialog shown; otherwise false, so the caller's
            // empty-plot branch may run.
            if (API.UITools.OnShowDialogue(varShow, sBuildingInfo.mBuildType, sBuildingInfo.mBuildLevel, sBuildingInfo.mChunkID, funType))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 跳转内城到对应功能
    /// </summary>
    /// <param name="TargetPos"></param>
    /// <param name="varParams"></param>
    void LocalInnerCityOpenPanel(string TargetPos, VarStore varParams = null)
    {

        if (!string.IsNullOrEmpty(TargetPos))
        {
            //由: 分割的不仅有功能建筑ID，还有Panel。格式:功能ID:Panel
            //如果没传Panel,则传缺省
            string[] zgStrs = API.StringHelper.Split(TargetPos, ':', StringSplitOptions.RemoveEmptyEntries);
            // E.g. "12:NewChallengePanelService" gives function ID 12 and the full name
            // Civilization.GameLogic.Service.NewChallengePanelService, while "12" alone leaves
            // both names empty. A string of only colons splits into nothing and does nothing.
            if (zgStrs.Length >= 1)
            {
                int innerCityFunID = API.StringHelper.IntParse(zgStrs[0]); //第一个就是对应的ID
                string panelSvrName = string.Empty; //PanelName，缺省
                string fullNameSpacePanelSvrName = string.Empty; //完整的命名空间Panel名
                if (zgStrs.Length >= 2)
                {
                    panelSvrName = zgStrs[1];
                    if (!string.IsNullOrEmpty(panelSvrName))
                    {
                        fullNameSpacePanelSvrName = API.StringHelper.StringBuilder("Civilization.GameLogic.Service.", panelSvrName);
                    }
                }

                // actOpen is the work to do once the inner city shows: it runs at once if the
                // player is already there, or GotoCityScene runs it with varGoto after loading.
                OnNextEnterFrameDelegate actOpen = null;

                // varGoto carries only the function ID, which the first delegate reads back as the
                // chunk ID.
                VarStore varGoto = VarStore.CreateVarStore();
                varGoto.AddInt(innerCityFunID);
                // No panel name, or CDialogPanelService, takes the building and dialog pipeline;
                // any other name is opened directly or through the challenge checks.
                if (panelSvrName == "CDialogPanelService" || string.IsNullOrEmpty(panelSvrName)) //由于内城场景对话框是使用管线化方式弹出的，需要有准确的顺序
                {
                    // The parameters used inside come from the captured click varParams; var
                    // supplies only the chunk ID.
                    actOpen = delegate (VarStore var)
                    {
                        if (var == null)
                        {
                            return;
                        }

                        MainCityDataService svrMainCity = Civilization.GameLogic.API.DataService.Get<MainCityDataService>();
                        if (svrMainCity == null)
                        {
                            return;
                        }
                        int varChunkID = var.GetInt(0);
                        SBuildingInfo sBuildingInfo = svrMainCity.GetSBuildingInfo(varChunkID);

                        //1：如果是建筑，对话框处理
                        if (OpenInnerCityFunUI(varChunkID, varParams))
                        {
                            //打开一个对话框，无需其它逻辑.. 比如点击流亡者的营地，弹对话框，但是我们在里面打开巡查界面
                            
                        }
                        //2：如果未建建筑的空地，显示大型任务-建造
                        else if (sBuildingInfo == null && Civilization.GameLogic.API.GameFunc.GetGameFuncSate(SWITCH_FUNCTION.SWITCH_FUNCTION_BUILD_LEVELUP) && svrMainCity != null)
                        {
                            // Empty-plot route, only when the build-levelup switch is on: shows
                            // the construct dialog for the chunk's first allowed build type, or
                            // opens UpgradeBuildPanelService with the same varShow (type, chunk,
                            // 0) if no dialog is shown.
                            InnerCityChunkInfo innerchunkinfo = svrMainCity.GetInnerCityChunkInfo(varChunkID);
                            if (innerchunkinfo != null && innerchunkinfo.BuildTypeList != null && innerchunkinfo.BuildTypeList.Count > 0)
                            {
                                VarStore varShow = VarStore.CreateVarStore();
                                varShow.AddInt(innerchunkinfo.BuildTypeList[0]); //空地，默认显示第1种
                                varShow.AddInt(innerchunkinfo.ChunkID);
                                varShow.AddInt(0);
                                if (!API.UITools.OnShowDialogue(varShow, innerchunkinfo.BuildTypeList[0], 0, 0, DCDialogInnerBuildKVInfo.EnumFunType.Construct))
                                {
                                    API.UIService.Open<UpgradeBuildPanelService>(varShow);
                                }
                                //对话框打开，不能保证一次行为就一定在下一帧要打开的界面之前完成，如果是弹对话框，等对话框完成关闭时才打开指定界面．之所以加后面代码是因为对话框里面没有引导任务的刷新。以后对话框会重写
                                CDialogPanelService svr = API.UIService.Get<CDialogPanelService>();
                                // The follow-up is attached to whatever dialog service exists at
                                // this moment, whether or not OnShowDialogue just opened a dialog.
                                if (svr != null)
                                {
                                    // The dialog panel's service bubbles its state changes. Only a payload
                                    // whose first string (the service's type) contains "CDialogPanel"
                                    // and whose second int (its status) is NONE triggers the follow-up below.
                                    svr.AddEventListener(DispatchEventDefine.SERVER_STATE_CHANGE, delegate (BubbleEventBase bEvent)
                                    {
                                        if (bEvent == null)
                                        {
                                            return;
                                        }
                                        BubbleEvent be = bEvent as BubbleEvent;
                                        if (be == null || be.data == null)
                                        {
                                            return;
                                        }

                                        // Rewinds the payload's read position so its fields are
                                        // read from the start even if another listener read them
                                        // first.
                                        be.data.Position = 0;
                                        string pname = be.data.GetString(0);
                                        int type = be.data.GetInt(1);
                                        if (pname.Contains("CDialogPanel") && type == BaseService.PANEL_STATUS.NONE)
                                        {
                                            // The operation-activity UI stays hidden during the
                                            // deferred steps and is shown again by the last one.
                                            API.UIService.Hide<OperationActivityService>(null);
                                            // Delays are given as 6, then 10 and 11, and the inner
                                            // two are queued from inside this callback. If the
                                            // chunk now holds a building at level 1 or lower, a
                                            // quick-build request is sent and OpenInnerCityFunUI
                                            // runs again.
                                            API.NextFrame.Add(6, delegate (VarStore bbbbbbb)
                                            {
                                                SBuildingInfo buildInfo = svrMainCity.GetSBuildingInfo(varChunkID);
                                                //中途还是没造，补充引导任务，需要显示引导任务箭头
                                                if (buildInfo != null && buildInfo.mBuildLevel <= 1)
                                                {
                                                    // Request fields in order: operation CS_BUILD_QUICK,
                                                    // build type, chunk ID, -2, city UID; the server
                                                    // message expects this exact order.
                                                    VarStore varBuild = VarStore.CreateVarStore();
                                                    varBuild.AddInt((int)BuildOperteType.CS_BUILD_QUICK); //加速时，不提示了，如果是升级，则显示加速UI
                                                    varBuild.AddInt(buildInfo.mBuildType);
                                                    varBuild.AddInt(buildInfo.mChunkID);
                                                    varBuild.AddInt(-2);
                                                    varBuild.AddString(API.Role.MainCityUID);
                                                    Civilization.Core.Helpers.Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING, varBuild);
                                                    API.NextFrame.Add(10, delegate (VarStore cccccccc)
                                                    {
                                                        OpenInnerCityFunUI(varChunkID, varParams);
                                                    });
                                                }
                                                // Queued whether or not the build request went out,
                                                // so the UI hidden above is always restored.
                                                API.NextFrame.Add(11, delegate (VarStore fffffff)
                                                {
                                                    API.UIService.Show<OperationActivityService>(null);
                                                });
                                            });
                                        }
                                    });
                                }

                            }
                        }
                        //3：如果其它情况，那么需要弹出的UI,这种情况不能使用管线方式。比如升级流亡者的营地,这个方式不会被调用．属于特殊方式．

                    };
                }
                else if (!string.IsNullOrEmpty(fullNameSpacePanelSvrName))
                {
                    // Names containing "Challenge" go through the challenge data service after
                    // unlock checks; other names are created by reflection and opened with the
                    // click's varParams.
                    actOpen = delegate (VarStore var)
                    {
                        if (string.IsNullOrEmpty(fullNameSpacePanelSvrName))
                        {
                            return;
                        }
                        if (panelSvrName.Contains("Challenge"))
                        {
                            ///处理擂台以及校场的跳转
                            int type = 2;
                            // The panel name picks the challenge NPC ID to look up in the scene;
                            // an unlisted name containing "Challenge" keeps the default 2.
                            switch (panelSvrName)
                            {
                                case "NewChallengePanelService":
                                    type = 30001;
                                    break;
                                case "NewGeneralChallengePanelService":
                                    type = 30002;
                                    break;
                                case "RankChallengePanelService":
                                    type = 30003;
                                    break;
                                default:
                                    break;
                            }
                            MainCitySceneService svrCitySecen = API.SceneService.Get<MainCitySceneService>();
                            if (svrCitySecen != null)
                            {
                                ChallengeObject chObj = svrCitySecen.SceneHelper.GetPathingObject("ChallengeNpc", type) as ChallengeObject;
                                if (chObj != null)
                                {
                                    // Checks run in order and the first failure shows its own
                                    // system text: era not reached, main city level too low,
                                    // challenge not available. If WorldTrendDataService isn't
                                    // running, the era check is skipped.
                                    if (API.DataService.StateRunning<WorldTrendDataService>() && chObj.EraOpen > (int)API.DataService.Get<WorldTrendDataService>().CurAgeId)
                                    {
                                        API.CommonUI.ShowSystemText(API.Text.GetSysString(chObj.EraCondition));
                                    }
                                    else if (API.Role.MainCityLevel < chObj.CastleLvOpen)
                                    {
                                        API.CommonUI.ShowSystemText(API.Text.GetSysString(chObj.CastleLvCondition));
                                    }
                                    else if (API.DataService.StateRunning<ChallengeDataService>() && !API.DataService.Get<ChallengeDataService>().HasChallenge(chObj.ChallengeType))
                                    {
                                        API.CommonUI.ShowSystemText(API.Text.GetSysString(chObj.OpenCondition));
                                    }
                                    else if (API.DataService.StateRunning<ChallengeDataService>())
                                    {
                                        ChallengeDataService svrChallenge = API.DataService.Get<ChallengeDataService>();
                                        if (svrChallenge != null)
                                        {
                                            svrChallenge.OpenChallenge(chObj.ChallengeType);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Same reflection lookup as OpenPanel, but with the click's params
                            // rather than varGoto.
                            object obj = Assembly.GetExecutingAssembly().CreateInstance(fullNameSpacePanelSvrName);
                            if (obj == null)
                            {
                                LogHelper.LogError(API.StringHelper.StringBuilder("Open Panel is Error! by PanelName=", fullNameSpacePanelSvrName));
                                return;
                            }
                            Type type = obj.GetType();
                            API.UIService.Open(type, varParams);
                        }
                    };
                }

                // The camera target is the task service's position for the function ID; it stays
                // at the origin when that service isn't running.
                Vector3 targetPos = Vector3.zero;
                if (API.DataService.StateRunning<TaskDataService>())
                {
                    TaskDataService svrTask = API.DataService.Get<TaskDataService>();
                    if (svrTask != null)
                    {
                        targetPos = svrTask.GetInnerCityChunckPosition(innerCityFunID);
                    }
                }



                // Already in the inner city: the camera jumps, with RtsCameraControl added if
                // missing, and actOpen runs now. Otherwise GotoCityScene receives the position,
                // actOpen and varGoto to use after loading.
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    UnityEngine.Camera c = Civilization.GameLogic.API.Camera.MainCityCamera;
                    if (c != null)
                    {
                        RtsCameraControl rtsCameraControl = c.GetComponent<RtsCameraControl>();
                        if (rtsCameraControl == null)
                        {
                            rtsCameraControl = c.gameObject.AddComponent<RtsCameraControl>();
                        }
                        if (rtsCameraControl != null)
                        {
                            // Only x and y of the task position are kept; z is forced to 0.
                            rtsCameraControl.JumpTo(new Vector3(targetPos.x, targetPos.y, 0));//切换内外城直接跳转
                        }
                    }

                    //弹框
                    if (actOpen != null)
                    {
                        actOpen(varGoto);
                    }
                }
                else
                {
                    Civilization.GameLogic.API.CommonUI.GotoCityScene(Civilization.GameLogic.API.Role.MainCityUID, true, targetPos, actOpen, varGoto);
                }
            }
        }
    }

    /// <summary>
    /// 到达世界，并打开UI
    /// </summary>
    void LocalWorldOpenPanel(string TargetPos, VarStore var = null)
    {
        // Set before the emptiness check so OnEffectPlayCompleteReverse3 opens the name from the
        // latest call.
        panelName = TargetPos;
        if (!string.IsNullOrEmpty(TargetPos))
        {
            int posx = Civilization.GameLogic.API.Role.MainCityPos.x;
            int posy = Civilization.GameLogic.API.Role.MainCityPos.y;
            // Outside the world, the panel is opened later by OnEffectPlayCompleteReverse3; inside
            // it, the panel opens at once with var and the camera does not move.
            if (API.Scene.CurSceneType != Civilization.GameLogic.Manager.SceneManager.SceneType.MainScene)
            {
                //跳转世界
                Civilization.GameLogic.API.CommonUI.GotoWorldScene(Civilization.GameLogic.API.Role.MainCityPos.x, Civilization.GameLogic.API.Role.MainCityPos.y, null, null);
                Civilization.GameLogic.API.Event.Add(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse3);

            }
            else
            {
                //打开面板
                string panelName = "Civilization.GameLogic.Service." + TargetPos;
                object obj = Assembly.GetExecutingAssembly().CreateInstance(panelName);
                if (obj == null)
                {
                    LogHelper.LogError("Open Panel is Error! by PanelName=" + panelName);
                    return;
                }
                Type type = obj.GetType();
                API.UIService.Open(type, var);
            }
        }
    }

    /// <summary>
    /// OnEffectPlayCompleteReverse3
    /// </summary>
    /// <param name="oEvent"></param>
    void OnEffectPlayCompleteReverse3(ObjectEvent oEvent)
    {
        int posx = Civilization.GameLogic.API.Role.MainCityPos.x;
        int posy = Civilization.GameLogic.API.Role.MainCityPos.y;
        // One-shot like the other transition handlers: it unregisters, centres on the main city,
        // then resolves this.panelName by reflection and opens it with null params.
        Civilization.GameLogic.API.Event.Remove(Civilization.Launch.Event.EventDefine.OnEffectPlayCompleteReverse, OnEffectPlayCompleteReverse3);
        WorldMapManager.Instance.OnWorldMapGotoPos(posx, posy, true, true);
        //打开面板
        string panelName = "Civilization.GameLogic.Service." + this.panelName;
        object obj = Assembly.GetExecutingAssembly().CreateInstance(panelName);
        if (obj == null)
        {
            LogHelper.LogError("Open Panel is Error! by PanelName=" + panelName);
            return;
        }
        Type type = obj.GetType();
        API.UIService.Open(type, null);

    }
}

//数据
public class VitalityPartScollData
{
    /// <summary>
    /// Only Count can change after construction, through UpdateCount. The arguments are, in order:
    /// title key, description key, count, max, value, navigation type, LocalPos, item list, close
    /// flag and sort value.
    /// </summary>
    public VitalityPartScollData(string tile,string des,int count,int max,int val, LocalType type,string pos,List<SS_ItemInfo> ParamList, int closeActivity , int sortT)
    {
        Tile = tile;
        Des = des;
        Count = count;
        MaxCount = max;
        Vaule = val;
        localType = type;
        LocalPos = pos;
        Params = ParamList;
        CloseActivity = closeActivity;
        SortType = sortT;
    }

    /// <summary>
    /// True once Count reaches MaxCount, e.g. 3 of 3 or 4 of 3; a MaxCount of 0 makes every row
    /// finished.
    /// </summary>
    public bool FinishedTask { get { return Count >= MaxCount; } }
    public string Tile { get; private set; }
    public string Des { get; private set; }
    public int Count { get; private set; }
    public int MaxCount { get; private set; }
    public int Vaule { get; private set; }
    public LocalType localType { get; private set; }
    public string LocalPos { get; private set; }
    /// <summary>
    /// 1 makes the click handler close the operation-activity UI after navigating.
    /// </summary>
    public int CloseActivity { get; private set; }
    public int SortType { get; private set; }
    /// <summary>
    /// The same list serves as click parameters through ParseParams and, for alliance-activity
    /// rows, as switch offsets in SetData; it is stored by reference.
    /// </summary>
    public List<SS_ItemInfo> Params { get; private set; }

    /// <summary>
    /// FinishedTask follows the new Count, but a cell shows the change only on its next SetData.
    /// </summary>
    public void UpdateCount(int count)
    {
        Count = count;
    }

}
//显示部分奖励物品
public class RewardReview : ISubUI
{
    LoopVerticalScrollRect scrollRect;
    CButton btnClose;
    public RewardReview(UnityEngine.GameObject go)
        : base(go, 0, false, false)
    {
    }

    /// <summary>
    /// Registers VitalityTaskAwardItem as the cell type and wires the close button; Open depends on
    /// this having run.
    /// </summary>
    public override void OnStart()
    {
        base.OnStart();
        scrollRect = this.GetChild<LoopVerticalScrollRect>("Scroll");
        scrollRect.SetCellClass<VitalityTaskAwardItem>();
        btnClose = this.GetChild<CButton>("btnClose");
        btnClose.onClick.AddListener(OnCloseHanlder);
    }

    private void OnCloseHanlder()
    {
        Close();
    }

    public override void Open(VarStore store)
    {
        base.Open(store);
        if (store != null)
        {
            // Only the first string param is read; GetAward expands that one award ID into cell
            // data, e.g. an award of three items fills three cells.
            string AwardID = store.GetString(0);
            if (!string.IsNullOrEmpty(AwardID))
            {
                List<string> AwardIdList = new List<string>();
                AwardIdList.Add(AwardID);
                List<AwardItemCellData> AwardItemCellDataList = new List<AwardItemCellData>();
                API.CommonUI.GetAward(AwardIdList, ref AwardItemCellDataList);

                // Old cells are cleared first so rows from an earlier award don't remain; with no
                // results the list refills empty from index 0.
                scrollRect.ClearCells(false);
                if (AwardItemCellDataList != null)
                {
                    scrollRect.SetObjectsToFill(new ArrayList(AwardItemCellDataList));
                }
                scrollRect.RefillCells(0);
            }
        }
    }

    public override void Close()
    {
        base.Close();
    }

    public override void OnDestroy()
    {
        // Removes the listener OnStart added; the null check lets a second call do nothing.
        if(btnClose != null)
        {
            btnClose.onClick.RemoveListener(OnCloseHanlder);
            btnClose = null;
        }
        base.OnDestroy();
    }

}
