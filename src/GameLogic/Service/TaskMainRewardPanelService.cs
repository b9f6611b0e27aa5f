/*
 * Shows the main-task reward panel and sends each of its buttons to another UI service. Four task
 * buttons look up a fixed hero ID through HeroSerializer and open the hero card view with a
 * General built from it. Two other task buttons open the nobility panel. The go-to button opens
 * the task list with task ID 0, and the close button closes this service. Listener setup and
 * removal are guarded by a null check on the panel, so no handlers are attached when showing the
 * panel fails.
 */
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;
namespace Civilization.GameLogic.Service
{
    public class TaskMainRewardPanelService:BaseService
    {
        /// <summary>
        /// Stop hides the panel but keeps this reference; Destroy clears it, and it also uses it to
        /// decide whether the panel needs destroying.
        /// </summary>
        private TaskMainRewardPanel mTaskMainRewardPanel;
        public TaskMainRewardPanelService()
        { 

        }

        public override bool Create()
        {
            if (base.Create())
                return true;

            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The panel is shown with null, so any VarStore passed to Start is not used.
                mTaskMainRewardPanel = Helper.GUI.ShowPanel<TaskMainRewardPanel>(null);
                if (mTaskMainRewardPanel != null)
                {
                    mTaskMainRewardPanel.AddEventListener(TaskMainRewardPanel.OntTaskClickEvent1, OnTaskClick1);
                    mTaskMainRewardPanel.AddEventListener(TaskMainRewardPanel.OntTaskClickEvent2, OnTaskClick2);
                    mTaskMainRewardPanel.AddEventListener(TaskMainRewardPanel.OntTaskClickEvent3, OnTaskClick3);
                    mTaskMainRewardPanel.AddEventListener(TaskMainRewardPanel.OntTaskClickEvent4, OnTaskClick4);
                    mTaskMainRewardPanel.AddEventListener(TaskMainRewardPanel.OntTaskClickEvent5, OnTaskClick5);
                    mTaskMainRewardPanel.AddEventListener(TaskMainRewardPanel.OntTaskClickEvent6, OnTaskClick6);
                    mTaskMainRewardPanel.AddEventListener(TaskMainRewardPanel.OnClickGoToBtnEvent, OnClickGoToBtn);
                    mTaskMainRewardPanel.AddEventListener(TaskMainRewardPanel.OnClickCloseBtnEvent, OnClickCloseBtn); 
                }
                return true;
            }
            return base.Start(varStore);
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // This mirrors the null check in Start, so listeners are removed only when they
                // could have been added.
                if (mTaskMainRewardPanel != null)
                {
                    mTaskMainRewardPanel.RemoveEventListener(TaskMainRewardPanel.OntTaskClickEvent1, OnTaskClick1);
                    mTaskMainRewardPanel.RemoveEventListener(TaskMainRewardPanel.OntTaskClickEvent2, OnTaskClick2);
                    mTaskMainRewardPanel.RemoveEventListener(TaskMainRewardPanel.OntTaskClickEvent3, OnTaskClick3);
                    mTaskMainRewardPanel.RemoveEventListener(TaskMainRewardPanel.OntTaskClickEvent4, OnTaskClick4);
                    mTaskMainRewardPanel.RemoveEventListener(TaskMainRewardPanel.OntTaskClickEvent5, OnTaskClick5);
                    mTaskMainRewardPanel.RemoveEventListener(TaskMainRewardPanel.OntTaskClickEvent6, OnTaskClick6);
                    mTaskMainRewardPanel.RemoveEventListener(TaskMainRewardPanel.OnClickGoToBtnEvent, OnClickGoToBtn);
                    mTaskMainRewardPanel.RemoveEventListener(TaskMainRewardPanel.OnClickCloseBtnEvent, OnClickCloseBtn);

                    Helper.GUI.HidePanel<TaskMainRewardPanel>();
                }
                return true;
            }
            return base.Stop();
        }



        public override bool Reset()
        {
            if (base.Reset())
            {
                // A successful reset restarts the service: Stop unhooks and hides the panel, then
                // Start shows it again with no VarStore and hooks the handlers again.
                Stop();
                Start();
                return true;
            }
            return base.Reset();
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // This still holds after Stop, because Stop leaves the reference set; so a Stop
                // followed by Destroy does destroy the panel.
                if(mTaskMainRewardPanel != null)
                {
                    Helper.GUI.DestroyPanel<TaskMainRewardPanel>();
                    mTaskMainRewardPanel = null;
                }
                return true;
            }
            return base.Destroy();
        }



        private void OnTaskClick1(BubbleEventBase bEvent)
        {
            // If the serializer or the hero lookup returns null, the click does nothing.
            HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
            if (serializer != null)
            {
                HeroInfo heroInfo = serializer.GetHeroInfoByHeroId("Hero4001");
                if (heroInfo != null)
                {
                    // The card panel expects the General at slot 0 and the open type at slot 1.
                    // TaskPanelService builds the same layout when it opens hero cards.
                    General general = new General(heroInfo, true);
                    VarStore vars = VarStore.CreateVarStore();
                    vars.AddObject(general);
                    vars.AddInt((int)CmdCardInfoOpentype.CMD_CARDINFO_GOOD);
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(vars);
                }
            }
        }

        private void OnTaskClick2(BubbleEventBase bEvent)
        {
            HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
            if (serializer != null)
            {
                // Same flow as the first task button, for a different hero ID.
                HeroInfo heroInfo = serializer.GetHeroInfoByHeroId("Hero4015");
                if (heroInfo != null)
                {
                    General general = new General(heroInfo, true);
                    VarStore vars = VarStore.CreateVarStore();
                    vars.AddObject(general);
                    vars.AddInt((int)CmdCardInfoOpentype.CMD_CARDINFO_GOOD);
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(vars);
                }
            }
        }

        private void OnTaskClick3(BubbleEventBase bEvent)
        {
            HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
            if (serializer != null)
            {
                // Same flow as the first task button, for a different hero ID.
                HeroInfo heroInfo = serializer.GetHeroInfoByHeroId("Hero4006");
                if (heroInfo != null)
                {
                    General general = new General(heroInfo, true);
                    VarStore vars = VarStore.CreateVarStore();
                    vars.AddObject(general);
                    vars.AddInt((int)CmdCardInfoOpentype.CMD_CARDINFO_GOOD);
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(vars);
                }
            }
        }

        /// <summary>
        /// The fourth and fifth task buttons do the same thing: open the nobility panel with no
        /// arguments.
        /// </summary>
        private void OnTaskClick4(BubbleEventBase bEvent)
        {
            API.UIService.Open<NobilityPanelService>(null);
        }

        private void OnTaskClick5(BubbleEventBase bEvent)
        {
            API.UIService.Open<NobilityPanelService>(null);
        }

        private void OnTaskClick6(BubbleEventBase bEvent)
        {
            HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
            if (serializer != null)
            {
                // Same flow as the first task button, for a different hero ID.
                HeroInfo heroInfo = serializer.GetHeroInfoByHeroId("Hero4007");
                if (heroInfo != null)
                {
                    General general = new General(heroInfo, true);
                    VarStore vars = VarStore.CreateVarStore();
                    vars.AddObject(general);
                    vars.AddInt((int)CmdCardInfoOpentype.CMD_CARDINFO_GOOD);
                    API.UIService.Open<NewHeroCardInfoPanelSvr>(vars);
                }
            }
        }

        private void OnClickGoToBtn(BubbleEventBase bEvent)
        {
            // open task panel
            VarStore store = VarStore.CreateVarStore();
            // TaskPanelService reads slot 0 as its current task ID. With 0 it selects the first
            // task in the list instead of a specific one.
            store.AddInt(0);
            API.UIService.Open<TaskPanelService>(store);
        }

        private void OnClickCloseBtn(BubbleEventBase bEvent)
        {
            // Closing goes through the UI service, so Stop runs and removes the listeners.
            API.UIService.Close<TaskMainRewardPanelService>();
        }
    }
}
