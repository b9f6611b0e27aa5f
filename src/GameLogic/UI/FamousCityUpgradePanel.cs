/*
 * Shows the upgrade screen for a world city building, with its current and next-level stats, its
 * resource costs, an era requirement and an upgrade button. OnStart finds the child widgets,
 * registers the cell types for the two scroll lists and seeds mLevelUpData with three stat rows.
 * OnShow reads a WorldBuildInfo and a resource dictionary from the VarStore, then ShowLevelInfo
 * sets the button state and the countdown. It then picks one of two data tables by city type; each
 * path fills the Next values and the cost list, then the Current values, then the effect list. The
 * button bubbles either CLICK_UPGRADE, after bSatisfyConditions passes on mList, or
 * CLICK_CANCELUPGRADE, depending on the UpGrading flag that ShowLevelInfo and OnUpgradeTimer keep.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.EventSystems;
using CText = UnityEngine.UI.Extends.CText;

namespace Civilization.GameLogic.UI
{
	public class FamousCityUpgradePanel : IPanel
    {
        /// <summary>
        /// Event ids bubbled to the parent from OnClickCButtonHandler; each carries an empty
        /// VarStore, so the receiver must already know which building is shown.
        /// </summary>
        public const int CLICK_UPGRADE = 1001;
        public const int CLICK_CANCELUPGRADE = 1002;
        
        private Button mClose;
        /// <summary>
        /// Cost rows of the level last shown; ShowNextWonderInfo and ShowNextFortInfo replace it,
        /// and bSatisfyConditions reads it when the button is clicked.
        /// </summary>
        private List<ResLoopScrollItemData> mList = new List<ResLoopScrollItemData>();
        //升级效果属性名
        private Dictionary<int, BuildLevelUpEffect> mLevelUpData = new Dictionary<int, BuildLevelUpEffect>();


        private CText mNameLevel;
        private CText mNextLevel;
        private CText mDes;
        private LoopScrollRect mLoopScrollRect;
        private Button mCButton;
        private CText mNeedTimer;
        private CText mTile;
        private CRawImage mLeftIcon;// 左上角的Icon;
        private CText mCButtonText;
        private LoopScrollRect UpgradeEffect;
        /// <summary>
        /// True while the building's UpgradeTime is still ahead of server time; it decides which of
        /// the two click events the button sends.
        /// </summary>
        private bool UpGrading;
        /// <summary>
        /// Set only in OnShow; the Show methods dereference it without a null check, so they must
        /// run after OnShow has assigned it.
        /// </summary>
        private WorldBuildInfo mbuilInfo;
        /// <summary>
        /// Key of the single countdown timer this panel owns; it is destroyed before a new one is
        /// created and again in OnDestroy, so two countdowns never run for the same key.
        /// </summary>
        private readonly string mStrTimeId = "FamousCityUpgradeTime";
        /// <summary>
        /// Amounts the player holds, keyed by the same item id as the upgrade cost entries; OnShow
        /// replaces it, and if the cast there fails it becomes null and no cost rows are built.
        /// </summary>
        private Dictionary<int, ResourceInfo> ResDic = new Dictionary<int, ResourceInfo>();
        
        public FamousCityUpgradePanel(): base("FamousCityUpgradePanel", true)
        {
        } 

        /// <summary>
        ///MiracleTextures接口
        /// </summary>
        /// <value>The miracle textures.</value>
        private MiracleTexturesSerializer MiracleTextures
        {
            // Lazily fetches the serializer on first use and caches it in _MiracleTextures, so
            // later reads reuse the same instance.
            get
            {
                if (_MiracleTextures == null)
                {
                    _MiracleTextures = API.Serial.GetSerializer<MiracleTexturesSerializer>();
                }
                return _MiracleTextures;
            }
        }

        private MiracleTexturesSerializer _MiracleTextures;

        /// <summary>
        /// Looks up widgets by path under the panel; BindCallBack has to come after the two
        /// LoopScrollRect lookups because it skips any that are still null.
        /// </summary>
        public override void OnStart()
        {
            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            mNameLevel = GetChild<CText>("NameLevel");
            mNextLevel = GetChild<CText>("CanLevel/NextLevel");
            mDes = GetChild<CText>("Des");
            UpgradeEffect = GetChild<LoopScrollRect>("CanLevel/UpgradeEffect");

            mLoopScrollRect = GetChild<LoopScrollRect>("CanLevel/LoopScrollRect");
            mCButton = GetChild<Button>("CanLevel/CButton");
            mCButtonText = GetChild<CText>("CanLevel/CButton/Text");
            mNeedTimer = GetChild<CText>("CanLevel/CButton/Timer");
            mTile = GetChild<CText>("Tile");
            mLeftIcon = GetChild<CRawImage>("Left/Icon");
            mCButton.onClick.AddListener(OnClickCButtonHandler);
            BindCallBack();
            InitLevelUpInfo();
        }

        /// <summary>
        /// 不可更改顺序
        /// </summary>
        private void InitLevelUpInfo()
        {
            // Cleared first so a repeated call does not throw on Add with an existing key. Keys 0,
            // 1 and 2 are hard-coded by ShowNextWonderInfo, ShowNextFortInfo and ShowCurFortInfo:
            // 0 is soldier level, 1 soldier count, 2 the building value.
            mLevelUpData.Clear();
            BuildLevelUpEffect amryLvl = new BuildLevelUpEffect();
            amryLvl.PropName = API.Text.GetUIString("UIAmryLvl");
            mLevelUpData.Add(0, amryLvl);

            BuildLevelUpEffect amryCnt = new BuildLevelUpEffect();
            amryCnt.PropName = API.Text.GetUIString("UIAmryCnt");
            mLevelUpData.Add(1, amryCnt);

            BuildLevelUpEffect buildValue = new BuildLevelUpEffect();
            // Row 2 takes its Current from BuildTotalValue and its Next from the upgrade table's
            // CurrentDuration.
            buildValue.PropName = API.Text.GetUIString("UIFortPanel003"); ;
            mLevelUpData.Add(2, buildValue);
        }

        private void OnClickCButtonHandler()
        {
            if (!UpGrading)
            {
                string strNotice = string.Empty;
                // strNotice receives a UI string key, not display text; it is translated when
                // shown just below.
                bool bsatisfy = bSatisfyConditions(ref strNotice);
                if (!bsatisfy)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString(strNotice), SystemType.Text);
                    return;
                }
                VarStore var = VarStore.CreateVarStore();
                DispatchEvent(new BubbleEvent(FamousCityUpgradePanel.CLICK_UPGRADE, var));
            }
            else
            {
                VarStore var = VarStore.CreateVarStore();
                DispatchEvent(new BubbleEvent(FamousCityUpgradePanel.CLICK_CANCELUPGRADE, var));
            }
        }

        private void OnClickCloseHandler()
        {
            this.DispatchEvent(new BubbleEvent((int)EventDefine.ClosePanel, null));
        }

        //判断升级条件是否满足
        private bool bSatisfyConditions(ref string strNotice)
        {
            // Rows in SATISFY are passed over and the first GET_MORE row fails with "UILessRes";
            // any other state neither passes nor fails. For rows [SATISFY, GET_MORE, era] the
            // result is false; a null or empty list returns true.
            if (mList != null && mList.Count > 0)
            {
                ResLoopScrollItemData info = null;
                for (int i = 0; i < mList.Count; i++)
                {
                    info = mList[i]; if (info == null) continue;
                    if (info.State == UPGRADEITEM_STATE.SATISFY)
                        continue;

                    if (info.State == UPGRADEITEM_STATE.GET_MORE)
                    {
                        strNotice = "UILessRes";
                        return false;
                    }
                }
            }
            return true;
        }

        private void BindCallBack()
        {
            //Object pool.
            if (UpgradeEffect != null)
            {
                // Registers the cell type the scroll list creates when it fills; this must happen
                // before SetObjectsToFill is used.
                UpgradeEffect.SetCellClass<BuildLevelUpEffectCell>();
            }

            //Object pool.
            if (mLoopScrollRect != null)
            {
                // Cost rows are drawn by ResLoopScroll cells.
                mLoopScrollRect.SetCellClass<ResLoopScroll>();
                mLoopScrollRect.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Clears both lists and drops the references; afterwards the Show methods skip the list
        /// refreshes because they test these fields for null.
        /// </summary>
        private void UnBindCallBack()
        {
            if (mLoopScrollRect != null)
            {
                mLoopScrollRect.ClearCells();
                mLoopScrollRect = null;
            }

            //升级效果属性（如升级后兵力加10%）
            if (UpgradeEffect != null)
            {
                UpgradeEffect.ClearCells();
                UpgradeEffect = null;
            }
        }

        private void ShowLevelInfo()
        {
            // Removes any countdown left from an earlier show, so reopening the panel does not
            // stack a second timer on the same key.
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(mStrTimeId))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mStrTimeId);
            }
            // Remaining upgrade time, passed to ConvertSecondToDate as seconds. Example:
            // UpgradeTime 1000 with server time 940 gives 60, so the panel enters the upgrading
            // state and counts down from 60; 0 or less means idle.
            long restTime = mbuilInfo.UpgradeTime - API.GameTime.GetServerTimestamp;
            if (restTime > 0)
            {
                UpGrading = true;
                Image cButtonImage = mCButton.GetComponent<Image>();
                // While upgrading, the Button component is disabled and its image grayed; the idle
                // branch below turns it back on and restores white.
                mCButton.enabled = false;
                if (cButtonImage != null)
                    cButtonImage.color = Color.gray;
                if (mCButtonText != null)
                    mCButtonText.text = API.Text.GetUIString("FortUpgradePanel4");
                if (mNeedTimer != null)
                {
                    mNeedTimer.text = API.Tools.ConvertSecondToDate(restTime);
                    // The countdown is created only when the timer text exists; OnUpgradeTimer
                    // then receives the remaining count on each tick.
                    Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mStrTimeId, restTime, OnUpgradeTimer, null);
                }
            }
            else
            {
                UpGrading = false;
                mCButton.enabled = true;
                Image cButtonImage = mCButton.GetComponent<Image>();
                if (cButtonImage != null)
                    cButtonImage.color = Color.white;
                if (mCButtonText != null)
                    mCButtonText.text = API.Text.GetUIString("UIBuildFunc02");
            }
            // CONF_CITY_TYPE_S reads the famous-city upgrade table; every other city type reads
            // the miracle table. Both are keyed by the current level.
            if (mbuilInfo.CityType == CityType.CONF_CITY_TYPE_S)
            {
                ShowUpgradeLevel();
            }
            else
            {
                ShowUpgradeLevelByMiracle();
            }

        }

        private void ShowUpgradeLevelByMiracle()
        {
            // Row for the current level; its UpgradeLvl names the level whose NPC stats become the
            // Next values.
            DMiracleUpgradeInfo info = DSerMgr.Ins.GetMiracleUpgradeInfo(mbuilInfo.Level);
            if (info == null)
            {
                LogHelper.LogWarning("DMiracleUpgradeInfo is NULL at FamousCityUpgradePanel.ShowUpgradeLevel() Level = " + mbuilInfo.Level);
                return;
            }

            // Next values are filled before Current values, and both must be set before the filter
            // below reads them.
            ShowNextWonderInfo(info);

            ShowCurFortInfo();

            if (mLevelUpData != null && UpgradeEffect != null)
            {
                UpgradeEffect.ClearCells();
                List<BuildLevelUpEffect> listsEffect = new List<BuildLevelUpEffect>();
                foreach (KeyValuePair<int, BuildLevelUpEffect> pair in mLevelUpData)
                {
                    // Rows whose current and next values are both "0" are hidden. If a lookup
                    // returned null, the row keeps the values from the previous show, because
                    // mLevelUpData is reused across shows.
                    if (pair.Value.Current == "0" && pair.Value.Next == "0")
                    {
                        continue;
                    }
                    listsEffect.Add(pair.Value);
                }
                // SetObjectsToFill takes an ArrayList, so the typed list is copied into one.
                UpgradeEffect.SetObjectsToFill(new System.Collections.ArrayList(listsEffect));
                UpgradeEffect.RefillCells();
            }
            ShowName();
        }

        private void ShowNextWonderInfo(DMiracleUpgradeInfo info)
        {
            if (info != null)
            {
                //升级效果相对应的中部列表。
                if (mLevelUpData != null)
                {
                    // NPC stats for the level reached after the upgrade, keyed by city type and
                    // target level.
                    DCityNpcRandomInfo dCityNpcInfo = DSerMgr.Ins.GetCityNpcRandInfo((int)mbuilInfo.CityType, info.UpgradeLvl);
                    if (dCityNpcInfo != null)
                    {
                        mLevelUpData[0].Next = dCityNpcInfo.SoldierLevel.ToString();
                        mLevelUpData[1].Next = dCityNpcInfo.Count.ToString();
                        mLevelUpData[2].Next = info.CurrentDuration.ToString();
                    }
                }

                //升级相对应的条件
                List<ResLoopScrollItemData> listRes = new List<ResLoopScrollItemData>();
                // mList points at the same list that is filled below, so bSatisfyConditions sees
                // every row added here.
                mList = listRes;
                // A cost becomes a row only when its item id is in ResDic and the cost is
                // positive. The row holds the id, the required amount and the player's lNum, for
                // example cost 500 against a held 300.
                if (ResDic != null && ResDic.Count > 0 && info.UpgradeCost.Count > 0)
                {
                    II_ItemInfo costInfo = null;
                    for (int j = 0; j < info.UpgradeCost.Count; j++)
                    {
                        costInfo = info.UpgradeCost[j];
                        if (costInfo == null) continue;

                        if (ResDic.ContainsKey(costInfo.ItemName) && costInfo.ItemVaule > 0)
                        {
                            ResLoopScrollItemData resItem = new ResLoopScrollItemData();
                            resItem.SetResCellData(costInfo.ItemName, costInfo.ItemVaule, ResDic[costInfo.ItemName].lNum);
                            listRes.Add(resItem);
                        }
                    }
                }
                // The era requirement row is always appended last, even when no cost rows were
                // built.
                ResLoopScrollItemData timeItem = new ResLoopScrollItemData();
                timeItem.SetEraLimt(info.Era);
                listRes.Add(timeItem);
                if (mLoopScrollRect != null)
                {
                    mLoopScrollRect.ClearCells();
                    mLoopScrollRect.SetObjectsToFill(new System.Collections.ArrayList(listRes));
                    mLoopScrollRect.RefillCells();
                }
            }
        }

        /// <summary>
        /// Same sequence as ShowUpgradeLevelByMiracle, but it reads the famous-city table and calls
        /// ShowNextFortInfo.
        /// </summary>
        private void ShowUpgradeLevel()
        {
            DFamousUpgradeInfo info = DSerMgr.Ins.GetFamousUpgradeInfo(mbuilInfo.Level);
            if (info == null)
            {
                LogHelper.LogWarning("DFamousUpgradeInfo is NULL at FamousCityUpgradePanel.ShowUpgradeLevel() Level = " + mbuilInfo.Level);
                return;
            }

            ShowNextFortInfo(info);

            ShowCurFortInfo();

            if (mLevelUpData != null && UpgradeEffect != null)
            {
                UpgradeEffect.ClearCells();
                List<BuildLevelUpEffect> listsEffect = new List<BuildLevelUpEffect>();
                foreach (KeyValuePair<int, BuildLevelUpEffect> pair in mLevelUpData)
                {
                    if (pair.Value.Current == "0" && pair.Value.Next == "0")
                    {
                        continue;
                    }
                    listsEffect.Add(pair.Value);
                }
                UpgradeEffect.SetObjectsToFill(new System.Collections.ArrayList(listsEffect));
                UpgradeEffect.RefillCells();
            }
            ShowName();
        }

        private void ShowName()
        {

            if (mNameLevel != null)
            {
                // Heading formatted from the building's name and current level.
                mNameLevel.text = API.Text.GetUIString("ui_landinfo_cityname", mbuilInfo.Name, mbuilInfo.Level); ;
            }
            // Title key chosen by city type, matching the table branch in ShowLevelInfo.
            if (mbuilInfo.CityType == CityType.CONF_CITY_TYPE_S)
            {
                mTile.text = API.Text.GetUIString("GuildBuilding_8");
            }
            else
            {
                mTile.text = API.Text.GetUIString("UIRedeploy43");
            }
        }

        private void ShowNextFortInfo(DFamousUpgradeInfo info)
        {
            if (info != null)
            {
                //升级效果相对应的中部列表。
                if (mLevelUpData != null)
                {
                    // Same target-level lookup as in ShowNextWonderInfo, using the famous-city
                    // table's UpgradeLvl.
                    DCityNpcRandomInfo dCityNpcInfo = DSerMgr.Ins.GetCityNpcRandInfo((int)mbuilInfo.CityType, info.UpgradeLvl);
                    if (dCityNpcInfo != null)
                    {
                        mLevelUpData[0].Next = dCityNpcInfo.SoldierLevel.ToString();
                        mLevelUpData[1].Next = dCityNpcInfo.Count.ToString();
                        mLevelUpData[2].Next = info.CurrentDuration.ToString();
                    }
                }

                //升级相对应的条件
                List<ResLoopScrollItemData> listRes = new List<ResLoopScrollItemData>();
                mList = listRes;
                if (ResDic != null && ResDic.Count > 0 && info.UpgradeCost.Count > 0)
                {
                    II_ItemInfo costInfo = null;
                    for (int j = 0; j < info.UpgradeCost.Count; j++)
                    {
                        costInfo = info.UpgradeCost[j];
                        if (costInfo == null) continue;

                        if (ResDic.ContainsKey(costInfo.ItemName) && costInfo.ItemVaule > 0)
                        {
                            ResLoopScrollItemData resItem = new ResLoopScrollItemData();
                            resItem.SetResCellData(costInfo.ItemName, costInfo.ItemVaule, ResDic[costInfo.ItemName].lNum);
                            listRes.Add(resItem);
                        }
                    }
                }
                ResLoopScrollItemData timeItem = new ResLoopScrollItemData();
                timeItem.SetEraLimt(info.Era);
                listRes.Add(timeItem);
                if (mLoopScrollRect != null)
                {
                    mLoopScrollRect.ClearCells();
                    mLoopScrollRect.SetObjectsToFill(new System.Collections.ArrayList(listRes));
                    mLoopScrollRect.RefillCells();
                }
            }
        }


        private void ShowCurFortInfo()
        {
            if(mLevelUpData != null)
            {
                // Stats for the current level; row 2 shows the live BuildTotalValue rather than a
                // table value.
                DCityNpcRandomInfo dCurCityNpcInfo = DSerMgr.Ins.GetCityNpcRandInfo((int)mbuilInfo.CityType, mbuilInfo.Level);
                if (dCurCityNpcInfo != null)
                {
                    mLevelUpData[0].Current = dCurCityNpcInfo.SoldierLevel.ToString();
                    mLevelUpData[1].Current = dCurCityNpcInfo.Count.ToString();
                    mLevelUpData[2].Current = mbuilInfo.BuildTotalValue.ToString();
                }
            }

            if (mbuilInfo.CityType == CityType.CONF_CITY_TYPE_S)
            {
                // For this city type the icon comes from the map city's custom style; each early
                // return leaves the icon and description as they were on the previous show.
                MapCity mapCity = MapCity.Get(mbuilInfo.ServerX, mbuilInfo.ServerY, MapBuildType.MapCity);

                if (mapCity == null)
                {
                    return;
                }

                // Builds the resource id from the city type; GetResIdMaper builds the same id for
                // the other city types.
                uint iBase = 10000 + (uint)mbuilInfo.CityType;
                uint iResID = API.MapTools.GetCombinResID(iBase, 1, 0);

                ResIDMaperPair info = ResIDMaper.Get().GetResoucePairWithStyleID(iResID, mapCity.customStyleID);

                if (info == null || TileMap.list == null || TileMap.list.Count < 1)
                {
                    return;
                }
                // Only the first TileMap in the list is consulted for the atlas.
                TileMap m_Map = TileMap.list[0];
                if (m_Map == null)
                {
                    return;
                }

                UIAtlas atlas = m_Map.GetCustomResAtlas(info.PrefabPath);
                if (atlas != null)
                {
                    mLeftIcon.texture = atlas.texture;
                }
                //描述。
                if (mDes != null)
                {
                  // The description key is the alliance service's city name for this area with
                  // "_DES" appended; it is looked up as a region string.
                  AllianceService allianceService = API.DataService.Get<AllianceService>();

                   if (allianceService != null)
                    {
                        Area area = WorldMapManager.Instance.GetArea((int)mbuilInfo.ServerX, (int)mbuilInfo.ServerY);
                      mDes.text = API.Text.GetRegionString(API.StringHelper.StringBuilder(allianceService.GetCityNameByID(area.index),"_DES"));
                   }
                }
            }
            else
            {
                // Other city types take the icon from an asset path resolved through the
                // building's region.
                ResIDMaperPair info = GetResIdMaper(mbuilInfo);
                if (info != null)
                {
                    UIAtlas atlas = Civilization.Core.Helpers.Helper.Asset.LoadAsset<UIAtlas>(info.PrefabPath);
                    if (atlas != null)
                    {
                        mLeftIcon.texture = atlas.texture;
                    }
                }

                //描述。
                MiracleTexturesInfo miracleInfo = MiracleTextures.GetInfo((int)mbuilInfo.CityType);
                // Description key is the miracle entry's Name with "_DES" appended.
                if (miracleInfo != null && mDes != null)
                {
                    mDes.text = API.Text.GetRegionString(API.StringHelper.StringBuilder(miracleInfo.Name, "_DES"));
                }
            }
        }

        /// <summary>
        /// 获取资源ID相应的ResIDMaper
        /// </summary>
        /// <returns></returns>
        private ResIDMaperPair GetResIdMaper(WorldBuildInfo build)
        {
            // Coordinates come from mbuilInfo while the city type comes from the parameter; the
            // call in ShowCurFortInfo passes mbuilInfo, so both describe the same building.
            Tile center = WorldMapManager.Instance.GetTileByDataCoord((int)mbuilInfo.ServerX, (int)mbuilInfo.ServerY);
            if (center == null) { return null; }

            if (TileMap.list.Count < 1) { return null; }
            TileMap m_Map = TileMap.list[0];
            if (m_Map == null) { return null; }
            // The parent of the tile's area is used as the sub-region id that selects the resource
            // pair.
            int region = m_Map.GetRegionClass().GetAreaParent(center.area.index);
            uint iBase = 10000 + (uint)build.CityType;
            uint iResID = API.MapTools.GetCombinResID(iBase, 1, 0);
            return ResIDMaper.Get().GetResoucePairWithSubReginID(iResID, region);
        }

        /// <summary>
        /// At a count of 0 or below, it restores the idle button and destroys the timer; otherwise
        /// it only refreshes the remaining-time text. Level info is not reloaded when the countdown
        /// ends.
        /// </summary>
        private void OnUpgradeTimer(int iCount, VarStore varStore)
        {
            if (iCount <= 0)
            {
                UpGrading = false;
                if (mNeedTimer != null)
                {
                    mNeedTimer.text = string.Empty;
                }
                if (mCButtonText != null)
                    mCButtonText.text = API.Text.GetUIString("UIBuildFunc02");
                mCButton.enabled = true;
                Image cButtonImage = mCButton.GetComponent<Image>();
                if (cButtonImage != null)
                    cButtonImage.color = Color.white;
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mStrTimeId);
            }
            else
            {
                UpGrading = true;
                if (mNeedTimer != null)
                {
                    mNeedTimer.text = API.Tools.ConvertSecondToDate(iCount);
                }
            }
        }
        
        /// <summary>
        /// The VarStore is read from position 0 in a fixed order: the WorldBuildInfo first, then
        /// the resource dictionary. A null or empty store leaves the panel showing its previous
        /// data.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            if(varStore != null && varStore.GetCount() > 0)
            {
                varStore.Position = 0;
                mbuilInfo = varStore.GetObject() as WorldBuildInfo;
                ResDic = varStore.GetObject() as Dictionary<int, ResourceInfo>;
                ShowLevelInfo();
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Stops the countdown before teardown, so OnUpgradeTimer is not called on destroyed
        /// widgets.
        /// </summary>
        public override void OnDestroy()
        {
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(mStrTimeId))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mStrTimeId);
            }
            base.OnDestroy();
        }

        private void OnClickBtnCloseHandler()
        {
            // Dispatches ClosePanel as a UIEvent, whereas OnClickCloseHandler uses a BubbleEvent.
            this.DispatchEvent(new UIEvent((int)EventDefine.ClosePanel, null));
        }
    }
}
