/*
 * Lets the player browse head frames from the XML frame table, preview one on their own portrait,
 * and either buy it or equip it by sending a custom network message. OnStart wires the close,
 * mask, use and buy buttons, the looping scroll list and a binding on the role's HeadFrameID
 * property. OnShow then calls UpdateUI, which builds one HeadFrameCellData per table row and fills
 * the list. Selection can come from a cell event, from UpdateUI or from the property binding
 * through UpdateSelHeadFrame, and all of them go through SelHeadFrame, which stores the choice in
 * mSelHeadFrameData and redraws the right-hand pane. OnClickUse and OnClickBuy read that stored
 * choice, so they do nothing until something has been selected.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Define;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ChangeFramePanel : IPanel
    {
        /// <summary>
        /// Looping list whose cells are HeadFrameCell; it raises HeadFrameCell.Select, which
        /// OnSelHeadFrameHandler handles.
        /// </summary>
        LoopVerticalScrollRect mHeadSrollRect;
       
        protected Button mMaskBtn;
        private Button mClose;
        private CButton mBtnUse;
        private CButton mBtnBuy;
        private CText mDescText;//描述
        private CText mPriceText;
        private CImage mPriceIcon;
        private CImage mHeadImg;
        private CImage mHeadFrameImg;
        private Transform mBuffTransParent;
        /// <summary>
        /// One text per child of mBuffTransParent, filled in OnStart in child order; SelHeadFrame
        /// writes buff descriptions into them from index 0 upward.
        /// </summary>
        private List<CText> mBuffTextList;
        /// <summary>
        /// Last value passed to SelHeadFrame, which may be null; the use and buy handlers read it,
        /// and UpdateSelHeadFrame reads it to know which frame ID to refresh.
        /// </summary>
        private HeadFrameCellData mSelHeadFrameData;

        public ChangeFramePanel() : base("ChangeFramePanel", true)
        {

        }
        public override void OnStart()
        {
            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickCloseHandler);

            mHeadSrollRect = GetChild<LoopVerticalScrollRect>("TopScrollRect");
            mHeadSrollRect.SetCellClass<HeadFrameCell>();
            mHeadSrollRect.AddEventListener(HeadFrameCell.Select, OnSelHeadFrameHandler);

            mDescText = GetChild<CText>("Right/Desc");
            mBtnUse = GetChild<CButton>("Right/BtnChange");
            mBtnUse.onClick.AddListener(OnClickUse);

            mBtnBuy = GetChild<CButton>("Right/BtnBuy");
            mBtnBuy.onClick.AddListener(OnClickBuy);

            mPriceText = GetChild<CText>("Right/BtnBuy/txtNum");
            mPriceIcon = GetChild<CImage>("Right/BtnBuy/imgDiamond");
            mHeadImg = GetChild<CImage>("Right/Head/imgHeadBg/HeadIcon");
            mHeadFrameImg = GetChild<CImage>("Right/Head/imgHeadKuang");
            mBuffTransParent = GetChild<Transform>("Right/Buff");
            mBuffTextList = new List<CText>();
            // The count comes from childCount, but the names are built from the loop index, so the
            // buff parent's children must be named Item1 to ItemN, each with a val text.
            for (int i = 1; i <= mBuffTransParent.childCount; ++i)
            {
                mBuffTextList.Add(GetChild<CText>(API.StringHelper.StringBuilder("Right/Buff/Item", i, "/val")));
            }
            // When the role's head frame changes, the pane is redrawn so that the use button is
            // disabled for the frame now equipped.
            API.Role.BindProp("HeadFrameID", OnHeadFramePropChange, false);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            
            UpdateUI();
        }

        private void OnHeadFramePropChange()
        {
            UpdateSelHeadFrame();
        }

        /// <summary>
        /// Rebuilds the cell data for the selected frame ID from the table with the current
        /// RoleIconID, then reselects it, so ownership and equipped state are checked again. It
        /// does nothing when nothing is selected. If several rows share the ID, each one is
        /// selected in turn and the last wins.
        /// </summary>
        public void UpdateSelHeadFrame()
        {
            if (mSelHeadFrameData == null)
            {
                return;
            }
            var serializer = API.Serial.GetXmlSerializer<DHeadFrameSerializer>();
            if (serializer != null)
            {
                DHeadFrameInfo[] dHeadFrameInfos = serializer.GetAll();
                if (dHeadFrameInfos != null)
                {
                    for (int i = 0; i < dHeadFrameInfos.Length; ++i)
                    {
                        HeadFrameCellData headFrameCellData = new HeadFrameCellData(API.Role.RoleIconID, dHeadFrameInfos[i]);
                        if (dHeadFrameInfos[i].ID == mSelHeadFrameData.headFrameInfo.ID)
                        {
                            SelHeadFrame(headFrameCellData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole list from the frame table on every show. The row whose ID equals
        /// API.Role.HeadFrame is selected while the list is built, so the pane opens on the
        /// equipped frame. If no row matches, the previous selection stays. The list's
        /// SelectedIndex is still set to 0, whichever row was selected.
        /// </summary>
        public void UpdateUI()
        {
            DHeadFrameSerializer serializer = API.Serial.GetXmlSerializer<DHeadFrameSerializer>();
            if (serializer != null)
            {
                DHeadFrameInfo[] dHeadFrameInfos = serializer.GetAll();
                if (dHeadFrameInfos != null)
                {
                    List<HeadFrameCellData> headFrameDataList = new List<HeadFrameCellData>();
                    for (int i = 0; i < dHeadFrameInfos.Length; ++i)
                    {
                        HeadFrameCellData headFrameCellData = new HeadFrameCellData(API.Role.RoleIconID, dHeadFrameInfos[i]);
                        if (dHeadFrameInfos[i].ID == API.Role.HeadFrame)
                        {
                            SelHeadFrame(headFrameCellData);
                        }
                        headFrameDataList.Add(headFrameCellData);
                        
                    }
                    mHeadSrollRect.ClearCells();
                    mHeadSrollRect.SetObjectsToFill(new ArrayList(headFrameDataList));
                    mHeadSrollRect.SelectedIndex = 0;
                    mHeadSrollRect.RefillCells();
                }
            }
        }

        private void OnSelHeadFrameHandler(BubbleEventBase bEvent)
        {
            // Events that are not a BubbleEvent are ignored. A payload that is not
            // HeadFrameCellData becomes null, and SelHeadFrame stores that null and returns early.
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            if (bubbleEvent != null)
            {
                VarStore evtData = bubbleEvent.data;
                HeadFrameCellData vData = evtData.GetObject() as HeadFrameCellData;
                SelHeadFrame(vData);
            }
        }

        /// <summary>
        /// Redraws the right-hand pane for one frame. The selection is stored before the null
        /// checks, so null data or a missing service still changes what use and buy will send; with
        /// null data, both handlers then do nothing.
        /// </summary>
        private void SelHeadFrame(HeadFrameCellData data)
        {
            mSelHeadFrameData = data;
            CapitalService captlaServ = API.DataService.Get<CapitalService>();
            ChangeFramePanelService framePanelServ = API.UIService.Get<ChangeFramePanelService>();
            if (data == null || framePanelServ == null || captlaServ == null)
            {
                return;
            }
            API.UITools.SetPortrait(mHeadImg, data.headID);
            API.UITools.SetHeadFrame(mHeadFrameImg, data.headFrameInfo.Img, 170f);
            bool bHasFrame = framePanelServ.HasFrame(data.headFrameInfo.ID);
            bool vIsEnough = false;
            // Affordability is computed only for MoneyType 1 (against captlaServ.Copprer) and
            // MoneyType 2 (against captlaServ.Silver). Any other type leaves vIsEnough false,
            // which disables the buy button and picks the red colour key. Example: type 1, price
            // 500 and Copprer 600 gives true.
            if (data.headFrameInfo.MoneyType == 1)
            {
                vIsEnough = data.headFrameInfo.Price <= captlaServ.Copprer;
            }
            else if (data.headFrameInfo.MoneyType == 2)
            {
                vIsEnough = data.headFrameInfo.Price <= captlaServ.Silver;
            }
            // These are keys that API.Text.GetUIString combines with the price text, not literal
            // colour values.
            string fontColor = vIsEnough ? "StaticsFontColorGreen": "StaticsFontColorRed2";
            // Each obtain type sets which of the buy button, the use button and the description
            // are visible. In every case the use button is disabled for the frame already
            // equipped. An ObtainType outside the three cases leaves the visibility from the
            // previous selection unchanged.
            switch (data.headFrameInfo.ObtainType)
            {
                case HeadFrameObainType.Unconditional:
                    mBtnBuy.gameObject.SetActive(false);
                    mBtnUse.gameObject.SetActive(true);
                    mBtnUse.interactable = API.Role.HeadFrame != data.headFrameInfo.ID;
                    mDescText.gameObject.SetActive(false);
                    break;
                // No buy button is offered for this type: when the frame is not owned, the
                // description text is shown instead of the use button.
                case HeadFrameObainType.UseItem:
                    mBtnBuy.gameObject.SetActive(false);
                    mBtnUse.gameObject.SetActive(bHasFrame);
                    mBtnUse.interactable = API.Role.HeadFrame != data.headFrameInfo.ID;
                    mDescText.gameObject.SetActive(!bHasFrame);
                    mDescText.text = API.Text.GetUIString(data.headFrameInfo.Desc);
                    break;
                case HeadFrameObainType.Buy:
                    mBtnBuy.gameObject.SetActive(!bHasFrame);
                    mBtnBuy.interactable = vIsEnough;
                    mBtnUse.gameObject.SetActive(bHasFrame);
                    mBtnUse.interactable = API.Role.HeadFrame != data.headFrameInfo.ID;
                    mDescText.gameObject.SetActive(false);
                    // Price text and icon are updated only while the buy button is visible;
                    // MoneyType 1 gets one sprite and every other type gets the other.
                    if (!bHasFrame)
                    {
                        mPriceText.text = API.Text.GetUIString(fontColor, data.headFrameInfo.Price.ToString());
                        if (data.headFrameInfo.MoneyType == 1)
                        {
                            mPriceIcon.ChangeSprite("UI_MainUI_yinbi");
                        }
                        else
                        {
                            mPriceIcon.ChangeSprite("UI_MainUI_zhuang");
                        }
                    }
                    break;
                default:
                    break;
            }
            //刷新Buff
            for (int i = 0; i < mBuffTextList.Count; ++i)
            {
                // All slots are blanked first so that buffs from the previously selected frame
                // never linger, even when a serializer is missing and the method returns just
                // below.
                mBuffTextList[i].text = string.Empty;
            }

            BufferSerializer bufferSerializer = API.Serial.GetSerializer<BufferSerializer>();
            HeroPropPackSerializer heroPropPackSerializer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            if (bufferSerializer == null || heroPropPackSerializer == null)
            {
                return;
            }

            // maxIndex counts filled slots. Buff IDs that do not resolve to a BufferInfo are
            // skipped without using a slot, and buffs beyond the slot count are dropped. Example:
            // with three IDs, the second unknown, and four slots, slots 0 and 1 are filled.
            int maxIndex = 0;
            if (data.headFrameInfo.Buff != null)
            {
                List<string> buffList = data.headFrameInfo.Buff;
                for (int i = 0; i < buffList.Count; ++i)
                {
                    if (maxIndex >= mBuffTextList.Count)
                    {
                        break;
                    }
                    BufferInfo bufferInfo = bufferSerializer.GetBufferInfo(buffList[i]);
                    if (bufferInfo != null)
                    {
                        string strBuff = API.Text.GetBuffString(bufferInfo.BuffDes);
                        mBuffTextList[maxIndex].text = strBuff;
                        SetBuffTextHeight(maxIndex);
                        maxIndex++;
                    }
                }
            }
            // The slots left empty are resized to the empty height, so their rows shrink back from
            // any earlier selection.
            for (int i = maxIndex; i < mBuffTextList.Count; ++i)
            {
                SetBuffTextHeight(i);
            }
            //刷新
            mBuffTransParent.gameObject.SetActive(false);
            // Turning the parent off and on again makes the components under it run their enable
            // handlers after the size changes above.
            mBuffTransParent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sizes the parent row of one buff text. The width stays 220 and the height is 30 when the
        /// text is empty; otherwise it is the preferred height plus 10, so a text preferring 48
        /// gives a 58-high row. Call it after setting the text, since preferredHeight is read from
        /// the current text.
        /// </summary>
        private void SetBuffTextHeight(int buffTextIndex)
        {
            if (mBuffTextList[buffTextIndex].transform.parent != null)
            {
                RectTransform rectTransform = mBuffTextList[buffTextIndex].transform.parent.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    if (mBuffTextList[buffTextIndex].text == string.Empty)
                    {
                        rectTransform.sizeDelta = new Vector2(220, 30);
                    }
                    else
                    {
                        rectTransform.sizeDelta = new Vector2(220, 10 + mBuffTextList[buffTextIndex].preferredHeight);
                    }

                }
            }
        }

        private void OnClickUse()
        {
            if (mSelHeadFrameData == null)
            {
                return;
            }
            // The message carries two ints, a leading code and the frame ID. Use sends 2 and buy
            // sends 0 as the code on the same message ID. The pane is not changed here; it is
            // redrawn when the role's HeadFrameID property changes.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(2);
            varStore.AddInt(mSelHeadFrameData.headFrameInfo.ID);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HEAD_FRAME, varStore);
        }
        private void OnClickBuy()
        {
            if (mSelHeadFrameData == null)
            {
                return;
            }
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(0);
            varStore.AddInt(mSelHeadFrameData.headFrameInfo.ID);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_HEAD_FRAME, varStore);
        }

        private void OnClickCloseHandler()
        {
            // The close button and the mask both send this same close event.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the property binding, the list event and the four button listeners added in
        /// OnStart before the base teardown, so none of them can call into this panel afterwards.
        /// </summary>
        public override void OnDestroy()
        {
            API.Role.UnBindProp("HeadFrameID", OnHeadFramePropChange);
            if (mHeadSrollRect != null)
            {
                mHeadSrollRect.ClearCells();
                mHeadSrollRect.RemoveEventListener(HeadFrameCell.Select, OnSelHeadFrameHandler);
                mHeadSrollRect = null;
            }
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }
            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickCloseHandler);
                mMaskBtn = null;
            }
            if (mBtnUse != null)
            {
                mBtnUse.onClick.RemoveListener(OnClickUse);
                mBtnUse = null;
            }
            if (mBtnBuy != null)
            {
                mBtnBuy.onClick.RemoveListener(OnClickBuy);
                mBtnBuy = null;
            }
            if (mBuffTextList != null)
            {
                mBuffTextList.Clear();
                mBuffTextList = null;
            }
            base.OnDestroy();
        }
    }
}
