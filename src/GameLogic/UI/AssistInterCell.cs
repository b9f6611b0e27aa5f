/*
 * Two scroll-cell views for hero assist interaction. AssistInterCell shows either one interaction
 * event or a gift-claim row. Its SetData looks up the event by ID, colours each cost green or red
 * against the player's current values (silver or copper, boom, stable, stamina) and sets whether
 * the action button can be pressed. A click then dispatches ONCLICK_ASSISTINTER or
 * ONCLICK_OBTAIN_GIFT with the row's position. AssistChoiceInterCell shows one officer slot with
 * its hero, a lock state or a countdown driven by a named timer, and dispatches OFFICER_CHOICE and
 * ON_INTERACT events to AssistInteractPanel. Both cells are reused by the scroll, so SetData
 * resets per-row state (the click flag, the timer) before binding new data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using Civilization.Lanuch;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;

using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Row payload for AssistInterCell. The gift constructor leaves eventID and eventRow at 0 and
    /// sets obtainGift, while the event constructor always sets obtainGift false.
    /// </summary>
    public class AssistInterCellData
    {
        /// <summary>
        /// p is the hero position, used to look up the General and sent back on click. r is the
        /// event row sent with ONCLICK_ASSISTINTER, and e is the event ID looked up in DAJEventSer.
        /// </summary>
        public AssistInterCellData(int p, int r, int e)
        {
            this.eventID = e;
            this.pos = p;
            this.eventRow = r;
            this.obtainGift = false;
        }
        // 领取礼物
        public AssistInterCellData(int p, bool gift)
        {
            this.eventID = 0;
            this.pos = p;
            this.eventRow = 0;
            this.obtainGift = gift;
        }

        public int eventID { get; private set; }

        public int pos { get; private set; }

        public int eventRow { get; private set; }

        public bool obtainGift { get; private set; }
    }

    public class AssistInterCell : ScrollCellBase
    {
        /// <summary>
        /// Event IDs dispatched by OnClickAction. Listeners read pos from slot 0 and, for
        /// ONCLICK_ASSISTINTER only, eventRow from slot 1.
        /// </summary>
        public const int ONCLICK_ASSISTINTER = 1234;
        public const int ONCLICK_OBTAIN_GIFT = 1235;

        private CText mDesc;
        private Button mBtnAction;
        private CText mActionText;

        private CStateImage mCostImage;
        private CText mCostText;
        private CText mConsumeText;

        CRawImage boomImg;
        CRawImage stableImg;
        CText mSafeAmount;
        CText mProsperityAmount;

        private AssistInterCellData mCellData;

        // 解决开界面，频繁点行动无效问题
        bool mbRefreshed = true;

        public AssistInterCell()
        {
        }

        /// <summary>
        /// Resolves child widgets by path. The stable and boom icons are set once here because they
        /// do not vary per row; their amounts are filled later by SetData.
        /// </summary>
        public override void Init()
        {
            mConsumeText = GetChild<CText>("Consume");

            mDesc = GetChild<CText>("Desc");

            mBtnAction = GetChild<Button>("BtnAction");
            mActionText = GetChild<CText>("BtnAction/Text");

            if (null != mBtnAction)
            {
                // The listener is removed in Destroy, together with the button's ButtonCool entry.
                mBtnAction.onClick.AddListener(OnClickAction);
            }

            mCostImage = GetChild<CStateImage>("BtnAction/Cost");
            mCostText = GetChild<CText>("BtnAction/Cost/Amount");

            stableImg = GetChild<CRawImage>("BtnAction/Stable/Icon");
            if(null != stableImg)
            {
                API.UITools.SetRawImage(stableImg, Civilization.GameLogic.Define.ResourceDefine.ItemIcon, "Safe", "default", false);
            }
            boomImg = GetChild<CRawImage>("BtnAction/Boom/Icon");
            if(null != boomImg)
            {
                API.UITools.SetRawImage(boomImg, Civilization.GameLogic.Define.ResourceDefine.ItemIcon, "Prosperity", "default", false);
            }
            
            mSafeAmount = GetChild<CText>("BtnAction/Stable/Text");
            mProsperityAmount = GetChild<CText>("BtnAction/Boom/Text");
        }

        public override void Destroy()
        {
            mDesc = null;

            mActionText = null;
            if (null!=mBtnAction)
            {
                mBtnAction.onClick.RemoveListener(OnClickAction);
                API.ButtonCool.Remove(mBtnAction.gameObject);
                mBtnAction = null;
            }

            mCostImage = null;
            mCostText = null;

            mCellData = null;
        }

        /// <summary>
        /// Returns early, leaving every widget as it was, when value is not AssistInterCellData.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            // Reset on every bind so that the first click after new data passes OnClickAction's
            // check even if ButtonCool.Click refuses it.
            mbRefreshed = true;
            mCellData = value as AssistInterCellData;
            if (null == mCellData)
            {
                return;
            }

            // Gift rows hide every cost widget and always leave the button clickable.
            if (mCellData.obtainGift)
            {
                mDesc.text = API.Text.GetUIString("UI_HeroGPInter08");
                mCostImage.gameObject.SetActive(false);
                mConsumeText.gameObject.SetActive(false);
                stableImg.transform.parent.gameObject.SetActive(false);
                boomImg.transform.parent.gameObject.SetActive(false);
                mBtnAction.interactable = true;
            }
            else
            {
                // Cost widgets are hidden first and only shown again for requirements that are
                // present. If the serializer or the event entry is missing, the description and
                // button keep the state of the previous bind.
                DAJEventSer serial = API.Serial.GetXmlSerializer<DAJEventSer>();
                if (null != serial)
                {
                    DAJEventInfo info = serial.Get(mCellData.eventID);
                    mCostImage.gameObject.SetActive(false);
                    stableImg.transform.parent.gameObject.SetActive(false);
                    boomImg.transform.parent.gameObject.SetActive(false);
                    if (null != info)
                    {
                        // bActive combines every requirement with AND, so one unmet cost turns it
                        // false for the rest of the method. bEnough holds only the latest check
                        // and picks that cost's colour.
                        bool bActive = true;// 是否可开启活动
                        bool bEnough = false; // 资源是否满足
                        mDesc.text = API.Text.GetUIString(info.Desc);

                        // Only items with a nonzero value named Silver or Copper are shown. Both
                        // share mCostImage and mCostText, so when an event lists both, the later
                        // one in NeedCapital is what is displayed, while both still count toward
                        // bActive.
                        foreach (SI_ItemInfo itemInfo in info.NeedCapital)
                        {
                            if (null == itemInfo)
                            {
                                continue;
                            }

                            if (null != info.NeedCapital)
                            {
                                if (0 != itemInfo.ItemVaule)
                                {
                                    // 检查资源
                                    CapitalService capitalsevice = API.DataService.Get<CapitalService>();
                                    if (itemInfo.ItemName == "Silver")
                                    {
                                        bEnough = itemInfo.ItemVaule <= capitalsevice.Silver;

                                        bActive = bEnough && bActive;
                                        mCostImage.gameObject.SetActive(true);
                                        // State 2 is used for the silver cost and 1 for copper.
                                        mCostImage.SetState(itemInfo.ItemName == "Silver" ? 2 : 1);
                                        this.mCostText.text = API.Text.GetUIString(
                                          bEnough ? "StaticsFontColorGreen" : "StaticsFontColorRed2",
                                            API.Tools.CurrencyToString(itemInfo.ItemVaule));
                                    }
                                    else if (itemInfo.ItemName == "Copper")
                                    {
                                        bEnough = itemInfo.ItemVaule <= capitalsevice.Copprer;

                                        bActive = bEnough && bActive;
                                        mCostImage.gameObject.SetActive(true);
                                        mCostImage.SetState(itemInfo.ItemName == "Silver" ? 2 : 1);
                                        this.mCostText.text = API.Text.GetUIString(
                                          bEnough ? "StaticsFontColorGreen" : "StaticsFontColorRed2",
                                            API.Tools.CurrencyToString(itemInfo.ItemVaule));
                                    }
                                }
                            }
                        }

                        // 需要繁荣度
                        if (info.NeedStable > 0 || info.NeedBoom > 0)
                        {
                            // Both amounts are shown whenever either is positive. A zero
                            // requirement always passes, because it is compared with <= against
                            // CityBoom or CityStable.
                            bEnough = info.NeedBoom <= API.Role.CityBoom;
                            bActive = bEnough && bActive;
                            boomImg.transform.parent.gameObject.SetActive(true);
                            this.mProsperityAmount.text = API.Text.GetUIString(
                                bEnough ? "StaticsFontColorGreen" : "StaticsFontColorRed2",
                               API.Tools.CurrencyToString(info.NeedBoom, false));

                            bEnough = info.NeedStable <= API.Role.CityStable;
                            bActive = bEnough && bActive;
                            stableImg.transform.parent.gameObject.SetActive(true);
                            this.mSafeAmount.text = API.Text.GetUIString(
                                bEnough ? "StaticsFontColorGreen" : "StaticsFontColorRed2"
                                , API.Tools.CurrencyToString(info.NeedStable,false));

                            // With the boom and stable blocks visible, the description is narrowed
                            // and shifted; otherwise it gets the wider layout below.
                            mDesc.rectTransform.sizeDelta = new Vector2(560f, 39f);
                            mDesc.rectTransform.anchoredPosition = new Vector2(-115.24f, 18.467f);
                        }
                        else
                        {
                            mDesc.rectTransform.sizeDelta = new Vector2(690f, 39f);
                            mDesc.rectTransform.anchoredPosition = new Vector2(-50f, 18.467f);
                        }

                        // 需要体力
                        GeneralInfoService _infoService = API.DataService.Get<GeneralInfoService>();
                        // Stamina is checked against the General at this row's position. If no
                        // General is found there, the consume text and the button's
                        // interactability are left unchanged.
                        General gereral = _infoService.GetGeneralByPos(mCellData.pos);
                        if (null != gereral)
                        {
                            string strStamina = string.Empty;
                            // Example: nStamina 8 with NeedStamina 10 shows 10 in red and clears
                            // bActive; nStamina 10 with NeedStamina 10 shows green.
                            if (gereral.nStamina < info.NeedStamina)
                            {
                                strStamina = API.Text.GetUIString("StaticsFontColorRed2", info.NeedStamina);
                                bActive = false;
                            }
                            else
                            {
                                strStamina = API.Text.GetUIString("StaticsFontColorGreen", info.NeedStamina);
                            }

                            string conTent = API.Text.GetUIString("UI_HeroGPInter17",
                                strStamina,
                                API.UITools.GetTimeContent2(info.NeedTime));
                            this.mConsumeText.gameObject.SetActive(true);
                            this.mConsumeText.text = conTent;
                            // CanSend == 1 keeps the button clickable even when some requirement
                            // is not met.
                            mBtnAction.interactable = bActive || info.CanSend == 1;
                        }
                    }
                }
            }

        }

        void OnClickAction()
        {
            if(null == mCellData)
            {
                return;
            }
            // Passes when ButtonCool.Click accepts this button with a 1f interval, or when the
            // cell was just bound. The flag is then cleared, so later clicks depend on ButtonCool
            // alone.
            if (API.ButtonCool.Click(mBtnAction.gameObject, 1f) || mbRefreshed)
            {
                mbRefreshed = false;
                VarStore varStore = VarStore.CreateVarStore();
                if (mCellData.obtainGift)
                {
                    // The gift payload carries only the position; the event payload below adds
                    // eventRow as slot 1.
                    varStore.AddInt(mCellData.pos);
                    this.DispatchEvent(new UIEvent(ONCLICK_OBTAIN_GIFT, varStore));
                    return;
                }
                varStore.AddInt(mCellData.pos);
                varStore.AddInt(mCellData.eventRow);
                this.DispatchEvent(new UIEvent(ONCLICK_ASSISTINTER, varStore));
            }
        }
    }


    /// <summary>
    /// Cell for one officer slot in the assist interaction list. A click on the background raises
    /// ON_INTERACT, and a click on the hero head raises OFFICER_CHOICE.
    /// </summary>
    public class AssistChoiceInterCell : ScrollCellBase
    {
        CText mAssistName;
        CText mStateTxt;

        CPhotoImage mHeroPhoto;

        CButton mInterBtn;
        CButton mHeroBtn;

        CImage mBgImg;

        CImage mMaskImg;

        GameObject mSelect;

        /// <summary>
        /// Prefix combined with the officer type to name this slot's countdown timer. eventTimer
        /// stays empty until a slot in AJS_ACCEPT state is bound.
        /// </summary>
        private const string AssistEventTimer = "AssistEventTimer";

        private string eventTimer = string.Empty;
        public AssistChoiceInterCell()
        {
        }

        AssistChoiceCellData mcellData;

        public override void Init()
        {
            mAssistName = GetChild<CText>("AssistName");
            mStateTxt = GetChild<CText>("State");
            mHeroPhoto = GetChild<CPhotoImage>("Head/HeadBg/HeroHead");
            mInterBtn = GetChild<CButton>("Bg");
            mInterBtn.onClick.AddListener(OnInteract);
            mBgImg = GetChild<CImage>("Bg");
            mHeroBtn = GetChild<CButton>("Head/imgHeadBg");
            mHeroBtn.onClick.AddListener(OnSelectItem);
            mMaskImg = GetChild<CImage>("Mask");
            mSelect = GetChild("imgSelected");
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            //清理下调用计时器
            if (Helper.Timer.IsHaveTimer(eventTimer))
            {
                // The cell may be rebound to another slot, so any countdown left from the previous
                // data is stopped before anything else.
                Helper.Timer.DestroyTimer(eventTimer);
            }

            if (mSelect != null)
            {
                // Selected comes from the base cell and is applied before the data is read, so
                // selection styling updates even when value is not AssistChoiceCellData.
                mSelect.SetActive(Selected);
            }

            if (null != mBgImg)
            {
                if (Selected)
                {
                    mBgImg.color = Color.white;
                }
                else
                {
                    // Unselected cells get a partly transparent background.
                    mBgImg.color = new Color(1f, 1f, 1f, 0.5098f);
                }
            }

            mcellData = value as AssistChoiceCellData;
            if (null != mcellData)
            {
                mAssistName.text = API.Text.GetNameString(mcellData.ChoiceOfficerType.ToString());

                // Display priority is an assigned General first, then an open empty slot, then a
                // locked slot showing the city level it needs.
                if (mcellData.General != null)
                {
                    mMaskImg.gameObject.SetActive(false);
                    mHeroPhoto.SetTexture(API.UITools.GetHeroPath(mcellData.General.strID));
                    switch (mcellData.General.AJState)
                    {
                        case General.AJStateEnum.AJS_ACCEPT:
                            // The timer name includes the officer type, so each slot type has its
                            // own timer key.
                            eventTimer = API.StringHelper.StringBuilder(AssistEventTimer, mcellData.ChoiceOfficerType);
                            if (Helper.Timer.IsHaveTimer(eventTimer))
                            {
                                Helper.Timer.DestroyTimer(eventTimer);
                            }
                            // Remaining time is EndEventTime minus the server timestamp. For
                            // example, an end of 1000 and a current time of 940 gives 60, which
                            // seeds both the count timer and the initial text.
                            long iTimes = mcellData.General.EndEventTime - API.GameTime.GetServerTimestamp;
                            Helper.Timer.CreateCountTimer(eventTimer, iTimes, OnAssistEventTimer);

                            mStateTxt.text = API.UITools.GetTimeContent1(iTimes);
                            break;
                        case General.AJStateEnum.AJS_NONE:
                            mStateTxt.text = API.Text.GetUIString("UI_HeroGPInter01");
                            break;
                        case General.AJStateEnum.AJS_OVER_WAITGIFT:
                            mStateTxt.text = API.Text.GetUIString("UI_HeroGPInter02");
                            break;
                    }
                }
                else if (mcellData.IsOpen)
                {
                    mMaskImg.gameObject.SetActive(false);
                    mStateTxt.text = API.Text.GetUIString("UI_HeroGPInter03");
                    mHeroPhoto.SetTexture("unlock");
                }
                else if (!mcellData.IsOpen)
                {
                    int level = 0;
                    DHeroOfficerExpSer ser = API.Serial.GetXmlSerializer<DHeroOfficerExpSer>();
                    if (null != ser)
                    {
                        // level stays 0 when the serializer is missing.
                        level = ser.GetNeedCityLevel((int)mcellData.ChoiceOfficerType);
                    }
                    mMaskImg.gameObject.SetActive(!mcellData.IsOpen);
                    mStateTxt.text = API.Text.GetUIString("UI_HeroGPInter14", level);
                    mHeroPhoto.SetTexture("unlock");
                }
            }
        }

        /// <summary>
        /// Stops the countdown when the scroll clears the cell, so the callback stops updating this
        /// row once its data is gone.
        /// </summary>
        public override void ClearData()
        {
            //清理下调用计时器
            if (Helper.Timer.IsHaveTimer(eventTimer))
            {
                Helper.Timer.DestroyTimer(eventTimer);
            }

            base.ClearData();
        }

        /// <summary>
        /// Count-timer callback, where iCount is the remaining count. At 1 or below, the slot
        /// switches to the waiting-gift text and the timer is stopped. If mStateTxt is already null
        /// because the cell was destroyed, the timer is stopped without touching the UI.
        /// </summary>
        void OnAssistEventTimer(int iCount, VarStore varStore)
        {
            if (null == mStateTxt)
            {
                Helper.Timer.DestroyTimer(eventTimer);
                return;
            }

            if (iCount <= 1)
            {
                mStateTxt.text = API.Text.GetUIString("UI_HeroGPInter02");
                Helper.Timer.DestroyTimer(eventTimer);
                return;
            }

            mStateTxt.text = API.UITools.GetTimeContent1(iCount);

        }

        /// <summary>
        /// Dispatches OFFICER_CHOICE with the officer type, whether a General is assigned, this
        /// cell's index, the General's objIndex or -1, and isClick. isClick is false, and a prompt
        /// is shown, while the General waits for its gift to be claimed.
        /// </summary>
        void OnSelectItem()
        {
            bool isClick = true;
            if (null != mcellData.General && mcellData.General.AJState == General.AJStateEnum.AJS_OVER_WAITGIFT)
            {
                isClick = false;
                API.CommonUI.ShowSystemText(API.Text.GetSysString("please_obtain_reward"), Civilization.Lanuch.SystemText.SystemType.Text);
            }

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)mcellData.ChoiceOfficerType);
            varStore.AddBool(null != mcellData.General);
            varStore.AddInt(index);
            varStore.AddInt(null == mcellData.General ? -1 : mcellData.General.objIndex);
            varStore.AddBool(isClick);
            DispatchEvent(new UIEvent(AssistInteractPanel.OFFICER_CHOICE, varStore));
        }

        void OnInteract()
        {
            // Empty slots send -1 as the general index and then also raise the selection event.
            // Occupied slots send only ON_INTERACT, carrying the General's objIndex.
            if (null == mcellData.General)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(-1);
                varStore.AddInt((int)mcellData.ChoiceOfficerType);
                varStore.AddInt(index);
                DispatchEvent(new UIEvent(AssistInteractPanel.ON_INTERACT, varStore));

                OnSelectItem();
            }
            else
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mcellData.General.objIndex);
                varStore.AddInt((int)mcellData.ChoiceOfficerType);
                varStore.AddInt(index);
                DispatchEvent(new UIEvent(AssistInteractPanel.ON_INTERACT, varStore));
            }
        }

        /// <summary>
        /// Clears both buttons' listeners and stops any running countdown before the base cleanup.
        /// </summary>
        public override void Destroy()
        {
            mBgImg = null;
            mHeroPhoto = null;
            mStateTxt = null;
            mAssistName = null;
            mSelect = null;

            if (mInterBtn != null)
            {
                mInterBtn.onClick.RemoveAllListeners();
                mInterBtn = null;
            }

            if (mHeroBtn != null)
            {
                mHeroBtn.onClick.RemoveAllListeners();
                mHeroBtn = null;
            }

            if (Helper.Timer.IsHaveTimer(eventTimer))
            {
                Helper.Timer.DestroyTimer(eventTimer);
            }

            base.Destroy();
        }
    }
}
