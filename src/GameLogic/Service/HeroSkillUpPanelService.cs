/*
 * Runs the hero skill level-up panel for one General taken from the start store's object. Start
 * shows the panel and subscribes to its close, level-up and get-way buttons, to hero cultivate
 * server replies and to general data change events. A level-up click goes to the server as a
 * HeroCardInfo custom message tagged with the skill-up sub-message, and the skill-up reply is read
 * back into the panel's skill level. Stop undoes each subscription Start made, hides the panel and
 * cancels any pending next-frame call. Destroy removes the panel itself.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class HeroSkillUpPanelService : BaseService
    {
        /// <summary>
        /// Set in Start and cleared in Stop; the handlers for server replies and data events check
        /// it for null before touching the panel.
        /// </summary>
        private HeroSkillUpPanel mPanel;
        /// <summary>
        /// The General read from the start store's object; it is passed to GeneralInfoService in
        /// the next-frame step.
        /// </summary>
        private General mGeneral;

        public HeroSkillUpPanelService() { }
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
                mGeneral = varStore.GetObject() as General;
                mPanel = Helper.GUI.ShowPanelHigh<HeroSkillUpPanel>(varStore, true);
                // Each listener added here has a matching RemoveEventListener in Stop, so a new
                // one needs a removal there too or it stays attached to the panel.
                mPanel.AddEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.AddEventListener(EventDefine.CLICK_BUTTON, OnClickLevelUp);
                mPanel.AddEventListener((int)HeroSkillUpPanel.ButtonType.GET_WAY, OnGetWayHandler);
                // Runs the next-frame step once straight away rather than waiting for a data
                // change event to schedule it.
                this.OnNextFrameExecute(null);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, OnHeroCardInfoHandler);
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                return true;
            }
            return false;
        }



        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(EventDefine.CLOSED, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.CLICK_BUTTON, OnClickLevelUp);
                mPanel.RemoveEventListener((int)HeroSkillUpPanel.ButtonType.GET_WAY, OnGetWayHandler);
                Helper.GUI.HidePanel<HeroSkillUpPanel>();
                mPanel = null;
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, OnHeroCardInfoHandler);
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                // Cancels a call queued by OnGeneralInfoChange so it does not run after the
                // service has stopped.
                API.NextFrame.Remove(OnNextFrameExecute);
                return true;
            }
            return false;
        }
        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            if (mPanel != null)
            {
                // Defers the work by one frame through API.NextFrame instead of running it inside
                // the event dispatch.
                API.NextFrame.Add(1, OnNextFrameExecute, null);
            }
        }
        private void OnNextFrameExecute(VarStore varStore)
        {
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                var list = API.DataService.Get<GeneralInfoService>().GetOtherGenerals(mGeneral);
            }
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroSkillUpPanel>();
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
        private void OnGetWayHandler(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null)
            {
                var varStore = e.data;
                API.UIService.Open<AcquiringWayPanelService>(varStore);
            }
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroSkillUpPanelService>();
        }


        private void OnClickLevelUp(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                // The sub-message id is written first and the panel's click data is appended after
                // it, so the id is the first int in the packet.
                varStore.AddInt((int)HeroCardInfoPanelService.CS_SUB_MSG.CS_SUB_MSG_SKILL_UP);
                varStore.Append(e.data);
                Helper.Net.SendCustom((int)C2GS.HeroCardInfo, varStore);
            }
        }
        private void OnHeroCardInfoHandler(VarStore args)
        {
            // Reading starts at position 2, skipping the first two entries, so the first int read
            // is the sub-message id.
            args.Position = 2;
            HeroCardInfoPanelService.SC_SUB_MSG subMsg = (HeroCardInfoPanelService.SC_SUB_MSG)args.GetInt();
            switch (subMsg)
            {
                case HeroCardInfoPanelService.SC_SUB_MSG.SC_SUB_MSG_SKILL_UP:
                    if (null != mPanel)
                    {
                        // For a skill-up reply the uid and the level follow the sub-message in
                        // that order. For example, uid 1001 and level 3 become
                        // UpdateSkillLevel("1001", 3).
                        int uid = args.GetInt();
                        int level = args.GetInt();
                        mPanel.UpdateSkillLevel(uid.ToString(),level);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
