using System.IO;
using System.Linq;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Tests.Support;
using Civilization.Lanuch.Serializer;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.Challenge
{
    /// <summary>
    /// Job 21: the challenge NPC of the main city opens the general challenge
    /// (NewGeneralChallengePanel); its attack button opens the army chooser, and the army sent
    /// (309) fights the round's NPC army on the server, which keeps the round won and its reward
    /// (challenge_rec, 408, 411).
    /// </summary>
    [Collection("Game")]
    public class ChallengeTests
    {
        private const string Heads = "UICamera/HeadInfoPanel(Clone)/Root";
        private const string Panel = "UICamera/NewGeneralChallengePanel(Clone)";
        private const string Chooser = "UICamera/ChooseArmyPanel(Clone)";
        private readonly RunningGame game;

        public ChallengeTests(RunningGame game)
        {
            this.game = game;
        }

        private ServerTable Challenges
        {
            get { return TrainingTests.Role(game).Tables[ServerWorld.CHALLENGE_REC]; }
        }

        private static int Round(ServerTable challenges)
        {
            return challenges.Rows.Single(r => r.GetInt(0) == ServerWorld.CHALLENGE_GENERAL).GetInt(1);
        }

        [Fact]
        public void TheChallengeNpcsArmySentWinsItsRoundAndReward()
        {
            ServerViewObj army = ArenaTests.FormedArmy(game);
            TrainingTests.ToCity(game);
            ServerRole role = TrainingTests.Role(game);
            ChallengeDataService challenges = API.DataService.Get<ChallengeDataService>();
            int round = Round(Challenges);
            Assert.Equal(round, challenges.GetChallengeData(ServerWorld.CHALLENGE_GENERAL).mCurIndex);

            Assert.True(game.FramesUntil(() => game.Tree(Heads).Contains("CharacterHeadItem_30030"), 300), game.Tree(Heads));
            Assert.Contains("UIChallengeName_2", game.Tree(Heads + "/CharacterHeadItem_30030"));
            game.Click(Heads + "/CharacterHeadItem_30030/UnLock/Name");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("NewGeneralChallengePanel(Clone)"), 60), game.Tree("UICamera"));

            game.Click(Panel + "/UI/ChallengeArea/Buttons/Attack");
            Assert.True(game.FramesUntil(() => game.Tree(Chooser + "/UI/BigArmyList").Contains("HeroSuit_1001"), 60), game.Tree("UICamera"));
            // The chosen army goes to the challenge as the chooser's confirmation hands it on
            // (ChooseArmyLogicChallenge.OnSendChooseArmy).
            int exp = API.Role.PlayerExp;
            Assert.True(challenges.TryChallenge(army.GetString("UniqueID"), ServerWorld.CHALLENGE_GENERAL));
            Assert.True(game.FramesUntil(() => challenges.GetChallengeData(ServerWorld.CHALLENGE_GENERAL).mCurIndex == round + 1, 60));
            Assert.Equal(round + 1, Round(Challenges));
            // The client is done with the fight (310), and the round's reward comes.
            Assert.True(game.FramesUntil(() => API.Role.PlayerExp > exp, 30));

            // Closing the chooser brings the HUD back.
            game.Click(Chooser + "/UI/BtnClose");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("\n  MainPanel(Clone)") && !game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)"), 60), game.Tree("UICamera"));
            // The round won is offered its reward in the challenge's reward list (314/412), and
            // taken once.
            string rewards = "UICamera/HeroChallengeRewardPanel(Clone)/RewardPart/LoopVerticalScrollRect/Cell(Clone)[0]";
            game.Click(Panel + "/UI/Gift/BtnCountRwd");
            Assert.True(game.FramesUntil(() => game.Tree(rewards).Contains("btnGetReward"), 60), game.Tree("UICamera"));
            exp = API.Role.PlayerExp;
            game.Click(rewards + "/btnGetReward");
            Assert.True(game.FramesUntil(() => API.Role.PlayerExp == exp + 20, 60));
            Assert.True(game.FramesUntil(() => game.Tree(rewards).Contains("btnGetReward [button disabled]"), 30), game.Tree(rewards));
            game.Click("UICamera/HeroChallengeRewardPanel(Clone)/UIFrame/Close");
            game.Click(Panel + "/UI/btnClose");
            Assert.DoesNotContain("NewGeneralChallengePanel(Clone)", game.Tree("UICamera"));
        }

        /// <summary>
        /// The new formation challenge's NPC (NewFormationChallengePanel): an army sent beats the
        /// next of its NPC armies, one fight of the day's spent (challenge_rec_new).
        /// </summary>
        [Fact]
        public void TheNewFormationChallengesArmySentBeatsItsNextArmy()
        {
            ServerViewObj army = ArenaTests.FormedArmy(game);
            TrainingTests.ToCity(game);
            ChallengeDataService challenges = API.DataService.Get<ChallengeDataService>();
            ServerTable table = TrainingTests.Role(game).Tables[ServerWorld.FORMATION_NEW_REC];
            int fights = table.Rows[0].GetInt(1);
            int left = table.Rows[0].GetInt(5);
            Assert.True(fights < ServerWorld.FORMATION_NEW_FIGHTS && left > 0);

            string formation = "UICamera/NewFormationChallengePanel(Clone)";
            Assert.True(game.FramesUntil(() => game.Tree(Heads).Contains("CharacterHeadItem_30031"), 300), game.Tree(Heads));
            game.Click(Heads + "/CharacterHeadItem_30031/UnLock/Name");
            Assert.True(game.FramesUntil(() => game.Tree(formation + "/UI/BottomInfo/LeftInfo").Contains("UIChallenge004"), 60), game.Tree("UICamera"));
            // The challenge's three NPC armies stand in their camps (NewFormationChallengeCampLayout).
            Assert.True(game.FramesUntil(() => game.Tree(formation + "/UI/BGScroll").Contains("Index \"3\""), 60), game.Tree(formation + "/UI/BGScroll"));
            Assert.Contains("Index \"1\"", game.Tree(formation + "/UI/BGScroll"));
            game.Click(formation + "/UI/Attack");
            Assert.True(game.FramesUntil(() => game.Tree(Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
            int exp = API.Role.PlayerExp;
            Assert.True(challenges.TryChallenge(army.GetString("UniqueID"), ServerWorld.CHALLENGE_FORMATION_NEW));
            Assert.True(game.FramesUntil(() => challenges.GetNewFormationChallengeData(ServerWorld.CHALLENGE_FORMATION_NEW).ChallengeCount == fights + 1, 60));
            Assert.Equal(left - 1, table.Rows[0].GetInt(5));
            Assert.Equal(left - 1, challenges.GetNewFormationChallengeData(ServerWorld.CHALLENGE_FORMATION_NEW).ArmyCount);
            Assert.DoesNotContain("FileName=NewFormationChallengeCampLayout", game.Log);
            Assert.True(game.FramesUntil(() => challenges.newFormationChallengeGuardRecord.Data[ServerWorld.FORMATION_NEW_ARMIES - left].NPCIsDefeated == 1, 30));
            Assert.True(game.FramesUntil(() => API.Role.PlayerExp > exp, 30));
            // The fight is a round of the day's flow at its difficulty (the role's reports), and
            // the rounds are replayed one by one (BattleDemoPanel).
            string demo = "UICamera/BattleDemoPanel(Clone)";
            Assert.True(game.FramesUntil(() => game.Tree(demo + "/Battle/BattleScroll").Contains("UI_BattleDemo_Defeat"), 120), game.Tree("UICamera"));
            Assert.Equal(fights + 1, game.Tree(demo + "/Battle/BattleScroll").Split("UI_BattleDemo_").Length - 1);
            game.Click(demo + "/BtnSure");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("BattleDemoPanel(Clone)"), 60), game.Tree("UICamera"));

            if (game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)"))
                game.Click(Chooser + "/UI/BtnClose");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("\n  MainPanel(Clone)") && !game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)"), 60), game.Tree("UICamera"));
            if (game.Tree("UICamera").Contains("NewFormationChallengePanel(Clone)"))
                game.Click(formation + "/UI/TopInfo/btnClose");
            Assert.DoesNotContain("NewFormationChallengePanel(Clone)", game.Tree("UICamera"));
        }

        /// <summary>
        /// The general challenge's rank button opens its ranking (ChallengeRankPanel): the roles
        /// by the rounds they have won, from the rank service, with the role's own place.
        /// </summary>
        [Fact]
        public void TheGeneralChallengesRankingListsTheRoleByItsRoundsWon()
        {
            TrainingTests.ToCity(game);
            int won = Round(Challenges) - 1;
            Assert.True(game.FramesUntil(() => game.Tree(Heads).Contains("CharacterHeadItem_30030"), 300), game.Tree(Heads));
            game.Click(Heads + "/CharacterHeadItem_30030/UnLock/Name");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("NewGeneralChallengePanel(Clone)"), 60), game.Tree("UICamera"));
            game.Click(Panel + "/UI/Gift/BtnRank");
            string rank = "UICamera/ChallengeRankPanel(Clone)/UI";
            Assert.True(game.FramesUntil(() => game.Tree(rank + "/Rank/Scroll").Contains("txt \"" + RunningGame.RoleName + "\""), 120), game.Tree("UICamera"));
            Assert.True(game.FramesUntil(() => game.Tree(rank + "/MyInfo").Contains("number \"" + won + "\""), 60), game.Tree(rank + "/MyInfo"));
            Assert.DoesNotContain("UIRankPanel9", game.Tree(rank + "/MyInfo/RankID"));
            game.Click(rank + "/BtnClose");
            Assert.DoesNotContain("ChallengeRankPanel(Clone)", game.Tree("UICamera"));
            game.Click(Panel + "/UI/btnClose");
            Assert.DoesNotContain("NewGeneralChallengePanel(Clone)", game.Tree("UICamera"));
        }

        /// <summary>
        /// The rank challenge's NPC (RankChallengePanel): an army sent beats the next of its NPC
        /// armies (challenge_rec_rank), which counts in the role's armies beaten; the ranking on
        /// the panel lists the role by them, and the reward button shows the ranking's rewards
        /// (RankChaRewardPanel). Once the day's fights are spent, an attack is refused.
        /// </summary>
        [Fact]
        public void TheRankChallengesArmyBeatenRanksTheRole()
        {
            ServerViewObj army = ArenaTests.FormedArmy(game);
            TrainingTests.ToCity(game);
            ChallengeDataService challenges = API.DataService.Get<ChallengeDataService>();
            VarStore row = TrainingTests.Role(game).Tables[ServerWorld.RANK_REC].Rows[0];
            int beaten = API.Role.RankChallengeVecNum;
            string rank = "UICamera/RankChallengePanel(Clone)";
            string right = rank + "/BottomInfo/BottomRightFrame";
            Assert.True(game.FramesUntil(() => game.Tree(Heads).Contains("CharacterHeadItem_30032"), 300), game.Tree(Heads));
            game.Click(Heads + "/CharacterHeadItem_30032/UnLock/Name");
            Assert.True(game.FramesUntil(() => game.Tree(right + "/ChallengeCount").Contains("UIRankCha12"), 60), game.Tree("UICamera"));
            game.Click(right + "/Buttons/Attack");
            Assert.True(game.FramesUntil(() => game.Tree(Chooser + "/UI/BigArmyList").Contains("Cell(Clone)"), 60), game.Tree("UICamera"));
            Assert.True(challenges.TryChallenge(army.GetString("UniqueID"), ServerWorld.CHALLENGE_FORMATION_RANK));
            Assert.True(game.FramesUntil(() => challenges.GetRankChallengeData(ServerWorld.CHALLENGE_FORMATION_RANK).ChallengeCount == row.GetInt(1) + 1, 60));
            Assert.True(game.FramesUntil(() => API.Role.RankChallengeVecNum == beaten + 1, 30));
            Assert.Equal(row.GetInt(5) - 1, challenges.GetRankChallengeData(ServerWorld.CHALLENGE_FORMATION_RANK).ArmyCount);
            if (game.Tree("UICamera").Contains("BattleDemoPanel(Clone)"))
                game.Click("UICamera/BattleDemoPanel(Clone)/BtnSure");
            if (game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)"))
                game.Click(Chooser + "/UI/BtnClose");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("\n  MainPanel(Clone)") && !game.Tree("UICamera").Contains("ChooseArmyPanel(Clone)"), 60), game.Tree("UICamera"));

            // The ranking (rank_challenge_list) lists the role by its armies beaten.
            if (!game.Tree("UICamera").Contains("RankChallengePanel(Clone)"))
                game.Click(Heads + "/CharacterHeadItem_30032/UnLock/Name");
            Assert.True(game.FramesUntil(() => game.Tree(rank + "/BottomInfo/BottomLeftFrame/RankScroll").Contains("Text \"" + RunningGame.RoleName + "\""), 200), game.Tree(rank + "/BottomInfo/BottomLeftFrame"));
            game.Click(right + "/BtnCountRwd");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/RankChaRewardPanel(Clone)/RewardScroll").Contains("UIRankCha15"), 60), game.Tree("UICamera"));
            game.Click("UICamera/RankChaRewardPanel(Clone)/btnClose");
            Assert.DoesNotContain("RankChaRewardPanel(Clone)", game.Tree("UICamera"));

            // Once the day's fights are spent, the attack button says so and opens no chooser.
            RankChallengeData data = challenges.GetRankChallengeData(ServerWorld.CHALLENGE_FORMATION_RANK);
            while (data.ChallengeCount < data.TotalChallengeCount)
            {
                int count = data.ChallengeCount;
                Assert.True(challenges.TryChallenge(army.GetString("UniqueID"), ServerWorld.CHALLENGE_FORMATION_RANK));
                Assert.True(game.FramesUntil(() => (data = challenges.GetRankChallengeData(ServerWorld.CHALLENGE_FORMATION_RANK)).ChallengeCount == count + 1, 60));
            }
            if (game.Tree("UICamera").Contains("BattleDemoPanel(Clone)"))
                game.Click("UICamera/BattleDemoPanel(Clone)/BtnSure");
            game.Click(right + "/Buttons/Attack");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("UIChallenge002"), 30), game.Tree("UICamera"));
            Assert.DoesNotContain("ChooseArmyPanel(Clone)", game.Tree("UICamera"));
            game.Click(rank + "/UIFrame/btnClose");
            Assert.DoesNotContain("RankChallengePanel(Clone)", game.Tree("UICamera"));
        }

        /// <summary>
        /// An army that no hero leads is refused the challenge: the round and the day's fights
        /// stay as they were, on the server and in the client's record.
        /// </summary>
        [Fact]
        public void AnArmyWithNoHeroIsRefusedTheChallenge()
        {
            game.InGame();
            ServerArmies armies = game.Server.World.ArmiesOf(TrainingTests.Role(game));
            ServerViewObj empty = armies.Armies.FirstOrDefault(a => a.GetString("ChiefUID").Length == 0);
            if (empty == null)
            {
                // The army panel's dismissal of an army's heroes (201, 15).
                empty = armies.Armies.Last();
                VarStore fire = VarStore.CreateVarStore();
                fire.AddInt(15);
                fire.AddString(empty.GetString("UniqueID"));
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, fire);
                Assert.True(game.FramesUntil(() => empty.GetString("ChiefUID").Length == 0, 60));
            }
            ChallengeDataService challenges = API.DataService.Get<ChallengeDataService>();
            VarStore before = Challenges.Rows.Single(r => r.GetInt(0) == ServerWorld.CHALLENGE_GENERAL);
            int round = before.GetInt(1);
            int fights = before.GetInt(2);

            game.Refused(ServerWorld.ERROR_CHALLENGE_NO_HERO, () => Assert.True(challenges.TryChallenge(empty.GetString("UniqueID"), ServerWorld.CHALLENGE_GENERAL, ChallengeDataService.CS_CHALLENGE_MSG.CS_CHALLENGE_MSG_CHALLENGE, game.Server.World.CityOf(TrainingTests.Role(game)).Uid)));
            VarStore after = Challenges.Rows.Single(r => r.GetInt(0) == ServerWorld.CHALLENGE_GENERAL);
            Assert.Equal(round, after.GetInt(1));
            Assert.Equal(fights, after.GetInt(2));
            Assert.Equal(round, challenges.GetChallengeData(ServerWorld.CHALLENGE_GENERAL).mCurIndex);
            Assert.Equal(fights, challenges.GetChallengeData(ServerWorld.CHALLENGE_GENERAL).ChallengeCount);
        }

        /// <summary>
        /// A challenge's NPC army is read from the army table of its keyword: a keyword with a file
        /// of its own gets that file, even once the base table is loaded.
        /// </summary>
        [Fact]
        public void AnNpcArmyKeywordWithItsOwnFileReadsThatFileOnceTheBaseTableIsLoaded()
        {
            string xml = Path.Combine(Resources.root, ResourceDefine.XMLPath);
            string relation = Path.Combine(Resources.root, ResourceDefine.RelationSerializerPath + ".json");
            string variant = Path.Combine(xml, "npc_army_conf_9.json");
            File.WriteAllText(relation, @"{""m_Script"": ""Civilization.Lanuch.Serializer.RelationSerializer"", ""mFiles"": [
                {""mFileName"": ""npc_army_conf"", ""mRelations"": [{""mItemName"": 9, ""mItemVaule"": ""npc_army_conf_9""}]}]}");
            File.WriteAllText(variant, @"{""m_Script"": ""Civilization.Lanuch.Serializer.npc_army_confSerializer"", ""mArrays"": [{""id"": 900, ""formationID"": 1}]}");
            try
            {
                SerializerManager serial = new SerializerManager();
                serial.Init();
                Assert.NotNull(serial.GetCombineSerializer<npc_army_confSerializer>(1).GetNpcArmy(1));

                npc_army_confSerializer army = serial.GetCombineSerializer<npc_army_confSerializer>(9);
                Assert.NotNull(army.GetNpcArmy(900));
                Assert.Null(army.GetNpcArmy(1));
            }
            finally
            {
                File.Delete(relation);
                File.Delete(variant);
            }
        }
    }
}
