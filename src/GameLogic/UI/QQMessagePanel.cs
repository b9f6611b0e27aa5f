/*
 * A quit-confirmation dialog. OnStart binds three buttons under hideNode/Bg, where CloseBtn and No
 * both dispatch UIEVENT_CLOSE and Yes quits. Quitting goes through Helper.mQQMsgHelper.GameExit
 * when LaunchInfo.bQQ is set; otherwise it sets API.ForceQuit and calls Application.Quit, the same
 * branch as QQExitPanel's Yes button.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class QQMessagePanel : IPanel
    {
        private Button mCloseBtn;
        private Button mYesBtn;
        private Button mNoBtn;

        public QQMessagePanel()
            : base("QQMessagePanel", true)
        {
        }
        public override void OnStart()
        {
            mCloseBtn = GetChild<Button>("hideNode/Bg/CloseBtn");
            if (mCloseBtn != null)
                mCloseBtn.onClick.AddListener(OnClosePanel);
            mYesBtn = GetChild<Button>("hideNode/Bg/Yes");
            if (mYesBtn != null)
                mYesBtn.onClick.AddListener(OnQuitGame);
            mNoBtn = GetChild<Button>("hideNode/Bg/No");
            if (mNoBtn != null)
                mNoBtn.onClick.AddListener(OnClosePanel);
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The VarStore passed in is not forwarded, so this dialog takes no data.
            base.OnShow(null);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Listeners are detached with the same delegates added in OnStart; a button missing at
            // start stays null and is skipped.
            base.OnDestroy();
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClosePanel);
                mCloseBtn = null;
            }
            if (mYesBtn != null)
            {
                mYesBtn.onClick.RemoveListener(OnQuitGame);
                mYesBtn = null;
            }
            if (mNoBtn != null)
            {
                mNoBtn.onClick.RemoveListener(OnClosePanel);
                mNoBtn = null;
            }
        }

        private void OnClosePanel()
        {
            BubbleEvent bEvent = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            this.DispatchEvent(bEvent);
        }

        private void OnQuitGame()
        {
            // If the flag is set but mQQMsgHelper is null, the click does nothing.
            if (Launch.LaunchInfo.bQQ)
            {
                if (Helper.mQQMsgHelper != null)
                    Helper.mQQMsgHelper.GameExit();
            }
            else
            {
                API.ForceQuit = true;
                Application.Quit();
            }
        }
    }
}
