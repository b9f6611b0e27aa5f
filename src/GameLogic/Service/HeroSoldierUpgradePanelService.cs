/*
 * Runs a hero's soldier upgrade panel. Start shows the panel for a General and soldier type taken
 * from the incoming VarStore, then links panel events to outgoing network messages and server
 * callbacks to panel updates. Upgrade clicks go out on the hero cultivate channel and tree queries
 * go out on the talent tree channel. Replies on those channels play the upgrade effect, refresh
 * the panel for the matching soldier, or fill its talent list. Stop undoes every registration made
 * in Start, hides the panel and clears mPanel, which the reply handlers check before touching it.
 * Destroy removes the panel altogether.
 */
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using UnityEngine;
using Civilization.Core.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Service
{
    public class HeroSoldierUpgradePanelService : BaseService
    {
        /// <summary>
        /// Sub-message types read from server replies; they share the values 0 to 2 with the CS_
        /// set below, which is why the talent reply handler can compare against a CS_ constant.
        /// </summary>
        public const int SC_SUB_MSG_LEVEL_UP_POINT = 0x00;
        public const int SC_SUB_MSG_CLEAR_ALL_TREE = 0x01;
        public const int SC_SUB_MSG_QUERY_TREE_INFO = 0x02;

		public const int CS_SUB_MSG_LEVEL_UP_POINT = 0x00;
        public const int CS_SUB_MSG_CLEAR_ALL_TREE = 0x01;
        public const int CS_SUB_MSG_QUERY_TREE_INFO = 0x02;

        HeroSoldierUpgradePanel mPanel;
        General mGeneral;
        /// <summary>
        /// Soldier type whose config sub type decides which soldier in a server reply refreshes the
        /// panel.
        /// </summary>
        int mSoldierType;

        #region 传递数据缓存类
        /// <summary>
        /// One talent point as sent by the server: tree, point and value, filled from three
        /// consecutive reads.
        /// </summary>
        public class PointServerDate
        {
            public int nTreeID;
            public int nPointID;
            public int nPointValue;

            public PointServerDate(int treeID, int pointID, int pointValue)
            {
                nTreeID = treeID;
                nPointID = pointID;
                nPointValue = pointValue;
            }
        }
        #endregion

        public HeroSoldierUpgradePanelService()
        {
        }

        public override bool Create()
        {
            if (!base.Create())
            {
                return false;
            }
            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return false;
            }

            // Start expects the General at index 0 and the soldier type int at index 1; the same
            // VarStore is also handed to the panel.
            mGeneral = varStore.GetObject(0) as General;
            mSoldierType = varStore.GetInt(1);
            mPanel = Helper.GUI.ShowPanel<HeroSoldierUpgradePanel>(varStore);
            // Each server callback and panel listener registered here has a matching removal in
            // Stop, so none of them fire after mPanel is cleared.
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, OnHeroCardInfoHandler);
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE, OnTalentTreeInfoHandler);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.AddEventListener(HeroSoldierUpgradePanel.SOLDIER_UPGRADE, OnSoldierUpgradeHandler);
            mPanel.AddEventListener(HeroSoldierUpgradePanel.ON_QUERY_TREE_INFO, OnQueryInfo);
            API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);

            return true;
        }

       
        void OnGeneralInfoChange(ObjectEvent oEvent)
        {
        }

        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE, OnTalentTreeInfoHandler);
            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.RemoveEventListener(HeroSoldierUpgradePanel.SOLDIER_UPGRADE, OnSoldierUpgradeHandler);
            mPanel.RemoveEventListener(HeroSoldierUpgradePanel.ON_QUERY_TREE_INFO, OnQueryInfo);
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_HERO_CULTIVATE, OnHeroCardInfoHandler);
            API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
            // Stop only hides the panel; Destroy is where it is removed.
            Helper.GUI.HidePanel<HeroSoldierUpgradePanel>();
            mPanel = null;
            return true;
        }

        void OnHeroCardInfoHandler(VarStore args)
        {
            // Skips the first two entries of the reply so the next read is the sub-message type,
            // with the payload following it.
            args.Position = 2;
            int msgType = args.GetInt();
            switch (msgType)
            {
                // The cultivate channel's sub-types come from HeroCardInfoPanelService; any
                // sub-type other than these two is ignored.
                case (int)HeroCardInfoPanelService.SC_SUB_MSG.SC_SUB_MSG_SOLDIER_TYPE_LEVEL_UP:
                    {
                        if (mPanel != null)
                        {
                            mPanel.PlayEffect();
                        }
                        break;
                    }
                case (int)HeroCardInfoPanelService.SC_SUB_MSG.SC_SUB_MSG_RESPONSE_SOLDIER_TYPE:
                    {
                        OnReciveSoldierInfo(args);
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads a soldier count followed by type, state and level per soldier, and refreshes the
        /// panel with the first soldier whose config sub type equals that of mSoldierType. For
        /// example, with a count of 3 and a match at the second soldier, the panel receives the
        /// General and that soldier's level type, and the third soldier's entries are left unread.
        /// Without a General nothing is read.
        /// </summary>
        public void OnReciveSoldierInfo(VarStore args)
        {
            if (mGeneral == null)
                return;

            int iSoldierCount = args.GetInt();
            Soldier[] infos = new Soldier[iSoldierCount];
            SoldierLvTypeInfo soldierTypeInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(mSoldierType);
            for (int i = 0; i < iSoldierCount; ++i)
            {
                Soldier soldier = new Soldier();
                soldier.type = args.GetInt();
                soldier.state = (Soldier.State)args.GetInt();
                soldier.level = args.GetInt();
                // index is the soldier's position in the reply, not a value read from the server.
                soldier.index = i;
                infos[i] = soldier;

                SoldierLvTypeInfo curSoldierInfo = DSerMgr.Ins.SoldierSubTypeLvSer.GetSoldierInfoByType(soldier.type);
                // With mPanel null no match can break the loop, so every soldier entry is read and
                // nothing is refreshed.
                if(curSoldierInfo.SubType == soldierTypeInfo.SubType && mPanel != null)
                {
                    VarStore vs = VarStore.CreateVarStore();
                    vs.AddObject(mGeneral);
                    vs.AddInt(curSoldierInfo.SoldierLvType);
                    mPanel.FreshPanel(vs);
                    break;
                }
            }
        }

        
        
        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }
            Helper.GUI.DestroyPanel<HeroSoldierUpgradePanel>();
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
            {
                return false;
            }
            return true;
        }

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroSoldierUpgradePanelService>();
        }
        


        void OnSoldierUpgradeHandler(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            
            //士兵升级;
            if (e!=null)
            {
                VarStore vs = VarStore.CreateVarStore();
                // The panel's payload is sent after a leading 5 on the cultivate channel; a
                // level-up reply on that channel makes the panel play its effect.
                vs.AddInt(5);
                vs.Append(e.data);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_CULTIVATE, vs);
            }

            
        }

        void OnQueryInfo(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            // Events without data send nothing; the reply is parsed by OnTalentTreeInfoHandler.
            if (e != null && e.data!=null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(CS_SUB_MSG_QUERY_TREE_INFO);
                vs.Append(e.data);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE, vs);//去询问服务器相应英雄 分配的技能点信息，后续相应
            }
        }
        void OnTalentTreeInfoHandler(VarStore args)
        {
            args.Position = 2;
            int msgType = args.GetInt();
            // Only the query reply is handled, since the CS_ and SC_ query values are equal; other
            // sub-types, and replies while the panel is hidden, are ignored without reading
            // further.
            if (msgType == CS_SUB_MSG_QUERY_TREE_INFO)
            {
                if (mPanel != null)
                {
                    int treeCount = args.GetInt();
                    List<PointServerDate> list = new List<PointServerDate>();
                    for (int i = 0; i < treeCount; i++)
                    {
                        // C# evaluates arguments left to right, so the three reads fill tree,
                        // point and value in stream order.
                        PointServerDate pInfo = new PointServerDate(args.GetInt(), args.GetInt(), args.GetInt());
                        list.Add(pInfo);
                    }

                    mPanel.SetTalent(list);
                }

            }
        }
    }
}
