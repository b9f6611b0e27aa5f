/*
 * Shows a scrolling list of stratagem war entries loaded from an XML serializer, filtered by
 * attack or defence mode, and passes the player's choices to the panel's owner as UI events.
 * StratagemPanel takes its mode, alliance name and map position from the VarStore given to OnShow.
 * It fills a LoopScrollRect with StratagemCell rows. When a row raises CLICK_ITEM_OK, the panel
 * adds context to that event and dispatches it again. OnStart must run before OnShow, because
 * OnShow fills mRect.
 */
namespace Civilization.GameLogic.UI
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.UI.Extends;
	using XmlSer = Civilization.GameLogic.Xml.Serializer;
	using Civilization.Core.Interface;
	using Civilization.Core.Event;
	using Civilization.Launch.Delegate;
	using Civilization.Launch.Event;
	using Civilization.Core.Var;

	public class StratagemPanel : IPanel
	{
		
		/// <summary>
		/// A row raises this id from its OK button. The panel catches it on the scroll rect and
		/// dispatches it again with more data.
		/// </summary>
		public const int CLICK_ITEM_OK = 1001;			
		public const int CLICK_ITEM_RANDOM = 1002;		
		
		private LoopScrollRect mRect;
		private Button mCloseBtn;
		private CButton mRandomBtn;
		private CRawImage mBgTex;

		/// <summary>
		/// These three values are set only by an OnShow whose store holds at least four values.
		/// Otherwise they keep what an earlier show set.
		/// </summary>
		private string mAllianceName;
		private int mposX;
		private int mposY;
		private Boolean mIsAttack = true;
		
		public StratagemPanel() : base("StratagemPanel", true)
		{

		}

		public override void OnStart()
		{
			mBgTex = GetChild<CRawImage>("UIFrame/Bg");
			if (mBgTex != null)
			{
				API.UITools.SetRawImage(mBgTex, Civilization.GameLogic.Define.ResourceDefine.BackgroundPath, ViewData.Background_Path);
			}
			mRect = GetChild<LoopVerticalScrollRect>("CondScroll");
			mRect.SetCellClass<StratagemCell>();
			mRect.AddEventListener(CLICK_ITEM_OK, new OnBubbleEventHandler(OnClickItemOk));
			mCloseBtn = GetChild<Button>("UIFrame/btnClose");
			mCloseBtn.onClick.AddListener(OnClickClose);
			mRandomBtn = GetChild<CButton>("UIFrame/BtnRandom");
			mRandomBtn.onClick.AddListener(OnClickRandom);
		}

		public override void OnShow(VarStore varStore = null)
		{
			base.OnShow();
            // Mode goes back to attack on every show, so a null or empty store lists the attack
            // entries.
            mIsAttack = true;
			if (varStore != null && varStore.GetCount() > 0)
			{
				mIsAttack = varStore.GetBool(0);
				// Indexes 1 to 3 are read only when there are four or more values. For example, a
				// store with two values sets the mode from index 0 and keeps the old name and
				// position.
				if (varStore.GetCount() > 3)
				{
					mAllianceName = varStore.GetString(1);
					mposX = varStore.GetInt(2);
					mposY = varStore.GetInt(3);
				}
			}
			XmlSer.DStratagemWarSer star = API.Serial.GetXmlSerializer<XmlSer.DStratagemWarSer>();
            if (star != null)
			{
				List<XmlSer.DStratagemWarInfo> lStraWar = star.GetDStratagemWarInfo(mIsAttack);
				// If no serializer is found, the list is not refilled and keeps its earlier rows.
				mRect.SetObjectsToFill(new ArrayList(lStraWar));
			}
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		private void OnClickItemOk(BubbleEventBase bEvent)
		{
			UIEvent uievent = bEvent as UIEvent;
			if (uievent == null || uievent.data == null)
			{
				return;
			}
			//传递参数
			uievent.data.AddBool(mIsAttack);
			// This sends the role's current guild name, not mAllianceName, which OnClickRandom
			// sends.
			uievent.data.AddString(API.Role.GuildName);
            uievent.data.AddInt(mposX);
            uievent.data.AddInt(mposY);
            DispatchEvent(uievent);
		}

		private void OnClickRandom()
		{
			VarStore var = VarStore.CreateVarStore();
			var.AddBool(mIsAttack);
			var.AddString(mAllianceName);
            var.AddInt(mposX);
            var.AddInt(mposY);
            // The event carries the mode, stored alliance name and position, in that order, with
            // no entry ID.
            UIEvent e = new UIEvent(StratagemPanel.CLICK_ITEM_RANDOM, var);
			DispatchEvent(e);
		}
		private void OnClickClose()
		{
			UIEvent e = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
			DispatchEvent(e);
		}

		public override void OnDestroy()
		{
			if (mRect != null)
			{
				// Listeners come off before the cells are cleared and the fields set to null,
				// undoing what OnStart added.
				mRect.RemoveEventListener(CLICK_ITEM_OK, new OnBubbleEventHandler(OnClickItemOk));
				mRect.ClearCells(false);
				mRect = null;
			}
			if (mCloseBtn != null)
			{
				mCloseBtn.onClick.RemoveListener(OnClickClose);
				mCloseBtn = null;
			}
			if (mRandomBtn != null)
			{
				mRandomBtn.onClick.RemoveListener(OnClickRandom);
				mRandomBtn = null;
			}
			base.OnDestroy();
		}
	}

	public class StratagemCell : ScrollCellBase
	{
		private CText mNameTxt;
		private CText mTimeTxt;
		private CText mContentTxt;
		private CButton mOkBtn;
		private RectTransform mRandRectTrans;
		private XmlSer.DStratagemWarInfo mStratagemWarInfo;

		public StratagemCell()
		{

		}
		public override void Init()
		{
			mContentTxt = GetChild<CText>("Content");
			mNameTxt = GetChild<CText>("Name/Text");
            mTimeTxt = GetChild<CText>("Time/Text");
			mOkBtn = GetChild<CButton>("BtnOk");
			mOkBtn.onClick.AddListener(OnClickOk);
			mRandRectTrans = GetChild<RectTransform>("ImageRand");
		}

		public override void SetData(object value)
		{
			base.SetData(value);
			mStratagemWarInfo = value as XmlSer.DStratagemWarInfo;
			if (mStratagemWarInfo != null)
			{
				mNameTxt.text = API.Text.GetUIString(mStratagemWarInfo.Name);
				mContentTxt.text = API.Text.GetUIString(mStratagemWarInfo.Desc);
				// Entries with RandType 1 hide the OK button and show the random marker, so those
				// rows cannot raise CLICK_ITEM_OK.
				mOkBtn.gameObject.SetActive(mStratagemWarInfo.RandType != 1);
				mRandRectTrans.gameObject.SetActive(mStratagemWarInfo.RandType == 1);
				// The entry's Hours value is passed into the "TimeType4" UI string to build the
				// time label.
				mTimeTxt.text = API.Text.GetUIString("TimeType4", mStratagemWarInfo.Hours.ToString());
			}
		}

		private void OnClickOk()
		{
			VarStore var = VarStore.CreateVarStore();
			// Only the entry ID is sent; the panel's OnClickItemOk adds the rest.
			var.AddInt(mStratagemWarInfo.ID);
			UIEvent e = new UIEvent(StratagemPanel.CLICK_ITEM_OK, var);
			DispatchEvent(e);
		}

		/// <summary>
		/// This removes the OK listener that Init added.
		/// </summary>
		public override void Destroy()
		{
			mContentTxt = null;
			if (mOkBtn != null)
			{
				mOkBtn.onClick.RemoveListener(OnClickOk);
				mOkBtn = null;
			}
		}
	}
}
