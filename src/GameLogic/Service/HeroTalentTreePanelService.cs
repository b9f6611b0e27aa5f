/*
 * Runs the hero talent tree panel, which covers four fixed trees and the free-talent slots filled
 * from talent books. Start shows the panel for the General at index 0 of the incoming VarStore,
 * listens to its events and registers callbacks for the talent tree and talent book channels. Each
 * panel action becomes an outgoing message: a sub-command int followed by the panel's payload. The
 * matching replies are parsed back into panel calls. Learnt free-talent slots are cached in
 * mFreeCellDataList from a book query reply, kept current by learn and forget replies, and handed
 * to the learn panel when an empty slot is clicked. Stop undoes Start's registrations and clears
 * mPanel.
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
    public class HeroTalentTreePanelService : BaseService
    {
        /// <summary>
        /// Sub-types for the talent tree channel; the reply handler switches on the CS_ names,
        /// which hold the same values as these.
        /// </summary>
        public const int SC_SUB_MSG_LEVEL_UP_POINT = 0x00;
        public const int SC_SUB_MSG_CLEAR_ALL_TREE = 0x01;
        public const int SC_SUB_MSG_QUERY_TREE_INFO = 0x02;

		public const int CS_SUB_MSG_LEVEL_UP_POINT = 0x00;
        public const int CS_SUB_MSG_CLEAR_ALL_TREE = 0x01;
        public const int CS_SUB_MSG_QUERY_TREE_INFO = 0x02;



         /// <summary>
         /// Sub-types for the talent book channel, equal in value to the CS_ set below; only the
         /// learn, query, forget and can-learn query replies are handled here.
         /// </summary>
         public const int SC_TALENT_BOOK_LEARN = 0x00;//学习天赋书
         public const int SC_TALENT_BOOK_QUERY = 0x01;//查询全部已学的天赋书
         public const int SC_TALENT_BOOK_FORGET = 0x02;//遗忘已学的天赋书
         public const int SC_TALENT_BOOK_LEARNT_QUERY = 0x03;
         public const int SC_TALENT_BOOK_HERO_QUERY = 0x04;   
        public const int SC_TALENT_BOOK_HERO_CAN_LEARN_QUERY = 0x05;//查询英雄可学习天赋书情况
         public const int SC_TALENT_BOOK_HERO_TALENT_AMOUNT_QUERY = 0x06;
         public const int SC_TALENT_BOOK_USED = 0x07;

        public const int CS_TALENT_BOOK_LEARN = 0x00;//学习天赋书
         public const int CS_TALENT_BOOK_QUERY = 0x01;//查询全部已学的天赋书
         public const int CS_TALENT_BOOK_FORGET = 0x02;//遗忘已学的天赋书
         public const int CS_TALENT_BOOK_LEARNT_QUERY = 0x03;
         public const int CS_TALENT_BOOK_HERO_QUERY = 0x04;
        public const int CS_TALENT_BOOK_HERO_CAN_LEARN_QUERY = 0x05;//查询英雄可学习天赋书情况
         public const int CS_TALENT_BOOK_HERO_TALENT_AMOUNT_QUERY = 0x06;
         public const int CS_TALENT_BOOK_USED = 0x07;

        HeroTalentTreePanel mPanel;
        General mGeneral;
        /// <summary>
        /// Learnt free-talent slots, null until a book query reply arrives; learn replies update it
        /// only once it exists, forget replies remove from it, and Destroy clears it.
        /// </summary>
        List<FreeTalentPointCellData> mFreeCellDataList;

        /// <summary>
        /// Current tab of the panel; it needs the panel set by Start, because Stop sets mPanel to
        /// null.
        /// </summary>
        public int TreeID
        {
            get { return mPanel.TabState; }
        }
        public HeroTalentTreePanelService()
        {
        }

        #region 传递数据缓存类
        /// <summary>
        /// One talent point from a tree query reply: tree, point and value, read in that order.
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

            // Only the General is read from the VarStore here; the whole VarStore is also passed
            // to the panel when it is shown.
            mGeneral = varStore.GetObject(0) as General;
            mPanel = Helper.GUI.ShowPanelHigh<HeroTalentTreePanel>(varStore, true);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.AddEventListener(HeroTalentTreePanel.ON_TALENTTREE01_LOADCOMPLETE, OnLoadTalentTree01);
            mPanel.AddEventListener(HeroTalentTreePanel.ON_TALENTTREE02_LOADCOMPLETE, OnLoadTalentTree02);
            mPanel.AddEventListener(HeroTalentTreePanel.ON_TALENTTREE03_LOADCOMPLETE, OnLoadTalentTree03);
            mPanel.AddEventListener(HeroTalentTreePanel.ON_TALENTTREE04_LOADCOMPLETE, OnLoadTalentTree04);
            mPanel.AddEventListener(HeroTalentTreePanel.ON_CLEAR_TREE, OnClickReset);
            mPanel.AddEventListener(HeroTalentTreePanel.ON_QUERY_TREE_INFO, OnQueryInfo);
            mPanel.AddEventListener(HeroTalentTreePanel.ON_CLICK_UPGRADE, OnClickUpGrade);
            mPanel.AddEventListener(HeroTalentTreePanel.ON_QUERY_FREE_TALENT_REDPOINT, QueryFreeTalentState);//打开自由天赋界面，查询对应天赋信息
            mPanel.AddEventListener(HeroTalentTreePanel.ON_CLICK_FREE_TALENT_ITEM, OnClickFreeTalentItem);//通知点击自由天赋按钮，打开选天赋弹窗
            mPanel.AddEventListener(HeroTalentTreePanel.ON_QUERY_FREE_TREE_INFO, OnQueryFreeTalentInfo);//打开弹窗，询问英雄学到的天赋
            mPanel.AddEventListener(HeroTalentTreePanel.ON_FORGET_FREE_TREE, OnForgotFreeTalentPoint);//忘记天赋点
            // Each listener and callback added in Start has a matching removal in Stop.
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, OnFreeTalentTreeInfoHandler);
            API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE, OnTalentTreeInfoHandler);
            API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);

            return true;
        }

        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }
            API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnGeneralInfoChange);
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_TREE, OnTalentTreeInfoHandler);
            API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_TALENT_BOOK, OnFreeTalentTreeInfoHandler);
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_CLEAR_TREE, OnClickReset);
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_QUERY_TREE_INFO, OnQueryInfo);
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_CLICK_UPGRADE, OnClickUpGrade);
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_QUERY_FREE_TALENT_REDPOINT, QueryFreeTalentState);//打开自由天赋界面，查询对应天赋信息
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_FORGET_FREE_TREE, OnForgotFreeTalentPoint);//忘记天赋点
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_CLICK_FREE_TALENT_ITEM, OnClickFreeTalentItem);//通知点击自由天赋按钮，打开选天赋弹窗
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_QUERY_FREE_TREE_INFO, OnQueryFreeTalentInfo);//打开弹窗，询问英雄学到的天赋
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_FORGET_FREE_TREE, OnForgotFreeTalentPoint);//忘记天赋点
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_TALENTTREE01_LOADCOMPLETE, OnLoadTalentTree01);
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_TALENTTREE02_LOADCOMPLETE, OnLoadTalentTree02);
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_TALENTTREE03_LOADCOMPLETE, OnLoadTalentTree03);
            mPanel.RemoveEventListener(HeroTalentTreePanel.ON_TALENTTREE04_LOADCOMPLETE, OnLoadTalentTree04);
            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            // Stop only hides the panel; Destroy removes it and drops the cached slots and the
            // General.
            Helper.GUI.HidePanel<HeroTalentTreePanel>();
            mPanel = null;
            return true;
        }

        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }
            Helper.GUI.DestroyPanel<HeroTalentTreePanel>();
            if (mFreeCellDataList != null)
            {
                mFreeCellDataList.Clear();
                mFreeCellDataList = null;
            }
            mGeneral = null;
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
        /// <summary>
        /// Takes the GameObject at index 0 of the event data and gives it to the panel's init
        /// method for tree 1; events without data or without a GameObject are ignored.
        /// </summary>
        void OnLoadTalentTree01(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null && e.data != null)
            {
                GameObject go = e.data.GetObject(0) as GameObject;
                if (go != null)
                {
                    mPanel.InitTree01(go);
                }
            }
        }
        /// <summary>
        /// Same handling as tree 1, for tree 2.
        /// </summary>
        void OnLoadTalentTree02(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null && e.data != null)
            {
                GameObject go = e.data.GetObject(0) as GameObject;

                if (go != null)
                {
                    mPanel.InitTree02(go);
                }
            }
        }
        /// <summary>
        /// Same handling as tree 1, for tree 3.
        /// </summary>
        void OnLoadTalentTree03(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null && e.data != null)
            {
                GameObject go = e.data.GetObject(0) as GameObject;

                if (go != null)
                {
                    mPanel.InitTree03(go);
                }
            }
        }

        /// <summary>
        /// Same handling as tree 1, for tree 4.
        /// </summary>
        void OnLoadTalentTree04(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null && e.data != null)
            {
                GameObject go = e.data.GetObject(0) as GameObject;

                if (go != null)
                {
                    mPanel.InitTree04(go);
                }
            }
        }
        void OnGeneralInfoChange(ObjectEvent oEvent)
        {
            if (mPanel != null && oEvent.data != null)
            {
                int iFrom = oEvent.data.GetInt(0);

                if (iFrom != 5)
                {
                    return;
                }
                var vGeneral = oEvent.data.GetObject(1) as General;
                if(vGeneral == null) { return; }
            }
        }

        
        /// <summary>
        /// Sends a level-up request with the panel's payload; the reply goes through the level-up
        /// case of OnTalentTreeInfoHandler, which updates the point and the General's points and
        /// plays the level-up sound.
        /// </summary>
        void OnClickUpGrade(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;

            //天赋升级;
            if (e != null && e.data != null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(CS_SUB_MSG_LEVEL_UP_POINT);
                vs.Append(e.data);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE, vs);
            }
        }

        /// <summary>
        /// Asks the server to clear the trees; the clear reply makes the panel reset all its
        /// points.
        /// </summary>
        void OnClickReset(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;

            if (e != null && e.data != null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(CS_SUB_MSG_CLEAR_ALL_TREE);
                vs.Append(e.data);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE, vs);
            }
        }

        /// <summary>
        /// Asks for the point allocation; the reply is parsed into PointServerDate entries for
        /// InitPointValues.
        /// </summary>
        void OnQueryInfo(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null && e.data!=null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(CS_SUB_MSG_QUERY_TREE_INFO);
                vs.Append(e.data);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_TREE, vs);//去询问服务器相应英雄 分配的技能点信息，后续相应
            }
        }

        /// <summary>
        /// Asks whether the hero can learn another talent book, keyed by the General's UID; nothing
        /// is sent without a General or UID. The event argument is not read, so the learn reply can
        /// call this with null to refresh the red point.
        /// </summary>
        void QueryFreeTalentState(BubbleEventBase bEvent)
        {
            if (mGeneral == null || string.IsNullOrEmpty(mGeneral.strUID))
            {
                return;
            }    
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt(CS_TALENT_BOOK_HERO_CAN_LEARN_QUERY);
            vs.AddString(mGeneral.strUID);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK, vs);
        }

        void OnClickFreeTalentItem(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null && e.data != null)
            {
                FreeTalentPointCell cell = e.data.GetObject(0) as FreeTalentPointCell;

                if (cell == null || cell.mCellData == null)
                {
                    return;
                }
                // Only an unlearnt Group slot opens the learn panel; clicks on learnt slots or
                // other cell types do nothing.
                if (cell.mCellData.type == FreeTalentPointCellData.FreeTalentPointCellDataType.Group && !cell.mCellData.learnt)
                {
                    HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
                    VarStore vsTethys = VarStore.CreateVarStore();
                    // The learn panel receives the General, the slot index, the cached slot count
                    // and then each cached slot. For example, with two cached slots and slot 3
                    // clicked, it gets General, 3, 2 and the two cells; before any book query
                    // reply the count is 0 and no cells follow.
                    vsTethys.AddObject(mGeneral);
                    vsTethys.AddInt(cell.mCellData.pointIndex);
                    if (mFreeCellDataList == null)
                    {
                        vsTethys.AddInt(0);
                    }
                    else
                    {
                        vsTethys.AddInt(mFreeCellDataList.Count);
                        for (int i = 0; i < mFreeCellDataList.Count; ++i)
                        {
                            vsTethys.AddObject(mFreeCellDataList[i]);
                        }
                    }
                    API.UIService.Open<TalentTreeLearnPanelService>(vsTethys);
                }
            }
        }

        /// <summary>
        /// Requests the learnt books; the reply rebuilds mFreeCellDataList and the free-talent UI.
        /// </summary>
        void OnQueryFreeTalentInfo(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null && e.data != null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(CS_TALENT_BOOK_QUERY);
                vs.Append(e.data);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK, vs);
            }
        }

        /// <summary>
        /// Requests that a learnt book be forgotten; the reply removes that slot from the cache and
        /// clears it on the panel.
        /// </summary>
        void OnForgotFreeTalentPoint(BubbleEventBase bEvent)
        {
            UIEvent e = bEvent as UIEvent;
            if (e != null && e.data != null)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddInt(CS_TALENT_BOOK_FORGET);
                vs.Append(e.data);
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_TALENT_BOOK, vs);
            }
        }

        void OnFreeTalentTreeInfoHandler(VarStore args)
        {
            // The item config serializer is looked up for every message; without it learn and
            // query replies are dropped, while forget and can-learn replies do not use it.
            DFreeTalentItemSer dataSer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>(string.Empty);
            // The first two entries are skipped so the next read is the sub-type.
            args.Position = 2;
            int msgType = args.GetInt();
            switch (msgType)
            {
                case SC_TALENT_BOOK_LEARN:
                    {
                        if (dataSer == null)
                        {
                            return;
                        }
                        // A learn reply carries the slot index and the book group ID, which is
                        // looked up in the config for the cell's item info.
                        int nPoint = args.GetInt();
                        string tbookGroupID = args.GetString();
                        FreeTalentPointCellData learntCell = new FreeTalentPointCellData();
                        learntCell.type = FreeTalentPointCellData.FreeTalentPointCellDataType.Group;
                        learntCell.learnt = true;
                        learntCell.pointIndex = nPoint;
                        learntCell.dfreeItemInfo = dataSer.GetByID(tbookGroupID);
                        // showEffect is set only for a freshly learnt slot; slots rebuilt from a
                        // query reply leave it unset.
                        learntCell.showEffect = true;
                        // The panel is updated first and the red point state is queried again
                        // before the cached slot is replaced. A slot missing from the cache is
                        // added to it.
                        mPanel.OnRefreshTalentPoint(learntCell);
                        QueryFreeTalentState(null);
                        // For example, with cached slots 1 and 4, learning slot 4 replaces that
                        // entry and learning slot 2 appends a third; while the cache is still null
                        // nothing is stored.
                        if (mFreeCellDataList != null)
                        {
                            bool found = false;
                            for (int i = 0; i < mFreeCellDataList.Count; ++i)
                            {
                                if (mFreeCellDataList[i].pointIndex == nPoint)
                                {
                                    mFreeCellDataList[i] = learntCell;
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                mFreeCellDataList.Add(learntCell);
                            }
                        }
                        break;
                    }
                case SC_TALENT_BOOK_QUERY:
                    {
                        if (dataSer == null)
                        {
                            return;
                        }
                        // The reply holds a count followed by one slot index and group ID pair per
                        // slot; the new list replaces the cache instead of merging with it.
                        int nAmount = args.GetInt();
                        List<FreeTalentPointCellData> list = new List<FreeTalentPointCellData>();
                        for (int i = 0; i < nAmount; ++i)
                        {
                            int nPoint = args.GetInt();
                            string tbookGroupID = args.GetString();
                            FreeTalentPointCellData slotCell = new FreeTalentPointCellData();
                            slotCell.type = FreeTalentPointCellData.FreeTalentPointCellDataType.Group;
                            slotCell.learnt = true;
                            slotCell.pointIndex = nPoint;
                            slotCell.dfreeItemInfo = dataSer.GetByID(tbookGroupID);
                            list.Add(slotCell);
                        }
                        mFreeCellDataList = list;
                        mPanel.SetFreeTalentUI(list);
                        break;
                    }
                case SC_TALENT_BOOK_FORGET:
                    {
                        // The leading string is read only to advance the position to the slot
                        // index. The forgotten book is removed from the cached slot list.
                        string resType = args.GetString();
                        int nPoint = args.GetInt();
                        FreeTalentPointCellData forgottenCell = new FreeTalentPointCellData();
                        forgottenCell.type = FreeTalentPointCellData.FreeTalentPointCellDataType.Group;
                        forgottenCell.learnt = false;
                        forgottenCell.pointIndex = nPoint;
                        forgottenCell.dfreeItemInfo = null;
                        if (mFreeCellDataList != null)
                        {
                            // RemoveAll drops every cached entry with that index, so a duplicated
                            // slot goes too.
                            mFreeCellDataList.RemoveAll(d => d.pointIndex == nPoint);
                        }
                        mPanel.OnRefreshTalentPoint(forgottenCell);
                        break;
                    }
                case SC_TALENT_BOOK_HERO_CAN_LEARN_QUERY:
                    {
                        string resType = args.GetString();
                        int nPoint = args.GetInt();
                        // Only the value 1 shows the red point; any other value hides it. The
                        // leading string is read only to reach this int.
                        bool releasePoint = nPoint == 1;
                        if (mPanel != null)
                        {
                            mPanel.ShowFreeTalentRedPoint(releasePoint);
                        }
                        break;
                    }
            }
        }

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroTalentTreePanelService>();
        }
        /// <summary>
        /// Tree channel replies, matched on CS_ names whose values equal the SC_ ones.
        /// </summary>
        void OnTalentTreeInfoHandler(VarStore args)
        {
            args.Position = 2;
            int msgType = args.GetInt();
            switch (msgType)
            {
                case CS_SUB_MSG_LEVEL_UP_POINT:
                    {
                        if (mPanel != null)
                        {

                            // Arguments are evaluated left to right, so the first three ints go to
                            // SetPointValue in order and the next two to SetGeneralPointValue;
                            // with the panel hidden none of them are read.
                            mPanel.SetPointValue(args.GetInt(), args.GetInt(), args.GetInt(),false);
                            mPanel.SetGeneralPointValue(args.GetInt(), args.GetInt());

                            API.Sound.PlayUIAudio("UI_HeroTalentLvlUp");
                        }
                        break;
                    }
                case CS_SUB_MSG_QUERY_TREE_INFO:
                    {
                        if (mPanel != null)
                        {
                            // A count followed by one tree, point and value triple per point; for
                            // example a count of 2 reads six more ints.
                            int compCountTmp = args.GetInt();
                            List<PointServerDate> list = new List<PointServerDate>();
                            for (int i = 0; i < compCountTmp; i++)
                            {
                                PointServerDate pInfo = new PointServerDate(args.GetInt(), args.GetInt(), args.GetInt());
                                list.Add(pInfo);
                            }

                            mPanel.InitPointValues(list);
                        }
                        break;
                    }

                case CS_SUB_MSG_CLEAR_ALL_TREE:
                    {
                        if (mPanel != null)
                        {
                            // The clear reply's payload is not read; the panel resets its own
                            // points.
                            mPanel.ResetTalentPoints();
                        }
                        break;
                    }
            }
        }
    }
}
