/*
 * Drives the panel for building or upgrading a main-city building. Start reads a building type, a
 * building ID and a mode from the store. It then builds detail objects for the current and next
 * level, or for level 1 of a new building, shows the panel and hooks its events. SetEffect merges
 * the detail values into per-property before/after rows and pushes them to the panel; it reruns
 * whenever a detail finishes loading or the panel is shown. The upgrade button checks the world
 * trend level cap before sending the building message to the server. The other two panel events
 * either reload this panel for another building through API.NextFrame or hand off to the speed-up
 * panel. FreshUpPanel and Stop unhook and destroy the detail objects so they no longer call back.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.BuildDetailsLogic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Logic.InnerCity;
using System;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class UpgradeBuildPanelService: BaseService
    {
        /// <summary>
        /// Panel shown in Start; its events drive the click handlers below, and SetEffect only
        /// pushes rows while this is set.
        /// </summary>
        private UpgradeBuildPanel mPanel;

        /// <summary>
        /// Building type read from the store; in Upgrade mode it must match the type recorded for
        /// mBuildID, otherwise no details are created.
        /// </summary>
        private int mBuildType;

        /// <summary>
        /// ID of the building in the main city data; used to look up its level and sent with the
        /// building request.
        /// </summary>
        private int mBuildID;

        /// <summary>
        /// Mode read as the third int of the store; Upgrade compares the current level against the
        /// next one, and any other value treats the building as new and shows level 1 only.
        /// </summary>
        private BuildUpGrade mType ;

        /// <summary>
        /// Detail for the building's present level; only created in Upgrade mode, and it supplies
        /// the Current column.
        /// </summary>
        private BaseBuildDetail mCurrent;

        /// <summary>
        /// Detail for level + 1 in Upgrade mode, or level 1 of mBuildType otherwise; it supplies
        /// the Next column.
        /// </summary>
        private BaseBuildDetail mNext;

        /// <summary>
        /// Kept from Create or Start; supplies the level cap and the trend name used in the cap
        /// message.
        /// </summary>
        private WorldTrendDataService worldTrend = null;

        /// <summary>
        /// Castle level cap read from the world trend on Start; stays 0 when the world trend
        /// service is not running at Start.
        /// </summary>
        private int MaxLevleByWorldTreend;

        public UpgradeBuildPanelService() : base()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                // The world trend service is fetched here if running; Start fetches it again when
                // it was not running yet.
                if(API.DataService.StateRunning<WorldTrendDataService>())
                {
                    worldTrend = API.DataService.Get<WorldTrendDataService>();
                }
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The store is rewound and read as three ints in fixed order: building type,
                // building ID, mode. This method needs a non-null store, and the same store is
                // then handed to ShowPanel.
                varStore.Position = 0;
                mBuildType = varStore.GetInt();
                mBuildID = varStore.GetInt();
                mType = (BuildUpGrade)varStore.GetInt();
                // Covers the case where this service was created before the world trend service
                // was running.
                if(worldTrend == null && API.DataService.StateRunning<WorldTrendDataService>())
                {
                    worldTrend = API.DataService.Get<WorldTrendDataService>();
                }
                // Without the world trend, the cap keeps whatever value it already had, which is 0
                // if it was never set.
                if(worldTrend != null)
                {
                    MaxLevleByWorldTreend = worldTrend.MaxBuildLevelLimit;
                    LogHelper.LogWarning("WorldTrend ,MaxLevleByWorldTreend " + MaxLevleByWorldTreend);
                }
                else
                {
                    LogHelper.LogWarning("WorldTrend is null ,DataService is Close");
                }

                // Details are built before the panel is shown; the PANELEVENT_SHOW listener below
                // reruns SetEffect so the rows are filled once the panel is up.
                CreatBuildDeatils();

                mPanel = Helper.GUI.ShowPanel<UpgradeBuildPanel>(varStore);

                // Five listeners are added here and Stop removes the same five, so any new event
                // needs a matching removal there.
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

                mPanel.AddEventListener(UpgradeBuildPanel.ClickUpgradeBuild_Self, OnClickUpgradeBuild);

                mPanel.AddEventListener(UpgradeBuildPanel.DoSpeedUp_Other, OnClickSpeedUpOther);

                mPanel.AddEventListener(UpgradeBuildPanel.DoUpgrade_Other, OnClickUpgradeOther);

                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW,OnPanelShowHanlder);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the detail objects for the current mode from MainCityDataService; when that
        /// service is not running nothing is created.
        /// </summary>
        private void CreatBuildDeatils()
        {
            if(API.DataService.StateRunning<MainCityDataService>())
            {
                MainCityDataService mainCityData = API.DataService.Get<MainCityDataService>();
                if (mainCityData != null)
                {
                    // Upgrade path: looks up the building by ID and builds details for its level
                    // and the next one; for example, a level 4 building gets details for levels 4
                    // and 5.
                    if (mType == BuildUpGrade.Upgrade)
                    {
                        SBuildingInfo sBuildInfo = mainCityData.GetSBuildingInfo(mBuildID);
                        if(sBuildInfo != null)
                        {
                            // A type mismatch returns before any detail is made, so SetEffect
                            // later logs an error and pushes nothing.
                            if(sBuildInfo.mBuildType != mBuildType)
                            {
                                LogHelper.LogError("Build Type Not fit ,this Build ID is ", mBuildID);
                                return;
                            }

                            mCurrent = mainCityData.detailFactory.Create(sBuildInfo.mBuildType, sBuildInfo.mBuildLevel);
                            if (mCurrent != null)
                            {
                                // Each detail raises OnFinishInit when it is ready, and each such
                                // event reruns SetEffect, so the rows fill in as the details
                                // finish.
                                mCurrent.AddEventListener(BaseBuildDetail.OnFinishInit, OnFinishInit);
                            }
                            else
                            {
                                LogHelper.LogError("Can't found Current Build BuildDetail ,this Build ID is ", mBuildID, "this Build Type", sBuildInfo.mBuildType);
                            }
                            // The next-level detail is created even if the current one failed; a
                            // null here makes SetEffect log an error and push nothing.
                            mNext = mainCityData.detailFactory.Create(sBuildInfo.mBuildType, sBuildInfo.mBuildLevel + 1);
                            if (mNext != null)
                            {
                                mNext.AddEventListener(BaseBuildDetail.OnFinishInit, OnFinishInit);
                            }
                            else
                            {
                                LogHelper.LogError("Can't found Next Build BuildDetail ,this Build ID is ", mBuildID, "this Build Type", sBuildInfo.mBuildType);
                            }
                        }
                        else
                        {
                            LogHelper.LogError("Can't found Build SBuildingInfo ,this Build ID is ", mBuildID);
                            return;
                        }

                    }
                    else
                    {
                        // New building: only the level 1 detail is needed, and its values are
                        // shown against a Current of "0".
                        mNext = mainCityData.detailFactory.Create(mBuildType, 1);
                        if(mNext != null)
                        {
                            mNext.AddEventListener(BaseBuildDetail.OnFinishInit, OnFinishInit);
                        }
                        else
                        {
                            // With no detail to wait for, SetEffect runs at once and yields an
                            // empty list, which is pushed only if a panel is already held.
                            SetEffect();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by both details, so SetEffect can run once per detail plus once per panel show;
        /// each run rebuilds every row from scratch.
        /// </summary>
        private void OnFinishInit(BubbleEventBase bEvent)
        {
            SetEffect();
        }

        private void OnPanelShowHanlder(BubbleEventBase bEvent)
        {
            SetEffect();
        }

        /// <summary>
        /// Builds one BuildLevelUpEffect row per property name, keyed by name so a property found
        /// in both details becomes a single row. For example, current [Attack=5] and next
        /// [Attack=6, Defense=3] give Attack 5 to 6, and Defense with an empty Current and a Next
        /// of 3.
        /// </summary>
        private void SetEffect()
        {
            Dictionary<string, BuildLevelUpEffect> effects = new Dictionary<string, BuildLevelUpEffect>();
            effects.Clear();
            if (mType == BuildUpGrade.Upgrade)
            {
                // With no current detail the method logs an error and returns, so the panel keeps
                // its previous rows.
                if(mCurrent !=null)
                {
                    List<BuildCurrentDetailsItemCellData> currents = mCurrent.GetCurrent();
                    if (currents != null && currents.Count > 0)
                    {
                        BuildCurrentDetailsItemCellData current = null;
                        for (int i = 0; i < currents.Count; i++)
                        {
                            current = currents[i];
                            if (current != null)
                            {
                                // A name repeated within one list overwrites the earlier value
                                // instead of adding a second row.
                                if (!effects.ContainsKey(current.Name))
                                {
                                    BuildLevelUpEffect effect = new BuildLevelUpEffect();
                                    effect.PropName = current.Name;
                                    effect.Current = current.CurrentVaule;
                                    effect.Next = string.Empty;
                                    effects.Add(effect.PropName, effect);
                                }
                                else
                                {
                                    effects[current.Name].Current = current.CurrentVaule;
                                }
                            }
                        }
                    }
                    if(mNext != null)
                    {
                        List<BuildCurrentDetailsItemCellData> nexts = mNext.GetCurrent();
                        if (nexts != null && nexts.Count > 0)
                        {
                            BuildCurrentDetailsItemCellData next = null;
                            for (int i = 0; i < nexts.Count; i++)
                            {
                                next = nexts[i];
                                if (next != null)
                                {
                                    // Names found only at the next level get an empty Current.
                                    if (!effects.ContainsKey(next.Name))
                                    {
                                        BuildLevelUpEffect effect = new BuildLevelUpEffect();
                                        effect.PropName = next.Name;
                                        effect.Current = string.Empty;
                                        effect.Next = next.CurrentVaule;
                                        effects.Add(effect.PropName, effect);
                                    }
                                    else
                                    {
                                        effects[next.Name].Next = next.CurrentVaule;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When the next detail returns no values, every row's Next is set to
                            // empty.
                            foreach (string key in effects.Keys)
                            {
                                effects[key].Next = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        // A missing next detail logs an error and returns without pushing, even
                        // though the current values were gathered.
                        LogHelper.LogError("Can't found Build Details ,this Build ID is ", mBuildID, "this Build Level");
                        return;
                    }
                }
                else
                {
                    LogHelper.LogError("Can't found Build SBuildingInfo ,this Build ID is ", mBuildID);
                    return;
                }
               
            }
            else
            {
                // Build mode reads only the level 1 detail; if it is null the dictionary stays
                // empty and an empty list is pushed.
                if (mNext != null)
                {
                    List<BuildCurrentDetailsItemCellData> currents = mNext.GetCurrent();
                    if (currents != null && currents.Count > 0)
                    {
                        BuildCurrentDetailsItemCellData current = null;
                        for (int i = 0; i < currents.Count; i++)
                        {
                            current = currents[i];
                            if (current != null)
                            {
                                if (!effects.ContainsKey(current.Name))
                                {
                                    BuildLevelUpEffect effect = new BuildLevelUpEffect();
                                    effect.PropName = current.Name;
                                    // Current is the literal "0" because the building does not
                                    // exist yet.
                                    effect.Current = "0";
                                    effect.Next = current.CurrentVaule;
                                    effects.Add(effect.PropName, effect);
                                }
                                else
                                {
                                    effects[current.Name].Next = current.CurrentVaule;
                                }
                            }
                        }
                    }
                }
            }

            List<BuildLevelUpEffect> datas = new List<BuildLevelUpEffect>();
            foreach(KeyValuePair<string,BuildLevelUpEffect> temp in effects)
            {
                datas.Add(temp.Value);
            }

            if (mPanel != null)
            {
                mPanel.SetEffect(datas);
            }
        }

        /// <summary>
        /// Reads the type, the ID and the mode, reloads the details, then refreshes the panel view.
        /// </summary>
        private void FreshUpPanel(VarStore varStore)
        {
            // Same three-int layout as in Start, read from position 0.
            varStore.Position = 0;
            mBuildType = varStore.GetInt();
            mBuildID = varStore.GetInt();
            mType = (BuildUpGrade)varStore.GetInt();

            // Old details are unhooked before they are destroyed, so their late OnFinishInit
            // events cannot overwrite the rows for the new building.
            if(mCurrent != null)
            {
                mCurrent.RemoveEventListener(BaseBuildDetail.OnFinishInit, OnFinishInit);
                mCurrent.Destroy();
                mCurrent = null;
            }
            if(mNext != null)
            {
                mNext.RemoveEventListener(BaseBuildDetail.OnFinishInit, OnFinishInit);
                mNext.Destroy();
                mNext = null;
            }
            CreatBuildDeatils();

            if(mPanel!= null)
            {
                mPanel.OnShow(varStore);
            }
        }

        /// <summary>
        /// Reloads this panel for another building: the event's data, which FreshUpPanel reads with
        /// the same layout as the Start store, is passed on through API.NextFrame instead of being
        /// handled immediately.
        /// </summary>
        private void OnClickUpgradeOther(BubbleEventBase bEvent)
        {
            if(bEvent!= null)
            {
                BubbleEvent evnet = bEvent as BubbleEvent;
                if(evnet != null)
                {
                    API.NextFrame.Add(2, NextFrameUp, evnet.data);
                }
            }
        }

        private void NextFrameUp(VarStore varStore)
        {
            FreshUpPanel(varStore);
        }

        /// <summary>
        /// Closes this service first; opening the speed-up panel with the event's data is deferred
        /// through API.NextFrame.
        /// </summary>
        private void OnClickSpeedUpOther(BubbleEventBase bEvent)
        {
            if(bEvent!= null)
            {
                BubbleEvent evnet = bEvent as BubbleEvent;
                if(evnet != null)
                {
                    API.UIService.Close<UpgradeBuildPanelService>();
                    API.NextFrame.Add(2, NextFrameOpen, evnet.data);
                }
            }
        }

        private void NextFrameOpen(VarStore varStore)
        {
            API.UIService.Open<BuildSpeedUpPanelService>(varStore);
        }

        /// <summary>
        /// Event data holds a bool saying whether the action is allowed, followed by a string key
        /// for the refusal reason; events with empty or missing data are ignored.
        /// </summary>
        private void OnClickUpgradeBuild(BubbleEventBase bEvent)
        {
            BubbleEvent evnet = bEvent as BubbleEvent;
            if(evnet != null)
            {
                if(evnet.data !=null && evnet.data.GetCount() > 0)
                {
                    evnet.data.Position = 0;
                    bool isOk = evnet.data.GetBool();
                    string noOKReason = evnet.data.GetString();
                    if(isOk)
                    {
                        // Build mode sends the request with no level check.
                        if(mType == BuildUpGrade.Build)
                        {
                            VarStore msgData = VarStore.CreateVarStore();

                            // Message layout, the same as in the upgrade branch: int 1, building
                            // type, building ID, then the city UID.
                            msgData.AddInt(1);
                            msgData.AddInt(mBuildType);
                            msgData.AddInt(mBuildID);
                            msgData.AddString(GetCityUID());

                            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING, msgData);
                        }
                        else
                        {
                            if (API.DataService.StateRunning<MainCityDataService>())
                            {
                                MainCityDataService mainCityData = API.DataService.Get<MainCityDataService>();
                                if (mainCityData != null)
                                {
                                    SBuildingInfo sBuildInfo = mainCityData.GetSBuildingInfo(mBuildID);
                                    if(sBuildInfo != null)
                                    {
                                        // Only buildings of type 1 are checked against the world
                                        // trend cap. With a cap of 10, a level 10 building is
                                        // refused with a message box, while a level 9 building's
                                        // request is sent.
                                        if (sBuildInfo.mBuildType == 1 && sBuildInfo.mBuildLevel >= MaxLevleByWorldTreend)
                                        {
                                            // The text key is filled with the trend name, which is
                                            // empty without a world trend, and the cap.
                                            string trendDescript = API.Text.GetUIString("UIWorldTrendBuildLevel", GetTrendName(), MaxLevleByWorldTreend);
                                            API.CommonUI.ShowMsgBox(trendDescript, MessageBoxType.OK);
                                        }
                                        else
                                        {
                                            VarStore msgData = VarStore.CreateVarStore();

                                            msgData.AddInt(1);
                                            msgData.AddInt(mBuildType);
                                            msgData.AddInt(mBuildID);
                                            msgData.AddString(GetCityUID());

                                            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_BUILDING, msgData);
                                        }
                                    }
                                    else
                                    {
                                        LogHelper.LogError("Can't find Build , this Build ID is ", mBuildID);
                                    }
                                    
                                }
                            }
                        }

       
                    }
                    else
                    {
                        // The reason string is used as a UI text key and looked up before it is
                        // shown.
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString(noOKReason), MessageBoxType.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no world trend service was found.
        /// </summary>
        private string GetTrendName()
        {
            if(worldTrend != null)
            {
                return worldTrend.GetTrendName();
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取当前的城市UID
        /// </summary>
        /// <returns></returns>
        private string GetCityUID()
        {
            // Falls back to an empty string when the main city scene service is not running, and
            // that empty value is sent to the server as is.
            if(API.SceneService.StateRunning<MainCitySceneService>())
            {
                return API.SceneService.Get<MainCitySceneService>().CityUID;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unhooks and destroys both details, removes the five panel listeners and hides the panel;
        /// releasing the panel is left to Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if(mCurrent != null)
                {
                    mCurrent.RemoveEventListener(BaseBuildDetail.OnFinishInit, OnFinishInit);
                    mCurrent.Destroy();
                }

                if(mNext != null)
                {
                    mNext.RemoveEventListener(BaseBuildDetail.OnFinishInit, OnFinishInit);
                    mNext.Destroy();
                }

                mBuildType = 0;
                mBuildID = 0;

                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

                    mPanel.RemoveEventListener(UpgradeBuildPanel.ClickUpgradeBuild_Self, OnClickUpgradeBuild);


                    mPanel.RemoveEventListener(UpgradeBuildPanel.DoSpeedUp_Other, OnClickSpeedUpOther);

                    mPanel.RemoveEventListener(UpgradeBuildPanel.DoUpgrade_Other, OnClickUpgradeOther);

                    mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShowHanlder);
                }

                Helper.GUI.HidePanel<UpgradeBuildPanel>();

        
                return true;
            }

            return false;
        }

        /// <summary>
        /// Destroys the panel and drops the reference; the detail objects are handled by Stop.
        /// </summary>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                mBuildType = 0;
                mBuildID = 0;
                Helper.GUI.DestroyPanel<UpgradeBuildPanel>();
                mPanel = null;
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

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<UpgradeBuildPanelService>();
        }
    }
}
