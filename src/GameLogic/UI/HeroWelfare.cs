/*
 * Shows hero welfare tasks in a looping vertical list and lets the player claim their rewards
 * through custom network messages. OnStart creates the task record and subscribes to the server's
 * hero-welfare message and to material-card changes. Open asks the server for the form, queries
 * the record, merges each configured task with its record row by TaskID and fills the list. Record
 * callbacks then keep mHeroWelfareInfoList and the scroll view in step, a list item click sends a
 * claim request, and the server's success reply opens the award panel. OnDestroy removes the
 * subscriptions and listeners made in OnStart and Open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Core.Helpers;
using System.Collections;
using System.Collections.Generic;
using System;
using Civilization.GameLogic.Delegate;
using UnityEngine.UI.Extends;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Event;

namespace Civilization.GameLogic.UI
{
    public class HeroWelfare: ISubUI
    {
        /// <summary>
        /// Sub-message codes written as the first int of the client payload: 0 asks for the form
        /// data, and 1 claims a task's reward and is followed by the task ID.
        /// </summary>
        private enum CLIENT_CUSTOMMSG_HERO_WELFARE
        {
            CS_CHALLENGE_MSG_HEROW_OPEN_FORM = 0,
            CS_CHALLENGE_MSG_HEROW_GET_REWARD,
        }

        /// <summary>
        /// Sub-message codes the server sends under SS_CHALLENGE_MSG_HERO_WELFARE; OnCustom reads
        /// this code from slot 2 of the payload and handles only 0, a successful claim.
        /// </summary>
        private enum SERVER_CUSTOMMSG_HERO_WELFARE
        {
            SC_SUB_MSG_HEROW_GET_REWARD_SUCCE = 0,
        }
        // 福利
        private HeroWelfareRecord mHeroWelfareRecord;
        //LoopScroll
        private List<HeroWelfareInfo> mHeroWelfareInfoList;
        /// <summary>
        /// Looked up in Open only after the record callback is registered and QueryData has run, so
        /// the record callbacks check both this field and mHeroWelfareInfoList for null.
        /// </summary>
        private LoopVerticalScrollRect mLoopVerticalScrollRect;
        private CText mTips;
        /// <summary>
        /// Shows how many of the current world's hero cards the player holds; it is written in Open
        /// and again by OnMaterialInfoDataChange.
        /// </summary>
        private CText mNum;
        private CButton mBtn;
        public HeroWelfare(GameObject go)
            : base(go)
        {

        }

        public override void OnStart()
        {
            base.OnStart();

            // The record is created once here and only gets its callback in Open, so it lasts
            // across repeated Open and Close calls and is cleared only in OnDestroy.
            mHeroWelfareRecord = new HeroWelfareRecord();

            // Both subscriptions stay registered from OnStart until OnDestroy, since Close removes
            // neither of them.
            API.Recived.RegistCustomCallback((int)SERVER_CUSTOM_MSG_TYPE.SS_CHALLENGE_MSG_HERO_WELFARE, OnCustom);
            API.Event.Add(Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
        }

        public override void Open(VarStore store)
        {
            base.Open(store);

            // 查询数据
            VarStore openFormStore = VarStore.CreateVarStore();
            // The payload is a single int, sub-message 0, which asks the server for the form data.
            openFormStore.AddInt((int) CLIENT_CUSTOMMSG_HERO_WELFARE.CS_CHALLENGE_MSG_HEROW_OPEN_FORM);

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_WELFARE, openFormStore);

            // Registered on every Open and removed only in OnDestroy; RegistCallback skips a
            // callback that is already registered, so a reopen keeps a single one.
            mHeroWelfareRecord.RegistCallback(OnHeroWelfareRecordChange);
            // The merge below reads whatever rows the record holds after this call; rows that
            // change later reach the list through OnHeroWelfareRecordChange.
            mHeroWelfareRecord.QueryData();

            mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.SetCellClass<HeroWelfareLoopScrollItem>();
                // An item click becomes a claim request in GetReward, which reads the task ID from
                // the click's data.
                mLoopVerticalScrollRect.AddEventListener(UIEventType.ItemClick, GetReward);


                HeroWelfareSerializer heroWelfareSerializer = API.Serial.GetXmlSerializer<HeroWelfareSerializer>(string.Empty);
                if (heroWelfareSerializer != null)
                {
                    // Task definitions come from the XML table; the record only supplies progress
                    // and state, matched by TaskID.
                    mHeroWelfareInfoList = heroWelfareSerializer.GetHeroWelfareInfo();

                    if (mHeroWelfareInfoList != null)
                    {
                        for (int i = 0; i < mHeroWelfareInfoList.Count; i++)
                        {
                            HeroWelfareInfo heroWelfareInfo = mHeroWelfareInfoList[i];
                            if (heroWelfareInfo != null)
                            {
                                 // Every entry is written on each Open. An entry with a record row
                                 // takes that row's progress and state; an entry without one is
                                 // reset to 0 and HERO_WELFARE_STATE_NO_GET.
                                 HeroWelfareData data = mHeroWelfareRecord.GetHeroWelfareDataByID(heroWelfareInfo.TaskID);
                                 if (data != null)
                                 {
                                     heroWelfareInfo.Process = data.Progress;
                                     heroWelfareInfo.mHeroWelfareState = data.mHeroWelfareState;
                                 }
                                 else
                                 {
                                     heroWelfareInfo.Process = 0;
                                     heroWelfareInfo.mHeroWelfareState = HeroWelfareState.HERO_WELFARE_STATE_NO_GET;
                                 }
                            }
                        }

                        // The view gets a new ArrayList that copies the list's element references,
                        // so it has to be cleared and refilled whenever entries are inserted or
                        // removed. The UPDATE path only calls RefreshCells after it changes
                        // entries in place.
                        mLoopVerticalScrollRect.ClearCells(false);
                        mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(mHeroWelfareInfoList));
                        mLoopVerticalScrollRect.RefillCells();
                    }
                }
            }

            mTips = GetChild<CText>("Tips");
            if (mTips != null)
            {
                // Worlds at or above ORDER_ELEVEN get the HeroWelfare002 tip and lower worlds get
                // HeroWelfare003. The same threshold picks the card ID and the reward ID elsewhere
                // in this class.
                if (API.Role.WorldType >= (uint)WorldType.ORDER_ELEVEN)
                {
                    mTips.text = API.Text.GetUIString("HeroWelfare002");
                }
                else
                {
                    mTips.text = API.Text.GetUIString("HeroWelfare003");
                }
            }

            mNum = GetChild<CText>("Num");
            MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
            if (materialInfoService != null)
            {
                string heroCardStrId = string.Empty;
                string heroWelfareNum = string.Empty;
                // The card ID and the text key go together: below ORDER_ELEVEN it is "HeroPacket"
                // with HeroWelfare004, otherwise "HeroEvolvePacket" with HeroWelfare005. With 3
                // cards, the chosen key is formatted with 3. BtnOnClick and
                // OnMaterialInfoDataChange repeat this choice and must stay in step with it.
                if (API.Role.WorldType < (uint)WorldType.ORDER_ELEVEN)
                {
                    heroCardStrId = "HeroPacket";
                    heroWelfareNum="HeroWelfare004";
                }
                else
                {
                    heroCardStrId = "HeroEvolvePacket";
                    heroWelfareNum="HeroWelfare005";
                }
                int heroCount = materialInfoService.GetMaterialCardCount(heroCardStrId);

                if (mNum != null)
                {
                    mNum.text = API.Text.GetUIString(heroWelfareNum, heroCount);
                }
            }

            mBtn = GetChild<CButton>("BtnGo");
            if (mBtn != null)
            {
                // Removed before adding on every Open, so reopening keeps a single click
                // listener; OnDestroy clears it.
                mBtn.onClick.RemoveListener(BtnOnClick);
                mBtn.onClick.AddListener(BtnOnClick);
            }
        }

        public override void Close()
        {
            base.Close();
        }

        public override void OnDestroy()
        {
            if (mLoopVerticalScrollRect != null)
            {
                // Removes the handler that Open added.
                mLoopVerticalScrollRect.RemoveEventListener(UIEventType.ItemClick, GetReward);
                mLoopVerticalScrollRect = null;
            }

            mHeroWelfareRecord.UnRegistCallback(OnHeroWelfareRecordChange);
            mHeroWelfareRecord.Clear();

            // Undoes the two subscriptions made in OnStart.
            API.Recived.UnRegistCustomCallback((int)SERVER_CUSTOM_MSG_TYPE.SS_CHALLENGE_MSG_HERO_WELFARE, OnCustom);
            API.Event.Remove(Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);

            mTips = null;
            mNum = null;

            if (mBtn != null)
            {
                // RemoveAllListeners drops every listener added to the button at runtime,
                // including any added outside this class.
                mBtn.onClick.RemoveAllListeners();
                mBtn = null;
            }


            base.OnDestroy();
        }
        //跳转录取界面
        private void BtnOnClick()
        {
            // Opens the draw panel for the current world's hero card. The card's config is looked
            // up by ID and passed as the panel's only store entry; without the super-item service
            // nothing opens.
            string heroCardStrId = string.Empty;
            if (API.Role.WorldType < (uint)WorldType.ORDER_ELEVEN)
            {
                heroCardStrId = "HeroPacket";
            }
            else
            {
                heroCardStrId = "HeroEvolvePacket";
            }
          
            if(DSerMgr.Ins.SuperItemSer != null)
            {
                DSuperItemInfo sItemInfo = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(heroCardStrId);
                VarStore drawRollsStore = VarStore.CreateVarStore();
                drawRollsStore.AddObject(sItemInfo);
                API.UIService.Open<CommonDrawRollsPanelService>(drawRollsStore);
            }

        }
        //募兵变化
        private void OnMaterialInfoDataChange(ObjectEvent oEvent)
        {

            // The event store holds a ViewMode at slot 0 and, for adds and updates, the changed
            // MaterialCard at slot 1.
            VarStore data = oEvent.data;

            string heroCardStrId = string.Empty;
            string heroWelfareNum = string.Empty;
            if (API.Role.WorldType < (uint)WorldType.ORDER_ELEVEN)
            {
                heroCardStrId = "HeroPacket";
                heroWelfareNum = "HeroWelfare004";
            }
            else
            {
                heroCardStrId = "HeroEvolvePacket";
                heroWelfareNum = "HeroWelfare005";
            }
            if (data != null && !string.IsNullOrEmpty(heroCardStrId))
            {
                ViewMode mode = (ViewMode)data.GetInt(0);
                // Adds and updates refresh the count only when the changed card is the current
                // world's hero card; changes to other cards leave the text as it is.
                if (mode == ViewMode.UPDATEVIEWOBJ || mode == ViewMode.ADDVIEWOBJ)
                {
                    MaterialCard card = data.GetObject(1) as MaterialCard;
                    if (card != null && card.strID == heroCardStrId)
                    {
                        // 武将
                        MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
                        if (materialInfoService != null)
                        {
                            int heroCount = materialInfoService.GetMaterialCardCount(heroCardStrId);

                            if (mNum != null)
                            {
                                mNum.text = API.Text.GetUIString(heroWelfareNum, heroCount);
                            }
                        }
                    }

                }
                else if (mode == ViewMode.REMOVEOBJ)
                {
                    // 武将
                    MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
                    // A removal refreshes the count without checking which card went, because slot
                    // 1 is not read on this path.
                    if (materialInfoService != null)
                    {
                        int heroCount = materialInfoService.GetMaterialCardCount(heroCardStrId);

                        if (mNum != null)
                        {
                            mNum.text = API.Text.GetUIString(heroWelfareNum, heroCount);
                        }
                    }
                }
            }
        }


        public void OnCustom(VarStore args)
        {
             // Slots 0 and 1 of the payload are skipped. The sub-message type is read from slot 2
             // and, for a successful claim, the task ID from slot 3.
             int index = 2;
             int subMsgType = args.GetInt(index++);
             switch ((SERVER_CUSTOMMSG_HERO_WELFARE)subMsgType)
             {
                 case SERVER_CUSTOMMSG_HERO_WELFARE.SC_SUB_MSG_HEROW_GET_REWARD_SUCCE:
                     {
                         int taskID = args.GetInt(index++);
                         // A task ID that is not in the list shows no award panel.
                         HeroWelfareInfo heroWelfareInfo = GetHeroWelfareInfoByID(taskID);
                         if (heroWelfareInfo != null)
                         {
                             List<string> itemIDs = new List<string>();
                             // Worlds at ORDER_ELEVEN or above show RewardID2 and lower worlds
                             // show RewardID1; the award panel gets a one-item list.
                             if (API.Role.WorldType >= (uint)WorldType.ORDER_ELEVEN)
                             {
                                 itemIDs.Add(heroWelfareInfo.RewardID2);
                             }
                             else
                             {
                                 itemIDs.Add(heroWelfareInfo.RewardID1);
                             } 
                             API.CommonUI.ShowAwardPanel(itemIDs);
                         }                    
                     }
                     break;
                 default:
                     break;
             }
        }

        private void GetReward(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                // The clicked cell's event data holds the task ID, so the request payload is [1,
                // taskID]: the claim sub-message followed by the task.
                int taskID = be.data.GetInt();

                VarStore getRewardStore = VarStore.CreateVarStore();
                getRewardStore.AddInt((int)CLIENT_CUSTOMMSG_HERO_WELFARE.CS_CHALLENGE_MSG_HEROW_GET_REWARD);
                getRewardStore.AddInt(taskID);
                
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_HERO_WELFARE, getRewardStore);
                
            }
        }

        /// <summary>
        /// Keeps mHeroWelfareInfoList and the view in step with the record. ADD and REMOVE change
        /// which entries are listed and refill all cells, UPDATE changes the matching entry in
        /// place and only refreshes, CLEAR empties the view, and INIT does nothing.
        /// </summary>
        private void OnHeroWelfareRecordChange(RecordMode mode, Record<HeroWelfareData> record, HeroWelfareData item, int row)
        {
             switch (mode)
             {
                case RecordMode.INIT:
                     break;
                case RecordMode.ADD:
                      if (item != null)
                      {
				          HeroWelfareInfo heroWelf = GetHeroWelfareInfoByID(item.TaskID);
                          if (heroWelf == null && mHeroWelfareInfoList != null)
                          {
                              // A task not in the list (taken out by a removal) is taken again
                              // from the table and given the row's progress and state below; a task
                              // the table doesn't hold adds nothing.
                              heroWelf = API.Serial.GetXmlSerializer<HeroWelfareSerializer>(string.Empty).GetHeroWelfareInfo().Find(info => info != null && info.TaskID == item.TaskID);
                              if (heroWelf != null)
                              {
                                  // row is the record's row index, and List.Insert throws
                                  // ArgumentOutOfRangeException when it exceeds the list's Count,
                                  // for example row 7 in a list of 5.
                                  mHeroWelfareInfoList.Insert(row, heroWelf);
                              }
                          }
                          if (heroWelf != null)
                          {
                              // The row's values are copied even when the entry was already
                              // listed, so an ADD for a listed task acts as an update followed by
                              // a refill.
                              heroWelf.Process = item.Progress;
                              heroWelf.mHeroWelfareState = item.mHeroWelfareState;
                          }

                         if (mLoopVerticalScrollRect != null)
                         {
                             mLoopVerticalScrollRect.ClearCells(false);
                             mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(mHeroWelfareInfoList));
                             mLoopVerticalScrollRect.RefillCells();
                         }
                     }
		             break;
	            case RecordMode.REMOVE:
                    {
                        if (mHeroWelfareInfoList != null && item != null)
                        {
                            HeroWelfareInfo heroWelf = GetHeroWelfareInfoByID(item.TaskID);
                            if (heroWelf != null)
                            {
                                // The task stays off the screen until an ADD for the same TaskID
                                // brings it back from the table.
                                mHeroWelfareInfoList.Remove(heroWelf);
                            }
                        }
                        if (mLoopVerticalScrollRect != null)
                        {
                            mLoopVerticalScrollRect.ClearCells(false);
                            mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(mHeroWelfareInfoList));
                            mLoopVerticalScrollRect.RefillCells();
                        }
                    }
		            break;
	            case RecordMode.UPDATE:
                     {
                         if (mHeroWelfareInfoList != null && item != null)
                         {
                             HeroWelfareInfo heroWelf = GetHeroWelfareInfoByID(item.TaskID);
                             if (heroWelf != null)
                             {
                                 heroWelf.Process = item.Progress;
                                 heroWelf.mHeroWelfareState = item.mHeroWelfareState;
                             }
                         }

                         //整个刷新
                         if (mLoopVerticalScrollRect != null)
                         {
                             // Only values inside existing entries changed, not which entries are
                             // listed, so a refresh is enough.
                             mLoopVerticalScrollRect.RefreshCells();
                         }
                     }
		             break;
	            case RecordMode.CLEAR:
                     // Only the view is emptied; mHeroWelfareInfoList keeps its entries, so the
                     // next refill from an ADD or REMOVE shows them all again.
                     if (mLoopVerticalScrollRect != null)
                     {
                         mLoopVerticalScrollRect.ClearCells(false);
                         mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList());
                         mLoopVerticalScrollRect.RefillCells();
                     }
		             break;
		        default:
		            break;
             }
        }

        /// <summary>
        /// A linear scan with no early exit: with duplicate TaskIDs the last matching entry wins,
        /// and a null list or an unknown ID gives null.
        /// </summary>
        private HeroWelfareInfo GetHeroWelfareInfoByID(int taskID)
        {
            HeroWelfareInfo heroWelf = null;
            if( mHeroWelfareInfoList != null )
            {
                for (int i = 0; i < mHeroWelfareInfoList.Count; i++)
                {
                    HeroWelfareInfo temp = mHeroWelfareInfoList[i];
                    if (temp != null && temp.TaskID == taskID )
                    {
                        heroWelf = temp;
                    }
                }
            }
            return heroWelf;
        }
    }
}
