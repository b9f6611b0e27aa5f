/*
 * Groups the game's data services into sets that are opened and closed together through the base
 * manager's generic Open and Close. Init opens two common services after base initialisation.
 * LoginOpen and LoginClose handle one set: SceneManager calls LoginOpen when leaving the login
 * scene and LoginClose while resetting the game on return to login. OpenEntryService and
 * CloseEntryService handle a second set, and CloseEntryService is also called from that reset.
 * Every Open in this class passes null as the service data.
 */
using Civilization.Launch;

namespace Civilization.GameLogic.Service
{
    public class DataServiceManager : ServiceBaseManager
    {
        public DataServiceManager()
        {

        }

        public override void Init()
        {
            // The base manager is initialised first, so it is ready before the two common services
            // are opened.
            base.Init();
            Open<CommonMessageService>(null);
            Open<CityConvertService>(null);
        }

        //退出到登录 - 关闭相关服务
        public void LoginClose()
        {
            // Called from SceneManager.ResetGame, before the entry services are closed and all
            // services are reset, so these data services shut down together with the rest of the
            // game state.
            Close<WorldRegionService>();
            Close<RedTipperService>();
            Close<FogWarService>();
            Close<WorldViewService>();
            Close<MarchTransPortService>();
            Close<GuideDataService>();
            Close<GeneralInfoService>();
            Close<ArmyInfoService>();
            Close<MaterialInfoService>();
            Close<MailDataService>();
            Close<AllianceService>();
            Close<FriendsDataService>();
            Close<AllianceBattleDataService>();
            Close<CollectPosService>();
            Close<CitySkinDataService>();
            Close<StratagemDataService>();
            Close<TileBuffDataSvr>();
            Close<HeadDataSvr>();
            Close<HeroAssistDataService>();
            Close<HeroEquipDataService>();
            Close<HeroSoldierDataService>();
            Close<HeroBondDataService>();
            Close<HeroTalentDataService>();
            Close<PersonalBuildDataService>();
            Close<AllianceActivityDataService>();
            Close<NWelfareDataService>();
            Close<RedPointDataService>();
            Close<CollectDataService>();
            Close<SearborneTradeDataService>();
            Close<PlayerMedalDataService>();
            Close<SingularityDataService>();
            Close<ChallengeDataService>();
            Close<GuaFightDataSvr>();
            Close<PlayerResDataService>();
        }

        //进入登录 - 进入相关服务
        public void LoginOpen()
        {
            // Called from SceneManager.LeaveLoginScene before the login scene service closes, so
            // these services are opened before the next scene's service opens.
            Open<WorldRegionService>(null);
            Open<RedTipperService>(null);
            Open<FogWarService>(null);
            Open<WorldViewService>(null);
            Open<MarchTransPortService>(null);
            Open<GuideDataService>(null);
            Open<GeneralInfoService>(null);
            Open<ArmyInfoService>(null);
            Open<MaterialInfoService>(null);
            Open<MailDataService>(null);
            Open<AllianceService>(null);
            Open<FriendsDataService>(null);
            Open<AllianceBattleDataService>(null);
            Open<CollectPosService>(null);
            Open<CitySkinDataService>(null);
            Open<StratagemDataService>(null);
            Open<TileBuffDataSvr>(null);
            Open<HeroBuffDataSvr>(null);
            Open<HeadDataSvr>(null);
            Open<HeroTalentDataService>(null);
            Open<HeroAssistDataService>(null);
            Open<HeroBondDataService>(null);
            Open<HeroEquipDataService>(null);
            Open<HeroSoldierDataService>(null);
            Open<PersonalBuildDataService>(null);
            Open<AllianceActivityDataService>(null);
            Open<NWelfareDataService>(null);
            Open<RedPointDataService>(null);
            Open<CollectDataService>(null);
            Open<SearborneTradeDataService>(null);
            Open<PlayerMedalDataService>(null);
            Open<SingularityDataService>(null);
            Open<ChallengeDataService>(null);
            Open<GuaFightDataSvr>(null);
            Open<PlayerResDataService>(null);
        }

        /// <summary>
        /// Opens the entry-time data services one by one in list order, each with null data.
        /// </summary>
        public void OpenEntryService()
        {
            Open<GameTimeService>(null);
            Open<BattleComputerService>(null);
            Open<TaskDataService>(null);
            Open<ChatDataService>(null);
            Open<CommonFuncService>(null);
            Open<CityInfoService>(null);
            Open<CapitalService>(null);
            Open<ResourceInfoService>(null);
            Open<PlayerGridInfoService>(null);
            Open<WorldTrendDataService>(null);
            Open<AchievementRecordService>(null);
            Open<BattleArenaDataService>(null);
            Open<RuinsBattleDataService>(null);
            Open<AllianceNoticeDataService>(null);
            Open<DropItemDataService>(null);
            Open<ShopDataService>(null);
            Open<ForceIncreaseDataService>(null);
            Open<BattleReportDataService>(null);
            Open<InnerBuildUpgradeRewardDataSvr>(null);
            Open<ResearchDataSvr>(null);
            Open<NoticeDataService>(null);
        }

        /// <summary>
        /// Called from SceneManager.ResetGame after the UI and scene services are destroyed and
        /// just before ResetAllService, so the entry services are closed before the remaining data
        /// services are reset.
        /// </summary>
        public void CloseEntryService()
        {
            Close<GameTimeService>();
            Close<BattleComputerService>();
            Close<TaskDataService>();
            Close<ChatDataService>();
            Close<CommonFuncService>();
            Close<CityInfoService>();
            Close<CapitalService>();
            Close<ResourceInfoService>();
            Close<PlayerGridInfoService>();
            Close<WorldTrendDataService>();
            Close<AchievementRecordService>();
            Close<BattleArenaDataService>();
            Close<AllianceNoticeDataService>();
            Close<RuinsBattleDataService>();
            Close<DropItemDataService>();
            Close<ShopDataService>();
            Close<ForceIncreaseDataService>();
            Close<HeroBuffDataSvr>();
            Close<BattleReportDataService>();
            Close<InnerBuildUpgradeRewardDataSvr>();
            Close<ResearchDataSvr>();
            Close<NoticeDataService>();
            Close<CityInfoService>();
        }
    }
}
