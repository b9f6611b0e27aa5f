/*
 * Shows a list of tip rows in a recycling vertical scroll view and sizes its background to fit
 * them. Open takes a VarStore holding the row list at index 0 and a RectTransform to align to at
 * index 1. RefreshScrollContentHandler then prunes the list and refills the scroll, and
 * JudgeScrollBG adds up the heights of the built cells. Each row is a RedeployTipsCell that picks
 * one of five child layouts from the row's TipsInfoType, sizes itself, and runs a named timer for
 * countdown rows. When a countdown ends, the cell dispatches REFRESH_SCROLL_EVENT, which OnStart
 * registers RefreshScrollContentHandler to handle, so expired rows drop out of the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
namespace Civilization.GameLogic.UI
{
	public class RedeployTipsListSubUI:ISubUI
	{
		#region enum
		/// <summary>
		/// Layouts a cell can show. Null is the enum's default value, so any TipsInfoType missing
		/// from the cell's mapping resolves to it and shows no child.
		/// </summary>
		public enum RedeployTipItemType
		{
			Null,
			Separator,
			RoleHead,
			SingleTitle,
			IconTitle,
			IconKeyValue
		}
		#endregion
		#region const
		/// <summary>
		/// Event id used both by a cell whose countdown has ended and by the list's refresh
		/// listener. The handler expects the event data's object 0 to be the updated TipsInfo.
		/// </summary>
		public const int REFRESH_SCROLL_EVENT = 14124;
		#endregion

		#region var
		protected TweenAlpha mTweenAlpha;
		protected RectTransform mBGRectTrans;
		protected RectTransform mthisUIRectTrans;
		protected LoopVerticalScrollRect mContentScroll;
		protected RectTransform mAlignToRectTrans;
		protected VerticalLayoutGroup mVerticalLayout;
		protected VerticalLayoutGroup mParentVerticalLayout;

		/// <summary>
		/// Holds the caller's own list rather than a copy, so the pruning in
		/// RefreshScrollContentHandler also removes entries from the list that was passed to Open.
		/// </summary>
		protected List<TipsInfo> mTipsInfoList;
		#endregion

		#region public func
		public RedeployTipsListSubUI(GameObject go)
			: base(go)
		{
		}
		/// <summary>
		/// Restarts the fade from its beginning on every open. It then reads the store by position:
		/// object 0 is the rows and object 1 is the RectTransform to align to. A null store only
		/// replays the fade.
		/// </summary>
		public override void Open(VarStore store)
		{
			base.Open(store);
			if(mTweenAlpha!=null){
				mTweenAlpha.ResetToBeginning();
				mTweenAlpha.PlayForward();
			}
			if (store != null)
			{
				int index = 0;
				var tipsInfoList = store.GetObject(index++) as List<TipsInfo>;
				mAlignToRectTrans = store.GetObject(index++) as RectTransform;
				UpdateUI(tipsInfoList);
			}
		}
		protected virtual void UpdateUI(List<TipsInfo> tipsInfoList) 
		{
			mTipsInfoList = tipsInfoList;
			RefreshScrollContentHandler(null);
		}
		/// <summary>
		/// Runs with null from UpdateUI and with a UIEvent on REFRESH_SCROLL_EVENT. If the event's
		/// TipsInfo is DefendersRefresh and its Value parses to 0 or below, every GuardLeaveCount
		/// row is also removed. An unparsable Value counts as 0 because LongParse falls back to 0.
		/// </summary>
		private void RefreshScrollContentHandler(BubbleEventBase bEvent)
		{
			var uiEvent = bEvent as UIEvent;
			TipsInfo refreshTips = null;
			bool hasRefresh = false;
			if (uiEvent != null && uiEvent.data != null) 
			{
				refreshTips = uiEvent.data.GetObject(0) as TipsInfo;
				if (refreshTips != null) {
					if (refreshTips.Type == RedeployTipsStyle.TipsInfoType.DefendersRefresh) {
						long avoidTime = API.StringHelper.LongParse (refreshTips.Value, 0);
						if (avoidTime <= 0) {
							hasRefresh = true;
						}
					}
				}
			}
			// Without a scroll rect the list is neither pruned nor shown.
			if (mContentScroll != null) 
			{
				// Walks backward so that RemoveAt never shifts an index that is still to be
				// visited.
				for (int i = mTipsInfoList.Count - 1; i >=0; i--) 
				{		
					// The incoming row replaces any entry with the same Type and Standby, so
					// Standby works as the key among rows of one type.
					if(refreshTips!=null && refreshTips.Type==mTipsInfoList[i].Type && refreshTips.Standby==mTipsInfoList[i].Standby)
					{
						mTipsInfoList[i] = refreshTips;
					}
					// Collapses each run of rows whose Type has value 0 to its first entry. For
					// types 0,0,0 at indices 0 to 2, index 2 is removed, then index 1, leaving one
					// row. A row removed here is not checked by the later branches.
					if(i > 0 && (int)mTipsInfoList[i].Type == 0 && (int)mTipsInfoList[i-1].Type == 0)
					{
						mTipsInfoList.RemoveAt(i);
					}
					else if(hasRefresh && mTipsInfoList[i].Type == RedeployTipsStyle.TipsInfoType.GuardLeaveCount)
					{
						mTipsInfoList.RemoveAt(i);
					}
					else if (mTipsInfoList[i].Type == RedeployTipsStyle.TipsInfoType.DefendersRefresh || mTipsInfoList[i].Type == RedeployTipsStyle.TipsInfoType.AvoidWar) 
					{
						// Drops countdown rows whose remaining seconds are 0 or below, or not a
						// number. This is how a cell whose timer has finished, and which has set
						// Value to "0", removes its own row.
						long avoidTime = API.StringHelper.LongParse (mTipsInfoList[i].Value, 0);
						if (avoidTime <= 0) {
							mTipsInfoList.RemoveAt (i);
						}
					}
				}
				// Cells are cleared and refilled before JudgeScrollBG so that it measures the new
				// rows. The scroll gets a copy in an ArrayList, so mTipsInfoList can keep changing
				// without touching the objects the scroll was given.
				mContentScroll.ClearCells(false);
				mContentScroll.SetObjectsToFill(new ArrayList(mTipsInfoList));
				mContentScroll.RefreshCells();
				mContentScroll.RefillCells();
				JudgeScrollBG();
				UnityEngine.Canvas.ForceUpdateCanvases();
			}
		}
		/// <summary>
		/// Sets the panel and background heights to 20 plus the heights of the content's current
		/// children. With cells of 45 and 37 that gives 102. Turning the parent layout off and on
		/// again makes it rebuild around the new height.
		/// </summary>
		private void JudgeScrollBG()
		{
			float sumHeight = 20f;
			for (int i = 0; i < mContentScroll.content.transform.childCount; i++) {
				float height = mContentScroll.content.transform.GetChild (i).GetComponent<RectTransform>().rect.height;
				sumHeight += height;
			}
			mBGRectTrans.sizeDelta = new Vector2 ( mBGRectTrans.sizeDelta.x, sumHeight);
			mthisUIRectTrans.sizeDelta = new Vector2 ( mthisUIRectTrans.sizeDelta.x, sumHeight);
			if(mParentVerticalLayout!=null)
			{
				mParentVerticalLayout.enabled = false;
				mParentVerticalLayout.enabled = true;
			}

		}
		/// <summary>
		/// Also runs whenever the scroll's fill changes, so the height keeps up with cells that are
		/// added or removed while scrolling.
		/// </summary>
		private void OnContentScrollValueChangedHandler()
		{
			JudgeScrollBG();
		}
		/// <summary>
		/// Clearing the cells first means the rows are built again only on the next Open.
		/// </summary>
		public override void Close()
		{
			if (mContentScroll != null) 
			{
				mContentScroll.ClearCells(false);
			}
			base.Close();
		}
		/// <summary>
		/// Looks up children by path under this object. Both listeners and mthisUIRectTrans are set
		/// only when the scroll rect is found, and JudgeScrollBG relies on mthisUIRectTrans.
		/// </summary>
		public override void OnStart()
		{
			mContentScroll = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
			if (mContentScroll != null) 
			{
				mContentScroll.SetCellClass<RedeployTipsCell>();
				mContentScroll.onFillChangedEvent.AddListener(OnContentScrollValueChangedHandler);
				mContentScroll.AddEventListener(REFRESH_SCROLL_EVENT, RefreshScrollContentHandler);
				mthisUIRectTrans = this.GetComponent<RectTransform>();
			}
			mTweenAlpha = GetComponent<TweenAlpha>();
			mBGRectTrans = GetChild<RectTransform>("BG");
			mVerticalLayout = GetChild<VerticalLayoutGroup>("LoopVerticalScrollRect/Content");
			if (this.gameObject.transform.parent != null)
			{
				mParentVerticalLayout = this.gameObject.transform.parent.GetComponent<VerticalLayoutGroup>();
			}
		}

		/// <summary>
		/// Undoes the registrations made in OnStart and drops the scroll reference. After that,
		/// later refresh calls skip the rebuild.
		/// </summary>
		public override void OnDestroy()
		{
			if (mContentScroll != null)
			{
				mContentScroll.ClearCells(false);
				mContentScroll.onFillChangedEvent.RemoveListener(OnContentScrollValueChangedHandler);
				mContentScroll.RemoveEventListeners();
				mContentScroll = null;
			}
			base.OnDestroy();
		}
		#endregion
		#region cell
		/// <summary>
		/// A row cell. SetData draws nothing until Init has built the two dictionaries, and each
		/// SetData call writes only the children its layout uses.
		/// </summary>
		public class RedeployTipsCell : ScrollCellBase
		{
			/// <summary>
			/// Name from the last RoleHead row; the head button uses it to open the role panel.
			/// </summary>
			private string mPlayerName = string.Empty;
			#region var
			private RectTransform thisRectTrans;
			private CImage mHeadImg;
			private CText mHeadNameTxt;
			private GameObject mHeadGo;
			private CButton mHeadBtn;
			private CText mRankIndexTxt;
			private CText mTitleTxt;
			private GameObject mTitleGo;
			private GameObject mSeparatorGo;
			//IconTitle
			private CImage mIconTitle_Icon;
			private CText mIconTitle_text;
			private GameObject mIconTitleGo;
			//IconKeyValue
			private GameObject mIconKeyValue;	
			private CImage mIconKeyValue_Icon;
			private CText mIconKeyValue_textKey;
			private CText mIconKeyValue_textValue;

			/// <summary>
			/// Maps each layout kind to the child object that draws it.
			/// </summary>
			private Dictionary<RedeployTipItemType,GameObject> mItemGoDic;
			/// <summary>
			/// Maps each row type to a layout kind. Types not listed here resolve to Null.
			/// </summary>
			private Dictionary<RedeployTipsStyle.TipsInfoType,RedeployTipItemType> mItemTipsRelationDic;
			private TipsInfo mTipsInfo;
			#endregion
			#region common
			/// <summary>
			/// Child paths must match the cell's hierarchy, and a missing child leaves its field
			/// null. Dictionary.Add throws on a repeated key, so each key is added only once.
			/// </summary>
			public override void Init()
			{
				thisRectTrans = this.GetComponent<RectTransform>();
				mHeadImg = GetChild<CImage>("RoleHead/Head/HeadBg/Head");
				mHeadNameTxt = GetChild<CText>("RoleHead/Head/HeadName");
				mHeadGo = GetChild("RoleHead");
				mRankIndexTxt = GetChild<CText>("RoleHead/Rank/Text");
				mHeadBtn = GetChild<CButton>("RoleHead/Btn");
				if(mHeadBtn!=null){
					mHeadBtn.onClick.AddListener(OnClickHeadHandler);
				}

				mTitleTxt = GetChild<CText>("Title/text");
				mTitleGo = GetChild("Title");

				mIconTitle_Icon = GetChild<CImage>("IconTitle/imgIcon");
				mIconTitle_text = GetChild<CText>("IconTitle/text");	
				mIconTitleGo = GetChild("IconTitle");

				mIconKeyValue_Icon = GetChild<CImage>("IconKeyValue/imgIcon");
				mIconKeyValue_textKey = GetChild<CText>("IconKeyValue/Layout/textKey");
				mIconKeyValue_textValue = GetChild<CText>("IconKeyValue/Layout/textValue");
				mIconKeyValue = GetChild("IconKeyValue");

				mSeparatorGo = GetChild("Separator");
				mItemGoDic = new Dictionary<RedeployTipItemType, GameObject>();
				mItemGoDic.Add(RedeployTipItemType.Separator, mSeparatorGo);
				mItemGoDic.Add(RedeployTipItemType.RoleHead, mHeadGo);
				mItemGoDic.Add(RedeployTipItemType.SingleTitle, mTitleGo);
				mItemGoDic.Add(RedeployTipItemType.IconTitle, mIconTitleGo);
				mItemGoDic.Add(RedeployTipItemType.IconKeyValue, mIconKeyValue);

				mItemTipsRelationDic = new Dictionary<RedeployTipsStyle.TipsInfoType, RedeployTipItemType>();
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Separator, RedeployTipItemType.Separator);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Name, RedeployTipItemType.IconTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Alliance, RedeployTipItemType.IconTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Climate, RedeployTipItemType.IconTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.ClimateDesc, RedeployTipItemType.SingleTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.ResDesc, RedeployTipItemType.SingleTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Occupy, RedeployTipItemType.SingleTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.AvoidWar, RedeployTipItemType.IconKeyValue);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Crop, RedeployTipItemType.IconTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Metal, RedeployTipItemType.IconTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Wood, RedeployTipItemType.IconTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Stone, RedeployTipItemType.IconTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Defenders, RedeployTipItemType.IconKeyValue);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.DefendersRefresh, RedeployTipItemType.IconKeyValue);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.BuildTip, RedeployTipItemType.IconTitle);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.TileTip, RedeployTipItemType.IconKeyValue);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.Ocean, RedeployTipItemType.IconKeyValue);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.AllianceOccupy, RedeployTipItemType.IconKeyValue);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.GuardLeaveCount, RedeployTipItemType.IconKeyValue);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.RoleHeadPlayerName, RedeployTipItemType.RoleHead);
				mItemTipsRelationDic.Add(RedeployTipsStyle.TipsInfoType.RoleHeadTitle, RedeployTipItemType.SingleTitle);
			}
			/// <summary>
			/// Fills the row from a TipsInfo and sets the cell's height to the layout's content
			/// height plus 5. The info first takes data from the shared RedeployTipsSerializer, and
			/// then only the child for its layout is made active.
			/// </summary>
			public override void SetData(object value)
			{
				base.SetData(value);
				mTipsInfo = value as TipsInfo;
				if(mTipsInfo == null || mItemTipsRelationDic == null)
				{
					return ;
				}
				RedeployTipsSerializer ser = API.Serial.GetSerializer<RedeployTipsSerializer>();
				mTipsInfo.SetData (ser);
				ActiveItemGo(mTipsInfo.Type);

				RedeployTipItemType type = RedeployTipItemType.Null ;
				// TryGetValue leaves Null when the type is not found, so an unmapped type matches
				// no case and the row ends up 5 high.
				mItemTipsRelationDic.TryGetValue(mTipsInfo.Type, out type);
				float itemHeight = 0f;
				switch(type)
				{
				case RedeployTipItemType.Separator:
					// Separator rows end up 7 high, and RoleHead rows 45.
					itemHeight = 2f;
					break;
				case RedeployTipItemType.RoleHead:
					itemHeight = 40f;
					if (!string.IsNullOrEmpty (mTipsInfo.Standby)) {
						// Standby holds the rank and the portrait index as "rank@head": "3@12"
						// shows rank 3 and portrait 12. A part that fails to parse becomes 0, and
						// with fewer than two parts neither the rank nor the portrait is changed.
						string[] port = mTipsInfo.Standby.Split ('@');
						if (port != null && port.Length >= 2) {
							int rankIndex = API.Tools.IntParse (port [0],0);
							int headIndex = API.Tools.IntParse (port [1],0);
							if (mHeadImg != null) {
								API.UITools.SetPortrait(mHeadImg, headIndex);
							}
							if (mRankIndexTxt != null) {
								mRankIndexTxt.text = rankIndex.ToString ();
							}
						}
					}
					if (mHeadNameTxt != null) {
						mPlayerName = mTipsInfo.Value;
						mHeadNameTxt.text = mTipsInfo.Value;
						if(mTipsInfo.mTipsInfo != null)
						{
							var tip = mTipsInfo.mTipsInfo.LongColor;
							// Colour channels are stored in the range 0 to 255: a LongColor of
							// (255, 128, 0) becomes (1, 0.502, 0).
							mHeadNameTxt.color = new Color(tip.x/255f,tip.y/255f,tip.z/255f);
						}
					}
					break;
				case RedeployTipItemType.SingleTitle:
					if (mTitleTxt != null) {
						// Value takes priority over Standby; if both are empty, the text already
						// in the cell stays.
						if (!string.IsNullOrEmpty (mTipsInfo.Value)) {
							mTitleTxt.text = mTipsInfo.Value;
						} else if (!string.IsNullOrEmpty (mTipsInfo.Standby)) {
							mTitleTxt.text = mTipsInfo.Standby;
						}
						// The height follows the wrapped text: a preferredHeight of 22 gives 22 +
						// 10 + 5 = 37.
						itemHeight = mTitleTxt.preferredHeight;
						itemHeight += 10f;

						if(mTipsInfo.mTipsInfo != null)
						{
							var tip = mTipsInfo.mTipsInfo.LongColor;
							mTitleTxt.color = new Color(tip.x/255f,tip.y/255f,tip.z/255f);
						}
					}
					break;
				case RedeployTipItemType.IconTitle:
					if(mTipsInfo.mTipsInfo != null && !string.IsNullOrEmpty(mTipsInfo.mTipsInfo.Icon) && mIconTitle_Icon != null)
					{
						mIconTitle_Icon.ChangeSprite(mTipsInfo.mTipsInfo.Icon);
						mIconTitle_Icon.SetNativeSize();
						// Scales the icon so that its native height is drawn as 30 units; a sprite
						// 60 high gets a scale of 0.5.
						mIconTitle_Icon.transform.localScale =( 30f / mIconTitle_Icon.rectTransform.sizeDelta.y) * Vector2.one;
						mIconTitle_Icon.gameObject.SetActive(true);
					}
					if (mIconTitle_text != null) {
						if (!string.IsNullOrEmpty (mTipsInfo.Value)) {
							mIconTitle_text.text = mTipsInfo.Value;
						} else if (!string.IsNullOrEmpty (mTipsInfo.Standby)) {
							mIconTitle_text.text = mTipsInfo.Standby;
						}		
						if(mTipsInfo.mTipsInfo != null)
						{
							var tip = mTipsInfo.mTipsInfo.FirstColor;
							mIconTitle_text.color = new Color(tip.x/255f,tip.y/255f,tip.z/255f);
						}
						itemHeight = mIconTitle_text.preferredHeight;
						itemHeight += 10f;
					}
					break;
				case RedeployTipItemType.IconKeyValue:
					mIconKeyValue_textKey.text = string.Empty;
					mIconKeyValue_textValue.text = string.Empty;
					// Without style data the method returns here and skips the height assignment
					// at the end, so the row keeps its earlier height.
					if(mTipsInfo.mTipsInfo == null)
					{
						return ;
					}
					if(mTipsInfo.mTipsInfo != null && !string.IsNullOrEmpty(mTipsInfo.mTipsInfo.Icon) && mIconKeyValue_Icon != null)
					{
						mIconKeyValue_Icon.ChangeSprite(mTipsInfo.mTipsInfo.Icon);
						mIconKeyValue_Icon.SetNativeSize();
						mIconKeyValue_Icon.transform.localScale =( 30f / mIconKeyValue_Icon.rectTransform.sizeDelta.y) * Vector2.one;
						mIconKeyValue_Icon.gameObject.SetActive(true);
					}
					if(mIconKeyValue_textKey != null){
						// When Standby is set, it replaces the localized Name as the key label.
						if (string.IsNullOrEmpty (mTipsInfo.Standby)) {
							mIconKeyValue_textKey.text = API.Text.GetUIString(mTipsInfo.mTipsInfo.Name);
						} else {
							mIconKeyValue_textKey.text = mTipsInfo.Standby;
						}

						mIconKeyValue_textKey.color = new Color(mTipsInfo.mTipsInfo.FirstColor.x/255f,mTipsInfo.mTipsInfo.FirstColor.y/255f,mTipsInfo.mTipsInfo.FirstColor.z/255f);
						itemHeight = mIconKeyValue_textKey.preferredHeight;
					}
					if (mIconKeyValue_textValue != null) 
					{
						SetIconKeyValue_ValueContent(mTipsInfo);
						// The row is as tall as the taller of the key and value texts, plus 10
						// here and 5 at the end.
						if (mIconKeyValue_textValue.preferredHeight > itemHeight) {
							itemHeight = mIconKeyValue_textValue.preferredHeight;
						}
						mIconKeyValue_textValue.color = new Color(mTipsInfo.mTipsInfo.SecondColor.x/255f,mTipsInfo.mTipsInfo.SecondColor.y/255f,mTipsInfo.mTipsInfo.SecondColor.z/255f);
						itemHeight += 10f;
					}
					// Countdown rows then start their timer, which rewrites the value text on each
					// tick.
					if (mTipsInfo.Type == RedeployTipsStyle.TipsInfoType.AvoidWar || mTipsInfo.Type == RedeployTipsStyle.TipsInfoType.DefendersRefresh)
					{
						SetAvoidWarTime(mTipsInfo);
					}
					break;
				}
				itemHeight += 5;
				thisRectTrans.sizeDelta = new Vector2 ( thisRectTrans.sizeDelta.x, itemHeight);
			}
			/// <summary>
			/// Restarts the countdown under the timer name info.strTime and first destroys any
			/// timer with that name, so only one runs per name. The immediate OnAvoidWarTimer call
			/// shows the current time before the first tick. With a Value of 0, that call already
			/// dispatches the refresh that removes the row.
			/// </summary>
			private void SetAvoidWarTime(TipsInfo info)
			{
				long avoidTime = API.StringHelper.LongParse (mTipsInfo.Value, 0);
				VarStore varStore = VarStore.CreateVarStore ();
				varStore.AddObject (info);
				if(Helper.Timer.IsHaveTimer(info.strTime))
				{
					Helper.Timer.DestroyTimer(info.strTime);
				}
				OnAvoidWarTimer((int)avoidTime, varStore);
				Helper.Timer.CreateCountTimer(info.strTime, avoidTime, OnAvoidWarTimer, varStore, false);
			}
			/// <summary>
			/// Timer callback that receives the remaining count and a VarStore with the TipsInfo at
			/// index 0. At zero or below, it stops the timer, sets Value to "0" and dispatches
			/// REFRESH_SCROLL_EVENT with the info, so the list handler removes the row. Otherwise
			/// it writes the count back into Value and redraws the value text.
			/// </summary>
			private void OnAvoidWarTimer(int iCount,VarStore varStore)
			{
				if (varStore != null && varStore.GetCount() > 0) 
				{
					if (iCount <= 0)
					{
						TipsInfo info = varStore.GetObject (0) as TipsInfo;
						if (info == null) {
							LogHelper.LogError("TipsInfo is NULL at OnAvoidWarTimer()");
						} else {
							Helper.Timer.DestroyTimer(info.strTime);
							info.bTime = false;
							info.Value = "0";
							VarStore varstore = VarStore.CreateVarStore();
							varstore.AddObject (info);
							DispatchEvent(new UIEvent(REFRESH_SCROLL_EVENT, varstore));
						}
					}
					else
					{
						TipsInfo info = varStore.GetObject (0) as TipsInfo;
						info.Value = iCount.ToString ();
						SetIconKeyValue_ValueContent (info);
					}
				}
			}
			/// <summary>
			/// Countdown rows show Value as seconds formatted by ConvertSecondToDate; every other
			/// row shows Value unchanged.
			/// </summary>
			private void SetIconKeyValue_ValueContent(TipsInfo info)
			{
				if (info == null || info.mTipsInfo == null) {
					return;
				}
				if (mIconKeyValue_textValue != null) {
					if (info.Type == RedeployTipsStyle.TipsInfoType.AvoidWar || info.Type == RedeployTipsStyle.TipsInfoType.DefendersRefresh)
					{
						mIconKeyValue_textValue.text = API.Tools.ConvertSecondToDate(API.StringHelper.LongParse (mTipsInfo.Value, 0));
					}
					else
					{
						mIconKeyValue_textValue.text = mTipsInfo.Value;
					}
					mIconKeyValue_textValue.color = new Color(info.mTipsInfo.SecondColor.x/255f,info.mTipsInfo.SecondColor.y/255f,mTipsInfo.mTipsInfo.SecondColor.z/255f);
				}
			}
			/// <summary>
			/// Shows the one child mapped to the row type and hides all the others. For an unmapped
			/// type every child is hidden, and null entries are skipped.
			/// </summary>
			private void ActiveItemGo(RedeployTipsStyle.TipsInfoType tipsInfoType)
			{
				if(mItemGoDic == null || mItemTipsRelationDic == null)
				{
					return ;
				}
				RedeployTipItemType type = RedeployTipItemType.Null ;
				mItemTipsRelationDic.TryGetValue(tipsInfoType, out type);
				foreach(KeyValuePair<RedeployTipItemType,GameObject> kv in mItemGoDic )
				{
					if(kv.Value == null)
					{
						continue;
					}
					if(kv.Key != type)
					{
						kv.Value.SetActive(false);
					}
					else
					{
						kv.Value.SetActive(true);
					}
				}
			}
			#endregion
			#region func
			/// <summary>
			/// Opens the role info panel for the name shown in the row, passing 3 and then the name
			/// in the VarStore. Does nothing if no name has been set.
			/// </summary>
			private void OnClickHeadHandler()
			{
				if (string.IsNullOrEmpty (mPlayerName)) {
					return;
				}
				VarStore varStore = VarStore.CreateVarStore ();
				varStore.AddInt(3);
				varStore.AddString (mPlayerName);
				API.UIService.Open<RoleInfoPanelService>(varStore);
			}
			#endregion
			/// <summary>
			/// Stops this row's named countdown before letting go of the row, so its timer no
			/// longer ticks after the cell is destroyed.
			/// </summary>
			public override void Destroy()
			{
				if(mTipsInfo!=null){
					if(Helper.Timer.IsHaveTimer(mTipsInfo.strTime))
					{
						Helper.Timer.DestroyTimer(mTipsInfo.strTime);
					}
					mTipsInfo = null;
				}
				if (mHeadBtn != null) {
					mHeadBtn.onClick.RemoveListener (OnClickHeadHandler);
					mHeadBtn = null;
				}
				if (mItemTipsRelationDic != null) {
					mItemTipsRelationDic.Clear();
				}
				if (mItemGoDic != null) {
					mItemGoDic.Clear();
				}
				base.Destroy();
			}
		}
		#endregion
	}
}
