/*
 * Drives a resource-search panel: a side selector for resource type, search centre, enemy filter
 * and level slider, a result list of resource types, and a results sub-view. OnStart looks up
 * child widgets by path and hooks their handlers, and each handler reports the user's choice
 * upward as a BubbleEvent whose VarStore payload holds the chosen values. Outside code pushes data
 * back in through FreshUIData for the type list, InitData, FreshData and FreshScrollData for the
 * sub-view, and InitSelectResDesc for the description labels. Static fields keep the last type,
 * centre, slider and selected resource type across openings and instances, so OnShow with no
 * arguments restores them. OnStart has to run before OnShow, because OnShow uses the slider and
 * filter toggle without checking them for null.
 */
using Civilization.Core;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Math = System.Math;

namespace Civilization.GameLogic.UI
{
	public class ResearchPanel : IPanel
	{
		/// <summary>
		/// MyCityPos has the same value as CityPos (0), so the two names are interchangeable.
		/// ScreenPos is 1 and None is -1.
		/// </summary>
		public enum PosType
		{
			None = -1,
			CityPos,
			MyCityPos = CityPos,
			ScreenPos,
		}

		/// <summary>
		/// Event ids this panel dispatches. Each one's payload layout is set at the place that
		/// builds it.
		/// </summary>
		public const int ResearchPanelCloseBtnClickEvent = 10001;
		public const int ResearchPanelTypeChooseEvent = 10002;
		public const int ResearchPanelCenterPosChangeEvent = 10003;
		public const int ResearchPanelContainToggleChangeEvent = 10004;
		public const int ResearchPanelSearchListEvent = 10005;
		public const int ResearchPanelSearchOneEvent = 10006;
		public const int ResearchPanelLevelEvent = 10007;
		public const int ResearchPanelResTypeEvent = 10008;
		public const int ResultCloseEvent = 10009;
		public const int ResearchPanelOnShow = 10010;
		/// <summary>
		/// The same events under the names the service listens by.
		/// </summary>
		public const int researchPanelBtnClick = ResearchPanelCloseBtnClickEvent;
		public const int subViewtoggleChangeEvent = ResearchPanelTypeChooseEvent;
		public const int researchPanelCenterPoschange = ResearchPanelCenterPosChangeEvent;
		public const int researchPanelContainTogglechange = ResearchPanelContainToggleChangeEvent;
		public const int researchPanelResSearch = ResearchPanelSearchListEvent;
		public const int researchPanelSearchOne = ResearchPanelSearchOneEvent;
		public const int researchPanelLevelChange = ResearchPanelLevelEvent;
		public const int researchPanelResTypeChange = ResearchPanelResTypeEvent;
		public const int researchPanelResClose = ResultCloseEvent;
		public const int researchPanelOnShow = ResearchPanelOnShow;
		/// <summary>
		/// This id belongs to the sub-view's scroll item, and the panel passes that event on
		/// unchanged.
		/// </summary>
		public const int scrollViewItemGoBtnClick = ResearchSubViewScrollItem.ResearchSubViewScrollItemGoBtnClickEvent;

		//侧边栏展开
		public const int ShowSelecteSubPanelEvent = 20000;
		
		private ResearchPanelSubView mResearchPanelSubView;
		/// <summary>
		/// The type-list row currently selected. ResearchScrollItemOnClick sets it, and the slider
		/// and level code reads its Levels array.
		/// </summary>
		private DResourceSearchInfo mResourceSearchInfo;
		public const int QUERY_AMOUNT = 20;
		public const int PRE_QUERY_AMOUNT = 5;
		/// <summary>
		/// Static, so these values outlive the panel instance. typeIndex starts at 1, so the first
		/// fresh opening selects toggle 1. SelResType picks which row FreshUIData preselects.
		/// </summary>
		private static int typeIndex = 1;
		private static int SelResType = 0;
		/// <summary>
		/// A slider position read as a fraction of the level list: 0 means the first level and 1
		/// the last.
		/// </summary>
		private static float sliderVal;
		private static int mPosType;
		private Button mCloseBtn;
		protected Button mMaskBtn;
		protected CImage mMaskImg;
		private CToggleGroup mResTypeToggle;
		private CToggleGroup mFilterToggle;
		private CToggle mContainEnemy;
		private Slider mSlider;
		private Button mOnceButton;
		private Button mListButton;

		private CButton mBtnIncres;
		private CButton mBtnDecres;
		
		private LoopVerticalScrollRect mLoopVerticalScrollRect;
		
		private Button mSubViewCloseBtn;
		private Button mSubViewMaskBtn;
		
		
		private CText mLevelText;
		private CText mResDescTxt;
		private CText mTargetName;
		
		//侧边栏开关
		private bool mbSelecteShowing = true;
		private CButton mShowSelecteBtn;
		private TweenRotation mShowSelecteRotaTween;
		private TweenTransform mSelecteTransformTween;
		private TweenAlpha mSelecteAlphaTween;
		

		public ResearchPanel() : base("ResearchPanel", true)
		{
		}

		public override void OnStart()
		{
			base.OnStart();

			mCloseBtn = GetChild<Button>("UI/Selecte/Close");
			if (null != mCloseBtn)
			{
				mCloseBtn.onClick.AddListener(OnCloseBtnClick);
			}
			mMaskBtn = GetChild<Button>("UI/Selecte/BGMask");
			// The background mask uses the same handler as the close button, so tapping outside
			// closes the panel the same way.
			mMaskBtn.onClick.AddListener(OnCloseBtnClick);

			mMaskImg = GetChild<CImage>("UI/Selecte/BGMask");
			
			mResTypeToggle = GetChild<CToggleGroup>("UI/Selecte/CToggle");
			if (null != mResTypeToggle)
			{
				mResTypeToggle.OnNotifyToggleOnEvent.AddListener(OnResTypeNotifyToggleOn);
			}

			mFilterToggle = GetChild<CToggleGroup>("UI/Selecte/Filter");
			if (null != mFilterToggle)
			{
				mFilterToggle.OnNotifyToggleOnEvent.AddListener(OnFilterNotifyToggleOn);
			}
			
			mContainEnemy = GetChild<CToggle>("UI/Selecte/Filter/ContainEnemy");
			if (null != mContainEnemy)
			{
				mContainEnemy.onValueChanged.AddListener(OnContainEnemyToggleValueChange);
				// Setting the toggle off and then on makes the last assignment a change to true
				// whatever the starting state, so the listener added just above reports the on
				// state.
				mContainEnemy.isOn = false;
				mContainEnemy.isOn = true;
			}
			
			mSlider = GetChild<Slider>("UI/Selecte/Slider");
			if (null != mSlider)
			{
				mSlider.onValueChanged.AddListener(SliderValueChange);
			}
			
			mOnceButton = GetChild<Button>("UI/Selecte/OnceButton");
			if (null != mOnceButton)
			{
				mOnceButton.onClick.AddListener(OnceButtonClick);
			}
			
			mListButton = GetChild<Button>("UI/Selecte/ListButton");
			if (null != mListButton)
			{
				mListButton.onClick.AddListener(OnListButtonClick);
			}

			mBtnIncres = GetChild<CButton>("UI/Selecte/Slider/btnIncres");
			if (null != mBtnIncres)
			{
				mBtnIncres.onClick.AddListener(OnBtnIncresClick);
			}
			
			mBtnDecres =  GetChild<CButton>("UI/Selecte/Slider/btnDecres");
			if (null != mBtnDecres)
			{
				mBtnDecres.onClick.AddListener(OnBtnDecresClick);
			}
			
			mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("UI/Selecte/Scroll");
			if (null != mLoopVerticalScrollRect)
			{
				// The recycled list builds ResearchScrollItem cells. Clicks on cells come back as
				// ResearchScrollItemOnClickEvent with the row index at payload slot 0.
				mLoopVerticalScrollRect.SetCellClass<ResearchScrollItem>();
				mLoopVerticalScrollRect.AddEventListener(ResearchScrollItem.ResearchScrollItemOnClickEvent, ResearchScrollItemOnClick);
			}
			GameObject resSubPanel = GetChild("UI/List");
			if (null != resSubPanel)
			{
				// The sub-view wraps the "UI/List" node and starts closed. Its go-click,
				// page-request and side-toggle events are routed to the handlers below.
				mResearchPanelSubView = new ResearchPanelSubView(resSubPanel);
				mResearchPanelSubView.Close();
				mResearchPanelSubView.AddEventListener(ResearchSubViewScrollItem.ResearchSubViewScrollItemGoBtnClickEvent, ResearchSubViewScrollItemGoBtnClick);
				mResearchPanelSubView.AddEventListener(ResearchPanelSubView.RequestNewPageDataEvent, RequestNewPageData);
				mResearchPanelSubView.AddEventListener(ShowSelecteSubPanelEvent, ShowSelecteSubPanelHandler);
			}

			mSubViewMaskBtn = GetChild<Button>("UI/List/Bg");
			if (null != mSubViewMaskBtn)
			{
				mSubViewMaskBtn.onClick.AddListener(OnClickSubViewCloseBtn);
			}
			
			mSubViewCloseBtn = GetChild<Button>("UI/List/btnClose");
			if (null != mSubViewCloseBtn)
			{
				mSubViewCloseBtn.onClick.AddListener(OnClickSubViewCloseBtn);
			}
			
			// The level label sits on the slider handle, so it moves with the handle.
			mLevelText = GetChild<CText>("UI/Selecte/Slider/Handle Slide Area/Handle/Text");
			mResDescTxt = GetChild<CText>("UI/Selecte/ResDesc");
			mTargetName = GetChild<CText>("UI/List/Tgrget/TgrgetName");

			// The transform and alpha tweens are on the same node, and TweenSelecte plays them in
			// the same direction.
			mSelecteTransformTween = GetChild<TweenTransform>("UI/Selecte");
			mSelecteAlphaTween = GetChild<TweenAlpha>("UI/Selecte");
			mShowSelecteRotaTween = GetChild<TweenRotation>("UI/List/btnShowSelecte");
			mShowSelecteBtn = GetChild<CButton>("UI/List/btnShowSelecte");
			if (null != mShowSelecteBtn)
			{
				mShowSelecteBtn.onClick.AddListener(OnClickShowSelecteHandler);
			}
		}

		/// <summary>
		/// An empty or null store restores the static slider, type and centre choices. Otherwise
		/// slot 0 is a ResearchPanelService.ResType, which is used directly as the type toggle
		/// index. For SoldierUnlock, slot 1 is a soldier type, resolved through its ConsumeItem
		/// card to a resource block. For example, [SoldierUnlock, t] leads to the resource block
		/// for t's consume item, whose ResType becomes SelResType, so the next FreshUIData
		/// preselects that row.
		/// </summary>
		public override void OnShow(VarStore varStore = null)
		{
			base.OnShow(varStore);
			
			if (null != mResTypeToggle)
			{
				//新开还是上次打开
				if (null == varStore || varStore.GetCount() == 0)
				{
					// Unity's Slider fires onValueChanged when the assigned value differs, which
					// runs SliderValueChange and dispatches a level event.
					mSlider.value = sliderVal;
					mResTypeToggle.SelectedIndex(typeIndex);
					mFilterToggle.SelectedIndex(mPosType);
				}
				else
				{
					ResearchPanelService.ResType type = (ResearchPanelService.ResType)varStore.GetInt(0);
					if (type == ResearchPanelService.ResType.SoldierUnlock)
					{
						int soliderType = varStore.GetInt(1);
						SoldierSubTypeLvSerializer soldierSubSerialize = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
						ResourcesBlockSerializer resSerialize = API.Serial.GetSerializer<ResourcesBlockSerializer>();
						if (null != soldierSubSerialize && null != resSerialize)
						{
							SoldierLvTypeInfo info = soldierSubSerialize.GetSoldierInfoByType(soliderType);
							if (null != info)
							{
								ResourcesblockInfo resInfo = resSerialize.GetRscByCard(info.ConsumeItem);
								if (null != resInfo)
								{
									SelResType = resInfo.ResType;
								}
							}
						}
					}
					
					mResTypeToggle.SelectedIndex((int)type);
				}
			}

			// Dispatched after the selections above, so listeners see the restored or requested
			// state.
			BubbleEvent eventObj = new BubbleEvent(ResearchPanelOnShow, null); 
			DispatchEvent(eventObj);
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		/// <summary>
		/// Unhooks each listener that OnStart added and drops the widget references, and tears down
		/// the sub-view through its own OnDestroy. The static selections are left as they are, so a
		/// new instance still restores them.
		/// </summary>
		public override void OnDestroy()
		{
			if (null != mResTypeToggle)
			{
				mResTypeToggle.OnNotifyToggleOnEvent.RemoveListener(OnResTypeNotifyToggleOn);
				mResTypeToggle = null;
			}

			if (null != mFilterToggle)
			{
				mFilterToggle.OnNotifyToggleOnEvent.RemoveListener(OnFilterNotifyToggleOn);
				mFilterToggle = null;
			}

			if (null != mCloseBtn)
			{
				mCloseBtn.onClick.RemoveAllListeners();
				mCloseBtn = null;
			}
			if(null != mMaskBtn)
			{
				mMaskBtn.onClick.RemoveAllListeners();
				mMaskBtn = null;
			}
			
			if (null != mContainEnemy)
			{
				mContainEnemy.onValueChanged.RemoveListener(OnContainEnemyToggleValueChange);
				mContainEnemy = null;
			}

			if (null != mSlider)
			{
				mSlider.onValueChanged.RemoveListener(SliderValueChange);
				mSlider = null;
			}
			
			if (null != mOnceButton)
			{
				mOnceButton.onClick.RemoveListener(OnceButtonClick);
				mOnceButton = null;
			}
			
			if (null != mListButton)
			{
				mListButton.onClick.RemoveListener(OnListButtonClick);
				mListButton = null;
			}
			
			if(null!= mBtnIncres)
			{
				mBtnIncres.onClick.RemoveListener(OnBtnIncresClick);
				mBtnIncres = null;
			}
			
			if(null!=mBtnDecres)
			{
				mBtnDecres.onClick.RemoveListener(OnBtnDecresClick);
				mBtnDecres = null;
			}
			
			if(null!= mLoopVerticalScrollRect)
			{
				mLoopVerticalScrollRect.RemoveEventListener(ResearchScrollItem.ResearchScrollItemOnClickEvent, ResearchScrollItemOnClick);
				mLoopVerticalScrollRect = null;
			}

			if (null != mResearchPanelSubView)
			{
				mResearchPanelSubView.OnDestroy();
				mResearchPanelSubView = null;
			}
			
			if(null != mSubViewCloseBtn)
			{
				mSubViewCloseBtn.onClick.RemoveListener(OnClickSubViewCloseBtn);
				mSubViewCloseBtn = null;
			}

			if(null != mSubViewMaskBtn)
			{
				mSubViewMaskBtn.onClick.RemoveListener(OnClickSubViewCloseBtn);
				mSubViewMaskBtn = null;
			}

			if (null != mShowSelecteBtn)
			{
				mShowSelecteBtn.onClick.RemoveListener(OnClickShowSelecteHandler);
				mShowSelecteBtn = null;
			}
			
			mTargetName = null;
			mResDescTxt = null;
			
			base.OnDestroy();
		}

		/// <summary>
		/// Tells listeners the side selector is toggling, then flips it locally.
		/// </summary>
		void OnClickShowSelecteHandler()
		{
			BubbleEvent eventObj = new BubbleEvent(ShowSelecteSubPanelEvent, null); 
			DispatchEvent(eventObj);
			
			TweenSelecte(!mbSelecteShowing);
		}

		/// <summary>
		/// Forces the side selector open whatever its current state.
		/// </summary>
		public void PopRightSelecSubPanel()
		{
			TweenSelecte(true);
		}

		/// <summary>
		/// Runs when the sub-view raises the side-toggle event, and flips the side selector.
		/// </summary>
		void ShowSelecteSubPanelHandler(BubbleEventBase bEvent)
		{
			TweenSelecte(!mbSelecteShowing);
		}

		/// <summary>
		/// Forward playback shows the selector and reverse hides it. The arrow rotation tween plays
		/// in the opposite direction. The mask image takes raycasts only while the selector is
		/// shown, so the background closes the panel only then.
		/// </summary>
		void TweenSelecte(bool bShow)
		{
			mbSelecteShowing = bShow;
			
			if (bShow)
			{
				if (null != mSelecteTransformTween) 
				{
					mSelecteTransformTween.PlayForward();
				}
				
				if(null!= mSelecteAlphaTween)
				{
					mSelecteAlphaTween.PlayForward();
				}

				if (null != mMaskImg) 
				{
					mMaskImg.raycastTarget = true;
				}
				
				if (null != mShowSelecteRotaTween)
				{
					mShowSelecteRotaTween.enabled = true;
					mShowSelecteRotaTween.PlayReverse();
				}
			}
			else
			{
				if (null != mSelecteTransformTween)
				{
					mSelecteTransformTween.PlayReverse();	
				}
				
				if(null!= mSelecteAlphaTween)
				{
					mSelecteAlphaTween.PlayReverse();
				}
				
				if (null != mMaskImg) 
				{
					mMaskImg.raycastTarget = false;
				}
				
				if (null != mShowSelecteRotaTween)
				{
					mShowSelecteRotaTween.enabled = true;
					mShowSelecteRotaTween.PlayForward();
				}
			}
		}

		/// <summary>
		/// Forwards the go-click upward unchanged, then collapses the side selector if it is open.
		/// </summary>
		private void ResearchSubViewScrollItemGoBtnClick(BubbleEventBase bEvent)
		{
			DispatchEvent(bEvent);
			
			if (mbSelecteShowing)
			{
				TweenSelecte(false);
			}
		}

		private void RequestNewPageData(BubbleEventBase bEvent)
		{
			DispatchEvent(bEvent);
		}

		/// <summary>
		/// With the selector shown, this closes only the results sub-view and dispatches
		/// ResultCloseEvent. With the selector hidden, it acts as the panel's close button and
		/// dispatches ResearchPanelCloseBtnClickEvent.
		/// </summary>
		private void OnClickSubViewCloseBtn()
		{
			if (mbSelecteShowing)
			{
				if (null != mResearchPanelSubView)
				{
					mResearchPanelSubView.Close();
				}

				BubbleEvent eventObj = new BubbleEvent(ResultCloseEvent, null);
				DispatchEvent(eventObj);
			}
			else
			{
				OnCloseBtnClick();
			}
		}
		
		/// <summary>
		/// Reads the row index from slot 0, marks that row selected and redraws. When the index is
		/// below the row count, it stores the row, refreshes the level label without asking for a
		/// search, remembers the row's ResType in SelResType and dispatches
		/// ResearchPanelResTypeEvent with that ResType.
		/// </summary>
		private void ResearchScrollItemOnClick(BubbleEventBase bEvent)
		{
			BubbleEvent be = bEvent as BubbleEvent;
			if (be != null && be.data != null)
			{
				int selectedIndex = be.data.GetInt(0);
				if (null != mLoopVerticalScrollRect)
				{
					mLoopVerticalScrollRect.SelectedIndex = selectedIndex;
					mLoopVerticalScrollRect.RefreshCells();
					if (null != mLoopVerticalScrollRect.ObjectData && mLoopVerticalScrollRect.ObjectData.Count > selectedIndex)
					{
						mResourceSearchInfo = mLoopVerticalScrollRect.ObjectData[selectedIndex] as DResourceSearchInfo;
						FreshSliderText(false);
						if (null != mResourceSearchInfo)
						{
							SelResType = mResourceSearchInfo.ResType;
							VarStore varStore = VarStore.CreateVarStore();
							varStore.AddInt(mResourceSearchInfo.ResType);
							BubbleEvent eventObj = new BubbleEvent(ResearchPanelResTypeEvent, varStore); 
							DispatchEvent(eventObj);	
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps sliderVal to an index with (int)((Length - 1) * sliderVal). For example, with 5
		/// levels and sliderVal 0.6 the index is (int)2.4 = 2, and sliderVal 1 gives the last
		/// level. It then dispatches ResearchPanelLevelEvent with [level, bResearch]. The level is
		/// 0 when the label or slider is missing or sliderVal is negative. Nothing happens when the
		/// row has no levels.
		/// </summary>
		private void FreshSliderText(bool bResearch)
		{
			if (null != mResourceSearchInfo && null != mResourceSearchInfo.Levels && mResourceSearchInfo.Levels.Length > 0)
			{
				int resLevel = 0;

				if (null != mLevelText && null != mSlider)
				{
					if (sliderVal >= 0)
					{
						int index =  (int)((mResourceSearchInfo.Levels.Length - 1) * sliderVal);
						resLevel = mResourceSearchInfo.Levels[index];
						mLevelText.text = API.Text.GetUIString("UI_Research_09", resLevel);
					}
					else
					{
						mLevelText.text = API.Text.GetUIString("UI_Research_09", 0);
					}
				}

				// 根级事件
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(resLevel);
				varStore.AddBool(bResearch);
				
				BubbleEvent eventObj = new BubbleEvent(ResearchPanelLevelEvent, varStore); 
				DispatchEvent(eventObj);			
			}
		}

		/// <summary>
		/// 点击取消
		/// </summary>
		private void OnCloseBtnClick()
		{
			BubbleEvent eventObj = new BubbleEvent(ResearchPanelCloseBtnClickEvent, null); 
			DispatchEvent(eventObj); 
		}
		
		/// <summary>
		/// 资源类型点击
		/// </summary>
		/// <param name="tog"></param>
		private void OnResTypeNotifyToggleOn(CToggle tog)
		{
			if (null != tog)
			{
                // Saved statically so the next argument-less OnShow selects this toggle again. The
                // payload is [toggle index].
                typeIndex = tog.ToggleIndex;
				// 根级事件
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(tog.ToggleIndex);
				BubbleEvent eventObj = new BubbleEvent(ResearchPanelTypeChooseEvent, varStore); 
				DispatchEvent(eventObj); 
			}
		}
		
		/// <summary>
		/// 资源搜索中心点类型
		/// </summary>
		/// <param name="tog"></param>
		private void OnFilterNotifyToggleOn(CToggle tog)
		{
			if (null != tog)
			{
				// Saved statically and given back to the filter toggle on an argument-less OnShow.
				// The payload is [toggle index].
				mPosType = tog.ToggleIndex;

				// 根级事件
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(tog.ToggleIndex);
				BubbleEvent eventObj = new BubbleEvent(ResearchPanelCenterPosChangeEvent, varStore); 
				DispatchEvent(eventObj);
			}
		}

		private void OnContainEnemyToggleValueChange(CToggle tog)
		{
			if (null != tog)
			{
				// 根级事件
				VarStore varStore = VarStore.CreateVarStore();
				// The payload is [isOn], so true means enemies are included.
				varStore.AddBool(tog.isOn);
				BubbleEvent eventObj = new BubbleEvent(ResearchPanelContainToggleChangeEvent, varStore);
				DispatchEvent(eventObj);
			}
		}
		
		private void SliderValueChange(float val)
		{
			// Stored before the refresh because FreshSliderText reads the static value, not the
			// slider. Passing true marks this level event as one that should search.
			sliderVal = val;
			FreshSliderText(true);
		}

		private void OnceButtonClick()
		{
			BubbleEvent eventObj = new BubbleEvent(ResearchPanelSearchOneEvent, null); 
			DispatchEvent(eventObj); 
		}
		
		private void OnListButtonClick()
		{
			BubbleEvent eventObj = new BubbleEvent(ResearchPanelSearchListEvent, null); 
			DispatchEvent(eventObj); 
		}
		
		/// <summary>
		/// Steps the slider by 1/Length. For example, with 4 levels the step is 0.25, and moving
		/// from 0.5 to 0.75 gives index (int)(3 * 0.75) = 2. The slider clamps its value to its
		/// range. The value change also fires SliderValueChange, so a level event is dispatched as
		/// well.
		/// </summary>
		private void OnBtnIncresClick()
		{
			if (null != mResourceSearchInfo && null != mResourceSearchInfo.Levels && mResourceSearchInfo.Levels.Length > 0)
			{
				float apart = 1f / mResourceSearchInfo.Levels.Length;
				if (null != mSlider)
				{
					mSlider.value += apart;
					int index =  (int)((mResourceSearchInfo.Levels.Length - 1) * mSlider.value);
					if (null != mLevelText)
					{
						mLevelText.text = API.Text.GetUIString("UI_Research_09", mResourceSearchInfo.Levels[index]);
					}
				}
			}
		}
		
		/// <summary>
		/// The mirror of OnBtnIncresClick: it steps down by 1/Length and relabels from the clamped
		/// slider value.
		/// </summary>
		private void OnBtnDecresClick()
		{
			if (null != mResourceSearchInfo && null != mResourceSearchInfo.Levels && mResourceSearchInfo.Levels.Length > 0)
			{
				float apart = 1f / mResourceSearchInfo.Levels.Length;
				if (null != mSlider)
				{
					mSlider.value -= apart;
					int index =  (int)((mResourceSearchInfo.Levels.Length - 1) * mSlider.value);
					if (null != mLevelText)
					{
						mLevelText.text = API.Text.GetUIString("UI_Research_09", mResourceSearchInfo.Levels[index]);
					}
				}
			}
		}
		
		/// <summary>
		/// Looks up the resource block for this type and level. If the lookup gives null, both
		/// labels keep their old text. The occupancy line uses the output-based string for ResType
		/// below 5, a world-type-suffixed key for alliance unlock resources, a "BuffDesTitle#" key
		/// for alliance gold, and otherwise the plain OccupyDesc key.
		/// </summary>
		public void InitSelectResDesc(int resType, int resLevel)
		{
			ResourcesBlockSerializer serialize = API.Serial.GetSerializer<ResourcesBlockSerializer>();
			if (null != serialize)
			{
				ResourcesblockInfo info = serialize.GetRessourceInfo(resType, resLevel);
				if (null != info)
				{
					string levelStr = API.Text.GetUIString("UILevelUp", info.ResLevel);
					string typeStr = API.Text.GetUIString(info.Remark);
					if (null != mResDescTxt)
					{
						string occupyDesc = string.Empty;

						if (info.ResType < 5)
						{
							occupyDesc = API.Text.GetUIString("UIRedeploy19", info.Output);
						}
						else if (API.UITools.BeAllianceUnlockRes(info))
						{
							occupyDesc = API.Text.GetUIString(info.OccupyDesc + "-" + API.Role.WorldType);
						}
						else if (API.UITools.BeAllianceGold(info))
						{
							occupyDesc = API.Text.GetUIString("BuffDesTitle#" + info.OccupyDesc);
						}
						else
						{
							occupyDesc = API.Text.GetUIString(info.OccupyDesc);
						}
						
						// The description is the type name, then a tab, then the occupancy text.
						// The target label joins the type name and the level text.
						mResDescTxt.text = API.StringHelper.StringBuilder(typeStr, "\t", occupyDesc);
					}

					if (null != mTargetName)
					{
						mTargetName.text = API.StringHelper.StringBuilder(typeStr, levelStr);
					}
				} 
			}
		}

		/// <summary>
		/// Rebuilds the list from an ArrayList copy of data and preselects the first row whose
		/// ResType equals SelResType, or row 0 if none match. For example, types [1, 3, 2] with
		/// SelResType 2 give row 2. It then runs the click handler on that row, which updates
		/// mResourceSearchInfo and dispatches the type and level events. For an empty list the
		/// click handler's count check fails, and mResourceSearchInfo is left unchanged.
		/// </summary>
		public void FreshUIData(List<DResourceSearchInfo> data)
		{
			if (null != mLoopVerticalScrollRect && null != data)
			{
				mLoopVerticalScrollRect.ClearCells();
				mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(data));
				mLoopVerticalScrollRect.RefillCells();
				int idx = 0; 
				for (int i = 0 ;i < data.Count ;i++ )
				{
					if(data[i].ResType == SelResType)
					{
						idx = i;
						break;
					}
				}
				mLoopVerticalScrollRect.SelectedIndex = idx;
				
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(idx);

				BubbleEvent eventObj = new BubbleEvent(ResearchScrollItem.ResearchScrollItemOnClickEvent, varStore); 
				ResearchScrollItemOnClick(eventObj);
				
				// Stays -1 unless the selected row has levels and both the slider and level label
				// exist. Otherwise it is the level under the current slider position.
				int level = -1;
				if (null != mResourceSearchInfo && null != mResourceSearchInfo.Levels && mResourceSearchInfo.Levels.Length > 0 && null != mSlider)
				{
					int index =  (int)((mResourceSearchInfo.Levels.Length - 1) * mSlider.value);
					if (null != mLevelText)
					{
						level = mResourceSearchInfo.Levels[index];
					}
				}
				InitSelectResDesc(SelResType , level);
			}
		}

		
		/// <summary>
		/// Opens the sub-view with the list at store slot 0.
		/// </summary>
		public void InitData(List<ResItem> data)
		{
			if(null != mResearchPanelSubView)
			{
				VarStore store = VarStore.CreateVarStore();
				store.AddObject(data);
				mResearchPanelSubView.Open(store);
			}
		}
		
		/// <summary>
		/// Sends the same single-slot store to the sub-view without reopening it.
		/// </summary>
		public void FreshData(List<ResItem> data)
		{
			if(null != mResearchPanelSubView)
			{
				VarStore store = VarStore.CreateVarStore();
				store.AddObject(data);
				mResearchPanelSubView.FreshData(store);
			}
		}

		/// <summary>
		/// Passes the request to the sub-view, and does nothing before OnStart has created it.
		/// </summary>
		public void FreshScrollData()
		{
			if (null != mResearchPanelSubView)
			{
				mResearchPanelSubView.FreshScrollData();
			}
		}
	}
}
