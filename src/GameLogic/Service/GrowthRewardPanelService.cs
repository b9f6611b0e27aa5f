/*
 * Shows the growth reward panel when the service starts and sends each of its button events to a
 * handler that opens another UI service, passing a VarStore when the target needs data. Start
 * shows the panel and registers seven listeners. Stop removes the same seven and hides the panel,
 * so listeners and visibility stay paired across each start and stop. Reset runs Stop and then
 * Start once the base reset succeeds. Destroy destroys the panel and clears the field before
 * handing off to the base class.
 */
using System.IO;
using System.Text;
using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;
using UnityEngine;


namespace Civilization.GameLogic.Service
{
    public class GrowthRewardPanelService : BaseService
    {
        /// <summary>
        /// Holds the panel shown by Start. It is null before Start and again after Destroy, and
        /// Start and Stop check it before touching the panel.
        /// </summary>
        private GrowthRewardPanel mGrowthRewardPanel = null;
        public GrowthRewardPanelService()
        {
        }
        public override bool Create()
        {
            if (!base.Create())
            {
                return base.Create();
            }
            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return base.Start(varStore);
            }

            // ShowPanel may return null. In that case no listeners are attached, but Start still
            // reports success.
            mGrowthRewardPanel = Helper.GUI.ShowPanel<GrowthRewardPanel>();
            if (mGrowthRewardPanel != null)
            {
                mGrowthRewardPanel.AddEventListener((int)GrowthRewardPanelEvent.BtnClickTask, OnTaskBtnClick);
                mGrowthRewardPanel.AddEventListener((int)GrowthRewardPanelEvent.BtnClickArmyCnt, OnArmyCntBtnClick);
                mGrowthRewardPanel.AddEventListener((int)GrowthRewardPanelEvent.BtnClickChallenge, OnChallengeBtnClick);
                mGrowthRewardPanel.AddEventListener((int)GrowthRewardPanelEvent.BtnClickExploit, OnExploitBtnClick);
                mGrowthRewardPanel.AddEventListener((int)GrowthRewardPanelEvent.BtnClickBattleArena, OnBattleArenaBtnClick);
                mGrowthRewardPanel.AddEventListener((int)GrowthRewardPanelEvent.BtnClickClose, OnClickBtnClick);
                mGrowthRewardPanel.AddEventListener((int)GrowthRewardPanelEvent.BtnClickUsther, OnTaskClick);
            }
            return true;
        }

        public override bool Stop()
        {
            if (!base.Stop())
            {
                return base.Stop();
            }

            // Listeners are removed with the same event ids and delegates used in Start, so the
            // panel keeps no handlers pointing back at this service after it stops.
            if (mGrowthRewardPanel != null)
            {
                mGrowthRewardPanel.RemoveEventListener((int)GrowthRewardPanelEvent.BtnClickTask, OnTaskBtnClick);
                mGrowthRewardPanel.RemoveEventListener((int)GrowthRewardPanelEvent.BtnClickArmyCnt, OnArmyCntBtnClick);
                mGrowthRewardPanel.RemoveEventListener((int)GrowthRewardPanelEvent.BtnClickChallenge, OnChallengeBtnClick);
                mGrowthRewardPanel.RemoveEventListener((int)GrowthRewardPanelEvent.BtnClickExploit, OnExploitBtnClick);
                mGrowthRewardPanel.RemoveEventListener((int)GrowthRewardPanelEvent.BtnClickBattleArena, OnBattleArenaBtnClick);
                mGrowthRewardPanel.RemoveEventListener((int)GrowthRewardPanelEvent.BtnClickClose, OnClickBtnClick);
                mGrowthRewardPanel.RemoveEventListener((int)GrowthRewardPanelEvent.BtnClickUsther, OnTaskClick);
                Helper.GUI.HidePanel<GrowthRewardPanel>();
            }
            
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
            {
                return base.Reset();
            }
            // The restart passes no VarStore, because Start is called with its default argument.
            Stop();
            Start();
            return true;
        }

        public override bool Destroy()
        {
            // Destroy does not call Stop. It destroys the panel directly and nulls the field, so a
            // later Stop skips removing the listeners and hiding the panel.
            if (mGrowthRewardPanel != null)
            {
                Helper.GUI.DestroyPanel<GrowthRewardPanel>();
                mGrowthRewardPanel = null;
            }
            return base.Destroy();
        }

        /// <summary>
        /// Opens a hero card for the hero whose id is the first string in the event data. Nothing
        /// happens if the serializer, event, data or hero info is missing.
        /// </summary>
        private void OnTaskClick(BubbleEventBase bEvent)
        {
            // The cast gives null for events that are not BubbleEvent, and the guard below then
            // skips the whole handler.
            BubbleEvent evt = bEvent as BubbleEvent;
            HeroSerializer heroSerial = API.Serial.GetSerializer<HeroSerializer>();
            if (null != heroSerial && null != evt && null != evt.data)
            {
                string heroId = evt.data.GetString(0);
                HeroInfo sInfo = heroSerial.GetHeroInfoByHeroId(heroId);
                if (null != sInfo)
                {
                    General general = new General(sInfo, true, 1);
                    // The store carries the General first and the NPC card type second, in the
                    // order they are added.
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddObject(general);
                    vs.AddInt((int)HeroCardPhoto.Type.NPCCARD);
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(vs);
                }
            }
        }

        private void OnTaskBtnClick(BubbleEventBase bEvent)
        {
            API.UIService.Open<TaskMainRewardPanelService>();
        }

        private void OnArmyCntBtnClick(BubbleEventBase bEevent)
        {
            API.UIService.Open<ArmyCntActivityService>();
        }

        private void OnChallengeBtnClick(BubbleEventBase bEvent)
        {
            API.UIService.Open<HeroChallengeRewardPanelService>();
        }

        private void OnExploitBtnClick(BubbleEventBase bEvent)
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The dialog data pairs a numeric id with a localization key for the title. The arena
            // handler below follows the same pattern and differs only in those two values.
            varStore.AddObject(new CDialogDataFromOuter(20101, "UI_ShopMeritorious_Title"));
            API.UIService.Open<CDialogPanelService>(varStore);
        }
        private void OnBattleArenaBtnClick(BubbleEventBase bEvent)
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(new CDialogDataFromOuter(20001, "UI_ShopAthletics_Title"));
            API.UIService.Open<CDialogPanelService>(varStore);
        }
        private void OnClickBtnClick(BubbleEventBase bEvent)
        {
            // Closing is requested through UIService for this same service type, rather than by
            // hiding the panel here.
            API.UIService.Close<GrowthRewardPanelService>();
        }
    }
}
