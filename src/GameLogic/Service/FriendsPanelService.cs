/*
 * Shows the friends panel and passes it the lists of friends, contacts, friend applications and
 * blacklisted players. Start shows the panel and routes its close button to a close request on the
 * UI service. Stop unhooks it, hides the panel and clears the reference, and Destroy destroys the
 * panel. The four Show methods are called from outside with lists built elsewhere.
 */
using System.Collections.Generic;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    public class FriendsPanelService : BaseService
    {
        /// <summary>
        /// Set by Start and cleared by Stop; the Show methods dereference it without a check.
        /// </summary>
        private FriendsPanel mPanel;

        #region Interface

        /// <summary>
        /// Create this instance.
        /// </summary>
        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The store is passed to the panel as given, null included.
                mPanel = Helper.GUI.ShowPanel<FriendsPanel>(varStore);
                mPanel.AddEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stop this instance.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                // Unhooking before hiding keeps the close event from reaching a stopped service.
                mPanel.RemoveEventListener(EventDefine.UI_Button_Close, OnCloseHandler);
                Helper.GUI.HidePanel<FriendsPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<FriendsPanel>();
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

        #endregion

        #region helper method

        /// <summary>
        /// The close button asks the UI service to close this service.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<FriendsPanelService>();
        }
        
        /// <summary>
        /// Precondition for all four Show methods: the service must be started, because mPanel is
        /// null before Start and after Stop.
        /// </summary>
        public void ShowFriends(List<FriendsData> friendsData)
        {
            mPanel.ShowFriends(friendsData);
        }

        public void ShowContacts(List<ContactsData> contacts)
        {
            mPanel.ShowContacts(contacts);
        }

        /// <summary>
        /// Forwards to the panel's ShowFriendsApply; the names of the two methods differ.
        /// </summary>
        public void ShowApply(List<FriendsApplyData> applys)
        {
            mPanel.ShowFriendsApply(applys);
        }

        public void ShowBlacklist(List<BlackListData> blackList)
        {
            mPanel.ShowBlackList(blackList);
        }
        #endregion
    }
}
