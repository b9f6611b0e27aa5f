/*
 * Runs the taxation panel. It reads costs and a free-use limit from game config, builds a fixed
 * number of slots from a TaxationGetRecord, and sends free or paid taxation requests. The record
 * is created and queried in Create and destroyed in Destroy, so it survives Stop and Start.
 * Updates reach the panel through two subscriptions made only after the panel reports it is shown:
 * the role's NextTaxationTime property and the record's change callback. Both the paid and the
 * free action are refused once the record holds as many entries as the configured limit.
 */
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class FreeTaxationPanelService : BaseService
    {
        private FreeTaxationPanel mPanel;
        private int mBuildID;
        private int mBuildLevel;
        private int mCostMoney;
        private int mCostTimer;
        /// <summary>
        /// Number of free slots from config. It sets both the slot list length and the limit that
        /// bHasTaxCount checks.
        /// </summary>
        private int mMaxFreeCount;
        private string CityUID;
        /// <summary>
        /// Taxation records that supply the slot contents and the used count. This service holds it
        /// from Create to Destroy.
        /// </summary>
        private TaxationGetRecord getRecord;

        public FreeTaxationPanelService()
            : base()
        { }

        public override bool Create()
        {
            if (base.Create())
            {
                getRecord = new TaxationGetRecord();
                getRecord.QueryData();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (varStore != null && varStore.GetCount() > 0)
                {
                    // The building id is read from slot 1. Build level and city id are set only
                    // when MainCityDataService is running; the level also needs the building to be
                    // found. Otherwise both keep their earlier values.
                    mBuildID = varStore.GetInt(1);
                    if (API.DataService.StateRunning<MainCityDataService>())
                    {
                        MainCityDataService mainCityService = API.DataService.Get<MainCityDataService>();
                        if (mainCityService != null)
                        {
                            SBuildingInfo mBuildInfo = mainCityService.GetSBuildingInfo(mBuildID);
                            if (mBuildInfo != null)
                            {
                                mBuildLevel = mBuildInfo.mBuildLevel;
                            }
                            CityUID = mainCityService.strCityUID;
                        }
                    }
                }
                // Config strings are parsed through IntParse with 0 as the second argument. A
                // limit of 0 gives an empty slot list and makes bHasTaxCount false as soon as the
                // record exists, since any count is at least 0.
                mMaxFreeCount= API.StringHelper.IntParse(API.Text.GetGameConfigString("MaxFreeCount"), 0);
                mCostMoney = API.StringHelper.IntParse(API.Text.GetGameConfigString("FreeCostMoney"), 0);
                mCostTimer = API.StringHelper.IntParse(API.Text.GetGameConfigString("FreeCostTime"), 0);
                OnPenPanel();
                return true;
            }
            return false;
        }

        void OnPenPanel()
        {
            VarStore local = VarStore.CreateVarStore();
            // The panel arguments are, in order: limit, cost, time, used count, Int64 next
            // taxation time, then the slot list as an object.
            local.AddInt(this.mMaxFreeCount);
            local.AddInt(this.mCostMoney);
            local.AddInt(this.mCostTimer);
            local.AddInt(this.getRecord.Data.Count);
            local.AddInt64(API.Role.NextTaxationTime);
            local.AddObject(GetList());
            mPanel = Helper.GUI.ShowPanel<FreeTaxationPanel>(local);
            mPanel.AddEventListener(GameConst.BUTTON_CLOSE, OnCloseHandler);
            mPanel.AddEventListener(FreeTaxationPanel.FreeTaxation, OnFreeTaxationHandler);
            mPanel.AddEventListener(FreeTaxationPanel.UseMoneyTaxation, OnUseMoneyTaxationHandler);
            mPanel.AddEventListener(FreeTaxationPanel.GetMore, OnGetMoreHandler);
            // The property binding and the record callback are attached in OnShowPanelHandler when
            // this event fires, not here.
            mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanelHandler);
        }

        /// <summary>
        /// Yields mMaxFreeCount slots when the record exists and none when it is null. Slot i takes
        /// the recorded TaxationNum and flag 1 while i is below the record count, otherwise 0 and
        /// 0. Example: a limit of 5 with 2 records gives slots 0 and 1 filled and flagged, and
        /// slots 2 to 4 empty. Records beyond the limit are not listed.
        /// </summary>
        List<FreeTaxationData> GetList()
        {
            List<FreeTaxationData> fList = new List<FreeTaxationData>();
            if (getRecord != null)
            {
                for (int i = 0; i < mMaxFreeCount; ++i)
                {
                    FreeTaxationData nData = null;
                    if (i < getRecord.Data.Count)
                    {
                        nData= new FreeTaxationData(i, getRecord.Data[i].TaxationNum, 1);
                    }
                    else
                    {
                        nData = new FreeTaxationData(i, 0, 0);
                    }
                    fList.Add(nData);
                }
            }
            return fList;
        }

        void OnShowPanelHandler(BubbleEventBase bEvent)
        {
            API.Role.BindProp("NextTaxationTime", new Action(OnTaxtionTimeChange), false);
            if (getRecord != null)
            {
                getRecord.RegistCallback(OnTaxationGetRecordHandler);
            }
        }

        /// <summary>
        /// Any record change refreshes the whole list, the count and the time. Only an ADD plays an
        /// effect, at the added row with that item's TaxationNum.
        /// </summary>
        void OnTaxationGetRecordHandler(RecordMode mode, Record<TaxationData> record, TaxationData item, int row)
        {
            if (getRecord != null)
            {
                this.mPanel.FreshPanel(GetList(), getRecord.Data.Count, API.Role.NextTaxationTime);
                if (mode == RecordMode.ADD)
                {
                    mPanel.PlayEffect(item.TaxationNum, row);
                }
            }
        }

        void OnGetMoreHandler(Launch.Event.BubbleEventBase bEvent)
        {
        }

        /// <summary>
        /// Checks the limit before asking for confirmation. On OK, OnSureTax checks silver and
        /// sends the request.
        /// </summary>
        void OnUseMoneyTaxationHandler(Launch.Event.BubbleEventBase bEvent)
        {
            if(!bHasTaxCount())
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UITaxation015"));
                return;
            }
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UITaxation017", mCostMoney), MessageBoxType.OK_CANCEL, OnSureTax, null);
        }

        /// <summary>
        /// With enough silver, sends the taxation sub-message with type NOW. Otherwise the shop
        /// opens only when config OpenPayPanel is exactly "1", and in any other case nothing more
        /// happens.
        /// </summary>
        void OnSureTax(VarStore var)
        {
            if (CheckMoney())
            {
                VarStore local = VarStore.CreateVarStore();
                local.AddInt((int)TaxationMessage.C2S_SUB_MSG.C2S_SUB_MSG_TAXATION);
                local.AddInt((int)TaxationMessage.TAXATION_TYPE.TAXATION_TYPE_NOW);
                Helper.Net.SendCustom((int)NetMessage.C2S_MSG_TAXATION, local);
            }
            else
            {
                if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
                {
                    API.UIService.Open<ShopPanelService>();
                }
            }
        }

        /// <summary>
        /// Uses the same limit check as the paid path, then sends the taxation sub-message with
        /// type FREE. No silver check is made here.
        /// </summary>
        void OnFreeTaxationHandler(Launch.Event.BubbleEventBase bEvent)
        {
            if (!bHasTaxCount())
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UITaxation015"));
                return;
            }
            VarStore local = VarStore.CreateVarStore();
            local.AddInt((int)TaxationMessage.C2S_SUB_MSG.C2S_SUB_MSG_TAXATION);
            local.AddInt((int)TaxationMessage.TAXATION_TYPE.TAXATION_TYPE_FREE);
            Helper.Net.SendCustom((int)NetMessage.C2S_MSG_TAXATION, local);
        }

        /// <summary>
        /// Returns false only when the record exists and holds at least mMaxFreeCount entries.
        /// Example: with a limit of 3, three records give false and two give true. A null record
        /// always gives true.
        /// </summary>
        bool bHasTaxCount()
        {
            if (getRecord != null && getRecord.Data.Count >= mMaxFreeCount)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true without checking when CapitalService is not running. Otherwise it returns
        /// true only when Silver is at least mCostMoney.
        /// </summary>
        bool CheckMoney()
        {
            if (API.DataService.StateRunning<CapitalService>())
            {
                if (API.DataService.Get<CapitalService>().Silver < mCostMoney)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Callback for NextTaxationTime. Redraws the panel with the current list and the new time.
        /// </summary>
        void OnTaxtionTimeChange()
        {
            if (getRecord != null)
            {
                this.mPanel.FreshPanel(GetList(), getRecord.Data.Count, API.Role.NextTaxationTime);
            }
        }

        /// <summary>
        /// Also drops the subscriptions made at show time. The record itself stays alive for the
        /// next Start.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mBuildLevel = 0;
                mCostMoney = 0;
                mCostTimer = 0;
                mMaxFreeCount = 0;
                this.mPanel.RemoveEventListener(GameConst.BUTTON_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(FreeTaxationPanel.FreeTaxation, OnFreeTaxationHandler);
                mPanel.RemoveEventListener(FreeTaxationPanel.UseMoneyTaxation, OnUseMoneyTaxationHandler);
                mPanel.RemoveEventListener(FreeTaxationPanel.GetMore, OnGetMoreHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanelHandler);
                API.Role.UnBindProp("NextTaxationTime", new Action(OnTaxtionTimeChange));
                if (getRecord != null)
                {
                    getRecord.UnRegistCallback(OnTaxationGetRecordHandler);
                }
                Helper.GUI.HidePanel<FreeTaxationPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (getRecord != null)
                {
                    getRecord.Destory();
                }
                Helper.GUI.DestroyPanel<FreeTaxationPanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only zeroes the cost and limit values. It doesn't stop, restart or redraw the panel.
        /// </summary>
        public override bool Reset()
        {
            if (base.Reset())
            {
                mBuildLevel = 0;
                mCostMoney = 0;
                mCostTimer = 0;
                mMaxFreeCount = 0;
                return true;
            }
            return false;
        }

        void OnCloseHandler(Launch.Event.BubbleEventBase bEvent)
        {
            API.UIService.Close<FreeTaxationPanelService>();
        }
    }
}
