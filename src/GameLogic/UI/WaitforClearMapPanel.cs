/*
 * Shown while the role's BlackType is positive. The panel looks up the DWaitForCleanMapInfo config
 * for that BlackType, then shows a countdown to API.Role.BlackCurTain, a scroll of upcoming
 * activity ids and a background image. FreshUI runs on every OnShow. It draws the countdown once
 * and then recreates a named repeat timer that keeps calling ShowTimerHandler until OnDestroy
 * removes it. Each scroll cell receives one activity id string, looks up that activity's config
 * for its image, and builds its localized title key from the id.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class WaitforClearMapPanel : IPanel
    {
        private LoopScrollRect mWaitf_PlayModeScroll;
        private CText mTipsTxt;
        private CRawImage mBGImg;

        private List<AllianceActivityMain> mNextAllianceActivityList;
        private DWaitForCleanMapInfo mDWaitForCleanMapInfo;

        /// <summary>
        /// FreshUI and OnDestroy find the single countdown timer by this name.
        /// </summary>
        private string mTipsTimer = "WaitforClearMapPanelTipsTimer";

        public WaitforClearMapPanel() : base("WaitforClearMapPanel")
        {
        }

        public override void OnStart()
        {
            mBGImg = GetChild<CRawImage>("Bg");

            mTipsTxt = GetChild<CText>("UIFrame/Tips");

            mWaitf_PlayModeScroll = GetChild<LoopScrollRect>("UIFrame/PlayModeScroll");
            if (mWaitf_PlayModeScroll != null)
            {
                mWaitf_PlayModeScroll.SetCellClass<Waitf_PlayModeScrollCellClass>();
                mWaitf_PlayModeScroll.AddEventListener(Waitf_PlayModeScrollCellClass.ON_CLICK_ITEM, OnClickWaitf_PlayModeScrollCellClassHandler);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The incoming store is not used; everything shown comes from role state and config.
            base.OnShow(null);
            FreshUI();
        }

        private void InitNextAllianceActivityData()
        {
            // A new list is built on each call rather than cleared.
            mNextAllianceActivityList = new List<AllianceActivityMain>();
            //这个是当前的活动:
            List<AllianceActivityMain> nAllianceActivityMainList = AllianceActivityModel.GetAllianceActivityMainList();
            for (int n = 0; n < nAllianceActivityMainList.Count; n++)
            {
                AllianceActivityMain nAllianceActivityMain = nAllianceActivityMainList[n];
                if (nAllianceActivityMain != null)
                {
                    // The comparison is strict, so an activity whose end equals the server time is
                    // left out.
                    if (nAllianceActivityMain.EndTime > API.GameTime.GetServerTimestamp)
                    {
                        mNextAllianceActivityList.Add(nAllianceActivityMain);
                    }
                }
            }
        }

        public void FreshUI()
        {
            // A BlackType of zero or less leaves the UI, timer and scroll untouched.
            if (API.Role.BlackType <= 0)
            {
                return;
            }
            DWaitForCleanMapSer nDWaitForCleanMapSer = API.Serial.GetXmlSerializer<DWaitForCleanMapSer>();
            if (nDWaitForCleanMapSer == null)
            {
                return;
            }
            mDWaitForCleanMapInfo = nDWaitForCleanMapSer.GetByBlackType(API.Role.BlackType);
            // These early returns also skip timer creation, so no countdown runs without config.
            if (mDWaitForCleanMapInfo == null || mDWaitForCleanMapInfo.NextActivityID == null)
            {
                return;
            }

            // The immediate call fills the tip before the timer's first tick.
            ShowTimerHandler(null);
            // Any earlier timer with this name is destroyed first, so showing the panel again does
            // not stack a second repeating handler.
            if (Helper.Timer.IsHaveTimer(mTipsTimer))
            {
                Helper.Timer.DestroyTimer(mTipsTimer);
            }
            Helper.Timer.CreateRepeatTimer(mTipsTimer, 1, ShowTimerHandler);

            if (mWaitf_PlayModeScroll != null)
            {
                if (mDWaitForCleanMapInfo.NextActivityID != null)
                {
                    // Each entry of NextActivityID becomes one cell's SetData value, which the
                    // cell reads as a string id.
                    mWaitf_PlayModeScroll.SetObjectsToFill(new System.Collections.ArrayList(mDWaitForCleanMapInfo.NextActivityID));

                    mWaitf_PlayModeScroll.RefreshCells();

                    mWaitf_PlayModeScroll.RefillCells();
                }
            }

            if (mBGImg != null)
            {
                // The image name from config is passed with an empty base path.
                API.UITools.SetRawImage(mBGImg, "", mDWaitForCleanMapInfo.BgImg);
            }
        }      

        private void ShowTimerHandler(VarStore var)
        {
            if (mTipsTxt != null &&  mDWaitForCleanMapInfo!=null)
            {
                // Remaining time is the role's end stamp minus server time. For example, an end of
                // 1000 at time 940 gives 60, which is formatted and inserted into the Desc text.
                long n = API.Role.BlackCurTain- API.GameTime.GetServerTimestamp;
                if (n > 0)
                {
                    string s = API.UITools.GetTimeContent4(n);
                    mTipsTxt.text = API.Text.GetUIString(mDWaitForCleanMapInfo.Desc, s);
                }
                else
                {

                    // Once the end is reached the tip is blanked, but the timer keeps ticking
                    // until OnDestroy.
                    mTipsTxt.text = "";
                }
            }
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mWaitf_PlayModeScroll != null)
            {
                mWaitf_PlayModeScroll.ClearCells();
                mWaitf_PlayModeScroll.RemoveEventListener(Waitf_PlayModeScrollCellClass.ON_CLICK_ITEM, OnClickWaitf_PlayModeScrollCellClassHandler);
                mWaitf_PlayModeScroll = null;
            }

            // The timer is destroyed here; otherwise it would keep calling the handler after the
            // panel is gone.
            if (Helper.Timer.IsHaveTimer(mTipsTimer))
            {
                Helper.Timer.DestroyTimer(mTipsTimer);
            }

            base.OnDestroy();
        }

        private void OnClickWaitf_PlayModeScrollCellClassHandler(BubbleEventBase bEvent)
        {
            UIEvent nUIEvent = bEvent as UIEvent;
            if (nUIEvent.data == null || nUIEvent.data.GetCount() == 0)
            {
                return;
            }
        }

        public class Waitf_PlayModeScrollCellClass : ScrollCellBase
        {
            public const int ON_CLICK_ITEM = 12345;

            private CImage mPool_Items_Mask;
            private CRawImage mPool_Items_rawTex;
            private CImage mPool_Items_imgNameBg;
            private CText mItem_imgNa_text;

            /// <summary>
            /// The id set by SetData; a value that is not a string leaves it null and skips every
            /// update.
            /// </summary>
            private string mAllianceActivityMainID;

            public Waitf_PlayModeScrollCellClass()
            {
            }

            public override void Init()
            {
                // Only these two children are looked up; the other child fields stay unassigned
                // here.
                mPool_Items_rawTex = GetChild<CRawImage>("rawTex");
                mItem_imgNa_text = GetChild<CText>("imgNameBg/text");
            }

            public override void Destroy()
            {
                base.Destroy();
            }

            public override void SetData(object value)
            {
                base.SetData(value);

                DAllianceActivityMainSer mDAllianceActivityMainSer = API.Serial.GetXmlSerializer<DAllianceActivityMainSer>();
                mAllianceActivityMainID = value as string;
                if (mAllianceActivityMainID != null && mDAllianceActivityMainSer != null)
                {//获取帮派活动配置表
                    DAllianceActivityMainInfo nDAllianceActivityMainInfo = mDAllianceActivityMainSer.GetByID(mAllianceActivityMainID);

                    if (nDAllianceActivityMainInfo != null)
                    {
                        if (nDAllianceActivityMainInfo.SmallImage != null)
                        {
                            // A name containing "/" is used as given with an empty base, for
                            // example "ui/bg/act1". A bare name such as "act1" is looked up under
                            // ResourceDefine.BackgroundPath.
                            if (nDAllianceActivityMainInfo.SmallImage.Contains("/"))
                            {
                                API.UITools.SetRawImage(mPool_Items_rawTex, "", nDAllianceActivityMainInfo.SmallImage);
                            }
                            else
                            {
                                API.UITools.SetRawImage(mPool_Items_rawTex, ResourceDefine.BackgroundPath, nDAllianceActivityMainInfo.SmallImage);
                            }
                        }
                    }
                    // The key is the fixed prefix joined to the id, so id "A1" gives
                    // "AllianceActivityScrollItemA1". This runs even when the config lookup found
                    // nothing.
                    string nTitleString = API.Text.GetUIString(API.StringHelper.StringBuilder("AllianceActivityScrollItem", mAllianceActivityMainID));
                    if (mItem_imgNa_text != null)
                    {
                        mItem_imgNa_text.text = nTitleString;
                    }
                }
            }

            public void OnClickItem()
            {
                // The event carries an empty VarStore, and the panel's handler returns at its
                // zero-count check.
                VarStore nVarStore = VarStore.CreateVarStore();
                UIEvent nEvent = new UIEvent(ON_CLICK_ITEM, nVarStore);
                DispatchEvent(nEvent);
            }
        }
    }
}
