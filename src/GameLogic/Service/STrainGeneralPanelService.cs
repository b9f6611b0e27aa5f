/*
 * Opens the general-training panel once the world trend has reached the emperor era, and sends a
 * training request to the server when a general is picked on it. Create refuses to build the
 * service earlier in the game and shows a hint instead. Start shows the panel and registers four
 * panel listeners, a custom network callback and a global general-change event. Stop removes every
 * one of these, so a Start/Stop pair leaves no handler behind. A button click turns into a
 * CHALLENGE_MSG carrying the training sub-id and the chosen key. General add, remove and update
 * events refresh the panel while it is open.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Logic;
using Civilization.Logic.InnerCity;
using System;
using UnityEngine;

namespace Civilization.GameLogic.Service {
    public class STrainGeneralPanelService : BaseService {

        /// <summary>
        /// Sub-message ids written as the first int of an outgoing CHALLENGE_MSG payload; the
        /// server tells message kinds apart by this value.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_CHALLENGE_MSG_HERO_TRAIN = 0,
        };

        /// <summary>
        /// Sub-message ids read back from incoming CHALLENGE_MSG payloads.
        /// </summary>
        public enum SC_SUB_MSG
        {
            SC_CHALLENGE_MSG_HERO_TRAIN = 0,
        };

        /// <summary>
        /// Null until Start shows the panel, and cleared again by Destroy; handlers test it before
        /// using the panel.
        /// </summary>
        private STrainGeneralPanel mSTrainGeneralPanel;
        private General mGeneral;

        public STrainGeneralPanelService()
        {

        }

        /// <summary>
        /// Returns false, so no service is created, when the trend data exists and the current era
        /// is below the emperor era. For example, an earlier era shows the UI_STrainCondTips text
        /// and stops here. If the trend service is missing, the era check is skipped altogether.
        /// </summary>
        public override bool Create()
        {
            WorldTrendDataService trendDataService = API.DataService.Get<WorldTrendDataService>();
            if (trendDataService != null && (int)trendDataService.CurAgeId < (int)WorldTrendHelper.EraIndex.ERA_INDEX_EMPEROR)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_STrainCondTips"), Lanuch.SystemText.SystemType.Text, false);
                return false;
            }
            return base.Create() ? true : base.Create();
        }

        /// <summary>
        /// Panel listeners are added only when the panel came back non-null. The network callback
        /// and the general-change event are registered either way.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mSTrainGeneralPanel = Helper.GUI.ShowPanel<STrainGeneralPanel>(null);
                if (mSTrainGeneralPanel != null)
                {
                    mSTrainGeneralPanel.AddEventListener((int)EventID.CLOSE_PANEL_UI, OnPanelClose);
                    mSTrainGeneralPanel.AddEventListener((int)EventID.RET_SELECT_HERO, OnSelectGeneralBack);
                    mSTrainGeneralPanel.AddEventListener((int)EventID.BTN_PANEL_ON_SHOW, OnSTrainGeneralPanelOnShow);
                    mSTrainGeneralPanel.AddEventListener((int)EventID.SINGLE_BTN_SELECT_CLICK, OnSingleBtnClick);
                }

                API.Recived.RegistCustomCallback((int)NetMsgIn.CHALLENGE_MSG, OnHeroCardInfoHandler);

                API.Event.Add(Launch.Event.EventDefine.GeneralInfoDataView_Change, OnChangeGeneral);

                return true;
            }
            return base.Start(varStore);
        }

        /// <summary>
        /// The removals mirror the registrations in Start one for one. A handler left registered
        /// would fire again after a later Start added it a second time.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mSTrainGeneralPanel != null)
                {
                    mSTrainGeneralPanel.RemoveEventListener((int)EventID.CLOSE_PANEL_UI, OnPanelClose);
                    mSTrainGeneralPanel.RemoveEventListener((int)EventID.RET_SELECT_HERO, OnSelectGeneralBack);
                    mSTrainGeneralPanel.RemoveEventListener((int)EventID.BTN_PANEL_ON_SHOW, OnSTrainGeneralPanelOnShow);
                    mSTrainGeneralPanel.RemoveEventListener((int)EventID.SINGLE_BTN_SELECT_CLICK, OnSingleBtnClick);
                    // Stop only hides the panel; destroying it is left to Destroy.
                    Helper.GUI.HidePanel<STrainGeneralPanel>();
                }

                API.Recived.UnRegistCustomCallback((int)NetMsgIn.CHALLENGE_MSG, OnHeroCardInfoHandler);
                API.Event.Remove(Launch.Event.EventDefine.GeneralInfoDataView_Change, OnChangeGeneral);
                return true;
            }
            return base.Stop();
        }

        /// <summary>
        /// Stop runs before Start so the listeners are detached before they are attached again, and
        /// the panel is shown anew with no VarStore.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start(null);
                return true;
            }
            return base.Reset();
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mSTrainGeneralPanel != null)
                {
                    Helper.GUI.DestroyPanel<STrainGeneralPanel>();
                    // Clearing the reference makes the handler null checks skip the destroyed
                    // panel.
                    mSTrainGeneralPanel = null;
                }

                return true;
            }
            return base.Destroy();
        }

        /// <summary>
        /// The event data holds a view mode as an int in slot 0 and, for updates, a General object
        /// in slot 1. An update redraws only that general's item. An add or remove rebuilds the
        /// whole panel UI, because the list of generals itself changed.
        /// </summary>
        private void OnChangeGeneral(ObjectEvent oEvent)
        {
            VarStore var = oEvent.data;
            if (var != null)
            {
                Core.Net.ViewMode viewmode = (Core.Net.ViewMode)var.GetInt(0);
                if (viewmode == Core.Net.ViewMode.UPDATEVIEWOBJ)
                {
                    General model = var.GetObject(1) as General;
                    if (model != null && mSTrainGeneralPanel != null)
                    {
                        mSTrainGeneralPanel.UpdateGeneralItem(model);
                    }
                }
                else if (viewmode == Core.Net.ViewMode.ADDVIEWOBJ || viewmode == Core.Net.ViewMode.REMOVEOBJ)
                {
                    mSTrainGeneralPanel.OnUpdateUI();
                }
            }
        }

        private void OnHeroCardInfoHandler(VarStore args)
        {
            // Setting Position to 2 skips the first two entries of the message, so the next read
            // returns the sub-message id.
            args.Position = 2;
            SC_SUB_MSG subMsg = (SC_SUB_MSG)args.GetInt();
            switch (subMsg)
            {
                case SC_SUB_MSG.SC_CHALLENGE_MSG_HERO_TRAIN:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Slot 0 of the button event data is read as the key string. The payload is built as
        /// sub-id first, then key, matching the layout of the CS_SUB_MSG ids.
        /// </summary>
        public void OnSingleBtnClick(BubbleEventBase bEvent)
        {
            String strResult = String.Empty;
            BubbleEvent e = bEvent as BubbleEvent;
            if (e != null && e.data != null)
            {
                String strGUIDKey = e.data.GetString(0);

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)CS_SUB_MSG.CS_CHALLENGE_MSG_HERO_TRAIN);
                varStore.AddString(strGUIDKey);

                Helper.Net.SendCustom((int)NetMsgOut.CHALLENGE_MSG, varStore);
            }
        }

        private void OnSTrainGeneralPanelOnShow(BubbleEventBase bEvent)
        {

        }

        private void OnPanelClose(BubbleEventBase bEvent)
        {
            // Closing goes through the UI service rather than calling Stop here directly.
            API.UIService.Close<STrainGeneralPanelService>();
        }

        private void OnSelectGeneralBack(BubbleEventBase bEvent)
        {

        }

        /// <summary>
        /// Maps a general's soldier type to a reserve build type: footman gives infantry, rider
        /// gives cavalry and archer gives archer. A null general or any other soldier value falls
        /// back to infantry.
        /// </summary>
        private BuildType GetGeneralBuildType(General general)
        {
            BuildType buildType = BuildType.BUILD_TYPE_REDIF_INFANTRY;
            if (general != null)
            {
                if (general.nSoldier == (int)Civilization.Launch.Define.GameDefine.SoldierType.SOLDIER_TYPE_FOOTMAN)
                {
                    buildType = BuildType.BUILD_TYPE_REDIF_INFANTRY;
                }
                else if (general.nSoldier == (int)Civilization.Launch.Define.GameDefine.SoldierType.SOLDIER_TYPE_RIDER)
                {
                    buildType = BuildType.BUILD_TYPE_REDIF_CAVALRY;
                }
                else if (general.nSoldier == (int)Civilization.Launch.Define.GameDefine.SoldierType.SOLDIER_TYPE_ARCHER)
                {
                    buildType = BuildType.BUILD_TYPE_REDIF_ARCHER;
                }
            }
            return buildType;
        }
    }
}
