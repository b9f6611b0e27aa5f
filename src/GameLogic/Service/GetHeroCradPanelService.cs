/*
 * Shows the hero card panel above other panels unless the guide state forbids it; in that case the
 * service closes itself at once. Start makes the decision from which other UI services are running
 * and what GuideDataService allows. The varStore given to Start is passed to the panel unchanged,
 * and the panel's close button closes the service.
 */
using Civilization.GameLogic;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    public class GetHeroCradPanelService : BaseService
    {
        /// <summary>
        /// Where a card to show came from, by the card panel's sources (HeroCardSouce).
        /// </summary>
        public enum LayoutType
        {
            /// <summary>
            /// CardNums and SysActiveRank share the value RewardGet, so they compare equal and
            /// can't be told apart once cast.
            /// </summary>
            CardNums = HeroCardSouce.RewardGet,
            SysActiveRank = HeroCardSouce.RewardGet,
            SystemMail = HeroCardSouce.MailGet,
            HeroEvo = HeroCardSouce.HeroEvo,
        }

        /// <summary>
        /// A card shown as newly gained.
        /// </summary>
        public enum ShowType
        {
            NewCard = HeroCardSouce.RewardGet,
        }

        GetHeroCradPanel mPanel;

        public GetHeroCradPanelService()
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
                // When GuideDataService isn't running, the panel always shows. When it is running,
                // the panel shows if neither FullRewardPanelService nor
                // NewFormationChallengePanelService is running and the guide allows it. It also
                // shows, whatever those say, when PubInterActPanelService or
                // SevenDayTaskPanelService is running.
                bool bCanShow = false;
                if (API.DataService.StateRunning<GuideDataService>())
                {
                    if ((!API.UIService.StateRunning<FullRewardPanelService>()
                        &&!API.UIService.StateRunning<NewFormationChallengePanelService>()
                        &&API.DataService.Get<GuideDataService>().CanOpenGetHeroCardPanelWhenGuide())
                        ||API.UIService.StateRunning<PubInterActPanelService>()
                        ||API.UIService.StateRunning<SevenDayTaskPanelService>())
                    {
                        bCanShow = true;
                    }
                }
                else
                {
                    bCanShow = true;
                }

                if (bCanShow)
                {
                    mPanel = Helper.GUI.ShowPanelHighest<GetHeroCradPanel>(varStore, true);
                    mPanel.AddEventListener(GameConst.BUTTON_CLOSE, OnCloseHandler);
                }
                else
                {
                    // Refused: the service closes itself and returns false, after base.Start has
                    // already run.
                    API.UIService.Close<GetHeroCradPanelService>();
                    return false;
                }
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // mPanel is null when Start declined to show the panel.
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(GameConst.BUTTON_CLOSE, OnCloseHandler);
                }
                Helper.GUI.HidePanel<GetHeroCradPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<GetHeroCradPanel>();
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

        void OnCloseHandler(Launch.Event.BubbleEventBase bEvent)
        {
            API.UIService.Close<GetHeroCradPanelService>();
        }
    }
}
