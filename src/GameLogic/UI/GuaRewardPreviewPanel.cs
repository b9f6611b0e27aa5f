/*
 * Reward-preview panel for the Gua battle-field fight. It shows a tip with total online time and
 * hero exp, a reward-type tip chosen from the player's month and quarter cards, a scrolling list
 * of collected hero items, and a confirm button that sends a custom battle-field message. OnStart
 * resolves widgets and subscribes UpdateUI to the GuaFightDataSvr exp and item records and to the
 * role's BattleField_TotalOnlineTime property, so each change redraws the whole panel. OnShow
 * redraws once, and OnDestroy undoes each subscription.
 */
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using Civilization.Launch.Delegate;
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
    public class GuaRewardPreviewPanel : IPanel
    {

        public GuaRewardPreviewPanel() :
            base(@"GuaRewardPreviewPanel", true)
        {
        }

        CButton mMonthCardBtn;
		CImage mMonthCardImg;
        CRawImage mGuaRe_bg;
		LoopVerticalScrollRect mGuaRe_ReviewScroll;
		CText mGuaRe_Tip1;
		CText mGuaRe_Tip2;
		CText mGuaRe_Tip3;
		Button mGuaRe_btnClose;
		CButton mGuaRe_BtnSure;

        public override void OnStart()
        {
			
			// The image and the button come from the same child object, so the sprite swap in
			// UpdateUI changes the button's own picture.
			mMonthCardImg = GetChild<CImage>("MonthCardBtn");
            mMonthCardBtn = GetChild<CButton>("MonthCardBtn");
            if (mMonthCardBtn != null)
            {
                mMonthCardBtn.onClick.AddListener(OnClickMonthCardHandler);
            }
			
			
			
            mGuaRe_bg = GetChild<CRawImage>("bg");
			
            mGuaRe_ReviewScroll = GetChild<LoopVerticalScrollRect>("ReviewScroll");
            if (mGuaRe_ReviewScroll != null)
            {
                // Cells are built as GuaRe_ReviewScrollCellClass, whose SetData accepts General or
                // MaterialCard values.
                mGuaRe_ReviewScroll.SetCellClass<GuaRe_ReviewScrollCellClass>();
                mGuaRe_ReviewScroll.AddEventListener(GuaRe_ReviewScrollCellClass.ON_CLICK_ITEM, OnClickGuaRe_ReviewScrollCellClassHandler);
            }
			
            mGuaRe_Tip1 = GetChild<CText>("Tip1");
			
            mGuaRe_Tip2 = GetChild<CText>("Tip2");
			
            mGuaRe_Tip3 = GetChild<CText>("Tip3");
			
            mGuaRe_btnClose = GetChild<Button>("btnClose");
            mGuaRe_btnClose.onClick.AddListener(OnClickCloseHandler);
			
            mGuaRe_BtnSure = GetChild<CButton>("BtnSure");
            mGuaRe_BtnSure.onClick.AddListener(OnClickSureHandler);
			

            // Each record callback is registered only when the service and that record exist;
            // OnDestroy checks the same conditions before unregistering.
            GuaFightDataSvr dataSvr = API.DataService.Get<GuaFightDataSvr>();
            if(dataSvr!=null)
            {
                if (dataSvr.mExpRecord != null)
                {
                    dataSvr.mExpRecord.RegistCallback(OnBattleFieldGuaExpRecordChange);
                }
                if (dataSvr.mitemRecord != null)
                {
                    dataSvr.mitemRecord.RegistCallback(OnBattleFieldGuaItemRecordChange);
                }
            }

            // Redraws the panel whenever the role's total online time changes, which keeps the
            // time in Tip1 current while the panel is open.
            API.Role.BindProp("BattleField_TotalOnlineTime", UpdateUI, false);
        }

        void OnBattleFieldGuaExpRecordChange(RecordMode mode, Record<BattleFieldGuaHeroExpData> record, BattleFieldGuaHeroExpData item, int row)
        {
            this.UpdateUI();
        }

        void OnBattleFieldGuaItemRecordChange(RecordMode mode, Record<BattleFieldGuaData> record, BattleFieldGuaData item, int row)
        {
            this.UpdateUI();
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The incoming VarStore is not forwarded; the panel's content comes only from role and
            // data-service state.
            base.OnShow(null);
            UpdateUI();
        }

        /// <summary>
        /// Rebuilds every dynamic part of the panel from current state. It is the shared target of
        /// OnShow, both record callbacks and the online-time binding, and it ends by refilling the
        /// item list.
        /// </summary>
        void UpdateUI()
        {
            if (mGuaRe_Tip1!=null)
            {
                // Formats the online time through GetTimeContent2 and inserts it, together with
                // the total hero exp, into the localized Tip1 template.
                mGuaRe_Tip1.text = API.Text.GetUIString("UI_GuaRewardPreviewTip1",API.UITools.GetTimeContent2(API.Role.BattleField_TotalOnlineTime),API.Role.BattleField_TotalHeroExp.ToString());
            }

            if(mGuaRe_Tip3!=null)
            {
                string content = string.Empty;
                // Holding both cards gives Type4, a quarter card only gives Type3, a month card
                // only gives Type2, and neither gives Type1. The combined case is tested first so
                // the single-card branches cannot catch it.
                if(API.Role.HasQuarterCard && API.Role.HasMonthCard)
                {
                    content = API.Text.GetUIString("UI_GuaRewardPreviewRewardType4");
                }
                else if(API.Role.HasQuarterCard)
                {
                    content = API.Text.GetUIString("UI_GuaRewardPreviewRewardType3");
                }
                else if(API.Role.HasMonthCard)
                {
                    content = API.Text.GetUIString("UI_GuaRewardPreviewRewardType2");
                }
                else
                {
                    content = API.Text.GetUIString("UI_GuaRewardPreviewRewardType1");
                }

                mGuaRe_Tip3.text = content;
            }

            if(mMonthCardBtn!=null && mMonthCardImg!=null)
            {
                // The card shortcut is offered only while the NewGeneralChallengePanelService UI
                // state is running; otherwise it is hidden.
                if (!API.UIService.StateRunning<NewGeneralChallengePanelService>())
                {
                    mMonthCardBtn.gameObject.SetActive(false);
                }
                else
                {
                    // With no month card the button shows Card02; with a month card but no quarter
                    // card it shows Card03. When both cards are held, neither branch runs, so the
                    // button keeps its previous active state.
                    if (!API.Role.HasMonthCard)
                    {
                        mMonthCardImg.ChangeSprite("UI_Recharge_Card02");
                        mMonthCardBtn.gameObject.SetActive(true);
                        
                    }
                    else if (!API.Role.HasQuarterCard)
                    {
                        mMonthCardImg.ChangeSprite("UI_Recharge_Card03");
                        mMonthCardBtn.gameObject.SetActive(true);
                    }
                }
            }

            FillItems();
        }

        /// <summary>
        /// Wraps each ItemData entry in a MaterialCard, using the hero info looked up from
        /// strItemId and the entry's count, then replaces the scroll contents. If the service or
        /// the hero serializer is missing, it returns before touching the list or the confirm
        /// button.
        /// </summary>
        void FillItems()
        {
            // 1.武将信息
            var tHeroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            GuaFightDataSvr dataSvr = API.DataService.Get<GuaFightDataSvr>();
            if (dataSvr == null || tHeroSerializer == null)
            {
                return;
            }
            List<MaterialCard> cardList = new List<MaterialCard>();
            var items = dataSvr.ItemData;
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    cardList.Add(new MaterialCard(tHeroSerializer.GetHeroInfoByHeroId(items[i].strItemId), items[i].count));
                }
            }
            // Clearing drops the cells from the previous redraw before the new list is filled and
            // the cells are rebuilt.
            mGuaRe_ReviewScroll.ClearCells();
            mGuaRe_ReviewScroll.SetObjectsToFill(new ArrayList(cardList));
            mGuaRe_ReviewScroll.RefreshCells();

            if (mGuaRe_BtnSure != null)
            {
                // For example, zero items with 0 total exp disables the button, while zero items
                // with 50 exp enables it.
                mGuaRe_BtnSure.interactable = cardList.Count>0 || API.Role.BattleField_TotalHeroExp > 0;
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes each listener and subscription added in OnStart and nulls the widgets before the
        /// base teardown. The unbind must use the same property name and UpdateUI delegate that
        /// OnStart bound.
        /// </summary>
        public override void OnDestroy()
        {
            if (mMonthCardBtn != null)
            {
                mMonthCardBtn.onClick.RemoveListener(OnClickMonthCardHandler);
                mMonthCardBtn = null;
                
            }
            if (mGuaRe_ReviewScroll != null)
            {
                mGuaRe_ReviewScroll.ClearCells();
                mGuaRe_ReviewScroll.RemoveEventListener(GuaRe_ReviewScrollCellClass.ON_CLICK_ITEM, OnClickGuaRe_ReviewScrollCellClassHandler);
                mGuaRe_ReviewScroll = null;
            }
            if (mGuaRe_btnClose != null)
            {
                mGuaRe_btnClose.onClick.RemoveListener(OnClickCloseHandler);
                mGuaRe_btnClose = null;
            }
            if (mGuaRe_BtnSure != null)
            {
                mGuaRe_BtnSure.onClick.RemoveListener(OnClickSureHandler);
                mGuaRe_BtnSure = null;
            }

            GuaFightDataSvr dataSvr = API.DataService.Get<GuaFightDataSvr>();
            if (dataSvr != null && dataSvr.mExpRecord != null)
            {
                dataSvr.mExpRecord.UnRegistCallback(OnBattleFieldGuaExpRecordChange);
            }
            if (dataSvr != null && dataSvr.mitemRecord != null)
            {
                dataSvr.mitemRecord.UnRegistCallback(OnBattleFieldGuaItemRecordChange);
            }

            API.Role.UnBindProp("BattleField_TotalOnlineTime", UpdateUI);
            base.OnDestroy();
        }


        void OnClickMonthCardHandler()
        {
            API.UIService.Open<ShopPanelService>();
        }
        void OnClickGuaRe_ReviewScrollCellClassHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent.data == null || uiEvent.data.GetCount() == 0)
            {
                return;
            }
        }
        void OnClickCloseHandler()
        {
            // Closing is requested by bubbling UIEVENT_CLOSE, not by hiding the panel directly.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
        void OnClickSureHandler()
        {
            // Sends a single int 1 as the payload and changes nothing locally; later redraws come
            // from the record and property subscriptions.
            VarStore varstore = VarStore.CreateVarStore();
            varstore.AddInt(1);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_BATTLE_FIELD, varstore);
        }

        /// <summary>
        /// List cell that shows one hero entry through a HeroItem component plus optional name and
        /// amount labels.
        /// </summary>
        public class GuaRe_ReviewScrollCellClass : ScrollCellBase
        {
            public const int ON_CLICK_ITEM = 12345;
            HeroItem mHeroItem;
			
			CText mNameTxt;
			
			CText mAmount;
			
            public override void Init()
            {
				
				mNameTxt = GetChild<CText>("Hero/Component/nameBg/name");
				
				mAmount = GetChild<CText>("Hero/Component/Amount");

                // Reuses a HeroItem already on the cell's object, adds one only when none exists,
                // and then initializes it with null.
                mHeroItem = this.GetComponent<HeroItem>();
                if(mHeroItem == null)
                {
                    mHeroItem = this.gameObject.AddComponent<HeroItem>();
                }
                mHeroItem.Init(null);
            }
            public override void Destroy()
            {
                base.Destroy();
            }
            public override void SetData(object value)
            {
                base.SetData(value);
                General mGeneral = null;
                // A MaterialCard is assigned to a General here, so both accepted types end up as
                // one General. Any other value returns before any widget is updated.
                if (m_data is General)
                {
                    mGeneral = m_data as General;
                }
                else if(m_data is MaterialCard)
                {
                    mGeneral = m_data as MaterialCard;
                }
                if (mGeneral == null)
                {
                    return;
                }
                if(mNameTxt!=null)
                {
                    mNameTxt.text = API.Text.GetUIString(mGeneral.strID);
                }
                if(mAmount!=null)
                {
                    // For a MaterialCard, the amount text is built from "X" and nAmount, the label
                    // is hidden when nAmount is 0 or less, and the name label is hidden. Plain
                    // General entries hide the amount and keep the name.
                    if (m_data is MaterialCard)
                    {
                        MaterialCard card = m_data as MaterialCard;
                        if (card != null)
                        {
                            mAmount.gameObject.SetActive(card.nAmount>0);
                            mAmount.text = API.StringHelper.StringBuilder("X", card.nAmount);
                            mNameTxt.gameObject.SetActive(false);
                        }
                        else
                        {
                            mAmount.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        mAmount.gameObject.SetActive(false);
                    }
                }

                if (mHeroItem != null)
                {
                    // The hero display is driven by the General data whichever label branch ran.
                    mHeroItem.SetData(mGeneral,false,null);
                }
            }
            /// <summary>
            /// Bubbles ON_CLICK_ITEM with an empty VarStore, so the panel's handler returns at once
            /// on its count check.
            /// </summary>
            public void OnClickItem()
            {
                VarStore var = VarStore.CreateVarStore();
                UIEvent evt = new UIEvent(ON_CLICK_ITEM, var);
                DispatchEvent(evt);
            }
        }
    }
}
