/*
 * Shows one soldier level type (name, hero card and sub-info) in a mode chosen by how the panel
 * was opened. It can show static data, list the heroes who learned that soldier, or ask the
 * panel's service for an owned hero's three talent trees. OnStart binds the child widgets once.
 * OnShow unpacks the VarStore and hands off to UpdateUI. For an owned hero, UpdateUI dispatches
 * ON_QUERY_TREE_INFO events, and the answers come back through SetTalent, which folds talent
 * points into property totals and redraws. OnDestroy removes the listeners and returns the pooled
 * hero card.
 */
using UnityEngine;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using UnityEngine.UI;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections;
using System.Collections.Generic;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Core.Event;

namespace Civilization.GameLogic.UI
{
	public class HeroSoldierInfoPanel : IPanel
	{
        /// <summary>
        /// Event id that QueryTreeInfo dispatches; ButtonType.QUERY_INFO carries the same value.
        /// </summary>
        public const int ON_QUERY_TREE_INFO = 1011;

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum ButtonType
        {
            QUERY_INFO = ON_QUERY_TREE_INFO,
        }

        /// <summary>
        /// How the panel was opened: from the hero card, or jumped to from another panel.
        /// </summary>
        public enum OpenType
        {
            Normal = 0,
            Jump = 1,
        }


		private UnityEngine.UI.Extends.CButton mEvoBtn;
        private Button mBtnAcquir;
		private Button mSwitchBtn;
		private Button mMaskBtn;
		private Button mBtnClose;
		private CImage mPhoto;
		private CText mName;

		private LoopHorizontalScrollRect mHeroScrollRect;
		private GameObject mHeroLearndSoldierGo;
		private GameObject mHeroLearndSoldierHasHeroGo;
		private GameObject mHeroLearndSoldierNoneHeroGo;

		private HeroItem mHeroCardPhoto;
		private HeroSoldierSubInfoPanel mSubInfoPanel;
		private GameObject mSubInfoPanelGo;
		/// <summary>
		/// Property name to value, filled from talent trees; stays null until the first SetTalent
		/// call.
		/// </summary>
		Dictionary<string, float> mProps;
		private SoldierLvTypeInfo mSoldierInfo;
		protected General mGeneral;
		protected int mSoldierLvType;
        private HeroCardPhoto.Type mFromType;

		/// <summary>
		/// Set by OnClickEvo so that the UpdateUI call it makes hides the evolution button while
		/// the evolved soldier is on screen.
		/// </summary>
		private bool mIsEvoState = false;

		public HeroSoldierInfoPanel ()
			: base("HeroSoldierInfoPanel", true)
		{
		}

		public override void OnStart ()
		{
            mBtnAcquir = GetChild<Button>("tips/Btn");
            mBtnAcquir.onClick.AddListener(OnClickAcquir);
			mBtnClose = GetChild<Button> ("BtnClose");
			mBtnClose.onClick.AddListener (OnClickBtnCloseHandler);
			mSwitchBtn = GetChild<Button>("btnSwitch");
			mSwitchBtn.onClick.AddListener(OnClickSwitchSoldier);
			mPhoto = GetChild<CImage>("Photo");
			mName = GetChild<CText>("Name");
            mEvoBtn = GetChild<CButton>("btnEvoReview");
            mEvoBtn.onClick.AddListener(OnClickEvo);
            // The listener is added only when the buff service is running, and OnDestroy makes the
            // same check before removing it.
            if (API.DataService.StateRunning<HeroBuffDataSvr>())
	            API.DataService.Get<HeroBuffDataSvr>().AddEventListener(HeroBuffDataSvr.OnRecTalentBookBuffEventId, OnRecFreeTalentBookInfo);

			// The card comes from the shared hero-item pool; OnDestroy pushes it back with
			// PushHeroItem.
			if (mHeroCardPhoto == null)
			{
				var go = GetChild("SoldierItem");
				if (go != null)
                    mHeroCardPhoto = API.CommonUI.PopHeroItem(go.transform);
			}
			mMaskBtn = GetChild<Button> ("Mask");
			mMaskBtn.onClick.AddListener (OnClickBtnCloseHandler);
			mSubInfoPanelGo = GetChild("SubUI");
			if (mSubInfoPanelGo != null)
			{
				mSubInfoPanel = new HeroSoldierSubInfoPanel(mSubInfoPanelGo);
			}

			mHeroLearndSoldierGo = GetChild("LearnHero");
			mHeroLearndSoldierHasHeroGo = GetChild("LearnHero/HasHero");
			mHeroLearndSoldierNoneHeroGo = GetChild("LearnHero/NoneHero");
            mHeroScrollRect = GetChild<LoopHorizontalScrollRect>("LearnHero/HasHero/HeroScroll");
            if (mHeroScrollRect != null)
			{
				// Every cell in the learned-hero scroll list is a LearnSoldierHeroCell, and its
				// data is a General.
				mHeroScrollRect.SetCellClass<LearnSoldierHeroCell>();
			}
		}

		public override void OnShow(VarStore varStore)
		{
            base.OnShow(null);
            // Read order is the soldier level type, then the General (which can be null), then an
            // optional open type. The open type is present only when the store holds more than two
            // values; otherwise ILLUSTRATED is used.
            int infoType = varStore.GetInt(); //soldierLvType
            mGeneral = varStore.GetObject() as General;
            if (varStore.GetCount() > 2)
            	mFromType = (HeroCardPhoto.Type)varStore.GetInt();
			else
				mFromType = HeroCardPhoto.Type.ILLUSTRATED;
            UpdateUI(infoType);
		}

		private void UpdateUI(int soldierLvType)
		{
			mSoldierLvType = soldierLvType;
			SoldierSubTypeLvSerializer soldierSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
			if (soldierSer != null)
			{
				mSoldierInfo = soldierSer.GetSoldierInfoByType(soldierLvType);
			}

			if (mFromType == HeroCardPhoto.Type.LEARN_SOLDIER)
			{
				HeroSoldierDataService heroSoldierSvr = API.DataService.Get<HeroSoldierDataService>();
				if (heroSoldierSvr != null)
				{
					// Integer division drops the last two digits, which OnClickEvo treats as the
					// level; for example, 30507 becomes 305.
					List<General> generals = heroSoldierSvr.GetGeneralListBySoldierLearnedType(soldierLvType / 100);
					if (generals != null)
					{
						mHeroScrollRect.SetObjectsToFill(new ArrayList(generals));
					}

					// The two states are exclusive: NoneHero shows for a null or empty list, and
					// HasHero shows otherwise.
					if (mHeroLearndSoldierNoneHeroGo != null)
						mHeroLearndSoldierNoneHeroGo.gameObject.SetActive(generals == null || generals.Count <= 0);
					if (mHeroLearndSoldierHasHeroGo != null)
						mHeroLearndSoldierHasHeroGo.gameObject.SetActive(generals != null && generals.Count > 0);
				}
				ShowSoldierInfo(mSoldierInfo);
			}
			else if (mGeneral == null || mFromType == HeroCardPhoto.Type.PUB_RECRUIT ||
               mFromType == HeroCardPhoto.Type.ILLUSTRATED ||
               mFromType == HeroCardPhoto.Type.NPCCARD)
			{
				ShowSoldierInfo(mSoldierInfo);
			}
			else
			{
				// Trees 1, 2 and 3 are requested separately, and each reply reaches SetTalent,
				// which redraws the panel each time.
				QueryTreeInfo();
				QueryTreeInfo(2);
				QueryTreeInfo(3);
				if (API.DataService.StateRunning<HeroBuffDataSvr>())
					API.DataService.Get<HeroBuffDataSvr>().OnQueryFreeTalentInfo(mGeneral.strUID);

                // Hides the whole tips container, which is the acquire button's parent, for owned
                // heroes.
                mBtnAcquir.transform.parent.gameObject.SetActive(false);
			}

            // The evolution preview button needs the NewWorld2 flag, no preview already shown, a
            // color above 3, and an open type other than illustrated or learn-soldier.
            mEvoBtn.gameObject.SetActive(API.Role.IsNewWorld2 && !mIsEvoState && mSoldierInfo.Color > 3 && mFromType != HeroCardPhoto.Type.ILLUSTRATED && mFromType != HeroCardPhoto.Type.LEARN_SOLDIER);
            // For a high-color soldier seen from the illustrated list with a hero of color 5 or
            // more, the switch button replaces the acquire button.
            bool isLockState = (mSoldierInfo.Color > 3 && mFromType == HeroCardPhoto.Type.ILLUSTRATED && mGeneral != null && mGeneral.nColor >= 5);
            mBtnAcquir.gameObject.SetActive(!isLockState);
            mSwitchBtn.gameObject.SetActive(isLockState);

            if (mHeroLearndSoldierGo != null)
            	mHeroLearndSoldierGo.SetActive(mFromType == HeroCardPhoto.Type.LEARN_SOLDIER);
		}

		private void ShowSoldierInfo(SoldierLvTypeInfo soldierInfo)
		{
			if (soldierInfo == null)
				return;
			// The name text is looked up with a key made from "SoldierUpgrade" plus the sub type.
			mName.text = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", soldierInfo.SubType));

			if (mHeroCardPhoto != null)
			{
				mHeroCardPhoto.SetData(soldierInfo, false, true);
			}
			if (mSubInfoPanel != null)
			{
				// The sub-panel gets the level type and then the General, which is the same order
				// OnShow reads.
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddInt(mSoldierLvType);
                varStore.AddObject(mGeneral);
				mSubInfoPanel.Open(varStore);
			}
		}

		/// <summary>
		/// Each query carries the hero UID and then the tree id; a call with no argument asks for
		/// tree 1.
		/// </summary>
		void QueryTreeInfo(int TreeID = 1)
		{
			if (mGeneral == null)
				return;
			VarStore var = VarStore.CreateVarStore();
			var.AddString(mGeneral.strUID);
			var.AddInt(TreeID);
			DispatchEvent(new UIEvent(ON_QUERY_TREE_INFO, var));
		}

		/// <summary>
		/// For each server point, counts the prop rows whose point id and CurLevel both match the
		/// point, tallied per Effect id. For example, two points whose matching rows both have
		/// Effect 500 give effect 500 a count of 2.
		/// </summary>
		public void SetTalent(List<HeroSoldierInfoPanelService.PointServerDate> serverData)
		{
			PointPropSerializer pointPropSer = API.Serial.GetSerializer<PointPropSerializer>();
			Dictionary<int, int> effectAndMultiDic = new Dictionary<int, int>();
			foreach (var oneData in serverData)
			{
				var propInfoList = pointPropSer.GetPointPropInfoByID(oneData.nPointID);
				if (propInfoList == null || propInfoList.Count == 0)
					continue;
				for (int i = 0; i < propInfoList.Count; i ++)
				{
					if (propInfoList[i].PointID == oneData.nPointID && oneData.nPointValue == propInfoList[i].CurLevel)
					{
						if (effectAndMultiDic.ContainsKey(propInfoList[i].Effect))
						{
							effectAndMultiDic[propInfoList[i].Effect] ++;
						}
						else
						{
							effectAndMultiDic.Add(propInfoList[i].Effect, 1);
						}
					}
				}
			}
			// Later trees overwrite a key they share with earlier ones instead of adding to it, so
			// a shared property keeps only the latest tree's total.
			if (mProps != null)
			{
				Dictionary<string, float> props = CollectProps(effectAndMultiDic);
				foreach (var pair in props)
				{
					if (mProps.ContainsKey(pair.Key))
					{
						mProps[pair.Key] = pair.Value;
					}
					else
					{
						mProps.Add(pair.Key, pair.Value);
					}
				}
			}
			else
			{
				mProps = CollectProps(effectAndMultiDic);
			}
			ShowSoldierInfo(mSoldierInfo);
		}

		/// <summary>
		/// Expands each effect's prop pack, multiplies every prop by that effect's count and sums
		/// by prop name. For example, effect 500 with a count of 2 and Attack 10 gives Attack 20,
		/// and another effect with a count of 1 and Attack 5 brings the total to 25. Effects with
		/// no pack are skipped.
		/// </summary>
		private Dictionary<string, float> CollectProps(Dictionary<int, int> effectAndMultiDic)
		{
			Dictionary<string, float> props = new Dictionary<string, float>();
			HeroPropPackSerializer propPackSer = API.Serial.GetSerializer<HeroPropPackSerializer>();
			foreach (int effectId in effectAndMultiDic.Keys)
			{
				var propPackInfo = propPackSer.GetProppackInfoById(effectId);
				if (propPackInfo == null)
					continue;
				int multiplier = effectAndMultiDic[effectId];
				for (int i = 0; i < propPackInfo.PropList.Count; i ++)
				{
					PropInfo prop = propPackInfo.PropList[i];
					if (props.ContainsKey(prop.PropName))
					{
						props[prop.PropName] += prop.PropVaule * multiplier;
					}
					else
					{
						props.Add(prop.PropName, prop.PropVaule * multiplier);
					}
				}
			}
            propPackSer = null;
			return props;
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		public override void OnDestroy()
		{
			// The cells are cleared before the listeners are removed and the field is nulled, so
			// the scroll list is not left holding live cells.
			if (mHeroScrollRect != null)
			{
				mHeroScrollRect.ClearCells(false);
				mHeroScrollRect.RemoveEventListeners();
				mHeroScrollRect = null;
			}
			if (mHeroCardPhoto != null)
			{
                API.CommonUI.PushHeroItem(mHeroCardPhoto);
				mHeroCardPhoto = null;
			}
			if (mBtnClose != null)
			{
				mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
				mBtnClose = null;
			}
			if (mMaskBtn != null)
			{
				mMaskBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
				mMaskBtn = null;
			}
			if (mSwitchBtn != null)
			{
				mSwitchBtn.onClick.RemoveListener(OnClickSwitchSoldier);
				mSwitchBtn = null;
			}
			if (mBtnAcquir != null)
			{
				mBtnAcquir.onClick.RemoveListener(OnClickAcquir);
				mBtnAcquir = null;
			}
            if (mEvoBtn != null)
            {
                mEvoBtn.onClick.RemoveListener(OnClickEvo);
                mEvoBtn = null;
            }
            if (API.DataService.StateRunning<HeroBuffDataSvr>())
	            API.DataService.Get<HeroBuffDataSvr>().RemoveEventListener(HeroBuffDataSvr.OnRecTalentBookBuffEventId, OnRecFreeTalentBookInfo);
            
            if (mProps != null)
            {
                mProps.Clear();
                mProps = null;
            }
			base.OnDestroy();
		}

		/// <summary>
		/// Acts only on a UIEvent whose data holds more than one value; index 0 is expected to be a
		/// property dictionary.
		/// </summary>
		void OnRecFreeTalentBookInfo(BubbleEventBase bEvent)
		{
			var uiEvent = bEvent as Core.Event.UIEvent;
			if (uiEvent != null && uiEvent.data != null && uiEvent.data.GetCount() > 1)
			{
				var dic = uiEvent.data.GetObject(0) as Dictionary<string, float>;
				if (dic == null)
					return;
			}
		}

		void OnClickBtnCloseHandler()
		{
			// Both the close button and the background mask close the panel through this event.
			DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
		}

		void OnClickSwitchSoldier()
        {
            // The store holds 1, the General and the level type. The current soldier info is
            // handed to whichever hero card service is running before the learn panel opens and
            // this panel closes.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(1);
			varStore.AddObject(mGeneral);
            varStore.AddInt(mSoldierInfo.SoldierLvType);
            if (API.UIService.StateRunning<HeroCardInfoPanelService>())
                API.UIService.Get<HeroCardInfoPanelService>().toSwitchSoldierInfo = mSoldierInfo;
			if (API.UIService.StateRunning<NewHeroCardInfoPanelSvr>())
                API.UIService.Get<NewHeroCardInfoPanelSvr>().toSwitchSoldierInfo = mSoldierInfo;
            API.UIService.Open<SoldierLearnPanelService>(varStore);
            
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
		}

        void OnClickAcquir()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // This store puts 0 first and the level type before the General, which differs from
            // the order in OnClickSwitchSoldier.
            varStore.AddInt(0);
            varStore.AddInt(mSoldierInfo.SoldierLvType);
            varStore.AddObject(mGeneral);
			API.UIService.Open<AcquiringWayPanelService>(varStore);
		}

        void OnClickEvo()
        {
            var evoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>(string.Empty);
            if (evoSer == null)
                return;

            // Builds the evolved level type from the target by replacing its last two digits with
            // a level of at least 7, then redraws. For example, target 30503 with Level 5 gives
            // "305" plus "07", so 30507; with Level 12 it gives 30512.
            DSoldierEvoInfo evoInfo = evoSer.GetUpgradeBySoldierLvType(mSoldierInfo.SoldierLvType);
            if (evoInfo != null)
            {
                mIsEvoState = true;
                string subType = evoInfo.TargetSoldierLvType.ToString();
                subType = subType.Remove(subType.Length - 2, 2);
                int level = mSoldierInfo.Level < 7 ? 7 : mSoldierInfo.Level;
                subType = API.StringHelper.StringBuilder(subType, level.ToString("00"));
                UpdateUI(API.Tools.IntParse(subType, 0));
            }
        }

		/// <summary>
		/// One scroll cell per hero who learned the soldier; clicking it opens that hero's card and
		/// closes the learn-soldier panel and this panel.
		/// </summary>
		public class LearnSoldierHeroCell : ScrollCellBase
		{
			public const int OnClickPropItemID = 20007;
			private PropItemBase mPropItem;
            private General mGeneral;

            public override void Init()
            {
				// Reuses a PropItemBase already on the object, or adds one if none exists.
				mPropItem = GetComponent<PropItemBase>();
				if (mPropItem == null)
					mPropItem = gameObject.AddComponent<PropItemBase>();
            }

			private void OnClickPropItem()
			{
				GeneralInfoService generalService = API.DataService.Get<GeneralInfoService>();
				if (generalService != null && mGeneral != null)
				{
					VarStore varStore = VarStore.CreateVarStore();
					varStore.AddObject(mGeneral);
					varStore.AddInt(0);
					// The card panel is closed before it is reopened, so it shows the clicked hero
					// even if it was already open.
					if (API.UIService.StateRunning<NewHeroCardInfoPanelSvr>())
					{
						API.UIService.Close<NewHeroCardInfoPanelSvr>();
					}
					API.UIService.Open<NewHeroCardInfoPanelSvr>(varStore);
					if (API.UIService.StateRunning<SoldierLearnPanelService>())
					{
						API.UIService.Close<SoldierLearnPanelService>();
					}
					if (API.UIService.StateRunning<HeroSoldierInfoPanelService>())
					{
						API.UIService.Close<HeroSoldierInfoPanelService>();
					}
				}
			}

			public override void SetData(object value)
			{
				base.SetData(value);
                mGeneral = value as General;
				if (mGeneral != null && mPropItem != null && mGeneral != null)
				{
					// The click handler is registered on every SetData call, with the cell's
					// current General captured through mGeneral.
					mPropItem.Init(OnClickPropItem);
					mPropItem.SetData(mGeneral, false);
				}
			}

            public override void Destroy()
            {
				// The item is destroyed before the base cleanup runs.
				mPropItem.Destroy();
                base.Destroy();
            }
		}

	}
}
