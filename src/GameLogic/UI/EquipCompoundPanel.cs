/*
 * Shows an equipment compound (crafting) screen: the source item's properties sit on the left, the
 * craftable results are listed on the right, and the materials, copper and silver costs and era
 * requirement for the chosen result are shown in the middle. OnStart must run first, because it
 * finds the child widgets, creates the two SubPropPanel detail views and hooks the scroll-cell
 * click events. OnShow then stores the source card, the general and the auto-wear flag, and lists
 * the compound ways. OnSelPromWay recomputes the material and currency checks for one way and
 * enables the compound button only when every check passes. The compound button sends the request
 * through HeroEquipDataService and closes the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.UI
{

	/// <summary>
	/// The panel has two nested detail panels, two horizontal scrolls (left for materials, right
	/// for results) and a separate HeroItem for the source material.
	/// </summary>
	public class EquipCompoundPanel : IPanel
	{
		
		/// <summary>
		/// Detail view for one item card: a pooled HeroItem and a scroll of EquipDetailData rows.
		/// It is used for both the left (source) and right (result) details.
		/// </summary>
		public class SubPropPanel : ISubUI {
			
			public SubPropPanel(GameObject go) : base(go)
			{
				
			}

			public override void OnStart()
			{
				mPropScroll = GetChild<LoopVerticalScrollRect>("PropScroll");
				if(mPropScroll != null)
				{
					mPropScroll.SetCellClass<EquipDetailCell>();
				}

				mNameObj = GetChild("EquipItem/Hero/Component/nameBg");
				
			}

			/// <summary>
			/// Expects slot 0 to hold a MaterialCard and slot 1 a General (the General may be
			/// null). When the card is missing, the view keeps whatever it showed before. The
			/// HeroItem is popped from the pool once and then reused on later opens.
			/// </summary>
			public override void Open(VarStore varStore = null)
			{
				base.Open(varStore);
				if(varStore != null && varStore.GetCount() > 0)
				{
					mSrcMatCard = varStore.GetObject(0) as MaterialCard;
					mGeneral = varStore.GetObject(1) as General;
					
					if(mSrcMatCard != null)
					{
						if(mEquipItem == null)
						{
							var itemGo = GetChild("EquipItem");
							if(itemGo != null)
								mEquipItem = API.CommonUI.PopHeroItem(itemGo.transform);
						}
						if(mEquipItem != null)
						{
							mEquipItem.SetData(mSrcMatCard);
						}

						if(mNameObj != null)
							mNameObj.SetActive(false);

						ShowProp();
					}
				}
			}

			/// <summary>
			/// Builds rows in a fixed order: a title, the required wear level, then one Desc row
			/// per ListDes entry. If the serializer or the effect info for the card ID is missing,
			/// it returns before clearing, so the old rows stay.
			/// </summary>
			private void ShowProp()
			{
				if(mPropScroll != null)
				{
					DEquipmentEffectSer equipEffectSer = API.Serial.GetXmlSerializer<DEquipmentEffectSer>(string.Empty);
					if(equipEffectSer == null)
						return;

					string sEquipID = mSrcMatCard.strID;
					DEquipmentEffectInfo eqPinfo = equipEffectSer.GetByID(sEquipID);
					if(eqPinfo == null)
						return;

					List<EquipDetailData> equipDatas = new List<EquipDetailData>();
					equipDatas.Add(new EquipDetailData(EquipDetailData.Type.Title, API.Text.GetUIString( "UI_Equip05" ), TextAnchor.UpperRight));

					string reqLev = API.Text.GetUIString( "UI_Equip15" , eqPinfo.WearLevel.ToString());
					// With WearLevel 30 and a general of level 25, the level text is wrapped in
					// the red colour format. A null general never turns it red.
					if(mGeneral != null && mGeneral.nLevel < eqPinfo.WearLevel)
					{
						reqLev = API.Text.GetUIString( "StaticsFontColorRed2" , reqLev );
					}
					equipDatas.Add(new EquipDetailData(EquipDetailData.Type.Desc, reqLev, TextAnchor.UpperRight));
					
					string[] conExpDes = eqPinfo.ListDes;
					if(conExpDes != null && conExpDes.Length > 0)
					{
						for(int i = 0;i < conExpDes.Length;++i){
							equipDatas.Add(new EquipDetailData(EquipDetailData.Type.Desc, conExpDes[i], TextAnchor.UpperRight));
						}
					}

					// Clear, fill, then refresh, so stale cells from an earlier Open are not
					// reused.
					mPropScroll.ClearCells();
					mPropScroll.SetObjectsToFill(new ArrayList(equipDatas));
					mPropScroll.RefreshCells();
				}
			}

			public override void Close()
			{
				base.Close();
			}

			public override void OnDestroy()
			{
				// Returns the HeroItem to the shared pool through PushHeroItem and nulls the
				// field.
				ClearHeroItem();
				if(mPropScroll != null)
				{
					mPropScroll.RemoveEventListeners();
					mPropScroll.ClearCells();
					mPropScroll = null;
				}
				if(mEquipItem != null)
				{
					mEquipItem.ClearData();
					mEquipItem.Destroy();
					mEquipItem = null;
				}
				base.OnDestroy();
			}
			
			private void ClearHeroItem()
			{
				if (mEquipItem != null) {
					API.CommonUI.PushHeroItem(mEquipItem);
					mEquipItem = null;
				}
			}

			private GameObject mNameObj;
			private HeroItem mEquipItem;
			private LoopVerticalScrollRect mPropScroll;
			private MaterialCard mSrcMatCard;
			private General mGeneral;
		}

		/// <summary>
		/// Data for one cell in either scroll. bPromway marks a result (compound-way) cell.
		/// needAmount is only read for material cells, and bGray marks a material the player lacks.
		/// </summary>
		public class ComEquipCellData
		{
			public MaterialCard matCard;
			public DEquItemCompriseInfo compriseInfo;
			public bool bGray;
			public bool bPromway;
			public int needAmount;
			public ComEquipCellData(MaterialCard m,DEquItemCompriseInfo comInfo,int needAmoun,bool bGra,bool bPromwa)
			{
				matCard = m;
				compriseInfo = comInfo;
				needAmount = needAmoun;
				bGray = bGra;
				bPromway = bPromwa;
			}
		}

		
		public class ComEquipCell : ScrollCellBase
		{
			/// <summary>
			/// Event id a cell dispatches on click. The panel listens for it on both item scrolls.
			/// </summary>
			public const int ON_CLICK_ITEM = 15346;
			public ComEquipCell() {

			}

			public override void Init()
			{
				mChosenGo = GetChild("Chosen");
			}

			public override void Destroy()
			{
				base.Destroy();
			}

			public override void ClearData()
			{
				base.ClearData();
			}

			private void ClearHeroItem()
			{
				if (mHeroItem != null) {
					API.CommonUI.PushHeroItem(mHeroItem);
					mHeroItem = null;
				}
			}

			/// <summary>
			/// Pops a pooled HeroItem under the "HeroItem" child the first time data arrives and
			/// wires its click to OnClickItem. Result cells always show "1". Material cells show
			/// needed and owned through UICollect4; for example, need 3 and own 2 comes out red
			/// because bGray is set. The Chosen marker follows the scroll's Selected state even
			/// when the value is not a ComEquipCellData.
			/// </summary>
			public override void SetData(object value)
			{
				base.SetData(value);
				mEquipData = value as ComEquipCellData;
				if(mEquipData != null)
				{
					if(mHeroItem == null)
					{
						var itemGo = GetChild("HeroItem");
						if(itemGo != null)
						{
							mHeroItem = API.CommonUI.PopHeroItem(itemGo.transform);
							mHeroItem.Init(OnClickItem);
						}
					}
					if(mHeroItem != null)
					{
						mHeroItem.SetData(mEquipData.matCard);
						mHeroItem.SetGray(mEquipData.bGray);
					}

					if(mHeroItem != null)
					{
						if(mEquipData.bPromway)
						{
							mHeroItem.SetAmount( "1" );
						}else
						{
							string needAmountStr = API.Text.GetUIString("UICollect4" , mEquipData.needAmount.ToString() , mEquipData.matCard.nAmount.ToString());
							if(mEquipData.bGray)
							{
								needAmountStr = API.Text.GetUIString( "StaticsFontColorRed2" , needAmountStr );
							}
							mHeroItem.SetAmount( needAmountStr );
						}
					}
				}
				if(mChosenGo != null)
				{
					mChosenGo.SetActive(Selected);
				}
			}

			private void OnClickItem()
			{
				// Payload order is fixed and read by the panel's handlers: slot 0 is the cell
				// data, slot 1 the cell index, slot 2 the HeroItem.
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddObject(mEquipData);
				varStore.AddInt(index);
				varStore.AddObject(mHeroItem);
				UIEvent UIEvent = new UIEvent(ON_CLICK_ITEM, varStore);
				DispatchEvent(UIEvent);
			}

			private HeroItem mHeroItem;
			private GameObject mChosenGo;
			private ComEquipCellData mEquipData;
		}

		public EquipCompoundPanel()
			: base("EquipCompoundPanel", true)
		{
			
		}

		public override void OnStart()
		{
			// Close and compound listeners added here are removed in OnDestroy.
			mCloseBtn = GetChild<Button>("BG/BtnClose");
			if(mCloseBtn != null)
			{
				mCloseBtn.onClick.AddListener(OnClickCloseHandler);
			}
			mCompoundBtn = GetChild<CButton>("btnCompound");
			if(mCompoundBtn != null)
			{
				mCompoundBtn.onClick.AddListener(OnClickCompoundHandler);
			}
			var lDetailGo = GetChild("LeftDetail");
			mLeftPropPanel = new SubPropPanel(lDetailGo);
			mLeftPropPanel.OnStart();

			var rDetailGo = GetChild("RightDetail");
			mRightPropPanel = new SubPropPanel(rDetailGo);
			mRightPropPanel.OnStart();
			
			// Left-scroll clicks only open an item's detail. Right-scroll clicks switch the
			// selected compound way.
			mLeftItemScroll = GetChild<LoopHorizontalScrollRect>("Consume/Left/ItemScroll");
			mLeftItemScroll.SetCellClass<ComEquipCell>();
			mLeftItemScroll.AddEventListener(ComEquipCell.ON_CLICK_ITEM, OnClickLeftMat);

			mRightItemScroll = GetChild<LoopHorizontalScrollRect>("Consume/Right/ItemScroll");
			mRightItemScroll.SetCellClass<ComEquipCell>();
			mRightItemScroll.AddEventListener(ComEquipCell.ON_CLICK_ITEM, OnClickPromWay);
			// Starts at 0 to match OnShow, which selects the first compound way automatically.
			mRightItemScroll.SelectedIndex = 0;

			
			GameObject equipGo = GetChild("Consume/Left/EquipItem");
			if(equipGo != null && mLeftSrcEquipItem == null)
			{
				mLeftSrcEquipItem = API.CommonUI.PopHeroItem(equipGo.transform);
			}

			mCopperTxt = GetChild<CText>("Consume/Cost/CopperTitle/CopperValue");
			mSilverTxt = GetChild<CText>("Consume/Cost/SilverTitle/SilverValue");
			mConsumeObj = GetChild("Consume");

			mCostObj = GetChild("Consume/Cost");
			mTopTipTxt = GetChild<CText>("TipTxt");

			mEraTipTxt = GetChild<CText>("Consume/TipTxt");
		}

		/// <summary>
		/// Slot 0 is the source MaterialCard, slot 1 the General, slot 2 the auto-wear flag. With a
		/// null or empty store, the previous values are kept, so showing again redraws the last
		/// card.
		/// </summary>
		public override void OnShow(VarStore varStore = null)
		{
			base.OnShow();
			if(varStore != null && varStore.GetCount() > 0)
			{
				mSrcMatCard = varStore.GetObject(0) as MaterialCard;
				mGeneral = varStore.GetObject(1) as General;
				mAutoWear = varStore.GetBool(2);
			}
			OnShow();
		}
		
		/// <summary>
		/// Does nothing until a source card is set. The left detail always shows the source item
		/// before the compound ways are checked.
		/// </summary>
		private void OnShow()
		{
			if(mSrcMatCard == null)
				return;
			
			HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
			DEquItemCompriseSer equComSer  = API.Serial.GetXmlSerializer<DEquItemCompriseSer>(string.Empty);
			if(mLeftPropPanel == null || equComSer == null || heroSer == null)
				return;

			VarStore equvarStore = VarStore.CreateVarStore();
			equvarStore.AddObject(mSrcMatCard);	//#1
			equvarStore.AddObject(mGeneral);	//#2
			mLeftPropPanel.Open(equvarStore);

			//合成列表
			bool bCComer = false;
			List<DEquItemCompriseInfo> comInfos = equComSer.GetComWay(mSrcMatCard.strID);
			// The "cannot compound" layout is chosen when there is no compound way, or the first
			// way produces the source item itself, or the first way's product has no HeroInfo.
			// Only the first entry is checked for the last two cases.
			if(comInfos == null || comInfos.Count == 0){
				bCComer = true;
			}else if(comInfos.Count > 0)
			{
				if(comInfos[0].GetItem == mSrcMatCard.strID || heroSer.GetHeroInfoByHeroId(comInfos[0].GetItem) == null)
				{
					bCComer = true;
				}
			}
			// In that case the consume area and right detail are hidden, the UI_Equip13 tip is
			// shown and the button is disabled, and the method returns without filling the right
			// scroll.
			if(bCComer)
			{
				if(mConsumeObj != null)
					mConsumeObj.SetActive(false);
				
				if(mTopTipTxt != null)
				{
					mTopTipTxt.gameObject.SetActive(true);
					mTopTipTxt.text = API.Text.GetUIString( "UI_Equip13" );
				}
				if(mRightPropPanel != null)
					mRightPropPanel.gameObject.SetActive(false);

				mCompoundBtn.interactable = false;
				return;
			}
			if(mConsumeObj != null)
				mConsumeObj.SetActive(true);
			if(mTopTipTxt != null)
				mTopTipTxt.gameObject.SetActive(false);
			if(mRightPropPanel != null)
				mRightPropPanel.gameObject.SetActive(true);


			// Ways whose product ID has no HeroInfo are skipped. Each product is shown as a
			// MaterialCard of amount 1, with bPromway set and bGray false.
			List<ComEquipCellData> cellDatas = new List<ComEquipCellData>();
			for(int i = 0;i < comInfos.Count;++i)
			{
				HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(comInfos[i].GetItem);
				if(heroInfo == null)
					continue;

				cellDatas.Add(new ComEquipCellData(new MaterialCard(heroInfo, 1, true, 0, 0), comInfos[i], 0, false, true));
			}

			// The first listed way is selected before the scroll is filled, so the middle area and
			// right detail match selected index 0.
			if (cellDatas.Count > 0)
			{
				OnSelPromWay(cellDatas[0]);
			}

			mRightItemScroll.SetObjectsToFill(new ArrayList(cellDatas));
		}

		/// <summary>
		/// Recomputes everything for one compound way: the right detail, the material cells, the
		/// source-item amount, the currency texts, the era tip and whether the compound button is
		/// enabled. Every failed check only clears bCanCompose; none of them returns early.
		/// </summary>
		private void OnSelPromWay(ComEquipCellData cellData)
		{
			HeroEquipDataService heroEquipDataService = API.DataService.Get<HeroEquipDataService>();
			MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();

			if(cellData == null || materialInfoService == null)
				return;
				
			bool bCanCompose = true;
			if(mRightPropPanel != null && cellData.matCard != null)
			{
				VarStore varStore = VarStore.CreateVarStore();
				varStore.AddObject(cellData.matCard);//#1
				varStore.AddObject(mGeneral);//#2
				mRightPropPanel.Open(varStore);
			}

			// Counts the equipment the general currently wears, by ID. Worn pieces count as owned
			// together with the inventory count from MaterialInfoService.
			Dictionary<string,int> heroEquipID2Count = new Dictionary<string, int>();
			if(heroEquipDataService != null && mGeneral != null)
			{
				var heroEquipRecord = heroEquipDataService.GetEquipRecord( mGeneral.objIndex );
				if(heroEquipRecord != null)
				{
					List<HeroEquipRecordInfo> heroEquipData = heroEquipRecord.Data;
					if(heroEquipData != null && heroEquipData.Count > 0)
					{
						for(int i = 0;i < heroEquipData.Count;++i)
						{
							if(!heroEquipID2Count.ContainsKey(heroEquipData[i].EquipID))
							{
								heroEquipID2Count.Add(heroEquipData[i].EquipID, 1);
							}else
							{
								++heroEquipID2Count[heroEquipData[i].EquipID];
							}
						}
					}
				}
			}
			

			// testMatID2Count keeps the full owned total for display. srcMatID2Count starts equal
			// to it and is reduced by each requirement as it is processed.
			Dictionary<string,int> srcMatID2Count = new Dictionary<string, int>();
			Dictionary<string,int> testMatID2Count = new Dictionary<string, int>();

			HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();

			if(mLeftItemScroll != null && cellData.compriseInfo != null && heroSer != null && mSrcMatCard != null)
			{
				mSelCompriseInfo = cellData.compriseInfo;
				List<ComEquipCellData> leftCellDatas = new List<ComEquipCellData>();
				bool bSrcAdded = false;
				foreach(KeyValuePair<string,int> keyValue in mSelCompriseInfo.MatDic)
				{
					int needAmount = keyValue.Value;

					if(!srcMatID2Count.ContainsKey(keyValue.Key))
					{
						int heroEquipCount = heroEquipID2Count.ContainsKey(keyValue.Key) ? heroEquipID2Count[keyValue.Key] : 0;
						
						// Example: material A with 3 in inventory and 1 worn gives 4 owned. A need
						// of 2 is enough, and 2 are left after the subtraction.
						testMatID2Count[keyValue.Key] = materialInfoService.GetMaterialCardCount( keyValue.Key ) + heroEquipCount;
						srcMatID2Count[keyValue.Key] = testMatID2Count[keyValue.Key];
					}
					
					bool bMatEnough = srcMatID2Count[keyValue.Key] >= needAmount;
					if(!bMatEnough)
					{
						bCanCompose = false;
					}

					// The entry matching the source card goes to the dedicated left HeroItem
					// rather than the scroll. bSrcAdded makes only the first match take this path,
					// and continue keeps it out of leftCellDatas.
					if(!bSrcAdded && keyValue.Key == mSrcMatCard.strID)
					{
						if(mLeftSrcEquipItem != null)
						{
							mLeftSrcEquipItem.SetData(mSrcMatCard);

							// Shows needed over owned and greys the source item when the count
							// falls short.
							string needMatStr = API.Text.GetUIString("UICollect4" , needAmount.ToString() , testMatID2Count[keyValue.Key].ToString());
							if(!bMatEnough)
							{
								needMatStr = API.Text.GetUIString( "StaticsFontColorRed2" , needMatStr );
							}
							mLeftSrcEquipItem.SetGray( !bMatEnough );
							mLeftSrcEquipItem.SetAmount(needMatStr);
						}


						if(srcMatID2Count.ContainsKey(keyValue.Key))
							srcMatID2Count[keyValue.Key] -= keyValue.Value;

						bSrcAdded = true;
						continue;
					}

					// Materials with no HeroInfo are left out of the list, but a shortage in them
					// has already cleared bCanCompose.
					var hero = heroSer.GetHeroInfoByHeroId(keyValue.Key);
					if(hero != null)
					{
						leftCellDatas.Add(new ComEquipCellData(new MaterialCard(hero, testMatID2Count[keyValue.Key], true, 0, 0), null, needAmount, !bMatEnough, false));
					}
					if(srcMatID2Count.ContainsKey(keyValue.Key))
						srcMatID2Count[keyValue.Key] -= keyValue.Value;
				}

				mLeftItemScroll.ClearCells();
				mLeftItemScroll.SetObjectsToFill(new ArrayList(leftCellDatas));
				mLeftItemScroll.RefreshCells();

				if(mCopperTxt != null)
				{
					// Owned currency is read only while CapitalService is running; otherwise both
					// stay 0, which fails any nonzero cost.
					long owenCopper = 0;
					long owenSilver = 0;
					if (API.DataService.StateRunning<CapitalService>())
					{
						CapitalService capitalService = API.DataService.Get<CapitalService>();
						if (capitalService != null)
						{
							owenCopper = capitalService.Copprer;
							owenSilver = capitalService.Silver;
						}
					}
					
					string copperString = API.Tools.CurrencyToString( owenCopper ).ToString();
					// The text is "cost/owned". For example, a cost of 5000 copper with 3000 owned
					// turns red and disables compounding.
					copperString = API.StringHelper.StringBuilder( API.Tools.CurrencyToString( (long)mSelCompriseInfo.Copper ), "/", copperString);

					string silverString = API.Tools.CurrencyToString( owenSilver ).ToString();
					silverString = API.StringHelper.StringBuilder( API.Tools.CurrencyToString( (long)mSelCompriseInfo.Silver ), "/", silverString);
					
					if(owenCopper < mSelCompriseInfo.Copper)
					{
						bCanCompose = false;
						copperString = API.Text.GetUIString( "StaticsFontColorRed2" , copperString );
					}

					if(owenSilver < mSelCompriseInfo.Silver)
					{
						bCanCompose = false;
						silverString = API.Text.GetUIString( "StaticsFontColorRed2" , silverString );
					}

					mCopperTxt.text = copperString;
					mSilverTxt.text = silverString;

					// A currency row is hidden when the way costs none of that currency.
					mCopperTxt.transform.parent.gameObject.SetActive( mSelCompriseInfo.Copper > 0 );
					mSilverTxt.transform.parent.gameObject.SetActive( mSelCompriseInfo.Silver > 0 );
				}
				
				if (mEraTipTxt != null)
                {
					mEraTipTxt.gameObject.SetActive(false);
                }

				// The cost area is shown by default and hidden again below when the era check
				// fails.
				mCostObj.SetActive(true);
				WorldTrendDataService worldTrendService = API.DataService.Get<WorldTrendDataService>();
				// If the current world age id is below the way's Era, the tip names the required
				// age, the cost row is hidden and compounding is disabled.
				if(worldTrendService != null && (int)worldTrendService.CurAgeId < mSelCompriseInfo.Era)
				{
					if (mEraTipTxt != null)
                    {
						mEraTipTxt.text = API.Text.GetUIString("UI_Equip14", API.Text.GetUIString(string.Format("ui_WorldTrend_ageName{0}", mSelCompriseInfo.Era)));
						mEraTipTxt.gameObject.SetActive(true);
					}
					if (mCostObj != null)
                    {
						mCostObj.SetActive(false);
                    }
					bCanCompose = false;
				}
			}
			// Also runs when the scroll or source data were missing, leaving only the earlier
			// material checks in effect.
			mCompoundBtn.interactable = bCanCompose;
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		/// <summary>
		/// Returns the source HeroItem to the pool, destroys both detail views and detaches scroll
		/// and button listeners before the base cleanup.
		/// </summary>
		public override void OnDestroy()
		{
			if(mLeftSrcEquipItem != null)
			{
				API.CommonUI.PushHeroItem(mLeftSrcEquipItem);
				mLeftSrcEquipItem = null;
			}

			if(mLeftPropPanel != null)
			{
				mLeftPropPanel.OnDestroy();
				mLeftPropPanel = null;
			}

			if(mRightPropPanel != null)
			{
				mRightPropPanel.OnDestroy();
				mRightPropPanel = null;
			}

			if(mRightItemScroll != null)
			{
				mRightItemScroll.ClearCells();
				mRightItemScroll.RemoveEventListeners();
				mRightItemScroll = null;
			}

			if(mLeftItemScroll != null)
			{
				mLeftItemScroll.ClearCells();
				mLeftItemScroll.RemoveEventListeners();
				mLeftItemScroll = null;
			}

			if(mCloseBtn != null)
			{
				mCloseBtn.onClick.RemoveListener(OnClickCloseHandler);
				mCloseBtn = null;
			}

			if(mCompoundBtn != null)
			{
				mCompoundBtn.onClick.RemoveListener(OnClickCompoundHandler);
				mCompoundBtn = null;
			}
			

			base.OnDestroy();
		}

		private void OnClickCloseHandler()
		{
			DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
		}

		/// <summary>
		/// When auto-wear is set and both a general and a source card exist, the request also
		/// carries the general's UID and the source ID. The panel then closes in either case.
		/// </summary>
		private void OnClickCompoundHandler()
		{
			if(mSelCompriseInfo == null)
				return;
			
			HeroEquipDataService heroEquipDataService = API.DataService.Get<HeroEquipDataService>();
			if(heroEquipDataService == null)
				return;

			if(mGeneral != null && mSrcMatCard != null && mAutoWear)
			{
				heroEquipDataService.SendEquipCompoundMsg(mSelCompriseInfo.ID , mSelCompriseInfo.GetItem , mGeneral.strUID , mSrcMatCard.strID);
			}else
			{
				heroEquipDataService.SendEquipCompoundMsg(mSelCompriseInfo.ID , mSelCompriseInfo.GetItem);
			}

			OnClickCloseHandler();

		}

		/// <summary>
		/// Reads the HeroItem from slot 2 of the cell payload and opens its property detail.
		/// </summary>
		private void OnClickLeftMat(BubbleEventBase bEvent)
		{
			UIEvent uiEvent = bEvent as UIEvent;
			if(uiEvent.data != null && uiEvent.data.GetCount() >= 1)
			{
				HeroItem heroItem = uiEvent.data.GetObject(2) as HeroItem;
				if(heroItem != null)
					heroItem.OnShowPropDetail();
			}
		}

		/// <summary>
		/// Reads the cell data from slot 0 and the index from slot 1, applies the new way, then
		/// marks and refreshes the selection.
		/// </summary>
		private void OnClickPromWay(BubbleEventBase bEvent)
		{
			UIEvent uiEvent = bEvent as UIEvent;
			if(uiEvent.data != null && uiEvent.data.GetCount() >= 1)
			{
				ComEquipCellData cellData = uiEvent.data.GetObject(0) as ComEquipCellData;
				int nIndex = uiEvent.data.GetInt(1);
				if(cellData != null)
				{
					OnSelPromWay(cellData);
				}
				mRightItemScroll.SelectedIndex = nIndex;
				mRightItemScroll.RefreshCells();
			}
			//prpagate it to top.
			DispatchEvent(bEvent);
		}

		private Button mCloseBtn;
		private CButton mCompoundBtn;
		private SubPropPanel mLeftPropPanel;
		private SubPropPanel mRightPropPanel;
		private LoopHorizontalScrollRect mLeftItemScroll;
		private LoopHorizontalScrollRect mRightItemScroll;

		private HeroItem mLeftSrcEquipItem;			//合成前的装备

		private CText mCopperTxt;
		private CText mSilverTxt;
		private GameObject mConsumeObj;
		private GameObject mCostObj;
		private CText mTopTipTxt;
		private CText mEraTipTxt;
		
		private MaterialCard mSrcMatCard;
		private General mGeneral;
		private bool mAutoWear;
		private DEquItemCompriseInfo mSelCompriseInfo;
	}

	/// <summary>
	/// One row for the detail scrolls. Title and Desc rows carry text and an anchor, while the list
	/// constructor builds a Hero row holding generals.
	/// </summary>
	public class EquipDetailData
	{
		public EquipDetailData( Type t, string c, TextAnchor al = TextAnchor.UpperRight )
		{
			type = t;
			content = c;
			textAnchor = al;
		}

		public EquipDetailData( List<Civilization.GameLogic.ServerData.General> g ) 
		{
			type = Type.Hero;
			generals = g;
		}

		public Type type { get; private set; }
		public TextAnchor textAnchor { get; private set; }
		
		public string content { get; private set; }

		public List<Civilization.GameLogic.ServerData.General> generals { get; private set; }

		public enum Type
		{
			Title,
			Desc,
			Hero,
		}
		
	}
}
