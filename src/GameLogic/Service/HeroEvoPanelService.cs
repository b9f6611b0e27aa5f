/*
 * Drives the hero evolution and awakening panel: it forwards the panel's evolve button to the
 * server, opens the acquiring-way panel on request, and pushes two kinds of updates back into the
 * panel. Start shows the panel, then subscribes to its close, evolve and get-way events, to the
 * GeneralInfoDataView_Change game event and to the SERVER_CUSTOMMSG_HERO_CULTIVATE server
 * callback. Stop removes every one of these before hiding the panel. General updates refresh the
 * panel through UpdateUI, and the server reply is parsed into a Soldier array for SetSoldierInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Core.Event;
using Civilization.Core.Net;
using Civilization.GameLogic.Net;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.Service
{
    // 英雄进化、觉醒界面

    public class HeroEvoPanelService : BaseService
    {
        // 消息
        public enum CS_SUB_MSG
        {
            CS_CHALLENGE_MSG_HERO_EVOLUTION = 0, // 渴望提升  // 英雄进化
            CS_CHALLENGE_MSG_HERO_EVOLUTION2 = 1, // 渴望提升 // 英雄进化2
        }
        private HeroEvoPanel mPanel = null;

        public HeroEvoPanelService()
        { }

        public override bool Create()
        {
            if (base.Create() == true)
            {
                return true;
            }


            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == true)
            {
                mPanel = Helper.GUI.ShowPanel<HeroEvoPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener((int)E_ButtonEvents.EvoHero, SendEvoHero);
                mPanel.AddEventListener(HeroEvoPanel.GET_WAY, OnGetWayHandler);

                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, OnHeroCardInfoHandler);

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);

                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener((int)E_ButtonEvents.EvoHero, SendEvoHero);
                mPanel.RemoveEventListener(HeroEvoPanel.GET_WAY, OnGetWayHandler);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, OnHeroCardInfoHandler);

                Helper.GUI.HidePanel<HeroEvoPanel>();
                mPanel = null;

                return true;
            }

            return false;
        }

        private void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if (data != null)
            {
                // 判断数据状态
                ViewMode viewMode = (ViewMode)data.GetInt((int)EM_UpdateIndex.ObjType);
                // Only a full-view update (UPDATEVIEWOBJ) that carries a General refreshes the
                // panel. Other view modes and non-General objects are ignored, and a null panel is
                // skipped.
                if (viewMode == ViewMode.UPDATEVIEWOBJ)
                {// 武将属性全部更新
                    General general = data.GetObject((int)EM_UpdateIndex.ObjSuper) as General;

                    if (general != null)
                    {
                        if (mPanel != null)
                        {
                            mPanel.UpdateUI(general);
                        }
                    }
                }
            }
        }

        private void OnHeroCardInfoHandler(VarStore args)
        {
            // Starts reading at position 2, skipping the first two values of the message, so the
            // next GetInt is the sub-message id.
            args.Position = 2;

            HeroCardInfoPanelService.SC_SUB_MSG subMsg = (HeroCardInfoPanelService.SC_SUB_MSG)args.GetInt();
            // Only the soldier-type reply is handled. Any other sub-message id falls through, and
            // its remaining data is left unread.
            switch (subMsg)
            {
                case HeroCardInfoPanelService.SC_SUB_MSG.SC_SUB_MSG_RESPONSE_SOLDIER_TYPE: // 玩家解锁的兵种
                    {
                        OnReciveSoldierInfo(args);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads an int count, then that many groups of three ints in the order type, state, level.
        /// A count of 2 consumes six more ints and yields two Soldier entries, and a count of 0
        /// passes an empty array to the panel. The reader position must already sit just after the
        /// sub-message id.
        /// </summary>
        public void OnReciveSoldierInfo(VarStore args)
        {
            int soldierCount = args.GetInt();
            Soldier[] detail = new Soldier[soldierCount];
            for (int i = 0; i < soldierCount; i++)
            {
                Soldier soldier = new Soldier();
                soldier.type = args.GetInt();
                soldier.state = (Soldier.State)args.GetInt();
                soldier.level = args.GetInt();
                detail[i] = soldier;
            }

            mPanel.SetSoldierInfo(detail);
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<HeroEvoPanel>();
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                return true;
            }

            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroEvoPanelService>();
        }

        private void SendEvoHero(BubbleEventBase bEvent)
        {
            VarStore varStore = VarStore.CreateVarStore();

            UIEvent uEvent = bEvent as UIEvent;
            if (uEvent != null)
            {
                // The panel event data carries the hero id string at index 0 and the evo type int
                // at index 1.
                string id = uEvent.data.GetString(0);
                DHeroEvoInfo.EvoTypeEnum evo = (DHeroEvoInfo.EvoTypeEnum)uEvent.data.GetInt(1);

                // Maps Evo1 to 0 and Evo2 to 1 on the wire, matching the CS_SUB_MSG values. Any
                // other evo type adds no int, so the message then carries only the id.
                if (evo == DHeroEvoInfo.EvoTypeEnum.Evo1)
                {
                    varStore.AddInt(0);
                }
                else if (evo == DHeroEvoInfo.EvoTypeEnum.Evo2)
                {
                    varStore.AddInt(1);
                }

                varStore.AddString(id);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_EVOLUTION, varStore);
            }
        }

        private void OnGetWayHandler(BubbleEventBase bEvent)
        {
            UIEvent uEvent = bEvent as UIEvent;
            if (uEvent != null)
            {
                VarStore varStore = uEvent.data;
                // Passes the panel's event data unchanged as the acquiring-way panel's start data.
                API.UIService.Open<AcquiringWayPanelService>(varStore);
            }
        }
    }
}
