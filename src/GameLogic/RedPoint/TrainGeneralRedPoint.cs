/*
 * Turns the training red point on when the main city has reached the TrainOpenLvl config level and
 * HeroLvTrainCount is below 8. The same check runs in Init and again whenever the MainCityLevel or
 * HeroTrainCount role property changes. Destroy unbinds both properties.
 */
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using ClientNet.VirtualObejct;

namespace Civilization.GameLogic.RedPoint
{
    public class TrainGeneralRedPoint : BaseRedPoint
    {
        public TrainGeneralRedPoint() : base(RedPointType.RED_TYPE_TRAINGENERAL)
        {
        }

        private BattleArenaDataService mBattleArenaDataService
        {
            get
            {
                return API.DataService.Get<BattleArenaDataService>();
            }
        }

        public override bool Init()
        {
            var sLevel = API.Text.GetGameConfigString("TrainOpenLvl");
            // The config level is parsed with 0 as the parse default.
            var iLevel = API.StringHelper.IntParse(sLevel, 0);
            // For example, TrainOpenLvl 10, city level 12 and 7 trainings give true, while 8
            // trainings give false.
            if (API.Role.MainCityLevel >= iLevel && API.Role.HeroLvTrainCount < 8)
            {
                Value = true;
            }
            else
            {
                Value = false;
            }

            API.Role.BindProp("MainCityLevel", MainCityLevelChange);
            API.Role.BindProp("HeroTrainCount", MainCityLevelChange);
            return true;
        }

        public override void Destroy()
        {
            API.Role.UnBindProp("MainCityLevel", MainCityLevelChange);
            API.Role.UnBindProp("HeroTrainCount", MainCityLevelChange);
            base.Destroy();
        }

        /// <summary>
        /// Handles both bound properties with the same rule as Init, so the two copies of the rule
        /// must be kept in step.
        /// </summary>
        void MainCityLevelChange()
        {
            var sLevel = API.Text.GetGameConfigString("TrainOpenLvl");
            var iLevel = API.StringHelper.IntParse(sLevel, 0);
            if (API.Role.MainCityLevel >= iLevel && API.Role.HeroLvTrainCount < 8)
            {
                Value = true;
            }
            else
            {
                Value = false;
            }
        }
    }
}
