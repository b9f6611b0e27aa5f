/*
 * Runs the hero level-up panel for one general: it passes the panel's add-experience requests to
 * the server and reacts to general data changes. Start takes the General from slot 0 of the
 * arguments and listens both to panel events and to the global GeneralInfoDataView_Change event.
 * When the panel reports it is showing, its maximum level is set from WorldTrendDataService. A
 * data change for the same general closes the service if the level changed. Otherwise a change in
 * experience or maximum experience refreshes the panel and plays its effect.
 */
using System;
using System.Collections.Generic;

using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Net;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Core;

using Civilization.GameLogic.ServerData;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Manager;
namespace Civilization.GameLogic.Service
{
    public class HeroLevelUpPanelService : BaseService
    {
        #region member
        private HeroLevelUpPanel mPanel = null;
        /// <summary>
        /// A snapshot of the general, compared against incoming updates. It is replaced only when
        /// an update changes experience without changing level.
        /// </summary>
        private General mGeneral = null;
        #endregion

        #region Public API
        public HeroLevelUpPanelService() { }
        #endregion

        #region Private API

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
                mGeneral = varStore.GetObject(0) as General;
                mPanel = Helper.GUI.ShowPanel<HeroLevelUpPanel>(varStore);
                mPanel.AddEventListener(EventDefine.HeroLevelUpPanel_UpdateMax, OnPanelShow);
                mPanel.AddEventListener(EventDefine.HeroLevelUpPanel_AddExp, OnClickLevelUp);
                mPanel.AddEventListener(EventDefine.Eventdefine_CloseWindow, OnCloseHandler);
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 升级面板显示时候要求把最大等级刷新
        /// </summary>
        void OnPanelShow(BubbleEventBase bEvent)
        {
            // The maximum level is set only while WorldTrendDataService is running; otherwise the
            // panel keeps whatever it had.
            if (mPanel != null && API.DataService.StateRunning<WorldTrendDataService>())
            {
                WorldTrendDataService dataSource = API.DataService.Get<WorldTrendDataService>();
                if (dataSource != null)
                {
                    mPanel.SetMaxLevel(dataSource.MaxPlayerLevelLimit);
                }
            }
        }
        public override bool Stop()
        {
            if (base.Stop())
            {
                // The global event is removed along with the panel listeners, so no change
                // notifications arrive after Stop.
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                mPanel.RemoveEventListener(EventDefine.HeroLevelUpPanel_UpdateMax, OnPanelShow);
                mPanel.RemoveEventListener(EventDefine.Eventdefine_CloseWindow, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.HeroLevelUpPanel_AddExp, OnClickLevelUp);
                Helper.GUI.HidePanel<HeroLevelUpPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroLevelUpPanel>();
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
            API.UIService.Close<HeroLevelUpPanelService>();
        }

        private void OnClickLevelUp(BubbleEventBase bEvent)
        {
            UIEvent eAddStar = bEvent as UIEvent;
            if (eAddStar != null)
            {
                VarStore vs = VarStore.CreateVarStore();
                // The sub-operation goes first and the panel's event data is appended unchanged
                // after it.
                vs.AddInt((int)C2S_General.CG_ADD_EXP);
                vs.Append(eAddStar.data);
                Helper.Net.SendCustom(C2S.CS_GENERAE_OPERATION, vs);
            }
        }

        void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                int mode = oEvent.data.GetInt(0);
                General general = oEvent.data.GetObject(1) as General;
                // Only UPDATEVIEWOBJ events for the general with the same strUID are handled;
                // other modes and other generals are ignored.
                if (mode == (int)ViewMode.UPDATEVIEWOBJ && general.strUID.Equals(mGeneral.strUID))
                {
                    bool isUpdate = false;
                    if (general.lExp != mGeneral.lExp)
                    {
                        isUpdate = true;
                    }
                    if (general.lMaxExp != mGeneral.lMaxExp)
                    {
                        isUpdate = true;
                    }
                    // A level change closes the service whatever the experience did. For example,
                    // level 5 going to 6 closes it even if lExp is unchanged.
                    if (general.nLevel != mGeneral.nLevel)
                    {
                        API.UIService.Close<HeroLevelUpPanelService>();
                    }
                    else if (isUpdate)
                    {
                        if (mPanel != null)
                        {
                            mPanel.UpdateHeroLevel();
                            mPanel.PlayEffect();
                        }
                        // The new general becomes the baseline. For example, after lExp goes from
                        // 100 to 150, the next update is compared with 150.
                        mGeneral = general;
                    }
                }
            }
        }
        #endregion
    }
}
