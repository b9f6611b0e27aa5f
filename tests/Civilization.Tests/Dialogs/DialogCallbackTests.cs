using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.Tests.Support;
using Xunit;

namespace Civilization.Tests.Dialogs
{
    /// <summary>
    /// The common dialogs' buttons as the player presses them: yes gives the caller's OK callback
    /// its values, no the cancel callback, and the close button or the shade neither.
    /// </summary>
    [Collection("Game")]
    public class DialogCallbackTests
    {
        private const string Box = "UICamera/MessagePanel(Clone)/hideNode/";
        private const string Tip = "UICamera/CommonTpsPanel(Clone)/Root/";

        private readonly RunningGame mGame;
        private readonly List<string> mCalls = new List<string>();

        public DialogCallbackTests(RunningGame game)
        {
            mGame = game;
            mGame.AtLogin();
        }

        private void Click(string path)
        {
            Assert.Contains("clicked", mGame.Run("click " + path));
            mGame.Frames(3);
        }

        private static VarStore Values(int value)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(value);
            return store;
        }

        private void ShowBox(MessageBoxType type)
        {
            API.CommonUI.ShowMsgBox("Question", type, v => mCalls.Add("ok " + v.GetInt(0)), Values(1),
                v => mCalls.Add("cancel " + v.GetInt(0)), Values(2));
            mGame.Frames(3);
            Assert.Contains("content \"Question\"", mGame.Tree(Box.TrimEnd('/')));
        }

        [Fact]
        public void TheMessageBoxCallsBackThePlayersPick()
        {
            ShowBox(MessageBoxType.OK_CANCEL);
            Click(Box + "Bg/Yes");
            ShowBox(MessageBoxType.OK_CANCEL);
            Click(Box + "Bg/No");
            ShowBox(MessageBoxType.OK_CANCEL);
            Click(Box + "Bg/CloseBtn");
            ShowBox(MessageBoxType.OK_CANCEL);
            Click(Box + "shade");
            ShowBox(MessageBoxType.OK);
            Assert.DoesNotContain("Yes", mGame.Tree(Box.TrimEnd('/')));
            Click(Box + "Bg/Close");

            Assert.Equal(new[] { "ok 1", "cancel 2", "ok 1" }, mCalls);
            Assert.DoesNotContain("\n  MessagePanel(Clone)", mGame.Tree("UICamera"));
        }

        private void OpenTip()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddString("TipTitle");
            store.AddString("Move here?");
            store.AddInt((int)MessageBoxType.OK_CANCEL);
            store.AddDelegate(new CommonTpsPanelService.MsgOkCallBack(v => mCalls.Add("ok " + v.GetInt(0))));
            store.AddObject(Values(3));
            store.AddDelegate(new CommonTpsPanelService.MsgOkCallBack(v => mCalls.Add("cancel " + v.GetInt(0))));
            store.AddObject(Values(4));
            API.UIService.Open<CommonTpsPanelService>(store);
            mGame.Frames(3);
            string tip = mGame.Tree(Tip.TrimEnd('/'));
            Assert.Contains("Title \"TipTitle\"", tip);
            Assert.Contains("content \"Move here?\"", tip);
        }

        [Fact]
        public void TheConfirmTipCallsBackThePlayersPickAndCloses()
        {
            OpenTip();
            Click(Tip + "Sure");
            Assert.DoesNotContain("CommonTpsPanel(Clone)", mGame.Tree("UICamera"));
            OpenTip();
            Click(Tip + "Cancel");
            OpenTip();
            Click(Tip + "CloseBtn");

            Assert.Equal(new[] { "ok 3", "cancel 4" }, mCalls);
            Assert.DoesNotContain("CommonTpsPanel(Clone)", mGame.Tree("UICamera"));
        }
    }
}
