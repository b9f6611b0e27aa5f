/*
 * Shows the preview of one arena battle report and handles its buttons. Start keeps the report
 * passed in and opens the panel. When the panel signals it is shown, the detail is requested from
 * BattleArenaDataService. The detail comes back as a global event, which stores it, replaces the
 * report with the one it carries and refreshes the panel. From there the player can replay the
 * battle, close the preview through an event raised to whoever listens to this service, or share
 * the report to chat, which needs both the report and its detail.
 */
using System.Text;
using Civilization.Launch.Event;

/// <summary>
/// 竞技场战报预览面板
/// </summary>

using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.Fight;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Lanuch;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Scene;
using Civilization.Core.Event;
using Civilization.GameLogic.Task;
using Civilization.GameLogic.Chat;

namespace Civilization.GameLogic.Service
{
    public class ArenaBattleReportOverViewPanelService : BaseService
    {

        private ArenaBattleReportOverViewPanel mPanel;
        private BattleReportUnit mBattleReportUnit;
        private ArenaBattleReportItemDetailData mArenaBattleReportItemDetailData;

        public ArenaBattleReportOverViewPanelService() : base() { }

        /// <summary>
        /// Fetched anew on every access with no running-state check, so callers test the result for
        /// null.
        /// </summary>
        private BattleArenaDataService mBattleArenaDataService
        {
            get
            {
                return API.DataService.Get<BattleArenaDataService>();
            }
        }

        public override bool Create()
        {
            return base.Create();
        }

        /// <summary>
        /// The report comes from object 0 when a store is given; a null store keeps whatever report
        /// is already held, which Reset relies on. The panel itself gets no store, so its content
        /// arrives only through FreshUIData.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (varStore != null)
                {
                    mBattleReportUnit = varStore.GetObject(0) as BattleReportUnit;
                }
                mPanel = Helper.GUI.ShowPanel<ArenaBattleReportOverViewPanel>((VarStore)null);
                if (mPanel != null)
                {
                    mPanel.AddEventListener(ArenaBattleReportOverViewPanel.CLICK_MOVIE_BTN, ClickMovieBtn);
                    mPanel.AddEventListener(ArenaBattleReportOverViewPanel.OnArenaBattleReportOverViewPanelShow, OnPanelShow);
                    mPanel.AddEventListener(ArenaBattleReportOverViewPanel.OnClickCloseBtnEvent, OnClickCloseBtn);
                    mPanel.AddEventListener(ArenaBattleReportOverViewPanel.OnClickShareBtnEvent, OnClickShareBtn);
                }
                // Added on each Start and removed in Stop, so detail replies reach this service
                // only while it runs.
                API.Event.Add(EventDefine.ArenaBattleReportItemDetailDataBack, ArenaBattleReportItemDetailDataBack);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The panel is destroyed here, not merely hidden, so every Start builds it again.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(ArenaBattleReportOverViewPanel.CLICK_MOVIE_BTN, ClickMovieBtn);
                    mPanel.RemoveEventListener(ArenaBattleReportOverViewPanel.OnArenaBattleReportOverViewPanelShow, OnPanelShow);
                    mPanel.RemoveEventListener(ArenaBattleReportOverViewPanel.OnClickCloseBtnEvent, OnClickCloseBtn);
                    mPanel.RemoveEventListener(ArenaBattleReportOverViewPanel.OnClickShareBtnEvent, OnClickShareBtn);
                    Helper.GUI.DestroyPanel<ArenaBattleReportOverViewPanel>();
                    mPanel = null;
                }
                API.Event.Remove(EventDefine.ArenaBattleReportItemDetailDataBack, ArenaBattleReportItemDetailDataBack);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restarts by stopping and then starting with a null store, so the held report survives
        /// and its detail is requested again when the rebuilt panel shows.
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
            return base.Destroy();
        }

        /// <summary>
        /// Requests the detail for the held report and its player id; nothing is sent until a
        /// report is held.
        /// </summary>
        private void OnPanelShow(BubbleEventBase bEvent)
        {
            if (mBattleArenaDataService != null && mBattleReportUnit != null)
            {
                mBattleArenaDataService.RequestBattleArenaReportDetail(mBattleReportUnit, mBattleReportUnit.playerID);
            }
        }

        /// <summary>
        /// The report carried in the detail replaces the one held, so a later share uses that copy.
        /// The panel receives the whole event store even when the detail object is missing.
        /// </summary>
        private void ArenaBattleReportItemDetailDataBack(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data != null)
            {
                mArenaBattleReportItemDetailData = bEvent.data.GetObject(0) as ArenaBattleReportItemDetailData;
                if (mArenaBattleReportItemDetailData != null)
                {
                    mBattleReportUnit = mArenaBattleReportItemDetailData.BattleReportItem;
                }
                if (mPanel != null)
                {
                    mPanel.FreshUIData(bEvent.data);
                }
            }
        }

        /// <summary>
        /// Marks the arena service as in a fight unless the chat panel is open. Then, only for a
        /// BubbleEvent, it closes this preview and either replays inside the current fight scene or
        /// asks for a scene switch with the event's data.
        /// </summary>
        private void ClickMovieBtn(BubbleEventBase bEvent)
        {
            if (API.DataService.StateRunning<BattleArenaDataService>() && !API.UIService.StateRunning<ChatPanelService>())
            {
                API.DataService.Get<BattleArenaDataService>().SetInFightState(true);
            }
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null)
            {
                API.UIService.Close<ArenaBattleReportOverViewPanelService>();
                if (API.Scene.CurSceneType == SceneManager.SceneType.FightScene)
                {
                    // 直接播放战报
                    API.Event.Send(EventDefine.Fight_Replay, null);
                }
                else
                {
                    API.Event.Send(EventDefine.Scene_Switch, evt.data);
                }
            }
        }

        /// <summary>
        /// Does not close the service itself; it raises the close event so the listener of this
        /// service decides how to close it.
        /// </summary>
        private void OnClickCloseBtn(BubbleEventBase bEvent)
        {
            BubbleEvent evt = new BubbleEvent(DispatchEventDefine.ArenaBattleReportOverViewPanelCloseEvent, null);
            DispatchEvent(evt);

        }

        /// <summary>
        /// Copies the report's fields into chat share data with ChatContentFrom set to 1. Nothing
        /// is shared until both the report and its detail are present.
        /// </summary>
        private void OnClickShareBtn(BubbleEventBase bEvent)
        {
            if (mBattleReportUnit != null && mArenaBattleReportItemDetailData != null)
            {
                BattleReprotChatData data = new BattleReprotChatData();
                data.SenderUID = API.Role.UniqueId;
                data.BattleUID = mBattleReportUnit.mstrBrrColUid;
                data.BattleType = mBattleReportUnit.mBrrSourceType;
                data.BattleSubType = mBattleReportUnit.mBrrColSubType;
                data.Result = mBattleReportUnit.mBrrColResult;
                data.D = mBattleReportUnit.mBattleDeltaTime;
                data.Attack = mBattleReportUnit.mstrBrrColRoleName;
                data.AttackGuild = mBattleReportUnit.mstrBrrColRoleGuildName;
                data.AttackHero = mBattleReportUnit.mstrBrrColRoleCmdr;
                data.AF = mBattleReportUnit.mBrrColRoleFormation;
                data.ASS = mBattleReportUnit.mBrrColRoleSolidersSum;
                data.Defend = mBattleReportUnit.mstrBrrColEnemyName;
                data.DefendGuild = mBattleReportUnit.mstrBrrColEnemyGuildName;
                data.DefendHero = mBattleReportUnit.mstrBrrColEnemyCmdr;
                data.DF = mBattleReportUnit.mBrrColEnemyFormation;
                data.DSS = mBattleReportUnit.mBrrColEnemySolidersSum;
                data.ChatContentFrom = 1;
                // Sharing stops with a notice when any of the detail's left army, right army or
                // result text is empty.
                if (string.IsNullOrEmpty(mArenaBattleReportItemDetailData.LeftArmyInfo) ||
                    string.IsNullOrEmpty(mArenaBattleReportItemDetailData.RightArmyInfo) ||
                    string.IsNullOrEmpty(mArenaBattleReportItemDetailData.ResultInfo))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UINoArmy002"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                    return;
                }
                string autoChatStr = API.Chat.ToJson(data);
                string msgString = API.StringHelper.StringBuilder('\x3', "BattleHead_", autoChatStr);
                var ruinsSrv = API.DataService.Get<RuinsBattleDataService>();
                // Battles at positions the ruins service reports as hidden cannot be shared; a
                // notice is shown instead.
                if (ruinsSrv.InvisiblePosInfo(mBattleReportUnit.mBrrColPosX,mBattleReportUnit.mBrrColPosY))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UI_IslandForbidden"), Civilization.Lanuch.SystemText.SystemType.Text, false);
                    return;
                }
                // The share panel is opened with a leading int followed by the share data object.
                VarStore param = VarStore.CreateVarStore();
                param.AddInt(2);
                param.AddObject(data);
                API.UIService.Open<SharePosSubPanelService>(param);
            }
        }
    }
}
