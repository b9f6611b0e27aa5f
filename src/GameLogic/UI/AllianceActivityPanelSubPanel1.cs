/*
 * Fills the alliance activity sub panel from an AllianceActivityMain record. It shows a title
 * keyed by MainID, a vertical list of task cells, a content description, and a top line whose
 * wording depends on the activity's end time from AllianceActivityDataService. OnStart must run
 * before InitTaskData, because it finds the child widgets and registers the list's listeners;
 * OnDestroy removes them. The panel listens on its task list for the four drag and scroll IDs
 * defined by ActivityDetailLoopScrollItem. It feeds each bubbled PointerEventData back into that
 * same list. The rank button opens the rank panel.
 */
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using System.Collections;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using UnityEngine.EventSystems;
using System;

namespace Civilization.GameLogic.UI
{
    public class AllianceActivityPanelSubPanel1 : ISubUI
	{
		private CText mAllianceDescTxt;
		private CText mMiddleText;
		private LoopVerticalScrollRect mAllianceActivityTaskScroll3;
		private CText mActivityDes3;
		private CButton mRankBtn3;

		public AllianceActivityPanelSubPanel1(GameObject go) : base(go, 0, false, false) { }

		public override void OnStart()
		{
			base.OnStart();

			mAllianceDescTxt = GetChild<CText>("TopArea/TaskTarget");
			mMiddleText = GetChild<CText>("TopArea/TitleTxt");

			mAllianceActivityTaskScroll3 = GetChild<LoopVerticalScrollRect>("BottomArea/Type4/RewardScroll");
			if (mAllianceActivityTaskScroll3 != null)
			{
				// Listeners are keyed by numeric ID, so any cell that bubbles an event with one of
				// these IDs reaches this panel.
				mAllianceActivityTaskScroll3.SetCellClass<AllianceActivityTaskScrollItem>();
				mAllianceActivityTaskScroll3.AddEventListener(ActivityDetailLoopScrollItem.OnBeginDragEventID, OnBeginDragEvent);
				mAllianceActivityTaskScroll3.AddEventListener(ActivityDetailLoopScrollItem.OnEndDragEventID, OnEndDragEvent);
				mAllianceActivityTaskScroll3.AddEventListener(ActivityDetailLoopScrollItem.OnDragEventID, OnDragEvent);
				mAllianceActivityTaskScroll3.AddEventListener(ActivityDetailLoopScrollItem.OnScrollEventID, OnScrollEvent);
			}

			mActivityDes3 = GetChild<CText>("BottomArea/Type4/Bottom/ActivityDes");

			mRankBtn3 = GetChild<CButton>("BottomArea/Type4/Bottom/BtnRank");
			if (mRankBtn3 != null)
			{
				mRankBtn3.onClick.AddListener(OnRankBtnClick2);
			}
		}

		public override void OnDestroy()
		{
			mAllianceDescTxt = null;
			mMiddleText = null;

			if (mAllianceActivityTaskScroll3 != null)
			{
				mAllianceActivityTaskScroll3.RemoveEventListener(ActivityDetailLoopScrollItem.OnBeginDragEventID, OnBeginDragEvent);
				mAllianceActivityTaskScroll3.RemoveEventListener(ActivityDetailLoopScrollItem.OnEndDragEventID, OnEndDragEvent);
				mAllianceActivityTaskScroll3.RemoveEventListener(ActivityDetailLoopScrollItem.OnDragEventID, OnDragEvent);
				mAllianceActivityTaskScroll3.RemoveEventListener(ActivityDetailLoopScrollItem.OnScrollEventID, OnScrollEvent);

				mAllianceActivityTaskScroll3 = null;
			}

			mActivityDes3 = null;

			if (mRankBtn3 != null)
			{
				mRankBtn3.onClick.RemoveListener(OnRankBtnClick2);
				mRankBtn3 = null;
			}

			base.OnDestroy();
		}

		public void InitUIData(AllianceActivityData data, int startIndex)
		{
		}

		public void InitTaskData(AllianceActivityMain data)
		{
			long activityEndTime = 0;
			if (mActivityDes3 != null)
			{
				mActivityDes3.text = data.ContentDesc;
			}
			if (mAllianceActivityTaskScroll3 != null)
			{
				// The old cells are cleared first, then the list is refilled from a copy of
				// data.Data.
				mAllianceActivityTaskScroll3.ClearCells(false);
				mAllianceActivityTaskScroll3.SetObjectsToFill(new ArrayList(data.Data));
				mAllianceActivityTaskScroll3.RefillCells();
			}
		
			var dataService = API.DataService.Get<AllianceActivityDataService>();
			if (dataService != null)
			{
				// MainID is parsed to int for the lookup; if the service or the activity is
				// missing, activityEndTime stays 0 and the last branch below is used.
				AllianceActivity allianceActivity = dataService.GetAllianceActivity(API.StringHelper.IntParse(data.MainID));
				if (allianceActivity != null)
				{
					activityEndTime = allianceActivity.EndTime;
				}
			}

			if (mMiddleText != null)
			{
				mMiddleText.text = API.Text.GetUIString(API.StringHelper.StringBuilder("AllianceActivityScrollItem", data.MainID));
			}
			if (mAllianceDescTxt != null)
			{
				string state = string.Empty;  //任务完成情况
				// An end time after the server timestamp shows the end moment in server time as
				// yyyy-MM-dd HH:mm. A past positive value shows the UI_AllianceActivity_41 text,
				// and exactly -1 shows UI_AllianceActivity_43. Anything else, including 0, shows
				// AllianceActivityPanel006. For example, an end time one hour ahead takes the
				// first branch.
				if (activityEndTime > API.GameTime.GetServerTimestamp)
				{
					DateTime dt3 = API.GameTime.ConvertSecsToServerDataTime(activityEndTime);
					string activityEndTime2 = dt3.ToString("yyyy-MM-dd HH:mm");
					// MainDesc is itself a text key, and its format receives either the date or
					// the state string.
					mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, activityEndTime2);
				}
				else if (activityEndTime > 0)
				{
					state = API.Text.GetUIString("UI_AllianceActivity_41");//进行中
					mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, state);
				}
				else if (activityEndTime == -1)
				{
					state = API.Text.GetUIString("UI_AllianceActivity_43");//已领取
					mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, state);
				}
				else
				{
					state = API.Text.GetUIString("AllianceActivityPanel006");//未完成
					mAllianceDescTxt.text = API.Text.GetUIString(data.MainDesc, state);
				}
			}
		}

		public void OnBeginDragEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
		{
			var eEvt = bEvent as BubbleEvent;
			if (eEvt != null && eEvt.data != null)
			{
				// The PointerEventData is expected as the payload's first object; any other
				// payload is ignored.
				var eventData = eEvt.data.GetObject(0) as PointerEventData;
				if (eventData != null)
				{
					if (mAllianceActivityTaskScroll3 != null)
					{
						// The bubbled drag is replayed on this panel's own list, so dragging over
						// a cell moves the whole task list.
						mAllianceActivityTaskScroll3.OnBeginDrag(eventData);
					}
				}
			}
		}

		public void OnEndDragEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
		{
			var eEvt = bEvent as BubbleEvent;
			if (eEvt != null && eEvt.data != null)
			{
				var eventData = eEvt.data.GetObject(0) as PointerEventData;
				if (eventData != null)
				{
					if (mAllianceActivityTaskScroll3 != null)
					{
						mAllianceActivityTaskScroll3.OnEndDrag(eventData);
					}
				}
			}
		}

		public void OnDragEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
		{
			var eEvt = bEvent as BubbleEvent;
			if (eEvt != null && eEvt.data != null)
			{
				var eventData = eEvt.data.GetObject(0) as PointerEventData;
				if (eventData != null)
				{
					if (mAllianceActivityTaskScroll3 != null )
					{
						mAllianceActivityTaskScroll3.OnDrag(eventData);
					}
				}
			}
		}

		public void OnScrollEvent(Civilization.Launch.Event.BubbleEventBase bEvent)
		{
			var eEvt = bEvent as BubbleEvent;
			if (eEvt != null && eEvt.data != null)
			{
				var eventData = eEvt.data.GetObject(0) as PointerEventData;
				if (eventData != null)
				{
					if (mAllianceActivityTaskScroll3 != null)
					{
						mAllianceActivityTaskScroll3.OnScroll(eventData);
					}
				}
			}
		}

		private void OnRankBtnClick2()
		{
			var param = Civilization.Core.Var.VarStore.CreateVarStore();
			param.AddInt(0);        //都传0进去，就不需要判断玩家是否有排行榜的权限了
			API.UIService.Open<RankPanelService>(param);
		}
	}
}
