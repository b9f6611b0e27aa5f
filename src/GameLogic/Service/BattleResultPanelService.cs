/*
 * Drives the post-battle result panel and decides where the player goes when it closes. Start
 * expects a store with FightTurnSceneData at index 0 and a BattleReportUnit at index 1. It shows
 * the panel with that store and binds its close and turn-scene-close events. Turn-scene close
 * closes this service first and routes by report origin and open type, then always sends
 * Fight_Result_Close. Stop hides the panel and drops the reference, and Destroy destroys it. Hide
 * and Show toggle the panel's prefab directly while a panel exists.
 */
using System.Text;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Service
{
    public class BattleResultPanelService : BaseService
    {
        FightTurnSceneData mFightTurnSceneData;
        BattleReportUnit mSelectUnitdata;
        BattleResultPanel mPanel;
        ArenaBattleReportOverViewPanelService mArenaBattleReportOverViewPanelService;
        public BattleResultPanelService()
            : base()
        {
        }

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
                // The store is read without a null check, so Start requires a store. Wrong types
                // at index 0 or 1 just leave the fields null.
                mFightTurnSceneData = varStore.GetObject(0) as FightTurnSceneData;
                mSelectUnitdata = varStore.GetObject(1) as BattleReportUnit;
                mPanel = Helper.GUI.ShowPanel<BattleResultPanel>(varStore);
                mPanel.AddEventListener((int)BattleResultPanel.PanelEventId.Close, OnCloseHandler);
                mPanel.AddEventListener((int)BattleResultPanel.PanelEventId.TurnSceneClose, OnTurnSceneCloseHandler);

                return true;
            }
            return false;
        }



        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mArenaBattleReportOverViewPanelService != null)
                {
                    mArenaBattleReportOverViewPanelService.RemoveEventListener((int)ArenaBattleReportOverViewPanel.PanelEventId.Close, ArenaBattleReportOverViewPanelClose);
                }
                // Stop uses mPanel without a check, so it relies on Start having shown the panel.
                mPanel.RemoveEventListener((int)BattleResultPanel.PanelEventId.Close, OnCloseHandler);
                mPanel.RemoveEventListener((int)BattleResultPanel.PanelEventId.TurnSceneClose, OnTurnSceneCloseHandler);
                Helper.GUI.HidePanel<BattleResultPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<BattleResultPanel>();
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

        void OnCloseHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            API.UIService.Close<BattleResultPanelService>();
        }

        void OnTurnSceneCloseHandler(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            Civilization.Launch.Helpers.LogHelper.Log(" OnTurnSceneCloseHandler 100");

            // If either piece of data is missing, the click does nothing. The service stays open
            // and Fight_Result_Close is not sent.
            if (mFightTurnSceneData == null || mSelectUnitdata == null)
                return;

            Civilization.Launch.Helpers.LogHelper.Log(" OnTurnSceneCloseHandler 200");
            API.UIService.Close<BattleResultPanelService>();
            // Arena reports return to the main city. If the previous scene was the main city, it
            // re-enters the city at the castle position parsed from the game config. Otherwise it
            // requests a scene switch whose store holds the scene type, then the main city's x and
            // y, in that order.
            if (mFightTurnSceneData.mReportFrom == ReportFrom.ArenaBattle)
            {
                Civilization.Launch.Helpers.LogHelper.Log(" OnTurnSceneCloseHandler 300");
                if (API.Scene.PrevSceneType == SceneManager.SceneType.MainCityScene)
                {
                    var castlePos = API.StringHelper.ParseVector3(API.Text.GetGameConfigString(Define.GameConfigDefine.MainCityCastlePos));
                    API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, castlePos);
                }
                else
                {
                    var varStore = VarStore.CreateVarStore();
                    varStore.AddInt((int)SceneManager.SceneType.MainCityScene);
                    varStore.AddInt(API.Role.MainCityPos.x);
                    varStore.AddInt(API.Role.MainCityPos.y);
                    API.Event.Send(Civilization.Launch.Event.EventDefine.Scene_Switch, varStore);
                }
            }
            else
            {
                Civilization.Launch.Helpers.LogHelper.Log(API.StringHelper.StringBuilder(" OnTurnSceneCloseHandler 400, mFightTurnSceneData.mOpenType: ", mFightTurnSceneData.mOpenType.ToString()));
                // None and GeneralChallenge run the turn-scene action on the data. OverView opens
                // the overview service, and ReportPanel and FormationChallenge open the report
                // service. Each of those gets the same pair, scene data at 0 and report unit at 1,
                // which the overview's Start and RefreshPanel read. Any other value opens nothing.
                switch (mFightTurnSceneData.mOpenType)
                {
                    case FightTurnSceneData.OpenType.None:
                        mFightTurnSceneData.DoTurnScene();
                        break;
                    case FightTurnSceneData.OpenType.OverView:
                        VarStore store = VarStore.CreateVarStore();
                        store.AddObject(mFightTurnSceneData);
                        store.AddObject(mSelectUnitdata);
                        API.UIService.Open<BattleOverViewPanelService>(store);
                        break;
                    case FightTurnSceneData.OpenType.ReportPanel:
                        VarStore reportPanelStore = VarStore.CreateVarStore();
                        reportPanelStore.AddObject(mFightTurnSceneData);
                        reportPanelStore.AddObject(mSelectUnitdata);
                        API.UIService.Open<BattleReportPanelService>(reportPanelStore);
                        break;
                    case FightTurnSceneData.OpenType.GeneralChallenge:
                        mFightTurnSceneData.DoTurnScene();
                        break;
                    case FightTurnSceneData.OpenType.FormationChallenge:
                        VarStore formationReportStore = VarStore.CreateVarStore();
                        formationReportStore.AddObject(mFightTurnSceneData);
                        formationReportStore.AddObject(mSelectUnitdata);
                        API.UIService.Open<BattleReportPanelService>(formationReportStore);
                        break;
                }
                


            }
            // This is sent after both branches, once the service has already been closed.
            API.Event.Send(Civilization.Launch.Event.EventDefine.Fight_Result_Close, null);

        }

        void ArenaBattleReportOverViewPanelClose(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            if (API.Scene.PrevSceneType == SceneManager.SceneType.MainCityScene)
            {
                var castlePos = API.StringHelper.ParseVector3(API.Text.GetGameConfigString(Define.GameConfigDefine.MainCityCastlePos));
                API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, castlePos);
            }
            else
            {
                var varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)SceneManager.SceneType.MainCityScene);
                varStore.AddInt(API.Role.MainCityPos.x);
                varStore.AddInt(API.Role.MainCityPos.y);
                API.Event.Send(Civilization.Launch.Event.EventDefine.Scene_Switch, varStore);
            }
        }

        /// <summary>
        /// While a panel exists, only its prefab is deactivated and the base Hide is skipped. Show
        /// mirrors this.
        /// </summary>
        public override bool Hide()
        {
            if (mPanel != null)
            {
                mPanel.UIPrefab.SetActive(false);
                return true;
            }
            return base.Hide();
        }

        public override bool Show()
        {
            if (mPanel != null)
            {
                mPanel.UIPrefab.SetActive(true);
                return true;
            }
            return base.Show();
        }
    }
}
