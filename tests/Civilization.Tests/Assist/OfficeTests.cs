using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.Assist
{
    /// <summary>
    /// The city's offices as the player reaches them: the castle's menu opens the office hall,
    /// a tap on an open, empty office lists the heroes who may take it.
    /// </summary>
    [Collection("Game")]
    public class OfficeTests : IDisposable
    {
        private const string BuildFunc = "UICamera/BuildFunctionPanel(Clone)/Root/";
        private const string Interact = "UICamera/AssistInteractPanel(Clone)/";
        private const string Choice = "UICamera/AssistChoicePanel(Clone)/";
        private const int Tallage = (int)HeroAssistDef.OfficerType.OT_TALLAGE;

        private readonly RunningGame game;

        public OfficeTests(RunningGame game)
        {
            this.game = game;
        }

        public void Dispose()
        {
            // A hero that a failed test left in the office leaves it, free for the tests after.
            int held = HeroIn(Tallage);
            if (held != 0)
            {
                VarStore relieve = VarStore.CreateVarStore();
                relieve.AddInt(held);
                relieve.AddInt(Tallage);
                relieve.AddInt((int)HeroAssistDef.AssistJobType.AJT_OFFICER);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_RELIEVE, relieve);
                game.FramesUntil(() => HeroIn(Tallage) == 0, 60);
            }
            if (game.Tree("UICamera").Contains("AssistChoicePanel(Clone)"))
                game.Run("click " + Choice + "UIFrame/btnClose");
            if (game.Tree("UICamera").Contains("AssistInteractPanel(Clone)"))
                game.Run("click " + Interact + "UIFrame/btnClose");
            game.Frames(2);
            if (RunningGame.Scene != SceneManager.SceneType.MainCityScene)
                return;
            game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
            game.FramesUntil(() => RunningGame.Scene == SceneManager.SceneType.MainScene, 300);
        }

        private ServerRole Role
        {
            get { return game.Server.World.FindAccount(RunningGame.Account).Roles[0]; }
        }

        private int HeroIn(int officerType)
        {
            return Role.Tables[ServerWorld.OFFICER_REC].Rows[ServerWorld.OfficeRow(Role, officerType)].GetInt(2);
        }

        /// <summary>Into the city through the HUD, the castle's menu, then its office hall.</summary>
        private string OpenOffices()
        {
            game.InGame();
            if (RunningGame.Scene != SceneManager.SceneType.MainCityScene)
            {
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/MainPanel(Clone)/RightBottomPart").Contains("CityButton"), 200));
                game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
            }
            Assert.True(game.FramesUntil(() => game.Tree("BuildRoot").Contains("Build_1_"), 300), game.Tree(""));
            game.Run("click BuildRoot/Build_1_1");
            game.Frames(3);
            string menu = game.Tree(BuildFunc.TrimEnd('/'));
            int at = menu.IndexOf("Func_19_", StringComparison.Ordinal);
            Assert.True(at >= 0, menu);
            string func = menu.Substring(at, menu.IndexOfAny(new[] { '\n', '\r', ' ' }, at) - at);
            game.Run("click " + BuildFunc + func + "/Bg");
            game.FramesUntil(() => game.Tree(Interact + "ProfessionScroll").Contains("OT_TALLAGE"), 60);
            return game.Tree(Interact + "ProfessionScroll");
        }

        /// <summary>The path of the list's cell (Name[i]) whose tree holds text.</summary>
        private static string CellWith(string list, string text)
        {
            string[] cells = list.Split(new[] { "Cell(Clone)" }, StringSplitOptions.None);
            for (int i = 1; i < cells.Length; i++)
            {
                if (cells[i].Contains(text))
                    return "Cell(Clone)[" + (i - 1) + "]";
            }
            throw new Xunit.Sdk.XunitException(text + " not in " + list);
        }

        private string OfficeState()
        {
            string list = game.Tree(Interact + "ProfessionScroll");
            string cell = game.Tree(Interact + "ProfessionScroll/" + CellWith(list, "OT_TALLAGE"));
            int at = cell.IndexOf("State \"", StringComparison.Ordinal) + 7;
            return cell.Substring(at, cell.IndexOf('"', at) - at);
        }

        [Fact]
        public void AppointAHeroToAnOfficeThenRelieveIt()
        {
            string offices = OpenOffices();
            Assert.Equal(0, HeroIn(Tallage));
            Assert.Equal("UI_HeroGPInter03", OfficeState());
            Assert.Contains("UI_HeroGPInter14", offices);
            string office = Interact + "ProfessionScroll/" + CellWith(offices, "OT_TALLAGE");

            // The open, empty office lists the heroes who may take it, each with its officer's skill.
            game.Run("click " + office + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Choice + "GPList/GPScroll").Contains("UI_HeroGPChoice02"), 60), game.Tree("UICamera"));
            string heroes = game.Tree(Choice + "GPList/GPScroll");
            Assert.Contains("\"AJSkill_Name_1 ", heroes);
            game.Run("click " + Choice + "GPList/GPScroll/" + CellWith(heroes, "UI_HeroGPChoice02") + "/BtnFun");
            Assert.True(game.FramesUntil(() => HeroIn(Tallage) != 0, 60));
            ServerViewObj hero = game.Server.World.HeroesOf(Role).Heroes.Find(h => h.Index == HeroIn(Tallage));
            // The hero's office comes after the office's row.
            Assert.True(game.FramesUntil(() => hero.GetInt("CurOfficer") == Tallage, 60));
            Assert.True(game.FramesUntil(() => OfficeState() == "UI_HeroGPInter01", 60), game.Tree(Interact + "ProfessionScroll"));
            Assert.DoesNotContain("AssistChoicePanel(Clone)", game.Tree("UICamera"));
            // The office's list reads the hero's office as the client holds it, which comes after the office's row.
            GeneralInfoService generals = API.DataService.Get<GeneralInfoService>();
            Assert.True(game.FramesUntil(() => generals.GetGeneralByPos(hero.Index).CurOfficer == HeroAssistDef.OfficerType.OT_TALLAGE, 60));

            // The hero's portrait in the office: the office's list, where the hero may leave it.
            game.Run("click " + office + "/Head/imgHeadBg");
            Assert.True(game.FramesUntil(() => game.Tree(Choice + "GPList/GPScroll").Contains("UI_HeroGPChoice03"), 60), game.Tree("UICamera"));
            heroes = game.Tree(Choice + "GPList/GPScroll");
            game.Run("click " + Choice + "GPList/GPScroll/" + CellWith(heroes, "UI_HeroGPChoice03") + "/BtnFun");
            Assert.True(game.FramesUntil(() => HeroIn(Tallage) == 0, 60));
            Assert.True(game.FramesUntil(() => hero.GetInt("CurOfficer") == 0, 60));
            Assert.True(game.FramesUntil(() => OfficeState() == "UI_HeroGPInter03", 60));

            game.Run("click " + Interact + "UIFrame/btnClose");
            game.Frames(2);
            Assert.DoesNotContain("AssistInteractPanel(Clone)", game.Tree("UICamera"));
        }

        /// <summary>
        /// An officer's events: the officer sent on an event for copper, and the gift it brings
        /// back claimed once the event is over.
        /// </summary>
        [Fact]
        public void AnOfficerHandlesAnEventForCopperAndBringsBackItsGift()
        {
            string offices = OpenOffices();
            string office = Interact + "ProfessionScroll/" + CellWith(offices, "OT_TALLAGE");

            // An officer in the tallage office.
            if (HeroIn(Tallage) == 0)
            {
                game.Run("click " + office + "/Bg");
                Assert.True(game.FramesUntil(() => game.Tree(Choice + "GPList/GPScroll").Contains("UI_HeroGPChoice02"), 60), game.Tree("UICamera"));
                string heroes = game.Tree(Choice + "GPList/GPScroll");
                game.Run("click " + Choice + "GPList/GPScroll/" + CellWith(heroes, "UI_HeroGPChoice02") + "/BtnFun");
                Assert.True(game.FramesUntil(() => HeroIn(Tallage) != 0, 60));
                // The office's cell holds the hero once the client has it, which its click reads.
                Assert.True(game.FramesUntil(() => OfficeState() == "UI_HeroGPInter01", 60));
            }
            ServerViewObj hero = game.Server.World.HeroesOf(Role).Heroes.Find(h => h.Index == HeroIn(Tallage));
            Assert.Equal(0, hero.GetInt("AJState"));

            // The officer's events; the first taken for its copper.
            game.Run("click " + office + "/Bg");
            string events = Interact + "Actions/InteractScroll";
            Assert.True(game.FramesUntil(() => game.Tree(events).Contains("BtnAction"), 60), game.Tree(Interact.TrimEnd('/')));
            long copper = ServerWorld.CapitalOf(Role, 1);
            game.Run("click " + events + "/Cell(Clone)[0]/BtnAction");
            Assert.True(game.FramesUntil(() => hero.GetInt("AJState") == 1, 60), game.Tree(Interact.TrimEnd('/')));
            Assert.Equal(ServerWorld.AssistEvents[0, 0], hero.GetInt("CurEventID"));
            Assert.Equal(copper - ServerWorld.AssistEvents[0, 2], ServerWorld.CapitalOf(Role, 1));

            // Once over, the gift is claimed and the officer is free again.
            Assert.True(game.FramesUntil(() => hero.GetInt("AJState") == 2, 3000));
            long crop = ServerWorld.ResourceOf(Role, 1);
            game.Run("click " + office + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Interact + "Actions/ObtainItems").Contains("GetItemBtn"), 60), game.Tree(Interact.TrimEnd('/')));
            game.Run("click " + Interact + "Actions/ObtainItems/GetItemBtn");
            Assert.True(game.FramesUntil(() => hero.GetInt("AJState") == 0, 60), game.Tree("UICamera"));
            Assert.Equal(crop + ServerWorld.AssistEvents[0, 3], ServerWorld.ResourceOf(Role, 1));

            // The officer leaves the office again, once the client has it free.
            GeneralInfoService generals = API.DataService.Get<GeneralInfoService>();
            Assert.True(game.FramesUntil(() => generals.GetGeneralByPos(hero.Index).AJState == General.AJStateEnum.AJS_NONE, 60));
            game.Run("click " + office + "/Head/imgHeadBg");
            Assert.True(game.FramesUntil(() => game.Tree(Choice + "GPList/GPScroll").Contains("UI_HeroGPChoice03"), 60), game.Tree("UICamera"));
            string list = game.Tree(Choice + "GPList/GPScroll");
            game.Run("click " + Choice + "GPList/GPScroll/" + CellWith(list, "UI_HeroGPChoice03") + "/BtnFun");
            Assert.True(game.FramesUntil(() => HeroIn(Tallage) == 0 && hero.GetInt("SumState") == (int)HeroAssistDef.SumState.SS_NONE, 60));
        }
    }
}
