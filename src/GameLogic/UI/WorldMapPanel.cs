/*
 * Shows a draggable, zoomable world map panel. OnStart binds the child widgets and registers the
 * fragment layer parents with API.MapTools. OnShow picks a start coordinate and sets Level, whose
 * setter calls ScaleMapTo to rebuild fragments, labels, the flag, the main-city tag and the march
 * lines for the new scale. Drags reported by DragableMap reach UpdateWindowCenter. At zoom above 1
 * it loads and drops fragments through MapFrameLoadHelper and a RefreshWindow, NextFrameCall,
 * NextShowCall chain; at lower zoom it does so directly. All placement is measured from mMapCenter
 * and mMapPos with API.MapTools.Scale, and OnHide detaches listeners and cancels pending frame
 * callbacks.
 */
using UnityEngine;
using System;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Tools;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using UnityEngine.UI.Extensions;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Rank;
using Civilization.GameLogic.Event;
using static Civilization.GameLogic.Define.ServerMsgDefine;
namespace Civilization.GameLogic.UI
{
	/// <summary>
	/// UI panel for the world map. It owns the widget references found in OnStart, the zoom level,
	/// the march-line table and the country rank paging object. All map positions are offsets from
	/// mMapCenter multiplied by API.MapTools.Scale, with the y axis flipped between data and UI
	/// space.
	/// </summary>
	public class WorldMapPanel : IPanel
	{
		/// <summary>
		/// The panel's events as its service listens for them (by uint): its prefab loaded.
		/// </summary>
		public enum WMEvent : uint
		{
		    WORLD_MAP_PREFAB_LOADED = 98001,
		}

		/// <summary>
		/// Casts the uint to int and forwards to the int-keyed overload, so WMEvent values can be
		/// passed without a cast at the call site.
		/// </summary>
		public void AddEventListener(uint type, Civilization.Launch.Delegate.OnBubbleEventHandler function)
		{
			AddEventListener((int)type, function);
		}

		/// <summary>
		/// Mirror of AddEventListener(uint): casts to int so the key matches the one used when the
		/// listener was added.
		/// </summary>
		public void RemoveEventListener(uint type, Civilization.Launch.Delegate.OnBubbleEventHandler function)
		{
			RemoveEventListener((int)type, function);
		}

        /// <summary>
        /// Passes the panel name and true to the IPanel base constructor; all widget setup happens
        /// later in OnStart.
        /// </summary>
        public WorldMapPanel()
            : base("WorldMapPanel", true)
        {
            
        }
		public override void OnStart ()
		{
			// The background mask is optional in the prefab, so the texture is only applied when
			// the child exists.
			mMask = GetChild<CRawImage>("Mask");
			if(mMask != null)
				API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);

			// MapDesc is fetched twice, once as its TweenTransform (slide animation) and once as
			// the raw GameObject.
			mMapDescPosTween = GetChild<TweenTransform>("MapDesc");
			mMapDesc = GetChild("MapDesc");
			mBtnShowDescTween = GetChild<TweenRotation>("MapDesc/btnShowDesc");
			mBtnShowDesc = GetChild<Button>("MapDesc/btnShowDesc");
			// Clicking the arrow button toggles the description panel through OnClickDescHandler,
			// which also drives mBtnShowDescTween.
			mBtnShowDesc.onClick.AddListener(OnClickDescHandler);

			mDragMapImage = GetChild<CRawImage>("Image/DragMap");
			mDragMapHandle = mDragMapImage.gameObject.GetComponent<DragableMap>();
			// DragableMap reports drag offsets through this handler. UpdateWindowCenter then
			// streams fragments in and out and marks that a drag happened before the next zoom.
			mDragMapHandle.SetOnMapCenterHandler = UpdateWindowCenter;

			mMapFragmentParent = GetChild("Image/DragMap/MapFragments");
			mDomainFragmentParent = GetChild("Image/DragMap/DomainFragments");
			mCountyFragmentParent = GetChild("Image/DragMap/CountyFragments");
			mTempFragmentParent = GetChild("Image/DragMap/TempFragments");
			// Both fog textures are loaded once here and passed to every AddTempTextureName call
			// when temporary fragments are placed at zoom above 1.
			mTempFogTexture = Helper.Asset.LoadAsset<Texture>(API.StringHelper.StringBuilder(ResourceDefine.ReLoad_Map_Effect_Path,"Fog"), null);
			mTempFogTextureAlpha = Helper.Asset.LoadAsset<Texture> (API.StringHelper.StringBuilder (ResourceDefine.ReLoad_Map_Effect_Path, "FogOcean"), null);
			mCityFragmentParent = GetChild("Image/DragMap/CityFragments");
			mProvinceFragmentParent = GetChild("Image/DragMap/ProvinceFragments");
			mWorldFragmentParent = GetChild("Image/DragMap/WorldFragments");
			mFogFragmentParent = GetChild("Image/DragMap/FogFragments");
			mCountrySideFraments = GetChild ("Image/DragMap/CountrySideFraments");
			mWorldFogFragmentParent = GetChild ("Image/DragMap/WorldFogFragments");
			
			mArmyLineParent = GetChild("Image/DragMap/armyLine");
			mTextTagsParent = GetChild("Image/DragMap/TextTags");
			mAttachParent = GetChild ("Image/DragMap/Attach");
			mTextModel = GetChild("Image/DragMap/TextTags/TextTag");
			mRegionNamesParent = GetChild("Image/DragMap/Attach/RegionName");
			mRegionModel = GetChild("Image/DragMap/Attach/RegionName/TextTag");
			mConnectTagParent = GetChild("Image/DragMap/ConnectTags");
			mConnectModel = GetChild("Image/DragMap/ConnectTags/Tag");

			// The whole drag map is also a button, so a plain click moves the position flag.
			// OnClickMapHandler ignores the click while a drag is in progress.
			mBtnImage = GetChild<Button>("Image/DragMap");
			mBtnImage.onClick.AddListener(OnClickMapHandler);

			mTextPos = GetChild<CText>("Position");
			mInputX = GetChild<CInputField>("InputX");
			mInputY = GetChild<CInputField>("InputY");

			mRivalButton = GetChild<Button>("RivalButton");
			mRivalButton.onClick.AddListener(OnClickRivalHandler);

			mAdminButton = GetChild<Button>("AdminButton");
			mAdminButton.onClick.AddListener(OnClickAdminHandler);
			mBtnGoto = GetChild<Button> ("Button");
			mBtnGoto.onClick.AddListener (OnClickGotoHandler);
			
			mBtnHome = GetChild<Button>("HomeButton");
			mBtnHome.onClick.AddListener(OnClickHomeHandler);

			mAdminToggle = GetChild<Toggle> ("AdminToggle");
			if(mAdminToggle != null)
			{
				mAdminToggle.onValueChanged.AddListener(OnToggleValueChange);
				// Setting isOn after the listener is attached means a value change runs
				// OnToggleValueChange, which shows or hides the domain fragment layer.
				mAdminToggle.isOn = true;
			}
			// The rank data object calls OnReciveRankListDataInfo with each resolved page of
			// alliance entries. Its Init is deferred to OnShow, after the list that receives the
			// entries has been created.
			m_countryRankData = new CountryRankData (OnReciveRankListDataInfo);
			m_rankScrollRect = GetChild <LoopVerticalScrollRect>("MapDesc/RankList/LoopVerticalScrollRect");
			// The rank list shows QUERY_AMOUNT (10) items per page. DragNewEndItemRankList
			// requests the next page when scrolling reaches the end.
			m_rankScrollRect.SetPageItemNum (QUERY_AMOUNT);
			m_rankScrollRect.SetNewEndDelegate (DragNewEndItemRankList);
			m_rankScrollRect.SetCellClass<WorldMapRankCell> ();

			txtNone = GetChild ("MapDesc/txtNone");
			txtNone.SetActive (false);

			toggleRank = GetChild<CToggleGroup>("MapDesc/CToogleGroup");
			toggleRank.OnNotifyToggleOnEvent.AddListener(OnToggleRankGroupChange);

			m_descList = GetChild ("MapDesc/DescList");
			m_rankList = GetChild ("MapDesc/RankList");

			mPointRect = GetChild<RectTransform>("Image/DragMap/point");

			mBtnClose = GetChild<Button>("close");
			mBtnClose.onClick.AddListener(OnClickCloseHandler);

			mSearchRectTrans = GetChild<RectTransform>("Left/Search/SearchList");

			//搜索泊位
			mSearchScrollRect = GetChild<LoopVerticalScrollRect>("Left/Search/SearchList/LoopVerticalScrollRect");
			if(mSearchScrollRect != null)
			{
				mSearchScrollRect.SetCellClass<WorldMapSearchCell>();
				mSearchScrollRect.AddEventListener(WorldMapSearchCell.ON_CLICK_POS, OnClickSearchItemPosHandler);
				mSearchScrollRect.AddEventListener(WorldMapSearchCell.ON_CLICK_NAME, OnClickSearchItemNameHandler);
			}

			//input field
			mSearchInputField = GetChild<CInputField>("Left/Search/InputSearch");
			if(mSearchInputField != null)
			{
				// Every edit of the search text schedules a search on a later frame rather than
				// searching inside the callback.
				mSearchInputField.onValueChanged.AddListener(OnChangeSearchName);
			}

			//挪动动画		
			mTweenSearchInput = GetChild<TweenRectTransPosition>("Left/Search/InputSearch");

			mBtnSearch = GetChild<Button>("Left/Search/BtnIcon");
			if(mBtnSearch != null)
			{
				mBtnSearch.onClick.AddListener(OnClickSearchBtnHandler);
			}

			mBtnPlus = GetChild<Button>("Left/imgPlusBg/ButtonPlus");
			mBtnPlus.onClick.AddListener(OnClickPlusHandler);

			mBtnMinus = GetChild<Button>("Left/imgMinusBg/ButtonMinus");
			mBtnMinus.onClick.AddListener(OnClickMinusHandler);

			mMainTag = GetChild<DragImage>("Image/DragMap/Attach/maintag");

			mCursur = GetChild("Image/DragMap/point/cursor");

			// The MapFilter group switches between country and personal display
			// (OnToggleGroupChange). SetFilterState also selects it programmatically when the zoom
			// crosses scale 1.
			toggleGroup = GetChild<CToggleGroup>("MapFilter");
			toggleGroup.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChange);
			
			mStrategicFilter = GetChild<CToggle> ("MapFilter/Strategic");
			if (mStrategicFilter!=null) {
				mStrategicFilter.onValueChanged.AddListener (OnStrategicToggleValueChange);
			}



			mPlayerFilter = GetChild<CToggle>("MapFilter/Player");

			// Must run before any Level change, because ScaleMapTo asks API.MapTools to create
			// fragments under these registered parents.
			SetParentTransform();
		}

		/// <summary>
		/// Cell event payload: slot 0 holds the MapSearchData and slot 1 holds the cell index. The
		/// cell is highlighted, the panel is closed, and WorldMap_GotoPos is sent with the result's
		/// nPos as x and y.
		/// </summary>
		void OnClickSearchItemPosHandler(BubbleEventBase bEvent)
		{
            
                UIEvent uiEvent = bEvent as UIEvent;

                if (uiEvent != null && uiEvent.data != null)
                {
                    MapTools.MapSearchData msData = uiEvent.data.GetObject(0) as MapTools.MapSearchData;
                    int index = uiEvent.data.GetInt(1);

                    if (mSearchScrollRect != null)
                    {
                        mSearchScrollRect.SelectedIndex = index;
                        mSearchScrollRect.RefreshCells();
                    }

                    if (msData != null)
                    {
                        VarStore varStore = VarStore.CreateVarStore();
                        varStore.AddInt(msData.nPos.x);
                        varStore.AddInt(msData.nPos.y);

                        // The panel is closed before the event is sent, so the world scene handles
                        // the jump with the map already dismissed.
                        API.UIService.Close<WorldMapPanelService>();

                        API.Event.Send(EventDefine.WorldMap_GotoPos, varStore);
                    }
                }
            
		}

		/// <summary>
		/// Same payload as the position handler, but the panel stays open and only the mini map is
		/// recentred on the result through GotoDesignatedPos.
		/// </summary>
		void OnClickSearchItemNameHandler(BubbleEventBase bEvent)
		{
            
                UIEvent uiEvent = bEvent as UIEvent;

                if (uiEvent != null && uiEvent.data != null)
                {
                    MapTools.MapSearchData msData = uiEvent.data.GetObject(0) as MapTools.MapSearchData;
                    int index = uiEvent.data.GetInt(1);

                    if (mSearchScrollRect != null)
                    {
                        mSearchScrollRect.SelectedIndex = index;
                        mSearchScrollRect.RefreshCells();
                    }

                    if (msData != null)
                    {
                        GotoDesignatedPos(msData.nPos.x, msData.nPos.y);
                    }
                }
            
		}

		
        /// <summary>
        /// Order matters here. The position fields and mMapCenter must be set before Level is
        /// assigned, because the Level setter calls ScaleMapTo, which positions everything relative
        /// to mMapCenter.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
		{
			base.OnShow ();

			// A fresh march-line table for each show. AddMarchPath depends on this dictionary
			// existing, so march lines can only be added after OnShow.
			marchPathsDic = new Dictionary<int, MarchLine> ();


			int wx = WorldMapManager.Instance.CurDataCoord.x;
			int wy = WorldMapManager.Instance.CurDataCoord.y;
			var worldAreaSerializer = API.Serial.GetSerializer<WorldAreaSerializer>();
			// When the ruins battle service is running and reports the current coordinate as
			// invisible, the map opens on world area 50505's X and Y instead (only if that area is
			// found).
			if(API.DataService.StateRunning<RuinsBattleDataService>() 
				&& API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(wx, wy)
				&& worldAreaSerializer != null)
			{
				WorldAreaInfo worldAreaInfo = worldAreaSerializer.GetWorldAreaInfo(50505);
				if (worldAreaInfo != null)
				{
					wx = worldAreaInfo.X;
					wy = worldAreaInfo.Y;
				}
			}
			
			// Fills the position text, the two input fields, mMapPos and pixels with the mini map
			// coordinate of the chosen data coordinate.
			InitPosition (wx,wy);

			API.MapTools.Init ();
			// mMapCenter is the fixed reference point that every fragment, tag, flag and march
			// line is offset from until the next OnShow.
			mMapCenter = WorldMapManager.Instance.DataCoordToMiniMap(wx, wy);

			// Starts at zoom level 1 (scale 1.1). The assignment triggers the full ScaleMapTo
			// rebuild.
			Level = 1;

			// The list is created before the rank request starts, because OnReciveRankListDataInfo
			// drops results while the list is null.
			m_countryRankListObjects = new List<object>();
			
			m_countryRankData.Init();
		}


		#region override
		/// <summary>
		/// Resets the description tween so the next show starts from the beginning of the
		/// animation. It then restores player-force display, clears the MapTools fragment state and
		/// removes the button, toggle and scroll listeners added in OnStart.
		/// </summary>
		public override void OnHide()
		{
			mShowDesc = false;
			mMapDescPosTween.ResetToBeginning();
			mBtnShowDescTween.ResetToBeginning();
			mBtnShowDescTween.enabled = false;
			mMapDescPosTween.enabled = false;

			// ShowPlayerForce(true) undoes any Country-mode hiding done by OnToggleGroupChange
			// before MapTools is cleared.
			API.MapTools.ShowPlayerForce(true);
			API.MapTools.Clear ();

			mDragMapImage = null;
			// Detaching the center handler stops drag callbacks from reaching UpdateWindowCenter
			// after the panel fields are nulled.
			mDragMapHandle.SetOnMapCenterHandler = null;
			mMapFragmentParent = null;
			mDomainFragmentParent = null;
			mCountyFragmentParent = null;
			mCityFragmentParent = null;
			mProvinceFragmentParent = null;
			mTextTagsParent = null;
			mTextModel = null;

			mBtnImage.onClick.RemoveListener(OnClickMapHandler);
			mBtnImage = null;


			mTextPos = null;
			mInputX = null;
			mInputY = null;

			mRivalButton.onClick.RemoveListener(OnClickRivalHandler);
			mRivalButton = null;

			mAdminButton.onClick.RemoveListener(OnClickAdminHandler);
			mAdminButton = null;

			mBtnGoto.onClick.RemoveListener(OnClickGotoHandler);
			mBtnGoto = null;

			mBtnHome.onClick.RemoveListener(OnClickHomeHandler);
			mBtnHome = null;


			mAdminToggle.onValueChanged.RemoveListener(OnToggleValueChange);
			mAdminToggle = null;

			mPointRect = null;

			mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
			mBtnClose = null;


			mBtnPlus.onClick.RemoveListener(OnClickPlusHandler);
			mBtnPlus = null;


			mBtnMinus.onClick.RemoveListener(OnClickMinusHandler);
			mBtnMinus = null;


			mMainTag = null;

			mCursur = null;

			if(mSearchInputField != null)
			{
				mSearchInputField.onValueChanged.RemoveListener(OnChangeSearchName);
				mSearchInputField = null;
			}

			if (mBtnSearch != null)
				mBtnSearch.onClick.RemoveListener(OnClickSearchBtnHandler);


			if(mSearchScrollRect != null)
			{
				mSearchScrollRect.ClearCells(false);
				mSearchScrollRect.RemoveEventListeners();
				mSearchScrollRect = null;
			}

			if (m_countryRankListObjects != null) {
				m_countryRankListObjects.Clear ();
				m_countryRankListObjects = null;
			}
			if (m_countryRankData != null) {
				// Destroy unsubscribes the rank object from OnReceiveRankChange, so no rank data
				// arrives after hide.
				m_countryRankData.Destroy ();
				m_countryRankData = null;
			}

			if(toggleGroup != null)
			{
				toggleGroup.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupChange);
				toggleGroup = null;
			}

			if(toggleRank != null)
			{
				toggleRank.OnNotifyToggleOnEvent.RemoveListener(OnToggleRankGroupChange);
				toggleRank = null;
			}

			if (mStrategicFilter != null) {
				mStrategicFilter.onValueChanged.RemoveListener (OnStrategicToggleValueChange);
				mStrategicFilter = null;
			}

			// Removes every deferred callback this panel may have queued (refresh, fragment load,
			// show, filter), so none runs against nulled fields.
			API.NextFrame.Remove (RefreshWindow);
			API.NextFrame.Remove (NextFrameCall);
			API.NextFrame.Remove (NextShowCall);
			API.NextFrame.Remove (OnNextSetFilterState);
			mapFrameLoadHelper.ClearData ();

			base.OnHide();
		}

		/// <summary>
		/// After the base teardown, unused assets such as the fragment textures created for this
		/// panel are unloaded.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			//释放图片
			Helper.Asset.UnloadUnusedAssets();
		}

		#endregion
		/// <summary>
		/// True while the description panel is expanded. OnClickDescHandler flips it and picks the
		/// tween direction from it.
		/// </summary>
		private bool mShowDesc = true;
		private TweenRotation mBtnShowDescTween;
		private TweenTransform mMapDescPosTween;
		private GameObject mMapDesc;

		private Button mBtnShowDesc;
		private Button mBtnImage;

		/// <summary>
		/// Scale last applied by ScaleMapTo. The next call divides the new scale by it to get
		/// scaleDelta for rescaling existing offsets.
		/// </summary>
		private float originScale = 1f;
		#region

		private CRawImage mDragMapImage;
		private DragableMap mDragMapHandle;

		/// <summary>
		/// Set by UpdateWindowCenter on every drag. ScaleMapTo then keeps the current screen centre
		/// in view when zooming and clears the flag.
		/// </summary>
		private bool mIsDragBeforeScale = false;

		RectTransform mPointRect;

		GameObject mMapFragmentParent;
		GameObject mDomainFragmentParent;
		GameObject mCountyFragmentParent;
		GameObject mAttachParent;
		GameObject mTempFragmentParent;
		Texture mTempFogTexture;
		Texture mTempFogTextureAlpha;
		GameObject mCityFragmentParent;
		GameObject mProvinceFragmentParent;
		GameObject mWorldFragmentParent;
		GameObject mFogFragmentParent;
		GameObject mWorldFogFragmentParent;
		GameObject mCountrySideFraments;

		/// <summary>
		/// Coordinates deferred fragment loading during drags at zoom above 1. It uses flags for a
		/// running frame call, a first-drag marker and a queue of later drags.
		/// </summary>
		MapFrameLoadHelper mapFrameLoadHelper = new MapFrameLoadHelper();

		GameObject mArmyLineParent;
		GameObject mTextTagsParent;
		GameObject mTextModel;
		GameObject mRegionNamesParent;
		GameObject mRegionModel;
		GameObject mConnectTagParent;
		GameObject mConnectModel;
		CRawImage mMask;
		#endregion
		#region
		/// <summary>
		/// Reference-counted wrapper for one drawn march path. Several MarchInfo objects with the
		/// same pathUniqueId share one line, and the line object is destroyed only when the last
		/// user releases it.
		/// </summary>
		private class MarchLine
		{
			public MarchInfo data;
			public CLineRenderer line;
			/// <summary>
			/// Starts at 1 from the constructor. Each UseRef adds one, and Release destroys the
			/// line when the count drops to 0 or below.
			/// </summary>
			private int refCount;
			
			public MarchLine()
			{
				UseRef();
			}
			
			public void UseRef()
			{
				refCount++;
			}
			
			/// <summary>
			/// Returns true when this release destroyed the line, which tells RemoveMarchPath to
			/// drop the dictionary entry. Example: two adds for the same path give a count of 2, so
			/// the first remove returns false and the second returns true.
			/// </summary>
			public bool Release()
			{
				refCount--;
				if (refCount <= 0)
				{
					Destroy();
					return true;
				}
				return false;
			}
			
			private void Destroy()
			{
				data = null;
				
				if (line != null)
					MonoBehaviour.Destroy(line.gameObject);
			}
		}
		#endregion

		//------------------------------------------------------------------------

		Button mRivalButton;
		Button mAdminButton;

		Toggle mAdminToggle;

		Button mBtnClose;
		Texture2D texture2d;

		Button mBtnGoto;
		Button mBtnHome;

		CText mTextPos;
		CInputField mInputX;
		CInputField mInputY;

		/// <summary>
		/// Mini map coordinate at the centre of the map content, set in OnShow. Fragments and tags
		/// are all placed relative to it.
		/// </summary>
		IntVector2 mMapCenter;

		/// <summary>
		/// Mini map coordinate currently marked by the position flag, kept in step with the X and Y
		/// input fields.
		/// </summary>
		IntVector2 pixels;

		TweenRectTransPosition mTweenSearchInput;
		CInputField mSearchInputField;
		LoopVerticalScrollRect mSearchScrollRect;
		RectTransform mSearchRectTrans;



		//搜索相关
		Button mBtnSearch;


		Button mBtnPlus;
		Button mBtnMinus;


		DragableMap mDragbleMap;

		DragImage mMainTag;

		GameObject mCursur;

		CToggle mStrategicFilter;
		CToggle mPlayerFilter;
		CToggleGroup toggleGroup;
		CToggleGroup toggleRank;
		GameObject txtNone;
		GameObject m_descList;
		GameObject m_rankList;
		LoopVerticalScrollRect m_rankScrollRect;
		/// <summary>
		/// Page size for the rank list, used both for the scroll view and for deciding when to
		/// request the next page.
		/// </summary>
		const int QUERY_AMOUNT = 10;
		/// <summary>
		/// Index of the last rank page requested by scrolling. It starts at 0 and is incremented by
		/// DragNewEndItemRankList.
		/// </summary>
		int mQueryPage = 0;
		CountryRankData m_countryRankData;
		List<object> m_countryRankListObjects;

		/// <summary>
		/// Row of the alliance rank list. It shows the rank number, the alliance name and a colour
		/// swatch.
		/// </summary>
		class WorldMapRankCell : ScrollCellBase {
			CText textNum;
			CImage imageColor;
			CText txtAllianceName;
			
			public override void Init () {
				
				textNum = GetChild<CText> ("Contry/imgColor/txtNum");
				imageColor = GetChild<CImage> ("Contry/imgColor");
				txtAllianceName = GetChild<CText> ("Contry/txtAllianceName");
			}
			
			public override void SetData (object value) {
				base.SetData (value);
				
				AllianceRankInfo_Union data = value as AllianceRankInfo_Union;
				if(data != null)
				{
					textNum.text = data.nRankID.ToString();
					txtAllianceName.text = data.strName;
					// An nColor of -1 leaves the swatch colour as it is; any other value is looked
					// up through AllianceService.
					if (imageColor != null && data.nColor != -1)
						imageColor.color = API.DataService.Get<AllianceService>().GetAllianceClrByID(data.nColor);
				}
			}
		}

		/// <summary>
		/// Pages the global alliance rank list named union_rank_list. It issues requests through
		/// API.Rank and parses OnReceiveRankChange events into AllianceRankInfo_Union items.
		/// totalItem serves both as the next rank to request and as the key recorded in pages.
		/// </summary>
		private class CountryRankData : RankData
		{
			readonly static string NAME = "union_rank_list";
			/// <summary>
			/// The base receives the record name, the result callback and a page count of 10. The
			/// event subscription made here is removed in Destroy.
			/// </summary>
			public CountryRankData (OnReciveRankInfo recivefunc) : base(NAME, recivefunc, 10)
			{
				API.Event.Add (EventDefine.OnReceiveRankChange, OnRankReceive);
			}
			
			public override void Init ()
			{
				base.Init ();
				// Requests start from the first item: totalItem 1 is passed to CheckRequest with
				// 3.
				totalItem = 1;
				CheckRequest (totalItem, 3);				
			}
			
			public override void Destroy ()
			{
				API.Event.Remove (EventDefine.OnReceiveRankChange, OnRankReceive);
				
				base.Destroy ();
			}
			
			protected override void QueryData ()
			{
				// Each start index is requested at most once. It is recorded in pages only when
				// GetGlobalRank reports the request was sent, and the zero-based offset is
				// totalItem - 1, so totalItem 1 asks from offset 0.
				if (pages.ContainsKey (totalItem) == false && API.Rank.GetGlobalRank (RECORDNAME, totalItem-1, PAGE_COUNT))
				{
					pages [totalItem] = true;
				}
			}
			
			/// <summary>
			/// Event layout used here: int at 1 is the result code, string at 2 the list name, then
			/// start, end and a success flag at 3 to 5, and the entry count from 6. Only code 5 for
			/// this list with at least 7 values and success 1 is parsed.
			/// </summary>
			private void OnRankReceive (ObjectEvent oEvent)
			{
				if (oEvent != null)
				{
					VarStore data = oEvent.data;
					if (data != null)
					{
						int code = data.GetInt (1);
						string name = data.GetString (2);
						if (name.Equals (NAME)
						    && data.GetCount () >= 7
						    && code == 5)
						{
							int p = 3;
							int start = data.GetInt (p++);
							int end = data.GetInt (p++);
							int success = data.GetInt (p++);
							if (success == 1)
							{
								// p is 6 at this point, so parsing begins at the entry count. The
								// post-increment has no effect on the value passed.
								OnResolveRankData (data, start, end, p++);
							}
						}
					}
				}
			}
			
			/// <summary>
			/// Accepts data only for a start index that this object requested. Each entry takes
			/// three slots: a skipped value, the info string, then another skipped value. Ranks are
			/// numbered consecutively from start, for example start 11 with 3 entries gives rank
			/// ids 11, 12 and 13.
			/// </summary>
			private void OnResolveRankData (VarStore data, int start, int end, int p)
			{
				if (pages.ContainsKey (start) && pages [start])
				{
					int count = data.GetInt (p++);
					AllianceRankInfoBase rankInfo;
					List<object> items = new List<object>();
					string v1 = string.Empty;
					for(int i = 0; i < count; i++)
					{
						rankInfo = new AllianceRankInfo_Union();
						rankInfo.nRankID = start++;
						p++;
						v1 = data.GetString(p++);
						// An empty info string skips the entry but still advances totalItem, so
						// the next request offset moves past it.
						if (!string.IsNullOrEmpty(v1))
						{
							rankInfo.info(v1);
							// The first entry whose nRankNobility is 0 or 1 ends parsing. That
							// entry is neither added nor counted, and the entries parsed before it
							// are still delivered.
							if(rankInfo.nRankNobility == 0 || rankInfo.nRankNobility == 1)
							{
								break;
							}
							items.Add(rankInfo);
						}
						p++;
						totalItem++;
					}
					if (m_onReciveRankInfo != null)
						m_onReciveRankInfo (items);
				}
			}
			
			
		}
		int ilevel;
		/// <summary>
		/// Zoom level from 0 to 2. Setting it pushes the level to API.MapTools, rescales the map
		/// and toggles the zoom buttons at the ends of the range.
		/// </summary>
		private int Level
		{
			get
			{
				return ilevel;
			}
			set
			{
				ilevel = value;
				API.MapTools.Level = ilevel;

                // Level 0 gives scale 0.25, level 1 gives 1.1 and level 2 gives 2. Any other value
                // keeps 1.
                float scale = 1f;
                if (ilevel == 0)
                {
                    scale = 0.25f;
                }
                else if (ilevel == 1)
                {
                    scale = 1.1f;
                }
                else if(ilevel == 2)
                {
                    scale = 2f;
                }

                ScaleMapTo(scale);



                // Nudges the army-line and attachment layers to the right by a per-level amount.
                // Level 0 leaves whatever offset was set before.
                SetParentOffset(ilevel);

                // The cursor is counter-scaled so it keeps its size while the point container
                // grows with the map. At level 0 the cursor is scaled by 4 and the point rect by
                // 0.25.
                mCursur.transform.localScale = Vector3.one * (1/scale);
                mPointRect.transform.localScale = Vector3.one * scale;

                // Minus is disabled at level 0 and plus at level 2, which keeps Level inside 0 to
                // 2 through the buttons.
                if (ilevel == 0)
                {
                    mBtnMinus.interactable = false;

                }
                else
                {
                    mBtnMinus.interactable = true;
                }
                if (ilevel == 2)
                {
                    mBtnPlus.interactable = false;
                }
                else
                {
                    mBtnPlus.interactable = true;
                }
			}
		}

		/// <summary>
		/// Drawn march lines keyed by MarchInfo.pathUniqueId.
		/// </summary>
		private Dictionary<int , MarchLine> marchPathsDic;


		/// <summary>
		/// Example: level 2 moves both layers to local x 15, y 0 and z 0.
		/// </summary>
		void SetParentOffset(int level)
        {

            if (level == 1)
            {
                Vector3 fix = new Vector3(8, 0f, 0f);
                mArmyLineParent.transform.localPosition = fix;
                mAttachParent.transform.localPosition = fix;

            }else if(level == 2)
            {
                Vector3 fix = new Vector3(15, 0f, 0f);
                mArmyLineParent.transform.localPosition = fix;
                mAttachParent.transform.localPosition = fix;
            }
        }
		//设置parent 节点
		void SetParentTransform()
		{

			//世界地区
			API.MapTools.SetParentTrans (MapTools.MapLevel.WOLRD, mWorldFragmentParent.transform);
			// Each MapTools fragment level gets its own parent layer. SetAreaParentActive later
			// shows or hides these layers per zoom level.
			API.MapTools.SetParentTrans (MapTools.MapLevel.PROVINCE, mProvinceFragmentParent.transform);
			API.MapTools.SetParentTrans (MapTools.MapLevel.CITY, mCityFragmentParent.transform);
			API.MapTools.SetParentTrans (MapTools.MapLevel.COUNTY, mCountyFragmentParent.transform);

			API.MapTools.SetParentTrans (MapTools.MapLevel.SIDE,mCountrySideFraments.transform);
			API.MapTools.SetParentTrans (MapTools.MapLevel.WORLDFOG,mWorldFogFragmentParent.transform);

		}

		//清除子节点的贴图片
		void ClearChildTextures(GameObject parent)
		{
			// GetComponentsInChildren also returns the parent's own CRawImage, so a raw image on
			// the parent itself would be destroyed too.
			var rawImages = parent.GetComponentsInChildren<CRawImage>();
			foreach(var item in rawImages)
			{
				if(item!=null)
				{
					UnityEngine.GameObject.Destroy(item.gameObject);
				}
			}
		}

        /// <summary>
        /// Full rebuild for a new scale. It cancels pending drag loads, rescales the current offset
        /// and clamps it with LimitDeltaVect. It then derives the data centre and recreates the
        /// area texts, region names, connect tags and map fragments around it.
        /// </summary>
        void ScaleMapTo(float scale = 2.0f)
        {
            // Drifting is switched off before the layout is rebuilt for the new scale.
            mDragMapHandle.CanDrift = false;
            API.MapTools.ClearScalePart();

            // Pending drag refreshes were computed for the old scale, so they are dropped together
            // with the load helper's queue.
            API.NextFrame.Remove(RefreshWindow);
            API.NextFrame.Remove(NextFrameCall);
            API.NextFrame.Remove(NextShowCall);

            mapFrameLoadHelper.ClearData();

            // Example: going from level 1 (scale 1.1) to level 2 (scale 2) gives scaleDelta of
            // about 1.818, so a flag at anchored x 55 moves to x 100.
            float scaleDelta = scale / originScale;

            originScale = scale;

            IntVector2 centerData;

            Vector2 uiDeltaPosition = Vector2.zero;

            // After a drag, the screen centre in map space is used so the zoom keeps the visible
            // centre in place. Otherwise the zoom is around the map centre.
            if (mIsDragBeforeScale == true)
            {
                uiDeltaPosition = -GetScreenCenterDelta();
                mIsDragBeforeScale = false;
            }
            else
            {
                uiDeltaPosition = Vector2.zero;
            }

            uiDeltaPosition.x *= scaleDelta;
            uiDeltaPosition.y *= scaleDelta;


            Vector2 limitUIPos = Vector2.zero;
            // LimitDeltaVect clamps the offset to the map bounds for this scale and writes the
            // resulting anchored position into limitUIPos.
            API.MapTools.LimitDeltaVect(ref uiDeltaPosition, ref limitUIPos, API.MapTools.LimitVec, mMapCenter, scale, mDragMapHandle);

            mDragMapImage.rectTransform.anchoredPosition = limitUIPos;

            // Example: mMapCenter (400, 300), clamped offset (20, -10) and scale 2 give centerData
            // (390, 295).
            centerData.x = (int)(mMapCenter.x - uiDeltaPosition.x / scale);
            centerData.y = (int)(mMapCenter.y + uiDeltaPosition.y / scale);

            mDragMapHandle.scale = scale;
            API.MapTools.Scale = scale;

            // Area ids visible around centerData at this level are recorded as the old set first,
            // so later drag updates only create or remove the difference.
            List<int> intersectAreaIds = API.MapTools.GetWorldAreaIdByClearFog(centerData, Level, true);

            API.MapTools.AddOldCityIDs(intersectAreaIds);

            for (int i = 0; i < intersectAreaIds.Count; i++)
            {
                API.MapTools.CreateWorldAreaInfoText(mMapCenter, intersectAreaIds[i], mTextModel, mTextTagsParent.transform, Level);
            }

            List<int> worldTextIds = API.MapTools.GeWorldTextIdByClearFog(centerData);
            API.MapTools.AddOldRegionIDs(worldTextIds);
            for (int i = 0; i < worldTextIds.Count; i++)
            {
                API.MapTools.CreateRegionNameText(mMapCenter, worldTextIds[i], mRegionModel, mRegionNamesParent.transform);
            }

            //连通控制点信息
            List<int> elementIDs = API.MapTools.GeConnectElementIDsByClearFog(centerData);
            API.MapTools.AddOldConnectIDs(elementIDs);
            for (int i = 0; i < elementIDs.Count; i++)
            {
                API.MapTools.CreateConnectTags(mMapCenter, elementIDs[i], mConnectModel, mConnectTagParent.transform);
            }

            mPointRect.anchoredPosition = mPointRect.anchoredPosition * scaleDelta;

            bool bUpdateCityText = false;
            // Above scale 1 the small fragments are used: temporary fog placeholders plus 256
            // textures. At scale 1 or below, 1024 big fragments are drawn, together with their
            // world-fog side textures.
            if (scale > 1)
            {
                List<int> fragements = API.MapTools.MapFragmentNumbers(centerData);
                API.MapTools.AddOldFragments(fragements);

                API.MapTools.AddOldFragments_temp(fragements);

                for (int i = 0; i < fragements.Count; i++)
                {
                    int fragIndex = fragements[i];
                    API.MapTools.AddTempTextureName(mMapCenter, fragIndex, mTempFragmentParent.transform, mProvinceFragmentParent.transform, mTempFogTexture, mTempFogTextureAlpha);
                    API.MapTools.CreateAreaFragmentTexture(mMapCenter,fragIndex, (MapTools.MapLevel)Level, ResourceDefine.AREAFRAGINDEX, 256);
                }

                // bUpdateCityText ends up true only in the scale 1 or below branch. SetFilterState
                // uses it as the world-level flag.
                bUpdateCityText = false;

                API.MapTools.SetOutObjectHide();
            }
            else
            {
                List<int> fragements = API.MapTools.MapBigFragmentNumbers(centerData, API.MapTools.Scale);
                API.MapTools.AddOldFragments(fragements);

                for (int i = 0; i < fragements.Count; i++)
                {
                    int fragIndex = fragements[i];
                    API.MapTools.CreateAreaFragmentTexture(mMapCenter, fragIndex, MapTools.MapLevel.WORLDFOG, ResourceDefine.AREA_BIG_SIDE_FRAGINDEX, 1024);
                    API.MapTools.CreateAreaFragmentTexture(mMapCenter, fragIndex, (MapTools.MapLevel)Level, ResourceDefine.AREABIGFRAGINDEX, 1024);
                }

                bUpdateCityText = true;
            }
            //重新设置全部节点显示状态
            SetAreaParentActive();

            //设置主城标志
            UpdateMainTagPos();

            //重新设置军队路线
            UpdateMarchScale();

            // The filter switch is deferred through API.NextFrame with the argument 5 instead of
            // running during the rebuild, and OnHide removes it if it is still pending.
            var varStore = VarStore.CreateVarStore();
            varStore.AddBool(bUpdateCityText);

            API.NextFrame.Add(5, OnNextSetFilterState, varStore);
        }

        /// <summary>
        /// Level 0 shows only the world and world-fog layers and hides the filters and connect
        /// tags. Levels 1 and 2 show the detailed layers, with connect tags following the strategic
        /// toggle.
        /// </summary>
        void SetAreaParentActive()
        {
            if (API.MapTools.Level == 0)
            {
                mCountrySideFraments.SetActive(false);
                mCountyFragmentParent.SetActive(false);
                mCityFragmentParent.SetActive(false);
                mProvinceFragmentParent.SetActive(false);
                mFogFragmentParent.SetActive(false);
                mWorldFogFragmentParent.SetActive(true);

                mWorldFragmentParent.SetActive(true);
                mStrategicFilter.gameObject.SetActive(false);
                mPlayerFilter.gameObject.SetActive(false);
                mConnectTagParent.gameObject.SetActive(false);

            }
            else if (API.MapTools.Level == 1 || API.MapTools.Level == 2)
            {
                mCountrySideFraments.SetActive(true);
                mCountyFragmentParent.SetActive(true);
                mCityFragmentParent.SetActive(true);
                mProvinceFragmentParent.SetActive(true);
                mFogFragmentParent.SetActive(true);
                mWorldFogFragmentParent.SetActive(false);

                mWorldFragmentParent.SetActive(false);
                mPlayerFilter.gameObject.SetActive(true);
                mStrategicFilter.gameObject.SetActive(true);
                mConnectTagParent.gameObject.SetActive(mStrategicFilter.isOn);
            }
        }

        /// <summary>
        /// Reads back the single bool queued by ScaleMapTo and applies it as the filter state.
        /// </summary>
        void OnNextSetFilterState(VarStore varStore)
        {
            if(varStore != null)
            {
                bool bUpdateCityText = varStore.GetBool();
                
                SetFilterState(bUpdateCityText);
            }
        }

        private void OnStrategicToggleValueChange(CToggle t)
		{
			mConnectTagParent.gameObject.SetActive (t.isOn);
		}


		private ShowType mShowType = ShowType.Personal;

		/// <summary>
		/// ShowType only changes on a real switch. Index 1 (Personal) shows player forces according
		/// to the toggle state, and index 0 (Country) hides them.
		/// </summary>
		private void OnToggleGroupChange(CToggle toggle)
		{
			if(toggle.ToggleIndex == 1)
			{
				if(mShowType == ShowType.Country)
				{
					mShowType = ShowType.Personal;

					API.MapTools.ShowPlayerForce(toggle.isOn);
				}
			}
			else if(toggle.ToggleIndex == 0)
			{
				if(mShowType == ShowType.Personal)
				{
					mShowType = ShowType.Country;

					API.MapTools.ShowPlayerForce(false);
				}
			}
		}

		/// <summary>
		/// Starts true, so the first SetFilterState(false) from opening at level 1 selects the
		/// personal filter and the description tab.
		/// </summary>
		bool bFilterState = true;
		/// <summary>
		/// Acts only when the state changes. World level selects the country filter and the rank
		/// tab (indices 0 and 1); otherwise it selects the personal filter and the description tab
		/// (1 and 0).
		/// </summary>
		void SetFilterState(bool isWorldLevel)
		{
			if (bFilterState != isWorldLevel) {

				if (isWorldLevel) {

					toggleGroup.SelectedIndex(0);
					toggleRank.SelectedIndex(1);


				} else {

					toggleGroup.SelectedIndex(1);
					toggleRank.SelectedIndex(0);

				}

				bFilterState = isWorldLevel;
			}
		}





		/// <summary>
		/// Appends each new page and refills the scroll view with the whole accumulated list, so
		/// earlier pages stay visible.
		/// </summary>
		void OnReciveRankListDataInfo(List<object> item)
		{
			if(m_countryRankListObjects!=null)
			{
				for (int i = 0; i < item.Count; i++) {
					m_countryRankListObjects.Add (item [i]);
				}
				m_rankScrollRect.SetObjectsToFill(new System.Collections.ArrayList(m_countryRankListObjects.ToArray()));
				m_rankScrollRect.RefreshCells ();
				
			}	
		}
		void DragNewEndItemRankList(int newItemIndex)
		{
			// Example: on page 0, reaching item index 10 (10 × 1) increments the page to 1 and
			// calls CheckRequest(1, 10). Index 20 then requests page 2.
			if (newItemIndex >= QUERY_AMOUNT * (mQueryPage + 1))
			{
				mQueryPage ++;
				m_countryRankData.CheckRequest(mQueryPage,QUERY_AMOUNT);
			}
		}


		/// <summary>
		/// Index 0 shows the description list. Index 1 shows the rank list, or the txtNone
		/// placeholder when no rank entries have arrived yet.
		/// </summary>
		void OnToggleRankGroupChange(CToggle toggle)
		{
			if (toggle.ToggleIndex == 0) {
				m_descList.SetActive(true);
				m_rankList.SetActive(false);
				txtNone.SetActive(false);
			}else if (toggle.ToggleIndex == 1) {
				if (m_countryRankListObjects.Count > 0) {
					m_descList.SetActive(false);
					m_rankList.SetActive(true);
					txtNone.SetActive(false);
				} else {
					m_descList.SetActive(false);
					m_rankList.SetActive(false);
					txtNone.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Converts a data coordinate to mini map space and uses it as both the reference position
		/// (mMapPos) and the flag position (pixels).
		/// </summary>
		void InitPosition (int dataX, int dataY)
		{
			IntVector2 miniMapCoord = WorldMapManager.Instance.DataCoordToMiniMap (dataX, dataY);

			mTextPos.text = API.Text.GetUIString("WorldMapPanel_Postion",miniMapCoord.x,miniMapCoord.y);
			
			mInputX.text = miniMapCoord.x.ToString ();
			mInputY.text = miniMapCoord.y.ToString ();
			
			mMapPos.x = miniMapCoord.x;
			mMapPos.y = miniMapCoord.y;

			pixels.x = miniMapCoord.x;
			pixels.y = miniMapCoord.y;
		}

        /// <summary>
        /// Recentres on the player's main city after converting its data coordinate to mini map
        /// space.
        /// </summary>
        private void GoToMainCity()
        {
            IntVector2 home = WorldMapManager.Instance.DataCoordToMiniMap(API.Role.MainCityPos.x, API.Role.MainCityPos.y);
            GotoDesignatedPos(home.x, home.y);

        }

        /// <summary>
        /// Moves the map so that the mini map point (x, y) sits at the centre, clamped to the map
        /// bounds. It then runs the same streaming as a drag and places the flag on the point.
        /// </summary>
        void GotoDesignatedPos(int x, int y)
        {
            //将目标点，移至最中心点
            Vector2 deltaPos = -API.MapTools.GetUIPosByDataPos(new Vector2(x, y), mMapCenter.ToFloat());

            //约束移动范围
            Vector2 mapCenterData = Vector2.zero;
            API.MapTools.LimitDeltaVect(ref deltaPos, ref mapCenterData, API.MapTools.LimitVec, mMapCenter, API.MapTools.Scale, null);

            mDragMapImage.rectTransform.anchoredPosition = mapCenterData;
            // Passing the clamped position through UpdateWindowCenter loads fragments for the new
            // view and sets the drag-before-zoom flag.
            UpdateWindowCenter(mapCenterData);

            UpdataFlagPosByCoordPos(new Vector2(x, y));
        }
		
		private Vector2 mMapPos = Vector2.zero;

		/// <summary>
		/// Flag offset from the map centre in UI units. Example: pixels (410, 290), centre (400,
		/// 300) and scale 2 give (20, 20).
		/// </summary>
		Vector2 PointPosDelta()
		{
			Vector2 flagPos = Vector2.zero;

			flagPos.x = (pixels.x - mMapCenter.x) * API.MapTools.Scale;
			flagPos.y = -(pixels.y - mMapCenter.y) * API.MapTools.Scale;

			return flagPos;
		}

		/// <summary>
		/// Same offset rule as PointPosDelta, applied to the main city's mini map coordinate.
		/// </summary>
		Vector2 MainTagPosDelta()
		{
			Vector2 tagPos = Vector2.zero;

			//主城坐标
			IntVector2 home = WorldMapManager.Instance.DataCoordToMiniMap(API.Role.MainCityPos.x,API.Role.MainCityPos.y);

			tagPos.x = (home.x - mMapCenter.x) * API.MapTools.Scale;
			tagPos.y = -(home.y - mMapCenter.y) * API.MapTools.Scale;

			return tagPos;
		}

		//更新主城标志位置
		void UpdateMainTagPos()
		{
			// Example: home (420, 280), centre (400, 300) and scale 2 place the tag at (40, 40).
			Vector2 tagPos;

			//主城坐标
			IntVector2 center = mMapCenter;
			IntVector2 home = WorldMapManager.Instance.DataCoordToMiniMap(API.Role.MainCityPos.x,API.Role.MainCityPos.y);

			// This uses mMapCenter, the centre the map fragments are placed around.
			tagPos.x = (home.x - center.x) * API.MapTools.Scale;
			tagPos.y = -(home.y - center.y) * API.MapTools.Scale;

			mMainTag.rectTransform.anchoredPosition = tagPos;
		}

        /// <summary>
        /// Returns the current world coordinate converted to mini map space, as a Vector2.
        /// </summary>
        Vector2 UpdateTestTagPos()
        {

            IntVector2 centerPos = WorldMapManager.Instance.DataCoordToMiniMap(WorldMapManager.Instance.CurDataCoord.x, WorldMapManager.Instance.CurDataCoord.y);

            return new Vector2(centerPos.x , centerPos.y);
        }

		#region 输入框 搜索
		void OnClickSearchBtnHandler()
		{
			SwitchSearchState();
		}

        /// <summary>
        /// Chooses the direction of the next search toggle. It flips only when the tween, input
        /// field and result list are all present.
        /// </summary>
        bool mbIsSearched = true;
        /// <summary>
        /// When the flag is set, the input tween plays in reverse, the result list is hidden and
        /// focus is dropped. Otherwise the tween plays forward, the list is shown and the field is
        /// focused.
        /// </summary>
        void SwitchSearchState()
        {
            if (mTweenSearchInput != null && mSearchInputField != null && mSearchRectTrans != null)
            {
				mTweenSearchInput.gameObject.SetActive(true);
				if (mbIsSearched)
                {
                    mTweenSearchInput.PlayReverse();
					mSearchRectTrans.gameObject.SetActive(false);

                    mSearchInputField.DeactivateInputField();
                }
                else
                {
                    mTweenSearchInput.PlayForward();
					mSearchRectTrans.gameObject.SetActive(true);
                    mSearchInputField.ActivateInputField();
                }

                mbIsSearched = !mbIsSearched;
            }
        }

        void OnChangeSearchName(string arg0)
        {
            API.NextFrame.Add(1, NextFrameSearch, null);
        }

        /// <summary>
        /// Returns early when the panel has been hidden. Each result is logged as name and position
        /// before the list is filled.
        /// </summary>
        void NextFrameSearch(VarStore var)
        {
            if (mSearchInputField == null)
                return;

            List<MapTools.MapSearchData> mTargets = API.MapTools.SearchInMap(mSearchInputField.text);

            // The list height grows by 40 per visible result, capped at 8 rows. Example: 3 results
            // give 3 × 40 + 5 = 125, 12 results give 8 × 40 + 15 = 335, and no results give 0.
            int maxItemCount = 8;

            for (int i = 0; i < mTargets.Count; i++)
            {
                LogHelper.Log(API.StringHelper.StringBuilder(mTargets[i].strName, "\t", mTargets[i].nPos.x, ",", mTargets[i].nPos.y));
            }

            mSearchScrollRect.SetObjectsToFill(new System.Collections.ArrayList(mTargets.ToArray()));
            mSearchScrollRect.RefreshCells();

            if (mSearchRectTrans != null)
            {
                int itemCount = mTargets.Count;

                if (itemCount > maxItemCount)
                {
                    itemCount = maxItemCount;
                }

                float tHeight = 0.0f;
                if (mTargets.Count <= 0)
                {
                    tHeight = 0f;
                }
                else if (mTargets.Count <= maxItemCount)
                {
                    tHeight = (itemCount * 40 + 5);
                }
                else
                {
                    tHeight = (itemCount * 40 + 15);
                }

                mSearchRectTrans.sizeDelta = new Vector2(mSearchRectTrans.sizeDelta.x, tHeight);
            }

        }
        #endregion

        #region 按钮回掉
        /// <summary>
        /// Expanding enables both tweens before playing them forward. Collapsing only plays them in
        /// reverse and leaves them enabled.
        /// </summary>
        private void OnClickDescHandler()
        {

            if(!mShowDesc)
            {
                mShowDesc = true;

                mMapDescPosTween.enabled = true;
                mMapDescPosTween.PlayForward();

                mBtnShowDescTween.enabled = true;
                mBtnShowDescTween.PlayForward();
            }
            else
            {
                mShowDesc = false;
                mMapDescPosTween.PlayReverse();

                mBtnShowDescTween.PlayReverse();
            }

        }

        /// <summary>
        /// The Level setter handles the rescale. The plus button is disabled at level 2, so this
        /// does not go past it through the UI.
        /// </summary>
        private void OnClickPlusHandler()
        {
            Level++;
        }

        private void OnClickMinusHandler()
        {
            Level--;
        }

        private void OnClickRivalHandler()
        {        
        }

        private void OnToggleValueChange(bool isOn)
        {
            if (mDomainFragmentParent != null)
            {
                mDomainFragmentParent.SetActive(isOn);
            }
        }

        private void OnClickAdminHandler()
        {       
        }

        private void OnClickHomeHandler()
        {       
            GoToMainCity();
        }

        /// <summary>
        /// Jumps the world view to the mini map coordinate typed into the two input fields. The
        /// panel closes and WorldMap_GotoPos is sent with the converted data coordinate.
        /// </summary>
        private void OnClickGotoHandler()
        {
            if (mInputX == null || mInputY == null)
            {
                return;
            }

            // -1 marks a field that failed to parse, so typing -1 is handled the same as
            // non-numeric text and shows the InvalidCharacter message.
            int x = -1;
            int y = -1;

            string strX = mInputX.text;
            string strY = mInputY.text;

            strX = strX.Trim();

            int nValue;
            if (int.TryParse(strX, out nValue))
            {
                x = nValue;
            }

            strY = strY.Trim();

            if (int.TryParse(strY, out nValue))
            {
                y = nValue;
            }

            if (x == -1 || y == -1)
            {
                string str = "InvalidCharacter";
                API.CommonUI.ShowMsgBox(str);
                return;
            }

            // Values outside 0 to 8192 on either axis reset both coordinates to 0. For example,
            // input (9000, 50) becomes (0, 0).
            if (x < 0 || x > 8192 || y < 0 || y > 8192)//说明不是小地图坐标，直接清0
            {
                x = 0;
                y = 0;
            }

            IntVector2 posData = WorldMapManager.Instance.MiniMapCoordToData(new IntVector2(x, y));

            int wx = posData.x;
            int wy = posData.y;
            // While the player is in the island survival state, a target the ruins battle service
            // reports as invisible is replaced by the main city position.
            if (API.Role.IslandSurviveState == ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
            {
                var runningBattleService = API.DataService.Get<RuinsBattleDataService>();
                if (runningBattleService != null && runningBattleService.InvisiblePosInfo(wx, wy))
                {
                    wx = API.Role.MainCityPos.x;
                    wy = API.Role.MainCityPos.y;
                }
            }

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(wx);
            varStore.AddInt(wy);

            API.UIService.Close<WorldMapPanelService>();

            API.Event.Send(EventDefine.WorldMap_GotoPos, varStore);
            
        }

        private void OnDragOverHandler(Vector2 pos)
        {
            UpdateFlagPos(pos);
        }

        /// <summary>
        /// A click that ends a drag is ignored so dragging does not move the flag. An open search
        /// panel is collapsed by any map click.
        /// </summary>
        private void OnClickMapHandler()
        {
            if(mDragMapHandle.bDragging)
            {
                return;
            }

            UpdateFlagPos(Input.mousePosition);


            //失去搜索聚焦
            if(mbIsSearched)
            {
                SwitchSearchState();
            }
        }
        #endregion

        

        /// <summary>
        /// Returns the screen centre converted into the drag map image's local space. ScaleMapTo
        /// negates it to get the offset to keep centred.
        /// </summary>
        Vector2 GetScreenCenterDelta()
        {
            Vector2 screenCenter = Vector2.zero;

            screenCenter.x = (float)Screen.width / 2f;
            screenCenter.y = (float)Screen.height / 2f;

            Vector3 centerPos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(mDragMapImage.canvas.transform as RectTransform, screenCenter, mDragMapImage.canvas.worldCamera, out centerPos))
            {
                centerPos = mDragMapImage.transform.InverseTransformPoint(centerPos);
            }

            return (Vector2)centerPos;
        }

        /// <summary>
        /// Converts a screen point to the drag map's local space through the canvas camera. The
        /// flag only moves when that conversion succeeds.
        /// </summary>
        void UpdateFlagPos(Vector2 screenPos)
        {
            Vector3 pos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(mDragMapImage.canvas.transform as RectTransform, screenPos,  mDragMapImage.canvas.worldCamera, out pos))
            {
                pos = mDragMapImage.transform.InverseTransformPoint(pos);

                UpdataFlagPosByRectPos(pos);
            }
        }

        void UpdataFlagPosByRectPos(Vector2 rectPos)
        {
            mPointRect.anchoredPosition = rectPos;

            Vector2 posv2 = mPointRect.anchoredPosition;

            // Inverse of the flag offset. Example: mMapPos (400, 300), scale 2 and offset (20,
            // -10) give (410, 305). Each term is truncated to an int separately.
            int x = (int)mMapPos.x + (int)(posv2.x / API.MapTools.Scale);
            int y = (int)mMapPos.y - (int)(posv2.y / API.MapTools.Scale);

            mTextPos.text = API.Text.GetUIString("WorldMapPanel_Postion", x, y);
            mInputX.text = x.ToString();
            mInputY.text = y.ToString();

            pixels.x = x;
            pixels.y = y;
        }

        /// <summary>
        /// Places the flag on a mini map coordinate. It updates the text, the inputs and pixels,
        /// then sets the anchored offset from mMapPos with y flipped.
        /// </summary>
        void UpdataFlagPosByCoordPos(Vector2 coordPos)
        {
            int x = (int)coordPos.x;
            int y = (int)coordPos.y;

            mTextPos.text = API.Text.GetUIString("WorldMapPanel_Postion", x, y);

            mInputX.text = x.ToString();
            mInputY.text = y.ToString();

            pixels.x = x;
            pixels.y = y;


            // Example: coordinate (410, 305) with mMapPos (400, 300) and scale 2 gives an anchored
            // position of (20, -10).
            float newFlagPosX = (float)(coordPos.x - mMapPos.x) * API.MapTools.Scale;
            float newFlagPosY = (float)(mMapPos.y - coordPos.y) * API.MapTools.Scale;
            mPointRect.anchoredPosition = new Vector2(newFlagPosX, newFlagPosY);

        }

        #region 拖动处理

        /// <summary>
        /// Drag handler. It converts the drag offset into a data centre, then adds fragments that
        /// entered the view and removes those that left. At scale 1 or below this happens
        /// immediately; above 1, full textures are loaded through the frame helper.
        /// </summary>
        void UpdateWindowCenter(Vector2 deltaVec)
        {
			mIsDragBeforeScale = true;

			// Example: deltaVec (10, 0) gives mapCenterUI of about (7.071, -7.071). With
			// mMapCenter (400, 300) and scale 2 the data centre becomes (396, 303).
			float mScale = 0.35355f;
			Vector2 mapCenterUI;
			mapCenterUI.x = (deltaVec.x - deltaVec.y) * mScale * 2f;
			mapCenterUI.y = -(deltaVec.x + deltaVec.y) * mScale * 2f;

            IntVector2 mapCenterData;
            mapCenterData.x = (int)(mMapCenter.x - mapCenterUI.x / API.MapTools.Scale);
            mapCenterData.y = (int)(mMapCenter.y - mapCenterUI.y / API.MapTools.Scale);

            // Above scale 1, temporary placeholder fragments are swapped in and out at once, while
            // the real 256 textures are loaded later.
            if (API.MapTools.Scale > 1)
            {
                List<int> fragements = API.MapTools.MapFragmentNumbers(mapCenterData);
                List<int> newFragments_temp = API.MapTools.GetNewMapFragments_Temp(fragements);
                if (newFragments_temp.Count > 0)
                {
                    for (int i = 0; i < newFragments_temp.Count; i++)
                    {
                        int fragIndex = newFragments_temp[i];
                        
                        API.MapTools.AddTempTextureName(mMapCenter, fragIndex, mTempFragmentParent.transform, mProvinceFragmentParent.transform, mTempFogTexture, mTempFogTextureAlpha);
                  }
                }

                // Temporary fragments that left the view are removed. The current set is stored as
                // the old temp set only when something was removed.
                List<int> outDic_temp = API.MapTools.GetOutMapFragments_Temp(fragements);
                if (outDic_temp.Count > 0)
                {
                    for (int i = 0; i < outDic_temp.Count; i++)
                    {
                        int fragIndex = outDic_temp[i];
                        API.MapTools.RemoveTempDic(fragIndex, true); 

                    }
                    API.MapTools.AddOldFragments_temp(fragements);
                }


                // The first drag starts a frame load directly. Later drags are queued as
                // DragCallClass entries, so only one RefreshWindow chain runs at a time.
                if (! mapFrameLoadHelper.mIsNotFirstDrag)
                {
                    mapFrameLoadHelper.mIsNotFirstDrag = true;                 
                    mapFrameLoadHelper.AddBeginFrame(deltaVec, RefreshWindow);
                }
                else
                {
                    MapFrameLoadHelper.DragCallClass DragCall = new MapFrameLoadHelper.DragCallClass();
                    DragCall.mDragCall = new MapFrameLoadHelper.DragBeginCall(mapFrameLoadHelper.AddBeginFrame);
                    DragCall.mVec2 = deltaVec;
                    DragCall.mFrameCall = RefreshWindow;
                    mapFrameLoadHelper.AddCallQueue(DragCall);
                }

               

            }
            else
            {
                List<int> fragements = new List<int>();

                fragements = API.MapTools.MapBigFragmentNumbers(mapCenterData, API.MapTools.Scale);
                List<int> newFragments = API.MapTools.GetNewMapFragments(fragements);

                // The old fragment set is replaced only when something was added or removed, so an
                // unchanged view leaves the bookkeeping untouched.
                bool bIsUpdateAreaIDs = false;
                if (newFragments.Count > 0)
                {
                    bIsUpdateAreaIDs = true;
                    for (int i = 0; i < newFragments.Count; i++)
                    {
                        int fragIndex = newFragments[i];                
                        API.MapTools.CreateAreaFragmentTexture( mMapCenter, fragIndex, (MapTools.MapLevel)Level, ResourceDefine.AREABIGFRAGINDEX, 1024);


                        API.MapTools.CreateAreaFragmentTexture(mMapCenter, fragIndex, MapTools.MapLevel.WORLDFOG, ResourceDefine.AREA_BIG_SIDE_FRAGINDEX, 1024);
                    }
                }

                List<int> outDic = API.MapTools.GetOutMapFragments(fragements);
                if (outDic.Count > 0)
                {
                    bIsUpdateAreaIDs = true;

                    for (int i = 0; i < outDic.Count; i++)
                    {
                        int fragIndex = outDic[i];

                        API.MapTools.RemoveOutAreaFragment(fragIndex);

                    }
               
                }

                if (bIsUpdateAreaIDs)
                {
                    API.MapTools.AddOldFragments(fragements);
                }
            }
        }

        //更新地区名(做记录，优化时间)
        void UpdateRegionName(IntVector2 center)
        {
            // Creates name labels only for region ids not already shown. The stored old set is
            // updated only when new ids appeared; labels that left the view are not removed here.
            if (mRegionModel != null && mRegionNamesParent != null)
            {
                List<int> worldTextIds = API.MapTools.GeWorldTextIdByClearFog(center);


                bool bIsUpdateRegionIDs = false;

                List<int> newRegionIDs = API.MapTools.GetNewRegionIDs(worldTextIds);
                if(newRegionIDs.Count > 0)
                {
                    bIsUpdateRegionIDs = true;
                    for (int i = 0; i < newRegionIDs.Count; i++)
                    {
                        API.MapTools.CreateRegionNameText(mMapCenter,newRegionIDs[i], mRegionModel, mRegionNamesParent.transform);
                    }
                }

                if (bIsUpdateRegionIDs)
                {
                    API.MapTools.AddOldRegionIDs(worldTextIds);
                }

            }
        }

        //更新连通控制点标签(做记录，优化时间)
        void UpdateConnectTag(IntVector2 center)
        {
            
            // Unlike region names, connect tags that left the view are removed as well as new ones
            // created, and the old set is stored whenever either happened.
            List<int> elementIDs = API.MapTools.GeConnectElementIDsByClearFog( center);

            bool bIsUpdateAreaIDs = false;


            List<int> newConnectIDs = API.MapTools.GetNewConnectIDs(elementIDs);
            if(newConnectIDs.Count > 0)
            {
                bIsUpdateAreaIDs = true;

                for (int i = 0; i < newConnectIDs.Count; i++)
                {
                    API.MapTools.CreateConnectTags(mMapCenter, newConnectIDs[i], mConnectModel, mConnectTagParent.transform);
                }
            }

            List<int> outConnectIDs = API.MapTools.GetOutConnectIDs(elementIDs);
            if (outConnectIDs.Count > 0)
            {
                bIsUpdateAreaIDs = true;
                for (int i = 0; i < outConnectIDs.Count; i++)
                {
                    API.MapTools.RemoveConnectTag(outConnectIDs[i]);
                    
                }
            }

            if (bIsUpdateAreaIDs)
            {
                API.MapTools.AddOldConnectIDs(elementIDs);
            }
            
        }



		void DrawAllArea(ref Texture2D texture)
		{
			Dictionary<ushort,Area> areaList = WorldMapManager.Instance.GetAllAreas();
			foreach(Area area in areaList.Values)
			{
				if(area == null || area.index == 0)
					continue;

				List<IntVector2> edgePointList = area.GetOutEdgePoints();
				
				
				for(int i = 0; i < edgePointList.Count; i ++)
				{
					IntVector2 tempPoint = edgePointList[i];
					tempPoint = WorldMapManager.Instance.DataCoordToMiniMap(tempPoint.x, tempPoint.y);
					
					texture.SetPixel(tempPoint.x,  texture2d.height - tempPoint.y, new Color(0.0f,0.0f,0.0f,1.0f));
				}
			}
		}

      

        /// <summary>
        /// Closing goes through UIService, which leads to OnHide running the teardown.
        /// </summary>
        void OnClickCloseHandler()
        {
            API.UIService.Close<WorldMapPanelService>();
        }



        void DrawDomainColor(List<IntVector2> vEdgePoints, Color color)
		{
			for(int i = 0; i < vEdgePoints.Count; i ++)
			{
				IntVector2 tempPoint = vEdgePoints[i];
				tempPoint = WorldMapManager.Instance.DataCoordToMiniMap(tempPoint.x, tempPoint.y);
				
				texture2d.SetPixel(tempPoint.x, texture2d.height - tempPoint.y, color);
			}
		}

        /// <summary>
        /// Only the player's own marches that are not in the stay sub-state get a line. A path id
        /// already drawn just gains a reference instead of a second line.
        /// </summary>
        public void AddMarchPath(MarchInfo march)
        {
            if (march != null && march.relation == MarchInfo.Relation.REL_TYPE_SELF && march.subMarchState != SubMarchState.PURPOSE_SUB_TYPE_STAY)
            {
                // In the island survival state, a march whose first point the ruins battle service
                // reports as invisible is not drawn.
                if (API.Role.IslandSurviveState == ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER)
                {
                    var runningBattleService = API.DataService.Get<RuinsBattleDataService>();
                    if (runningBattleService != null)
                    {
                        if (march.points != null && march.points.Length>0 && runningBattleService.InvisiblePosInfo((int)march.points[0].x, (int)march.points[0].y))
                            return;
                    }
                }
                int uid = march.pathUniqueId;
                MarchLine marchLine;
                if (marchPathsDic.TryGetValue(uid, out marchLine))
                {
                    marchLine.UseRef();
                }
                else
                {
                    // Points are converted to UI positions relative to mMapCenter. The line object
                    // is parented with worldPositionStays false, so those local coordinates are
                    // used as they are under the army-line layer.
                    Vector2[] pathVector3s = GetPathVector3(march.points);
                    
                    GameObject lineObj = new GameObject(uid.ToString());
                    
                    CLineRenderer line = lineObj.AddComponent<CLineRenderer>();
                    line.color = Color.green;
                    line.SetSprite(AtlasManager.Instance.GetAtlas("WorldMap"), "white_forward_ui");
                    line.ImproveResolution = ResolutionMode.PerSegment;
                    line.UseNativeSize = true;
                    line.Points = pathVector3s;
                    lineObj.gameObject.layer = LayerMask.NameToLayer("UI");
                    lineObj.transform.SetParent(mArmyLineParent.transform, false);
                    
                    MarchLine marchLine1 = new MarchLine();
                    marchLine1.line = line;
                    marchLine1.data = march;
                    marchPathsDic.Add(uid, marchLine1);
                }
            }
        }

        /// <summary>
        /// Releases one reference for the march's path. The entry is removed only when that release
        /// destroyed the line.
        /// </summary>
        public void RemoveMarchPath(MarchInfo march)
        {
            if (march != null)
            {
                if (march.relation == MarchInfo.Relation.REL_TYPE_SELF)
                {
                    int uid = march.pathUniqueId;
                    MarchLine marchLine;
                    if (marchPathsDic != null && marchPathsDic.TryGetValue(uid, out marchLine))
                    {
                        if (marchLine != null)
                        {
                            if (marchLine.Release())
                                marchPathsDic.Remove(uid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Level 0 hides the army-line layer. Other levels show it and recompute every line's
        /// points from its stored MarchInfo, after ScaleMapTo has set the new Scale.
        /// </summary>
        void UpdateMarchScale()
        {
            if (API.MapTools.Level != 0)
            {
                if(mArmyLineParent != null)
                {
                    if(mArmyLineParent.activeSelf == false)
                        mArmyLineParent.SetActive(true);
                }

                if (marchPathsDic != null)
                {
                    foreach (MarchLine marchLine in marchPathsDic.Values)
                    {
                        if (marchLine != null )
                        {
                            marchLine.line.Points = GetPathVector3(marchLine.data.points);
                        }
                    }
                }
            }
            else
            {
                if(mArmyLineParent != null)
                {
                    if (mArmyLineParent.activeSelf == true)
                        mArmyLineParent.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Maps each data point to a UI position around mMapCenter. A null path yields an empty
        /// array.
        /// </summary>
        Vector2[] GetPathVector3(Vector2[] paths)
        {
            if (paths != null)
            {
                Vector2 center = mMapCenter.ToFloat();

                Vector2[] pathV3 = new Vector2[paths.Length];
                for (int i = 0; i < paths.Length; i++)
                {
                    Vector2 pos = API.MapTools.GetUIPosByDataPos(paths[i], center);

                 

                    pathV3[i] = pos;
                }
                return pathV3;
            }

            return new Vector2[0];
        }
		#endregion

		/// <summary>
		/// Runs for a queued drag above scale 1. It reads the drag offset (floats 0 and 1) and the
		/// helper key (int 2), recomputes the data centre, and schedules a texture load for each
		/// new fragment keyed by the current frame.
		/// </summary>
		private void RefreshWindow(VarStore var)
		{
		
			mapFrameLoadHelper.mIsHasFramCallNow = true;
			mapFrameLoadHelper.mIsOverItem = false;
			// Time.frameCount groups the loads scheduled by this refresh under one key for the
			// helper.
			int key = Time.frameCount;
			
			Vector2 deltaVec = Vector2.zero;
			deltaVec.x = var.GetFloat (0);
			deltaVec.y = var.GetFloat (1);
			int xfKey = var.GetInt (2);

			
			Vector2 mapCenterUI;
			mapCenterUI.x = (deltaVec.x - deltaVec.y) * 0.35355f * 2f;
			mapCenterUI.y = -(deltaVec.x + deltaVec.y) * 0.35355f * 2f;
			
			IntVector2 mapCenterData;
			mapCenterData.x = (int)(mMapCenter.x - mapCenterUI.x / API.MapTools.Scale); 
			mapCenterData.y = (int)(mMapCenter.y - mapCenterUI.y / API.MapTools.Scale); 
			
			
			List<int> fragements = new List<int> ();
			fragements = API.MapTools.MapFragmentNumbers (mapCenterData); 
			List<int> beginNewIndex = API.MapTools.GetNewMapFragments (fragements);
			bool bIsUpdateAreaIDs = false;
			if (beginNewIndex.Count > 0) {
				for (int i = 0; i < beginNewIndex.Count; i++) {
					int fragIndex = beginNewIndex [i];
					mapFrameLoadHelper.AddResLoadNum(fragIndex, ref bIsUpdateAreaIDs, NextFrameCall,key);
				}
				
				// When any load was queued, NextShowCall is registered to run after them and
				// finishes the update. If none was queued, the item counts as finished here.
				if (bIsUpdateAreaIDs) {
					mapFrameLoadHelper.AddLastFrameAction(fragements,NextShowCall,key,mapCenterData);
				} else {
					mapFrameLoadHelper.mIsOverItem = true;
				}
				
			} else {
				mapFrameLoadHelper.mIsOverItem = true;
				// With no new fragments, city tags, region names and connect tags are refreshed at
				// once for the new centre.
				API.MapTools.UpdateCityTags (mapCenterData, mMapCenter, mTextModel, mTextTagsParent, Level, true);
				UpdateRegionName (mapCenterData);
				UpdateConnectTag (mapCenterData);
			}
			
			mapFrameLoadHelper.RemoveKeyNum (xfKey);
			// When nothing is pending, the running flag is cleared and the helper's queue is
			// advanced with RemoveCallQueue, which keeps drags processed one at a time.
			if (mapFrameLoadHelper.mIsOverItem && !bIsUpdateAreaIDs) {
				mapFrameLoadHelper.mIsHasFramCallNow = false;
				mapFrameLoadHelper.RemoveCallQueue();
			}
		}
		
		/// <summary>
		/// Deferred per-fragment load. It creates the 256 texture for the fragment index in slot 0
		/// at the current level.
		/// </summary>
		private void NextFrameCall(VarStore var)
		{
			int fragIndex = var.GetInt (0);
			int key = var.GetInt (1);
			API.MapTools.CreateAreaFragmentTexture(mMapCenter, fragIndex, (MapTools.MapLevel)Level, ResourceDefine.AREAFRAGINDEX, 256);
		}
		
		/// <summary>
		/// Final step of a refresh chain. It removes fragments that left the view, records the
		/// current set, clears the helper's busy state, advances its queue, then refreshes the tags
		/// for the stored data centre.
		/// </summary>
		private void NextShowCall(VarStore var)
		{
			int key = var.GetInt (0);
			List<int> fragments = var.GetObject(1) as List<int>;
			int xfKey = var.GetInt (2);
			IntVector2 mapCenterData = (IntVector2)var.GetObject (3);
			List<int> outDic = API.MapTools.GetOutMapFragments (fragments);
			if(outDic != null && outDic.Count > 0)
			{
				for(int i = 0 ; i < outDic.Count; i++)
				{
					int outKey = outDic[i];
					API.MapTools.RemoveOutAreaFragment(outKey);
					mapFrameLoadHelper.RemoveKeyNum(outKey);
				}
			}
			
			API.MapTools.AddOldFragments (fragments);
			mapFrameLoadHelper.RemoveKeyNum (key);
			mapFrameLoadHelper.mIsOverItem = true;
			mapFrameLoadHelper.mIsHasFramCallNow = false;
			mapFrameLoadHelper.RemoveCallQueue();
			if (mTextModel != null && mTextTagsParent != null) {
				API.MapTools.UpdateCityTags (mapCenterData, mMapCenter, mTextModel, mTextTagsParent, Level, true);
			}
			UpdateRegionName (mapCenterData);
			UpdateConnectTag (mapCenterData);
		}

        /// <summary>
        /// Asset load callback. It replaces the temporary fog texture only when the loaded asset is
        /// a Texture.
        /// </summary>
        void OnLoadFogTextureComplete(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
        {
            Texture texture = oAsset as UnityEngine.Texture;

            if (texture != null)
            {
                mTempFogTexture = texture;
            }
        }

        private enum ShowRank
        {
            Desc = 0,
            Rank = 1,
        }

        /// <summary>
        /// Country hides player forces and Personal shows them (see OnToggleGroupChange). Personal
        /// is the initial value.
        /// </summary>
        private enum ShowType
        {
            Country = 0,
            Personal = 1,
        }

    }
} 
