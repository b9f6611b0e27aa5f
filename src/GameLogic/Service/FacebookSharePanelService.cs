/*
 * Runs the community follow panel. Start shows the panel, wires its close, follow, claim and show
 * events, and binds the role's reward-state property so the claim button redraws whenever that
 * state changes. Following and claiming each send one C2S_CLIENT_ACT message whose single int
 * picks the action. Stop unbinds the property and unwires the panel before hiding it.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Shows the community follow panel. Following opens the community page and tells the server
    /// the player followed; claiming asks for the follow reward. The claim button follows the
    /// role's FacebookShare state.
    /// </summary>
    public class FacebookSharePanelService : BaseService
    {
        /// <summary>
        /// Non-null only between Start and Stop; OnStateChange skips the redraw while it is null.
        /// </summary>
        private FacebookSharePanel mPanel;

        public FacebookSharePanelService()
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<FacebookSharePanel>(varStore);
                mPanel.AddEventListener(FacebookSharePanel.OnPanelCloseEvent, OnCloseHandler);
                mPanel.AddEventListener(FacebookSharePanel.OnFollowEvent, OnFollowHandler);
                mPanel.AddEventListener(FacebookSharePanel.OnGetEvent, OnGetHandler);
                mPanel.AddEventListener(FacebookSharePanel.OnPanelShowEvent, OnShowHandler);
                // The binding calls OnStateChange on every change of the reward state and is
                // removed in Stop.
                API.Role.BindProp(RolePropertyManager.FACEBOOKREWARDSTATE, OnStateChange);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The binding is removed before the panel is cleared, so a late state change finds
                // mPanel null instead of a hidden panel.
                API.Role.UnBindProp(RolePropertyManager.FACEBOOKREWARDSTATE, OnStateChange);
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(FacebookSharePanel.OnPanelCloseEvent, OnCloseHandler);
                    mPanel.RemoveEventListener(FacebookSharePanel.OnFollowEvent, OnFollowHandler);
                    mPanel.RemoveEventListener(FacebookSharePanel.OnGetEvent, OnGetHandler);
                    mPanel.RemoveEventListener(FacebookSharePanel.OnPanelShowEvent, OnShowHandler);
                    Helper.GUI.HidePanel<FacebookSharePanel>();
                    mPanel = null;
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<FacebookSharePanel>();
                return true;
            }
            return false;
        }

        private void OnShowHandler(BubbleEventBase bEvent)
        {
            // Showing the panel redraws from the current state, which covers any change that
            // happened while it was hidden.
            OnStateChange();
        }

        private void OnStateChange()
        {
            if (mPanel != null)
            {
                // The button reads API.Role.FaceBookState at call time; nothing is cached here.
                mPanel.FreshBtnState(API.Role.FaceBookState);
            }
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<FacebookSharePanelService>();
        }

        private void OnFollowHandler(BubbleEventBase bEvent)
        {
            // The page address comes from the game config. If it is empty, no page opens, but the
            // follow message below is still sent.
            string url = API.Text.GetGameConfigString("FacebookShareUrl");
            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
            VarStore msgData = VarStore.CreateVarStore();
            // The follow message and the claim message differ only in this int.
            msgData.AddInt((int)LoginActivityPanelService.CS_LOGIN_REWARD.CS_LOGIN_FB_REWARD_ACTIVE);
            Helper.Net.SendCustom((ushort)ENetWorkCmd.C2S_CLIENT_ACT, msgData);
        }

        private void OnGetHandler(BubbleEventBase bEvent)
        {
            VarStore msgData = VarStore.CreateVarStore();
            // Claiming sends only the action code; whether a reward is due is left to the server,
            // and the button updates once the reward state changes.
            msgData.AddInt((int)LoginActivityPanelService.CS_LOGIN_REWARD.CS_LOGIN_FB_REWARD_GET);
            Helper.Net.SendCustom((ushort)ENetWorkCmd.C2S_CLIENT_ACT, msgData);
        }
    }
}
