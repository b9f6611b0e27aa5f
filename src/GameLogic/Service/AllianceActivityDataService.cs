/*
 * Holds an AllianceActivityRecord so other code can look up activities by id and subscribe to
 * record changes, and drives the WaitforClearMapPanelService panel from the role's BlackCurTain
 * and BlackType properties. Create builds the record and hooks both property bindings, the world
 * map's init-finished event and the scene-switch event, all of which run OnBlackPropChange;
 * Destroy removes those hooks and destroys the record. Start queries the record and registers a
 * change callback, and Stop clears it and unregisters. OnBlackPropChange keeps one named countdown
 * that closes the panel when the BlackCurTain time is reached, and opens or reopens the panel
 * while that time is still ahead.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Service
{
    public class AllianceActivityDataService:BaseService
    {
        /// <summary>
        /// Shared name for checking, creating and destroying the countdown, so at most one timer
        /// under this name is kept.
        /// </summary>
        private const string BlackCurtainTimer = "BlackCurtainTimer";
        public List<AllianceActivity> AllianceActivityData
        {
            get
            {
                return mAllianceActivityRecord.Data;
            }
        }
        AllianceActivityRecord mAllianceActivityRecord;
        public AllianceActivityDataService()
        {

        }
        /// <summary>
        /// The loop has no break, so with duplicate ids the last matching row wins; null is
        /// returned when none match. It needs Create to have run, because the record is
        /// dereferenced without a null check.
        /// </summary>
        public AllianceActivity GetAllianceActivity(int id)
        {
            AllianceActivity act = null;
            for (int i = 0; i < mAllianceActivityRecord.Data.Count; i++)
            {
                if (mAllianceActivityRecord.Data[i].nID == id)
                {
                    act = mAllianceActivityRecord.Data[i];
                }
            }
            return act;
        }
        /// <summary>
        /// Calls made before Create or after Destroy are silently dropped by the null check.
        /// </summary>
        public void RegisterInnerSkinHandler(DelegateFunction<AllianceActivity> callback)
        {
            if (mAllianceActivityRecord != null)
            {
                mAllianceActivityRecord.RegistCallback(callback);
            }
        }
        public void UnregisterInnerSkinHandler(DelegateFunction<AllianceActivity> callback)
        {
            if (mAllianceActivityRecord != null)
            {
                mAllianceActivityRecord.UnRegistCallback(callback);
            }
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {

                if (mAllianceActivityRecord != null)
                {
                    // Start is where the data is queried, so each Reset, which runs Stop then
                    // Start, requests it again.
                    mAllianceActivityRecord.QueryData();
                    mAllianceActivityRecord.RegistCallback(OnInnerSkinRecordChange);
                }
                return true;
            }
            return false;
        }

        private void OnInnerSkinRecordChange(RecordMode mode, Record<AllianceActivity> record, AllianceActivity item, int row)
        {
          
        }

        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                if (mAllianceActivityRecord != null)
                {
                    mAllianceActivityRecord.Clear();
                    mAllianceActivityRecord.UnRegistCallback(OnInnerSkinRecordChange);
                }

                return true;
            }
            return false;
        }

        public override bool Create()
        {
            if (base.Create())
            {
                mAllianceActivityRecord = new AllianceActivityRecord();

                // Both properties share one handler, so a change to either recomputes the panel
                // and timer state from the current values of both.
                API.Role.BindProp("BlackCurTain", OnBlackPropChange);
                API.Role.BindProp("BlackType", OnBlackPropChange);
                Civilization.GameLogic.Scene.World.WorldMapManager.Instance.AddEventListener((int)TileMap.WorldMapEvent.WORLD_MAP_INIT_FINISHED, TileMapInitFinished);
                API.Event.Add(EventDefine.Scene_Switch, OnSwitchScene);

                return true;
            }

            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                API.Role.UnBindProp("BlackCurTain", OnBlackPropChange);
                API.Role.UnBindProp("BlackType", OnBlackPropChange);
                Civilization.GameLogic.Scene.World.WorldMapManager.Instance.RemoveEventListener((int)TileMap.WorldMapEvent.WORLD_MAP_INIT_FINISHED, TileMapInitFinished);
                API.Event.Remove(EventDefine.Scene_Switch, OnSwitchScene);
                if (mAllianceActivityRecord != null)
                {
                    mAllianceActivityRecord.Destory();
                    mAllianceActivityRecord = null;
                }

                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                Stop();
                Start();

                return true;
            }

            return false;
        }

        /// <summary>
        /// The map finishing its setup and a scene switch both re-check the same state, so the
        /// panel reflects the current values after either.
        /// </summary>
        private void TileMapInitFinished(BubbleEventBase bEvent)
        {
            OnBlackPropChange();
        }
        private void OnSwitchScene(Civilization.GameLogic.Event.ObjectEvent oEvent)
        {
            OnBlackPropChange();
        }
        private void OnBlackPropChange()
        {
            // Any running countdown is removed first, so each call starts again from a single
            // fresh timer based on the current values.
            if (Helper.Timer.IsHaveTimer(BlackCurtainTimer) == true)
            {
                Helper.Timer.DestroyTimer(BlackCurtainTimer);
            }
            //后台活动
            if (API.Role.BlackCurTain < API.GameTime.GetServerTimestamp || API.Role.BlackType <= 0)
            {
                // When the end time is already past or BlackType is zero or below, the panel is
                // closed and no timer is made. For example, BlackCurTain 1000 at server time 1200
                // closes the panel; an end time equal to the current time still goes on and
                // creates a zero-length timer.
                API.UIService.Close<WaitforClearMapPanelService>();
                return;
            }

            //创建消失定时器
            Helper.Timer.CreateNormalTimer(BlackCurtainTimer, API.Role.BlackCurTain - API.GameTime.GetServerTimestamp, BlackCurtainTimerHandler);

            // The countdown just created runs for the remaining time, for example end 1500 at
            // server time 1200 gives 300, and its handler closes the panel.
            if (API.UIService.StateRunning<WaitforClearMapPanelService>() == false)
            {
                API.UIService.Open<WaitforClearMapPanelService>();
            }
            else
            {
                // When the panel is already running, it is closed and opened again, and then
                // FreshUI is called so it shows the new values.
                API.UIService.Close<WaitforClearMapPanelService>();
                API.UIService.Open<WaitforClearMapPanelService>();
                API.UIService.Get<WaitforClearMapPanelService>().FreshUI();
            }
        }

        /// <summary>
        /// Runs when the countdown ends and closes the panel only if UIService is present.
        /// </summary>
        private void BlackCurtainTimerHandler(VarStore var)
        {
            if (API.UIService != null)
            {
                API.UIService.Close<WaitforClearMapPanelService>();
            }
        }
    }
}
