/*
 * Runs a popup for speeding up one building upgrade: a progress slider, a countdown, a free-finish
 * button and a scrolling list of speed-up options. OnShow reads the building's name, level, end
 * timestamp, total duration and id from a VarStore. It then computes the remaining time against
 * the server clock and starts the "SpeedTimeCount" countdown. The list holds an immediate-finish
 * entry with ID -1 first, then speed-up cards from MaterialInfoService, then paid items from
 * MainCityDataService. A cell click checks the building's current timer and picks a path: free
 * finish, a silver-cost confirmation or a card confirmation. The chosen path then bubbles
 * OnFreeSpeedUp, OnItemSpeedUp or OnUseCard with a VarStore payload for the listener to act on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Interface;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch;
using Civilization.Core.Var;
using Civilization.Lanuch.Utils;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using UnityEngine.UI.Extends;


namespace Civilization.GameLogic.UI
{
    public class BuildSpeedUpPanel : IPanel
    {
        /// <summary>
        /// OnItemSpeedUp is also the event id that list cells raise on click (see BindCallBack), so
        /// the same constant serves both directions.
        /// </summary>
        public const int OnItemSpeedUp = 10001;
        public const int OnFreeSpeedUp = 10002;
        public const int OnUseCard = 10003;
        private UnityEngine.UI.Button mCloseBtn;
        private UnityEngine.UI.Extends.CText mBuildName;
        private UnityEngine.UI.Extends.CText mCostTime;
        private UnityEngine.UI.Slider mSlider;
        private UnityEngine.UI.Extends.LoopScrollRect mScrollRect;
        private UnityEngine.UI.Button mFreeBtn;
        private UnityEngine.UI.Extends.CImage mGray;
        private UnityEngine.UI.Extends.CImage mMarkFree;
        /// <summary>
        /// Upgrade end timestamp; remaining time is always derived by subtracting the server
        /// timestamp from it.
        /// </summary>
        private long mTimer;
        private long mFreeTime;
        /// <summary>
        /// Total upgrade duration in seconds, used as the slider denominator and to size the
        /// free-zone mark.
        /// </summary>
        private int mCostTimer;
        int mBuildID;
        /// <summary>
        /// Upper bound on the silver cost of any speed-up, read from config; both AddImmediately
        /// and GetCost clamp to it.
        /// </summary>
        private int mSpeedUpMaxCost = 0;
        public BuildSpeedUpPanel() : base("BuildSpeedUpPanel", true)
        {
           
        }
       

        public override void OnStart()
        {
            mCloseBtn = this.GetChild<UnityEngine.UI.Button>("Close");
            mCloseBtn.onClick.AddListener(OnCloseHandler);
            mBuildName = this.GetChild<UnityEngine.UI.Extends.CText>("TileInfo/Name");
            mCostTime = this.GetChild<UnityEngine.UI.Extends.CText>("TileInfo/LeftTime");
            mSlider = this.GetChild<UnityEngine.UI.Slider>("TileInfo/Slider");
            mScrollRect = this.GetChild<UnityEngine.UI.Extends.LoopScrollRect>("LoopRect");
            // The free button and mGray are the same object, so turning raycastTarget on or off is
            // what enables or disables free clicks.
            mFreeBtn = this.GetChild<UnityEngine.UI.Button>("TileInfo/CImageGray");
            mFreeBtn.onClick.AddListener(OnClickFreeHandler);
            mGray = this.GetChild<UnityEngine.UI.Extends.CImage>("TileInfo/CImageGray");
            mMarkFree = this.GetChild<UnityEngine.UI.Extends.CImage>("TileInfo/Slider/BackgroundMark");
            // Starts disabled and gray until FreshPanel or a timer tick finds the remaining time
            // inside the free window.
            mGray.raycastTarget = false;
            mGray.SetGray(true);
            mFreeTime = API.StringHelper.LongParse(API.Text.GetGameConfigString("FreeTime"), 0);
            mSpeedUpMaxCost = API.StringHelper.IntParse(API.Text.GetGameConfigString("SpeedUpMaxCost"), 0);
            BindCallBack();
        }
        private void OnClickFreeHandler()
        {
            DispatchEvent(new BubbleEvent(OnFreeSpeedUp, null));        
        }
        private void OnCloseHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));            
        }
        private void BindCallBack()
        {
           
            if (mScrollRect != null)
            {
                // Makes the scroll rect create SpeedUpItemCell cells; their click events arrive in
                // OnSpeedUpItemCellClick.
                mScrollRect.SetCellClass<SpeedUpItemCell>();
                mScrollRect.AddEventListener(OnItemSpeedUp, OnSpeedUpItemCellClick);
            }
        }
        private void UnBindCallBack()
        {
           
            if (mScrollRect != null)
            {
                mScrollRect.RemoveEventListener(OnItemSpeedUp, OnSpeedUpItemCellClick);
                mScrollRect = null;
            }
        }
        public override void OnShow(VarStore varStore)
        {
            // FreshPanel must run before SetSpeedUpItem because the immediate-finish entry's cost
            // is computed from the mTimer it sets.
            FreshPanel(varStore);
            SetSpeedUpItem();
            base.OnShow(varStore);
        }
        public void FreshPanel(VarStore varStore)
        {
            // An empty payload leaves all previous values and the running countdown untouched.
            if (varStore == null || varStore.GetCount() == 0)
            {
                return;
            }
            // Rewinds the read cursor so a refresh with the same store reads again from the start;
            // the fields must be read in this fixed order.
            varStore.Position = 0;
            string mName = varStore.GetString();
            int Level = varStore.GetInt();
            // For example, Level 3 yields the name followed by "   3 ->4".
            mBuildName.text = API.StringHelper.StringBuilder(API.Text.GetUIString(mName), "   ", Level, " ->", Level + 1);
            mTimer = varStore.GetInt64();
            mCostTimer = varStore.GetInt();
            mBuildID = varStore.GetInt();
            var mServerTime = API.GameTime.GetServerTimestamp;
            var offTime = mTimer - mServerTime;
            SetFreeInfo();
            if (Free(offTime))
            {
                mGray.raycastTarget = true;
                mGray.SetGray(false);
            }
            else
            {
                mGray.raycastTarget = false;
                mGray.SetGray(true);
            }
            if (offTime > 0)
            {
                mCostTime.text = API.Tools.ConvertSecondToDate(offTime);
                if(mCostTimer>0)
                {
                    // For example, mCostTimer 600 and offTime 150 give a slider value of 0.75.
                    mSlider.value = 1f - offTime * 1f / mCostTimer;
                }
                else
                {
                    mSlider.value = 0f;
                }
                // Only one countdown named SpeedTimeCount exists; the old one is destroyed so
                // repeated refreshes do not stack ticks.
                if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer("SpeedTimeCount"))
                {
                    Civilization.Core.Helpers.Helper.Timer.DestroyTimer("SpeedTimeCount");
                }
                Civilization.Core.Helpers.Helper.Timer.CreateCountTimer("SpeedTimeCount", offTime, new OnTimerCountEvent(OnTimerCount));
            }
            else
            {
                mCostTime.text = string.Empty;
                mSlider.value = 1f;
            }
            // The remaining time changed, so the immediate-finish cell already on screen needs its
            // cost recalculated.
            FreshFirst();            
        }
        public void OnCardFresh()
        {
            // Rebuilds the whole list, so card counts are read again from MaterialInfoService.
            SetSpeedUpItem();
        }
        bool Free(long mTimer)
        {
            return mTimer <= mFreeTime;
        }
        /// <summary>
        /// Marks the right-hand part of the slider that lies inside the free window. For example,
        /// width 400, FreeTime 300 and mCostTimer 1200 give a fraction of 0.25, a 100-wide mark and
        /// a left offset of 300, so the mark spans 300 to 400. It is skipped when the total
        /// duration is zero, to avoid dividing by it.
        /// </summary>
        private void SetFreeInfo()
        {
            if (mSlider != null)
            {
                float width = mSlider.GetComponent<RectTransform>().rect.width;
                if (mCostTimer>0)
                {
                    float fWitdth = Mathf.Clamp((float)((mFreeTime * 1.0) / (mCostTimer * 1.0)), 0, 1);
                    float xMakrSize = width * fWitdth;
                    RectTransform rect = mMarkFree.GetComponent<RectTransform>();
                    float xPosition = Mathf.Clamp(width - xMakrSize, 0, width);
                    rect.offsetMax = Vector2.zero;
                    rect.offsetMin = new Vector2(xPosition, 0);
                }
            }
        }
        /// <summary>
        /// Prices finishing now: only the time beyond the free window is charged, at QuickPerMinute
        /// seconds per silver, rounded up and capped. For example, 1300 seconds left, FreeTime 300
        /// and QuickPerMinute 60 give 1000/60, which rounds up to 17. If the config value parses to
        /// 0, the cost stays 0. ID -1 marks this entry for FreshFirst and the click handler.
        /// </summary>
        private BuildSpeedUpInfo AddImmediately()
        {
            var mServerTime = API.GameTime.GetServerTimestamp;
            var offTime = mTimer - mServerTime - mFreeTime;
            string mQuickTime = API.Text.GetGameConfigString("QuickPerMinute");
            float fTime = API.StringHelper.FloatParse(mQuickTime, 0f);
            int mInt = 0;
            if (fTime!=0f)
            {
                mInt = Mathf.CeilToInt(offTime / fTime);
                if (mInt > mSpeedUpMaxCost)
                {
                    mInt = mSpeedUpMaxCost;
                }
            }
            return new BuildSpeedUpInfo(-1, mInt, API.Text.GetUIString("UIImmediately"), API.Text.GetUIString("UIImmediatelyDes",mInt), 1);
        }
        /// <summary>
        /// Returns the card's info from the MainCityDataService table (category 1) with its owned
        /// count updated, or null when the service is not running or the id is not found.
        /// </summary>
        private BuildSpeedUpInfo AddBuildSpeedCard(string mConfigID, int Count)
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
               var service= API.DataService.Get<MainCityDataService>();
               if (service != null)
               {
                   var info = service.GetBuildSpeedUpInfo(1, mConfigID);
                   if (info != null)
                   {
                       info.UpdateCount(Count);
                       return info;
                   }
               }
            }
            return null;
        }
        /// <summary>
        /// Greedy pricing: it repeatedly takes the item chosen by GetNearMinItem, adds its cost and
        /// subtracts its time until nothing is left, then caps the total. For example, with items
        /// of 60s/1 and 300s/4, 420 seconds takes 300 (cost 4), then 60 twice, for a total of 6.
        /// </summary>
        private int GetCost(long mTimer)
        {
            int cost = 0;
            while (mTimer > 0)
            {
                var info = GetNearMinItem(mTimer);
                if (info != null)
                {
                    cost += info.Cost;
                    mTimer -= info.Time;
                }
                else
                {
                    break;
                }
            }

            if (cost > mSpeedUpMaxCost)
            {
                cost = mSpeedUpMaxCost;
            }
            return cost;
        }
        /// <summary>
        /// Starts from the first entry and walks forward over type-0 entries, stopping at the first
        /// whose time exceeds the remaining time. It returns the last entry that fit, or the first
        /// entry when none later fits. This assumes the dictionary is ordered by ascending time.
        /// </summary>
        private BuildSpeedUpInfo GetNearMinItem(long mTimer)
        {
            if (mTimer <= 0)
            {
                return null;
            }
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var service= API.DataService.Get<MainCityDataService>();
                if (service != null)
                {
                    var mCardInfos = service.GetBuildSpeedUpDic(0);
                    BuildSpeedUpInfo mLastInfo = null;
                    if (mCardInfos != null)
                    {
                        mLastInfo = mCardInfos.GetValue(0);
                    }
                    if (mLastInfo == null)
                        return null;
                    if (mCardInfos != null && mCardInfos.Count > 0)
                    {
                        for (int i = 1; i < mCardInfos.Count;i++)
                        {
                            var mInfo = mCardInfos.GetValue(i);
                            if (mInfo != null && mInfo.Type == 0)
                            {
                                if (mInfo.Time > mTimer)
                                {
                                    break;
                                }
                                mLastInfo = mInfo;
                            }
                        }
                    }
                    return mLastInfo;                
                }
            }
            return null;
        }
        private void FreshFirst()
        {
            if (mScrollRect == null)
            {
                return;
            }
            // Only the cells currently created by the scroll rect are searched; the first one with
            // ID -1 gets fresh data and the search stops.
            var luaFormCells = mScrollRect.GetAllScrollBase<SpeedUpItemCell>();
            if (luaFormCells != null && luaFormCells.Length > 0)
            {
                for (int i = 0; i < luaFormCells.Length;i++ )
                {
                    var clientCell = luaFormCells[i];
                    if (clientCell != null)
                    {
                        var info = clientCell.GetData() as BuildSpeedUpInfo;
                        if (info != null && info.ID == -1)
                        {
                            var Info=AddImmediately();
                            clientCell.SetData(Info);
                            break;
                        }
                    }
                }
            }

        }
        private void SetSpeedUpItem()
        {
            if (mScrollRect == null)
            {
                return;
            }
            // The cells are cleared first; the new list only reaches the scroll rect inside the
            // branch where MainCityDataService returns a non-empty table, and otherwise the list
            // stays empty.
            mScrollRect.ClearCells(false);
            List<BuildSpeedUpInfo> mDatas = new List<BuildSpeedUpInfo>();
            var item = AddImmediately();
            mDatas.Add(item);
            if (API.DataService.StateRunning<MaterialInfoService>())
            {
                List<HeroManager.Card_Type> mCardType = new List<HeroManager.Card_Type>();
                mCardType.Add(HeroManager.Card_Type.BuildSpeedUPCard);
                var mMaterCardInfos = API.DataService.Get<MaterialInfoService>().GetMaterialCardsByCardType(mCardType);
                if (mMaterCardInfos != null && mMaterCardInfos.Count > 0)
                {
                    foreach (var mCard in mMaterCardInfos)
                    {
                        // Card entries come after the immediate-finish entry and before the paid
                        // type-0 items, which fixes the list order.
                        mDatas.Add(AddBuildSpeedCard(mCard.strID, mCard.nAmount));   
                    }
                }            
            }
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var service= API.DataService.Get<MainCityDataService>();
                if (service != null)
                {
                    var mCardInfos = service.GetBuildSpeedUpDic(0);
                    if (mCardInfos != null && mCardInfos.Count > 0)
                    {
                        BuildSpeedUpInfo mInfo=null;
                        for (int i = 0; i < mCardInfos.Count; i++)
                        {
                            mInfo = mCardInfos.GetValue(i);
                            if (mInfo != null && mInfo.Type == 0)
                            {
                                mDatas.Add(mInfo);
                            }
                        }
                        mScrollRect.SetObjectsToFill(new ArrayList(mDatas));
                        mScrollRect.RefillCells(0);
                    }
                }
            }
        }
        private void OnSpeedUpItemCellClick(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            // The cell puts its BuildSpeedUpInfo as object 0 of the event payload.
            var data = be.data.GetObject(0) as BuildSpeedUpInfo;
            if (data != null && API.DataService.StateRunning<MainCityDataService>())
            {
                var service = API.DataService.Get<MainCityDataService>();
                // The building is looked up again by id so the choice is checked against its
                // current timer, not the one shown when the panel opened.
                SBuildingInfo mSBuildInfo = service.GetSBuildingInfo(mBuildID);
                if (mSBuildInfo != null)
                {
                    if (mSBuildInfo.Timer > 0)
                    {
                        //mTimer 结束时间戳
                        if (Free(mTimer - API.GameTime.GetServerTimestamp))
                        {
                            // 免费对应二个事件 免费立刻完成  免费加速
                            if (data.ID == -1)
                            {
                                DispatchEvent(new BubbleEvent(OnFreeSpeedUp, null));
                            }
                            else
                            {
                                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UISpeedUpFree"),
                                    MessageBoxType.OK_CANCEL, OnFreeDoSpeed);
                            }
                        }
                        else
                        {
                            
                            if (data.Type == 0)
                            {
                                // bOver is true when the item's time exceeds what is left on the
                                // building; it is carried along so OnSureCost can ask again before
                                // using it.
                                bool bOver = mSBuildInfo.Timer < data.Time;
                                // Payload order: item ID, remaining seconds after the item (0 for
                                // immediate finish), then bOver.
                                VarStore mStore = VarStore.CreateVarStore();
                                mStore.AddInt(data.ID);
                                if (data.ID == -1)
                                {
                                    mStore.AddInt64(0);
                                }
                                else
                                {
                                     mStore.AddInt64(mTimer - API.GameTime.GetServerTimestamp - data.Time);
                                }
                               
                                mStore.AddBool(bOver);
                                // The confirmation only appears when the player's silver covers
                                // the cost; otherwise a short system text is shown instead.
                                if (CanDoSpeed(data.Cost))
                               { 
                                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UISpeedUpCost",data.Cost,API.Text.GetUIString(data.OptionTitle)),
                                    MessageBoxType.OK_CANCEL, OnSureCost,mStore);
                               }
                                else
                                {
                                    API.CommonUI.ShowSystemText(API.Text.GetUIString("UISpeedUpLessMoney"),
                                    Civilization.Lanuch.SystemText.SystemType.Text, false);
                                }
                            }
                            else if (data.Type == 1)
                            {
                                bool bOver = mSBuildInfo.Timer < data.Time;
                                // Card payload: config id, then remaining seconds after the card;
                                // cards skip the silver check.
                                VarStore mStore = VarStore.CreateVarStore();
                                mStore.AddString(data.ConfigID);
                                mStore.AddInt64(mTimer - API.GameTime.GetServerTimestamp - data.Time);
                                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UISpeedUpCost01", API.Text.GetUIString(data.OptionTitle)),
                                    MessageBoxType.OK_CANCEL, OnSureUseCard, mStore);
                            }                        
                        }
                    }
                    else
                    {
                        // The build already finished, so confirming only closes the panel.
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UISpeedUpOver"),
                                        MessageBoxType.OK, OnSureOver);
                    }
                }            
            }
        }
        private void OnFreeDoSpeed(VarStore varstore)
        {
            DispatchEvent(new BubbleEvent(OnFreeSpeedUp, null));
        }
        /// <summary>
        /// Reads the confirm payload by index (ID at 0, remaining at 1, bOver at 2). When bOver is
        /// set, the remaining time is sent as 0 and a second confirmation is shown before bubbling.
        /// </summary>
        private void OnSureCost(VarStore varstore)
        {
           
            VarStore store = VarStore.CreateVarStore();
            if (varstore != null && varstore.GetCount() > 0)
            {
                store.AddInt(varstore.GetInt(0));
                bool bOver = varstore.GetBool(2);
                if (bOver)
                {
                    store.AddInt64(0);
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UISpeedUpOutTime"),MessageBoxType.OK_CANCEL, OnSureClick, store);
                }
                else
                {
                    store.AddInt64(varstore.GetInt64(1));
                DispatchEvent(new BubbleEvent(OnItemSpeedUp, store));
                }
            }
        }
        private void OnSureUseCard(VarStore varstore)
        {
            VarStore store = VarStore.CreateVarStore();
            if (varstore != null && varstore.GetCount() > 0)
            {
                store.AddString(varstore.GetString(0));
                store.AddInt64(varstore.GetInt64(1));
                DispatchEvent(new BubbleEvent(OnUseCard,store));
            }
        }
        private bool CanDoSpeed(long cost)
        {
            // Returns false when CapitalService is not running, so no paid speed-up is offered
            // then.
            if (API.DataService.StateRunning<CapitalService>())
            {
                var service= API.DataService.Get<CapitalService>();
                if (service != null)
                {
                    return service.Silver >= cost;
                }
            }
            return false;
        }
        private void OnSureOver(VarStore varstore)
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        private void OnSureClick( VarStore varstore)
        {
            DispatchEvent(new BubbleEvent(OnItemSpeedUp, varstore));
        }
        private void OnTimerCount(int iCount, VarStore varStore)
        {
            // mTimer is 0 after OnDestroy or before any refresh, so stray ticks are ignored.
            if (mTimer == 0)
            {
                return;
            }
            // Only turns the free button on; it is never grayed again here because the remaining
            // time only shrinks.
            if (Free(iCount))
            {
                mGray.raycastTarget = true;
                mGray.SetGray(false);
               
            }
            if (iCount > 0)
            {
                mCostTime.text = API.Tools.ConvertSecondToDate(iCount);
                mSlider.value = 1f - iCount * 1f / mCostTimer;               
            }
            else
            {
                mCostTime.text = string.Empty;
                mSlider.value=1f;
                // The countdown reached zero, so the panel closes itself.
                DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
            }
        }
        public override void OnHide()
        {            
            base.OnHide();
        }
        public override void OnDestroy()
        {
            // The timer is destroyed first so no tick can run against the fields nulled below.
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer("SpeedTimeCount"))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer("SpeedTimeCount");
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnCloseHandler);
                mCloseBtn = null;
            }
            if (mFreeBtn != null)
            {
                mFreeBtn.onClick.RemoveListener(OnClickFreeHandler);
                mFreeBtn = null;
            }
            mGray = null;
            mMarkFree = null;
            // Also nulls mScrollRect, which makes any later SetSpeedUpItem or FreshFirst call
            // return early.
            UnBindCallBack();
            mTimer = 0;
            mFreeTime = 0;
            base.OnDestroy();
        }
    }
}
