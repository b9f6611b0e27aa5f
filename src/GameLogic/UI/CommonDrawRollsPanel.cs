/*
 * Drives a lottery-wheel panel: it shows up to ten prize slots for one draw kind, the player's
 * remaining draw cards, the remaining purchases and their silver price, and it animates an arrow
 * onto the winning slot. OnStart binds the child widgets and listeners once, and OnShow fills them
 * from the draw-kind config passed in the show store. The draw itself is not performed here:
 * GetBtnClick and AutoGetBtnClick only dispatch DrawRollsPanelOnGetRewardEvent, and whoever
 * handles it feeds the result back through InitGetItems. InitGetItems spins the arrow and starts
 * two named timers. When the spin finishes, RewardPanelSub shows the rewards, the buttons are
 * refreshed, and in auto mode the next draw is requested.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Civilization.Core;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.UI;
using Civilization.Core.Var;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UI.Extends;
using UnityEngine.EventSystems;

/// <summary>
/// CommonDrawRollsPanel组件
/// </summary>
namespace Civilization.GameLogic.UI
{
	public class CommonDrawRollsPanel:IPanel
	{
		/// <summary>
		/// Event ids dispatched to this panel's listeners. 10001 asks for the panel to be closed
		/// and 10002 asks for a draw to be performed.
		/// </summary>
		public const int DrawRollsPanelOnClickEvent = 10001;
		public const int DrawRollsPanelOnGetRewardEvent = 10002;
		/// <summary>
		/// Slots keyed by wheel position. The enum's integer value (Item1 = 0 … Item10 = 9) doubles
		/// as the index into the comma-separated item list of the draw config in OnShow. A slot
		/// whose child object is missing is simply absent from the dictionary.
		/// </summary>
		private Dictionary<DrawRollsItemPos, DrawRollsItem> mItemList = new Dictionary<DrawRollsItemPos, DrawRollsItem>();
		private CButton mGetBtn;
		private CButton mAutoGetBtn;
		private CText mTitle1;
		private CText mTitle2;
		private CText mDescText;
		private CButton mCloseBtn;
		private List<RewardItem> mList = new List<RewardItem>();
		/// <summary>
		/// Result of the latest draw, stored by InitGetItems and handed to RewardPanelSub by
		/// OnArrowFinished once the spin ends.
		/// </summary>
		private List<AwardItemData> mAwardList;
		private RewardPanelSub mRewardPanelSub;
		private GameObject mSubPanelObj;

		/// <summary>
		/// Draw-kind config taken from the show store. Its ID is the key for card counts, purchase
		/// records and the DrawRollsKind config in every refresh.
		/// </summary>
		private DSuperItemInfo mItemConfigInfo;
		private DrawRollRecord mDrawRollRecord;

		// 剩余抽奖卡数量
		private CText mLastNumText;

		//箭头转盘
		private TweenRotation mArrow;

		//选中物品显示列表
		private GameObject mRewardReview;
		private LoopVerticalScrollRect mRewardReviewScroll;
		private CButton mRewardReviewCloseBtn;

		private CButton mCloseBg;

		private CButton mMaskBtn;

		private GameObject mBuyLastNum;
		private CText mLastBuyText;
		private CText mPriceText;

		/// <summary>
		/// True while continuous drawing is running. The single-draw button, the mask, the reward
		/// sub-panel closing and running out of cards all reset it to false.
		/// </summary>
		private bool mAutoDraw = false;

		public CommonDrawRollsPanel():base("CommonDrawRollsPanel", true)
		{

		}

        /// <summary>
        /// Looks up every child by fixed hierarchy path and wires the listeners. The setup is done
        /// once per panel instance, and OnDestroy undoes it.
        /// </summary>
        public override void OnStart()
        {
			base.OnStart();

			mBuyLastNum = GetChild("UI/Bg/BuyLastNum");
			mLastBuyText = GetChild<CText>("UI/Bg/BuyLastNum/LastNum");
			mPriceText = GetChild<CText>("UI/Bg/BuyLastNum/CText");

			mMaskBtn = GetChild<CButton>("Mask");
			if (null != mMaskBtn)
			{
				// Clicking the mask during a spin cuts the animation short through EndRollClick.
				mMaskBtn.onClick.AddListener(EndRollClick);
			}

			// The ten slots are bound the same way. Each slot's click bubbles up to
			// OnDrawRollsItemClick, which opens the odds preview for that slot.
			DrawRollsItem item = null;
			GameObject itemObj = GetChild("UI/Circle/Item1");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item1, item);
			}

			itemObj = GetChild("UI/Circle/Item2");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item2, item);
			}

			itemObj = GetChild("UI/Circle/Item3");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item3, item);
			}

			itemObj = GetChild("UI/Circle/Item4");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item4, item);
			}

			itemObj = GetChild("UI/Circle/Item5");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item5, item);
			}

			itemObj = GetChild("UI/Circle/Item6");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item6, item);
			}

			itemObj = GetChild("UI/Circle/Item7");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item7, item);
			}

			itemObj = GetChild("UI/Circle/Item8");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item8, item);
			}

			itemObj = GetChild("UI/Circle/Item9");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item9, item);
			}

			itemObj = GetChild("UI/Circle/Item10");
			if (null != itemObj)
			{
				item = new DrawRollsItem(itemObj);
				item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
				mItemList.Add(DrawRollsItemPos.Item10, item);
			}

			mGetBtn = GetChild<CButton>("UI/BtnGo");
			if (null != mGetBtn)
			{
				mGetBtn.onClick.AddListener(GetBtnClick);
			}

			mAutoGetBtn = GetChild<CButton>("UI/AutoBtnGo");
			if (null != mAutoGetBtn)
			{
				mAutoGetBtn.onClick.AddListener(AutoGetBtnClick);
			}

			mTitle1 = GetChild<CText>("UI/Circle/Title");
			mTitle2 = GetChild<CText>("UI/Bg/TitleBg/Title");
			mDescText = GetChild<CText>("UI/Bg/DescBg/TitleDesc");

			mCloseBtn = GetChild<CButton>("UI/Bg/BtnClose");
			if (null != mCloseBtn)
			{
				mCloseBtn.onClick.AddListener(OnCloseBtnClick);
			}
			// The reward sub-panel is created and closed immediately so that it stays hidden until
			// a spin finishes.
			mSubPanelObj = GetChild("RewardPanel");
			if (null != mSubPanelObj)
			{
				mRewardPanelSub = new RewardPanelSub(mSubPanelObj);
				mRewardPanelSub.AddEventListener(RewardPanelSub.RewardPanelSubOnCloseEvent, RewardPanelSubClose);
				mRewardPanelSub.Close();
			}

			mLastNumText = GetChild<CText>("UI/Bg/LastNum");

			//箭头转盘
			mArrow = GetChild<TweenRotation>("UI/Circle/Arrow");
			// The tween's finished callback is what opens the reward sub-panel (OnArrowFinished).
			mArrow.AddOnFinished(OnArrowFinished);

			//选中物品显示
			mRewardReview = GetChild("UI/RewardReview");
			mRewardReviewScroll = GetChild<LoopVerticalScrollRect>("UI/RewardReview/Scroll");
			// Cells of the odds-preview list are rendered with ActivityAwardLoopScrollItem. The
			// list is filled in OnDrawRollsItemClick.
			if (null != mRewardReviewScroll)
				mRewardReviewScroll.SetCellClass<ActivityAwardLoopScrollItem>();

			mRewardReviewCloseBtn = GetChild<CButton>("UI/RewardReview/btnClose");
			if (null != mRewardReviewCloseBtn)
				mRewardReviewCloseBtn.onClick.AddListener(OnRewardReviewCloseClick);

			mCloseBg = GetChild<CButton>("UI/RewardReview/Bg");
			if (null != mCloseBg)
				mCloseBg.onClick.AddListener(OnRewardReviewCloseClick);

			mDrawRollRecord = new DrawRollRecord();

			// Registered here rather than in OnShow, so the price keeps updating for the panel's
			// whole lifetime until OnDestroy removes it.
			API.Event.Add(Civilization.Launch.Event.EventDefine.CapitalRecord_Change, OnCapitalChange);
		}

		/// <summary>
		/// Reads the draw-kind config from the first object of varStore and refreshes every widget
		/// from it. The refresh covers the card count, remaining purchases, price colour,
		/// auto-button visibility, the buy/card-count toggle, whether the draw button is enabled,
		/// the titles, and the ten slots.
		/// </summary>
		public override void OnShow(VarStore varStore = null)
		{
			base.OnShow(varStore);

			// The record callback is registered before the query is issued, so later record
			// updates rewrite the remaining-purchases text through OnRecordChange.
			mDrawRollRecord.RegistCallback(OnRecordChange);
			mDrawRollRecord.QueryData();

			mItemConfigInfo = varStore.GetObject(0) as DSuperItemInfo;

			string[] parts = null;
			int iBuyNum = 0;

			if (null != mItemConfigInfo)
			{
				MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
				if (null != materialInfoService)
				{
					int leftTimes = materialInfoService.GetMaterialCardCount(mItemConfigInfo.ID);
					FreshLeftTimes(leftTimes); 

					DrawRollsKindSerializer drawKindSer = API.Serial.GetXmlSerializer<DrawRollsKindSerializer>(string.Empty);
					if (null != drawKindSer)
					{
						bool bPriceEnough = true;
						DrawRollsKindInfo draw = drawKindSer.GetDrawRollsKindInfo(mItemConfigInfo.ID);
						if (null != draw)
						{
							DrawRollRecordData recordData = mDrawRollRecord.GetDrawRollRecordDataByID(mItemConfigInfo.ID);
							if (null != recordData)
							{
								// Remaining purchases are the configured limit minus purchases
								// already made. For example, BuyTimes 10 with a record of Times 3
								// gives 7. Without a record the full limit is shown.
								iBuyNum = draw.BuyTimes - recordData.Times;
								if (null != mLastBuyText)
								{
									mLastBuyText.text = API.Text.GetUIString("CommonDrawRollsPanel0005", iBuyNum);
								}
							}
							else
							{
								iBuyNum = draw.BuyTimes;
								if (null != mLastBuyText)
								{
									mLastBuyText.text = API.Text.GetUIString("CommonDrawRollsPanel0005", iBuyNum);
								}
							}

							CapitalService capitalService = API.DataService.Get<CapitalService>();
							if (null != capitalService && null != mPriceText)
							{
								// Shown as "price/silver owned", for example "200/1500". The text
								// turns red when the price exceeds the silver held, and that also
								// marks the price as unaffordable for the draw-button check below.
								mPriceText.text = API.StringHelper.StringBuilder(draw.Price.ToString(), "/", capitalService.Silver);

								if (draw.Price > capitalService.Silver)
								{
									mPriceText.color = Color.red;
									bPriceEnough = false;
								}
								else
								{
									mPriceText.color = Color.white;
								}

								// The auto-draw button is hidden when a buyable kind has no
								// purchases left, or when it has fewer than 100 cards and less
								// than 5000 silver. It is also hidden when a non-buyable kind has
								// fewer than 100 cards. For example, CanBuy with iBuyNum 2, 50
								// cards and 4000 silver hides it, while the same kind with 150
								// cards shows it.
								if ((draw.CanBuy && (iBuyNum <= 0 || (leftTimes < 100 && capitalService.Silver < 5000))) ||
									(!draw.CanBuy && leftTimes < 100))
								{
									if (null != mAutoGetBtn)
									{
										mAutoGetBtn.gameObject.SetActive(false);
									}
								}
								else
								{
									if (null != mAutoGetBtn)
									{
										mAutoGetBtn.gameObject.SetActive(true);
									}
								}
							}

							parts = API.StringHelper.Split(draw.Items, ',', StringSplitOptions.RemoveEmptyEntries);

							if (null != mTitle1)
							{
								mTitle1.text = API.Text.GetUIString(draw.Name);
							}

							if (null != mTitle2)
							{
								mTitle2.text = API.Text.GetUIString(draw.Name);
							}

							if (null != mDescText)
							{
								mDescText.text = API.Text.GetUIString(draw.Desc);
							}

							// For buyable kinds with no cards left, the purchase counter and price
							// replace the card-count text. Otherwise the card count is shown.
							if (draw.CanBuy)
							{
								if (leftTimes <= 0)
								{
									if (null != mBuyLastNum)
									{
										mBuyLastNum.SetActive(true);
									}

									if (null != mLastNumText)
									{
										mLastNumText.gameObject.SetActive(false);
									}
								}
								else
								{
									if (null != mBuyLastNum)
									{
										mBuyLastNum.SetActive(false);
									}

									if (null != mLastNumText)
									{
										mLastNumText.gameObject.SetActive(true);
									}
								}
							}
							else
							{
								if (null != mBuyLastNum)
								{
                                    mBuyLastNum.SetActive(false);
								}

								if (null != mLastNumText)
								{
									mLastNumText.gameObject.SetActive(true);
								}
							}

							if (null != mGetBtn)
							{
								// With no cards but enough silver, the remaining purchases stand
								// in for the card count. So 0 cards, price 100, silver 200 and
								// iBuyNum 3 enable the button, while the same case with silver 50
								// disables it.
								if (leftTimes <= 0 && bPriceEnough)
								{
									leftTimes = iBuyNum;
								}

								if (leftTimes <= 0)
								{
									// Disabling also turns off raycastTarget on the button image
									// so it stops catching clicks entirely. Enabling restores it.
									mGetBtn.interactable = false;
									CImage cimage = mGetBtn.GetComponent<CImage>();
									if (null != cimage)
									{
										cimage.raycastTarget = false;
									}
								}
								else
								{
									mGetBtn.interactable = true;
									CImage cimage = mGetBtn.GetComponent<CImage>();
									if (null != cimage)
									{
										cimage.raycastTarget = true;
									}
								}
							}		
						}
					}
				}

				// Slot positions map onto the parsed item ids by index. A slot beyond the list
				// length, an id with no DDrawRollsMainInfo, or a config without a draw kind (parts
				// stays null) leaves that slot unopened.
				foreach (var kv in mItemList)
				{
					int i = (int)kv.Key;
					if (null != parts && i < parts.Length)
					{
						int id = API.StringHelper.IntParse(parts[i]);

						DDrawRollsMainSer mainSer = API.Serial.GetXmlSerializer<DDrawRollsMainSer>(string.Empty);
						if (null != mainSer)
						{
							DDrawRollsMainInfo info = mainSer.GetByID(id);
							if (null != info && null != kv.Value)
							{
								VarStore param = VarStore.CreateVarStore();
								param.AddObject(info);
								kv.Value.Open(param);
							}
						}
					}
				}
			}
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		/// <summary>
		/// Tears down in the reverse of OnStart: it destroys the slots and the sub-panel, detaches
		/// every button listener, unregisters the silver event, and destroys both named timers, so
		/// no pending callback runs on a destroyed panel.
		/// </summary>
		public override void OnDestroy()
		{
			if (null != mItemList)
			{
				foreach (var kv in mItemList)
				{
					DrawRollsItem item = kv.Value;
					if (null != item)
					{
						item.OnDestroy();
					}
				}
				mItemList.Clear();
			}

			if (null != mGetBtn)
			{
				mGetBtn.onClick.RemoveListener(GetBtnClick);
				mGetBtn = null;
			}

			if (null != mAutoGetBtn)
			{
				mAutoGetBtn.onClick.RemoveListener(AutoGetBtnClick);
				mAutoGetBtn = null;
			}

			mTitle1 = null;
			mTitle2 = null;
			mDescText = null;

			if (null != mCloseBtn)
			{
				mCloseBtn.onClick.RemoveListener(OnCloseBtnClick);
				mCloseBtn = null;
			}
			mSubPanelObj = null;
			if (null != mRewardPanelSub)
			{
				mRewardPanelSub.RemoveEventListener(RewardPanelSub.RewardPanelSubOnCloseEvent, RewardPanelSubClose);
				mRewardPanelSub.OnDestroy();
				mRewardPanelSub = null;
			}

			//选中物品的点击事件解除
			if (null != mRewardReviewCloseBtn)
			{
				mRewardReviewCloseBtn.onClick.RemoveListener(OnRewardReviewCloseClick);
				mRewardReviewCloseBtn = null;
			}
			mRewardReview = null;
			mRewardReviewScroll = null;

			if (null != mCloseBg)
			{
				mCloseBg.onClick.RemoveListener(OnRewardReviewCloseClick);
				mCloseBg = null;
			}

			if (null != mMaskBtn)
			{
				// The mask uses RemoveAllListeners, not RemoveListener, so any other listener on
				// that button is dropped as well.
				mMaskBtn.onClick.RemoveAllListeners();
				mMaskBtn = null;
			}

			API.Event.Remove(Civilization.Launch.Event.EventDefine.CapitalRecord_Change, OnCapitalChange);

			Helper.Timer.DestroyTimer("CommonDrawRollsPanel001");
			Helper.Timer.DestroyTimer("CommonDrawRollsPanel002");

			base.OnDestroy();
		}

		/// <summary>
		/// 翻卡子界面关闭
		/// </summary>
		/// <param name="bEvent"></param>
		private void RewardPanelSubClose(BubbleEventBase bEvent)
        {
			// Closing the reward view always ends continuous drawing and re-enables the auto
			// button, so the player can stop an auto run by dismissing the rewards.
			mAutoDraw = false;

			if (null != mAutoGetBtn)
			{
				mAutoGetBtn.interactable = true;
			}
		}

		/// <summary>
		/// 银币变化时刷新价格显示
		/// </summary>
		/// <param name="oEvent"></param>
		private void OnCapitalChange(Civilization.GameLogic.Event.ObjectEvent oEvent)
		{
            // The event payload is read from its start. Rewinding Position first means an earlier
            // read of the same data by another listener does not leave this read mid-stream.
            oEvent.data.Position = 0;

            CapitalData currencyData = oEvent.data.GetObject() as CapitalData;
			if (null != currencyData)
			{
                CapitalType type = currencyData.CapitalType;

                // Only silver changes matter, because only the price text depends on them. This
                // refreshes the text and its colour but leaves the button states as they are until
                // the next spin ends or the panel is shown again.
                switch (type)
                {
                    case CapitalType.CAPITAL_SILVER:
                        if (null != mItemConfigInfo)
						{
                            DrawRollsKindSerializer drawKindSer = API.Serial.GetXmlSerializer<DrawRollsKindSerializer>(string.Empty);
                            if (null != drawKindSer)
                            {
                                DrawRollsKindInfo draw = drawKindSer.GetDrawRollsKindInfo(mItemConfigInfo.ID);
                                if (null != draw)
                                {
                                    CapitalService capitalService = API.DataService.Get<CapitalService>();
                                    if (null != capitalService && null != mPriceText)
                                    {
                                        mPriceText.text = API.StringHelper.StringBuilder(draw.Price.ToString(),"/", capitalService.Silver);

                                        if (draw.Price > capitalService.Silver)
                                        {
                                            mPriceText.color = Color.red;
                                        }
                                        else
                                        {
                                            mPriceText.color = Color.white;
                                        }
                                    }
                                }
                            }
						}
                        break;
                }
            }
        }

		/// <summary>
		/// 购买次数刷新
		/// </summary>
		/// <param name="mode"></param>
		/// <param name="record"></param>
		/// <param name="item"></param>
		/// <param name="row"></param>
		private void OnRecordChange(RecordMode mode, Record<DrawRollRecordData> record, DrawRollRecordData item, int row)
		{
			// Recomputes remaining purchases the same way as OnShow, BuyTimes minus recorded
			// Times, whenever the purchase record changes. The mode, record, item and row
			// arguments are not used.
			if (null != mItemConfigInfo)
			{
				int iBuyNum = 0;
				DrawRollsKindSerializer drawKindSer = API.Serial.GetXmlSerializer<DrawRollsKindSerializer>(string.Empty);
				if (null != drawKindSer)
				{
					DrawRollsKindInfo draw = drawKindSer.GetDrawRollsKindInfo(mItemConfigInfo.ID);
					if (null != draw)
					{
						DrawRollRecordData recordData = mDrawRollRecord.GetDrawRollRecordDataByID(mItemConfigInfo.ID);
						if (null != recordData)
						{
							iBuyNum = draw.BuyTimes - recordData.Times;
							if (null != mLastBuyText)
							{
								mLastBuyText.text = API.Text.GetUIString("CommonDrawRollsPanel0005", iBuyNum);
							}
						}
						else
						{
							iBuyNum = draw.BuyTimes;
							if (null != mLastBuyText)
							{
								mLastBuyText.text = API.Text.GetUIString("CommonDrawRollsPanel0005", iBuyNum);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fast-forwards the current spin. It stops auto mode, jumps the arrow tween to its end,
		/// and shortens the pending end-of-spin countdown to one second. This is used by the mask
		/// click and by FreshLeftTimes when the cards run out.
		/// </summary>
		private void EndRollClick()
		{
			mAutoDraw = false;

			if (null != mAutoGetBtn)
			{
				mAutoGetBtn.interactable = true;
			}

			if (null != mArrow)
            {
				mArrow.tweenFactor = 1.0f;
			}

			// The countdown is only shortened if a spin has actually started it.
			if (Helper.Timer.IsHaveTimer("CommonDrawRollsPanel002"))
			{
				Helper.Timer.UpdateDurationForCount("CommonDrawRollsPanel002", 1.0f);
			}
		}

		/// <summary>
		/// Opens the odds preview for a clicked slot. It expands the slot's item list into display
		/// entries and assigns each entry a WeightPercent before filling the preview list.
		/// </summary>
		private void OnDrawRollsItemClick(BubbleEventBase bEvent)
		{
			BubbleEvent msgEvent = bEvent as BubbleEvent;
			if (null != msgEvent)
			{
				DDrawRollsMainInfo rolls = msgEvent.data.GetObject(0) as DDrawRollsMainInfo;
				if (null != rolls)
				{
					string[] arr = API.StringHelper.Split(rolls.Items, ',', StringSplitOptions.RemoveEmptyEntries);
					List<AwardItemData> showitems = new List<AwardItemData>();
					for (int i = 0; i < arr.Length; i++)
					{
						string item = arr[i];
						AwardItemCellDataModel.GetAwardItemCellData(item, rolls.Num, ref showitems);
					}

					//重新计算物品权重
					DLotteryItemRuleSer itemRuleSer = API.Serial.GetXmlSerializer<DLotteryItemRuleSer>();
					DLotteryRuleSer ruleSet = API.Serial.GetXmlSerializer<DLotteryRuleSer>();
					if (null != itemRuleSer && null != ruleSet)
					{
						// r is the slot's share of the lottery type's total weight. For example,
						// rw 50 out of tw 200 gives 0.25. Percentages are only assigned when the
						// total weight is positive.
						float tw = ruleSet.GetTotalWeight(rolls.LotteryType);
						float rw = ruleSet.GetWeight(rolls.LotteryType, rolls.RewardType, rolls.ID);
						float r = rw / tw;
						if (tw > 0)
						{
							for (int i = 0; i < showitems.Count; i++)
							{
								if (null != showitems[i])
								{
									float w = 0, tp = 0;
									// Per item: a non-zero sub-percent p is scaled by the slot
									// share (p 0.4 × r 0.25 = 0.1). When p is 0 and both tp and w
									// are also 0, the item just takes the slot share. When p is 0
									// but they are not both 0, the returned w is used as is.
									float p = itemRuleSer.GetSubPercentByItem(rolls.RewardType, showitems[i].ItemID, ref tp, ref w);
									if (p == 0)
									{
										if (w == 0 && tp == 0)
										{
											showitems[i].WeightPercent = r;
										}
										else
										{
											showitems[i].WeightPercent = w;
										}
									}
									else
									{
										showitems[i].WeightPercent = p * r;
									}
								}
							}
						}
					}

					if (null != mRewardReview)
					{
						mRewardReview.gameObject.SetActive(true);
					}

					if (null != mRewardReviewScroll)
					{
						// The preview list is refilled from a fresh ArrayList copy of the entries
						// built above.
						mRewardReviewScroll.SetObjectsToFill(new ArrayList(showitems));
						mRewardReviewScroll.RefillCells();
					}
				}
			}
		}

		private void OnRewardReviewCloseClick()
		{
			if (null != mRewardReview)
			{
				mRewardReview.gameObject.SetActive(false);
			}
		}

        /// <summary>
        /// 单抽按钮
        /// </summary>
		private void GetBtnClick()
		{
			mAutoDraw = false;

			if (null != mAutoGetBtn)
			{
				mAutoGetBtn.interactable = true;
			}

			if (null != mGetBtn)
			{
				mGetBtn.interactable = false;
				CImage cimage = mGetBtn.GetComponent<CImage>();
				if (null != cimage)
				{
					cimage.raycastTarget = false;
				}
			}
		
			BubbleEvent msgEvent = new BubbleEvent(DrawRollsPanelOnGetRewardEvent, null);
			DispatchEvent(msgEvent);
		}

        /// <summary>
        /// 连抽按钮
        /// </summary>
        private void AutoGetBtnClick()
        {
			string mas = API.Text.GetUIString("CommonDrawRollsPanel0007");
			API.CommonUI.ShowMsgBox(mas, MessageBoxType.OK, (VarStore var) => {
				mAutoDraw = true;

				if (null != mGetBtn)
				{
					mGetBtn.interactable = false;
					CImage cimage = mGetBtn.GetComponent<CImage>();
					if (null != cimage)
					{
						cimage.raycastTarget = false;
					}
				}

				BubbleEvent msgEvent = new BubbleEvent(DrawRollsPanelOnGetRewardEvent, null); 
				DispatchEvent(msgEvent);

				if (null != mAutoGetBtn)
				{
					mAutoGetBtn.interactable = false;
				}
			});
		}


		/// <summary>
		/// 关闭按钮
		/// </summary>
		private void OnCloseBtnClick()
		{
			BubbleEvent msgEvent = new BubbleEvent(DrawRollsPanelOnClickEvent, null);
			DispatchEvent(msgEvent);
		}

		/// <summary>
		/// 转盘停止后
		/// </summary>
		private void OnArrowFinished()
        {
			if (null != mRewardPanelSub && null != mAwardList)
			{
				VarStore param = VarStore.CreateVarStore();
				param.AddObject(mAwardList);
				mRewardPanelSub.Open(param);
			}
		}

		/// <summary>
		/// 中奖转盘
		/// </summary>
		/// <param name="data"></param>
		public void InitGetItems(List<AwardItemData> data, int angle)
        {
			mAwardList = data;

			if (null != mArrow)
            {
				mArrow.ResetToBeginning();
				mArrow.duration = 4f;
				// -2520 degrees is seven full turns (7 × 360), and angle shifts the stopping point
				// onto the winning slot. For example, angle 90 ends at -2430. The 4-second
				// ease-out matches the 4-second countdown below.
				mArrow.to =  new Vector3(0, 0,-2520 + angle);
				mArrow.method = UITweener.Method.EaseOut;
				mArrow.PlayForward();
			}

			// Any previous countdown is destroyed first so that only one end-of-spin callback is
			// pending.
			Helper.Timer.DestroyTimer("CommonDrawRollsPanel002");
			Helper.Timer.CreateCountTimer("CommonDrawRollsPanel002", 4f, (int count, VarStore varStore) => {
				// Work is done only when the countdown reaches zero. It repeats OnShow's card,
				// purchase, auto-button, buy/card-count and draw-button rules against fresh data,
				// but does not rewrite the price or card texts.
				if (count == 0)
				{
					MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
					if (null != materialInfoService && null != mItemConfigInfo)
					{
						int leftTimes = materialInfoService.GetMaterialCardCount(mItemConfigInfo.ID);
						DrawRollsKindSerializer drawKindSer = API.Serial.GetXmlSerializer<DrawRollsKindSerializer>(string.Empty);
						if (null != drawKindSer)
						{
							bool bPriceEnough = true;
							DrawRollsKindInfo draw = drawKindSer.GetDrawRollsKindInfo(mItemConfigInfo.ID);
							if (null != draw)
							{
								int iBuyNum = 0;

								if (null != mDrawRollRecord)
								{
									DrawRollRecordData recordData = mDrawRollRecord.GetDrawRollRecordDataByID(mItemConfigInfo.ID);
									if (null != recordData)
									{
										iBuyNum = draw.BuyTimes - recordData.Times;
									}
									else
									{
										iBuyNum = draw.BuyTimes;
									}
								}

								CapitalService capitalService = API.DataService.Get<CapitalService>();
								if (null != capitalService)
								{
									if (draw.Price > capitalService.Silver)
									{
										bPriceEnough = false;
									}

									if ((draw.CanBuy && (iBuyNum <= 0 || (leftTimes < 100 && capitalService.Silver < 5000))) ||
										(!draw.CanBuy && leftTimes < 100))
									{
										if (null != mAutoGetBtn)
										{
											mAutoGetBtn.gameObject.SetActive(false);
										}
									}
									else
									{
										if (null != mAutoGetBtn)
										{
											mAutoGetBtn.gameObject.SetActive(true);
										}
									}
								}

								if (draw.CanBuy)
								{
									if (leftTimes <= 0)
									{
										if (null != mBuyLastNum)
										{
											mBuyLastNum.SetActive(true);
										}

										if (null != mLastNumText)
                                        {
											mLastNumText.gameObject.SetActive(false);
										}
									}
									else
                                    {
										if (null != mBuyLastNum)
										{
											mBuyLastNum.SetActive(false);
										}

										if (null != mLastNumText)
                                        {
											mLastNumText.gameObject.SetActive(true);
										}
									}
								}
								else
								{
									if (null != mBuyLastNum)
									{
										mBuyLastNum.SetActive(false);
									}

									if (null != mLastNumText)
									{
										mLastNumText.gameObject.SetActive(true);
									}
								}

								if (null != mGetBtn)
								{
									if (leftTimes <= 0 && bPriceEnough)
									{
										leftTimes = iBuyNum;
									}

									if (leftTimes <= 0)
									{
										mGetBtn.interactable = false;
										CImage cimage = mGetBtn.GetComponent<CImage>();
										if (null != cimage)
										{
											cimage.raycastTarget = false;
										}
									}
									else
									{
										mGetBtn.interactable = true;
										CImage cimage = mGetBtn.GetComponent<CImage>();
										if (null != cimage)
										{
											cimage.raycastTarget = true;
										}
									}
								}
							}
						}
					}

					// In auto mode the previous reward view is closed and the next draw is
					// requested straight away, keeping the draw button locked.
					if (mAutoDraw)
                    {
						mRewardPanelSub.Close();

						if (null != mGetBtn)
						{
							mGetBtn.interactable = false;
							CImage cimage = mGetBtn.GetComponent<CImage>();
							if (null != cimage)
							{
								cimage.raycastTarget = false;
							}
						}

						BubbleEvent msgEvent = new BubbleEvent(DrawRollsPanelOnGetRewardEvent, null);
						DispatchEvent(msgEvent);
					}
				}
			});

			// In auto mode, after 0.1 s the spin is jumped to its end and the countdown is cut to
			// one second, so each automatic draw takes about a second instead of four. The
			// one-shot timer destroys itself after firing.
			if (mAutoDraw)
			{
				Helper.Timer.DestroyTimer("CommonDrawRollsPanel001");
				Helper.Timer.CreateNormalTimer("CommonDrawRollsPanel001", 0.1f, (VarStore varStore) => {
					if (null != mArrow)
					{
						mArrow.tweenFactor = 1.0f;
					}

					if (Helper.Timer.IsHaveTimer("CommonDrawRollsPanel002"))
					{
						Helper.Timer.UpdateDurationForCount("CommonDrawRollsPanel002", 1.0f);
					}

					Helper.Timer.DestroyTimer("CommonDrawRollsPanel001");
				});
			}
		}

        /// <summary>
        /// Writes the remaining card count. A count of exactly zero also ends the current spin and
        /// any auto run through EndRollClick. Both happen only when the count text widget exists.
        /// </summary>
        public void FreshLeftTimes(int times)
        {
			if (null != mLastNumText)
			{
				mLastNumText.text = API.Text.GetUIString("UI_DeawRolls_03", times);

				if (times == 0)
                {
					EndRollClick();
                }
			}
		}

		/// <summary>
		/// Wheel positions. Their declaration order fixes the integer used to index the draw
		/// config's item list, so reordering the members changes which item lands in which slot.
		/// </summary>
		private enum DrawRollsItemPos
		{
			Item1,
			Item2,
			Item3,
			Item4,
			Item5,
			Item6,
			Item7,
			Item8,
			Item9,
			Item10
		}

		/// <summary>
		/// One wheel slot. Opening it with a DDrawRollsMainInfo asynchronously loads the shared
		/// prop-item prefab under the slot, and clicking it bubbles DrawRollsItemClick carrying
		/// that info.
		/// </summary>
		public class DrawRollsItem : ISubUI
        {
			/// <summary>
			/// Listened to only on each slot instance. It has the same value as
			/// RewardPanelSubOnCloseEvent, and the two are kept apart by which object dispatches
			/// them.
			/// </summary>
			public const int DrawRollsItemClick = 20001;
			private DDrawRollsMainInfo awardItem;

			private PropItemBase mPropItem;

			public DrawRollsItem(GameObject go) : base(go, 0, false, false)
			{

			}

			public override void OnStart()
			{
				base.OnStart();
			}

			public override void Open(VarStore store)
			{
				base.Open(store);

				if (null != store && store.GetCount() > 0)
				{
					awardItem = store.GetObject(0) as DDrawRollsMainInfo;

					if (null != awardItem)
					{
						VarStore param = VarStore.CreateVarStore();
						param.AddObject(awardItem);

						// The info travels with the load request so the callback can apply it once
						// the prefab arrives.
						Helper.Asset.LoadAssetAsync(ResourceDefine.PropItemPath, OnLoadPropItem, param);
					}
				}
			}

			private void OnLoadPropItem(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
			{
				GameObject prefab = oAsset as GameObject;
				if (null == prefab || null == varStore)
				{
					return;
				}

				// A previous instance is destroyed before the new one is created, so reopening a
				// slot replaces its icon rather than stacking a second one.
				if (null != mPropItem)
				{
					UnityEngine.Object.Destroy(mPropItem.gameObject);
					mPropItem = null;
				}

				GameObject oCheckTargetsPanel = UnityEngine.Object.Instantiate(prefab);
				RectTransform rt = oCheckTargetsPanel.GetComponent<RectTransform>();
				if (null != rt)
				{
					// The instance is parented under the slot and reset to zero position and unit
					// scale, so it sits centred on the slot whatever the prefab's own transform
					// was.
					rt.SetParent(gameObject.transform);
					rt.anchoredPosition3D = Vector3.zero;
					rt.localScale = Vector3.one;

					mPropItem = oCheckTargetsPanel.AddComponent<PropItemBase>();
					mPropItem.Init(OnImgBgBtnClick);

					DDrawRollsMainInfo rolls = varStore.GetObject(0) as DDrawRollsMainInfo;
					if (null != rolls)
					{
						mPropItem.SetData(rolls);
					}
				}
			}

			public override void Close()
			{
				base.Close();
			}

			public override void OnDestroy()
			{
				if (null != mPropItem)
				{
					mPropItem.Destroy();
					mPropItem = null;
				}

				base.OnDestroy();
			}


			/// <summary>
			/// Forwards the click only once the slot has received its info in Open.
			/// </summary>
			private void OnImgBgBtnClick()
			{
				if (null != awardItem)
				{
					VarStore param = VarStore.CreateVarStore();
					param.AddObject(awardItem);

					BubbleEvent msgEvent = new BubbleEvent(DrawRollsItemClick, param);
					DispatchEvent(msgEvent);
				}
			}
		}

		/// <summary>
		/// 子界面
		/// </summary>
		public class RewardPanelSub : ISubUI
		{
			public const int RewardPanelSubOnCloseEvent = 20001;

			private LoopHorizontalScrollRect mItemScrollView;
			private Button mHideBtn;
			private CButton mMaskBtn;
            public RewardPanelSub(GameObject go) : base(go, 0, false, false)
            {

			}

			public override void OnStart()
			{
				base.OnStart();

				mItemScrollView = GetChild<LoopHorizontalScrollRect>("RewardArea/RewardScroll/");
				if (null != mItemScrollView)
				{
					mItemScrollView.SetCellClass<ActivityAwardLoopScrollItem>();
				}

				mHideBtn = GetChild<Button>("BtnSure");
				if (null != mHideBtn)
				{
					mHideBtn.onClick.AddListener(OnHideBtnClick);
				}

				mMaskBtn = GetChild<CButton>("Mask");
				if (null != mMaskBtn)
				{
					mMaskBtn.onClick.AddListener(OnHideBtnClick);
				}
			}

			public override void Open(VarStore store)
			{
				base.Open(store);

				if (null != store && store.GetCount() > 0)
				{
					List<AwardItemData> awardItems = store.GetObject(0) as List<AwardItemData>;
					// An empty or missing award list leaves the view opened but unfilled, and no
					// award panel is shown.
					if (null != awardItems && awardItems.Count > 0)
					{
						if (null != mItemScrollView)
						{
							mItemScrollView.SetObjectsToFill(new ArrayList(awardItems));
							mItemScrollView.RefillCells();
						}

						List<AwardItemCellData> oItem = new List<AwardItemCellData>();

						for (int i = 0; i < awardItems.Count; ++i)
						{
							AwardItemData item = awardItems[i];
							if (null != item)
							{
								// Each award is converted field by field into the cell data the
								// common award panel expects. The numeric item type is cast
								// straight to AwardItemCellData.ItemType.
								AwardItemCellData cellData = new AwardItemCellData(item.ItemID, (AwardItemCellData.ItemType)item.itemType, item.ItemResPath, item.ItemDesc, item.ItemCount);
								oItem.Add(cellData);
							}
						}
					
						API.CommonUI.ShowAwardPanel(oItem);
					}
				}
			}

			public override void Close()
			{
				base.Close();
			}

			public override void OnDestroy()
			{
				if (null != mItemScrollView)
				{
					mItemScrollView.ClearCells();
					mItemScrollView = null;
				}

				if (null != mHideBtn)
				{
					mHideBtn.onClick.RemoveListener(OnHideBtnClick);
					mHideBtn = null;
				}

				if (null != mMaskBtn)
				{
					mMaskBtn.onClick.RemoveListener(OnHideBtnClick);
					mMaskBtn = null;
				}

				base.OnDestroy();
			}

			private void OnHideBtnClick()
			{
				// The close event is dispatched before Close, so the owner's RewardPanelSubClose
				// runs while this view is still open.
				BubbleEvent msgEvent = new BubbleEvent(RewardPanelSubOnCloseEvent, null);
				DispatchEvent(msgEvent);

				Close();
			}
		}
	}
}
