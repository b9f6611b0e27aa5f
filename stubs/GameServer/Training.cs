// Stand-in for the game's server: hero training at the training ground (see Program.cs).
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using ClientNet;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const int ERROR_TRAIN_LIMIT = 3101;
        public const int ERROR_TRAIN_NO_CAMP = 3102;
        public const int ERROR_TRAIN_RESOURCES = 3103;
        public const int ERROR_TRAIN_SILVER = 3104;
        public const int ERROR_STRAIN_ERA = 3105;
        public const int ERROR_STRAIN_TROOP = 3106;

        // Super training (STrainGeneralPanel): 309's sub-message 0, answered by 408 (0). It opens
        // from the emperor era (WorldTrendHelper.EraIndex) and takes a hero whose troop type is of
        // colour 4 or above (Config/Xml/SoldierSubTypeLv.json); each spends one of the era's
        // training items (Config/ExtendsXml/HeroTrain.xml: ConsumeItem) for a level's experience.
        private const int SUPER_TRAIN = 0;
        public const int SUPER_TRAIN_ERA = 4;
        public const string SUPER_TRAIN_ITEM = "STrainBook1";
        private static readonly int[] SuperTrainTroops = { 1202 };

        // 302's sub-message for training a hero (TrainGeneralPanelService.CS_SUB_MSG), answered
        // by 402 with the same sub-message.
        private const int CULTIVATE_TRAIN = 7;
        // Trainings a role may take (TrainGeneralPanel: 8 free and 8 more), and the silver each
        // of the 8 more costs (Config/ExtendsXml/HeroTrainingConfig.xml: 50 for the 9th, 50 more
        // for each after it).
        public const int TRAIN_LIMIT = 16;
        public const int TRAIN_FREE = 8;
        public const int TRAIN_SILVER_STEP = 50;
        private const string TRAIN_COUNT = "HeroTrainCount";
        // The camp whose level sets a training's cost is the reserve camp of the hero's troop
        // (SoldierType 0, 1, 2: infantry, cavalry, archers; building types 2, 3, 4).
        private const int INFANTRY_CAMP_TYPE = 2;

        // Config/Xml/HeroTraining.json by camp level: experience gained, crop, wood, metal spent.
        private static readonly long[,] Trainings =
        {
            { 60, 500, 300, 100 },
            { 120, 1000, 600, 200 },
            { 180, 1500, 900, 300 },
            { 240, 2000, 1200, 400 },
            { 300, 2500, 1500, 500 },
        };

        /// <summary>
        /// 302 sub-message 7: the hero, then 1 (one training) or 2 (one more). A training takes the
        /// crop, wood and metal of the camp's level (and past the free ones, silver) and gives the
        /// hero its experience, once more than the role has trained so far, up to TRAIN_LIMIT;
        /// answered by 402 (7, the hero, the experience gained).
        /// </summary>
        private void OnHeroTrain(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            ServerViewObj hero = HeroesOf(role).FindHero(args.GetString(1));
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            if (PropInt(role, TRAIN_COUNT) >= TRAIN_LIMIT)
            {
                SendError(session, ERROR_TRAIN_LIMIT);
                return;
            }
            int camp = 0;
            foreach (ServerBuilding building in CityOf(role).Buildings)
            {
                if (building.Type == INFANTRY_CAMP_TYPE + hero.GetInt("SoldierType"))
                    camp = Math.Max(camp, building.Level);
            }
            if (camp < 1)
            {
                SendError(session, ERROR_TRAIN_NO_CAMP);
                return;
            }
            int row = Math.Min(camp, Trainings.GetLength(0)) - 1;
            for (int res = 1; res <= 3; res++)
            {
                if (ResourceOf(role, res) < Trainings[row, res])
                {
                    SendError(session, ERROR_TRAIN_RESOURCES);
                    return;
                }
            }
            if (!CanGainExp(hero))
            {
                SendError(session, ERROR_HERO_LEVEL_MAX);
                return;
            }
            int count = PropInt(role, TRAIN_COUNT);
            if (count >= TRAIN_FREE && !PayCapital(role, CAPITAL_SILVER, TRAIN_SILVER_STEP * (count + 1 - TRAIN_FREE)))
            {
                SendError(session, ERROR_TRAIN_SILVER);
                return;
            }
            for (int res = 1; res <= 3; res++)
                SetResource(session, res, ResourceOf(role, res) - Trainings[row, res]);
            ChangeProp(session, TRAIN_COUNT, VAR_TYPE.VAR_TYPE_INT, PropInt(role, TRAIN_COUNT) + 1);
            GainExp(session, hero, Trainings[row, 0]);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(CULTIVATE_TRAIN);
            answer.AddString(hero.GetString("UniqueID"));
            answer.AddInt64(Trainings[row, 0]);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, answer);
        }

        /// <summary>
        /// 309 (0, the hero's config): a super training of the role's hero of that config.
        /// </summary>
        private void OnSuperTrain(GameSession session, VarStore args)
        {
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj hero = heroes.Heroes.Find(h => h.GetString("Config") == args.GetString(1));
            ServerViewObj item = heroes.FindItem(SUPER_TRAIN_ITEM);
            if (hero == null)
                SendError(session, ERROR_HERO_NOT_FOUND);
            else if (TrendEra < SUPER_TRAIN_ERA)
                SendError(session, ERROR_STRAIN_ERA);
            else if (Array.IndexOf(SuperTrainTroops, hero.GetInt("SoldierLvType")) < 0)
                SendError(session, ERROR_STRAIN_TROOP);
            else if (item == null || item.GetInt("Amount") < 1)
                SendError(session, ERROR_ITEM_LACK);
            else if (!CanGainExp(hero))
                SendError(session, ERROR_HERO_LEVEL_MAX);
            else
            {
                SpendItem(session, heroes, item, 1);
                GainExp(session, hero, LevelExp(hero.GetInt("Level")) - hero.GetInt64("Exp"));
                VarStore answer = VarStore.CreateVarStore();
                answer.AddInt(SUPER_TRAIN);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CHALLENGE, answer);
            }
        }
    }
}
