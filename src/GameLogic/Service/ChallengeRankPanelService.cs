/*
 * Shows the challenge ranking panel and wires its events. Start passes the caller's VarStore
 * straight to the panel. It then listens for the panel closing, for AfterShow (used here to open a
 * player's role info), and for the global OnReceiveRankChange event that carries the player's own
 * rank. Stop removes the same three registrations before hiding the panel, and Destroy removes the
 * panel itself.
 */
#region namespace Usings
using Civilization.Launch.Event;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace Civilization.GameLogic.Service
{
    public class ChallengeRankPanelService : BaseService
    {
        private ChallengeRankPanel mPanel;

        /// <summary>
        /// create
        /// </summary>
        /// <returns></returns>
        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// start
        /// </summary>
        /// <param name="varStore"></param>
        /// <returns></returns>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The panel gets the caller's VarStore unchanged, so its layout is set by whoever
                // opens this service.
                mPanel = Helper.GUI.ShowPanel<ChallengeRankPanel>(varStore);
                mPanel.AddEventListener(EventDefine.ClosePanel, OnCloseHandler);
                mPanel.AddEventListener(EventDefine.AfterShow, OnSelectedPersonal);
                // This is a global event, not a panel listener, so it must be removed in Stop or
                // it would keep calling into a closed service.
                API.Event.Add(EventDefine.OnReceiveRankChange, OnReciveMySelfRanking);
                return true;
            }
            return false;
        }

        private void OnSelectedPersonal(BubbleEventBase bEvent)
        { 
            // Only a UIEvent with data opens role info; the data is handed on as is.
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                API.UIService.Open<RoleInfoPanelService>(uiEvent.data);
            }
        }
        private void OnReciveMySelfRanking(ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                VarStore varStore = oEvent.data;
                // Rank updates that arrive after Stop are dropped, because mPanel is null then.
                if (varStore != null && mPanel != null)
                { 
                    mPanel.ShowMySelfRank(varStore);
                }
            }

        }
        /// <summary>
        /// 退出界面
        /// </summary>
        /// <returns></returns>
        public override bool Stop()
        {
            if (base.Stop())
            {
                // Mirrors the three registrations made in Start.
                mPanel.RemoveEventListener(EventDefine.ClosePanel, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.AfterShow, OnSelectedPersonal);
                API.Event.Remove(EventDefine.OnReceiveRankChange, OnReciveMySelfRanking);
                Helper.GUI.HidePanel<ChallengeRankPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        /// <summary>
        /// destroy
        /// </summary>
        /// <returns></returns>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<ChallengeRankPanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// reset
        /// </summary>
        /// <returns></returns>
        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 关闭界面
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<ChallengeRankPanelService>();
        }
    }
}
