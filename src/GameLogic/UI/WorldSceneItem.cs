/*
 * Shows the overlay labels for one world-map tile as a scroll cell. WorldSceneItem receives a
 * WorldSceneData and looks up the tile and any building at its coordinate through WorldMapManager.
 * From those it builds lists of WorldSceneSubData entries, driven by counts and server-timestamp
 * deadlines, and fills up to four LoopScrollRect children with them. Each entry is drawn by the
 * nested WorldSceneSubItem, which picks one layout: portrait with name, name with icon, icon with
 * count, or countdown slider. When a countdown reaches zero the sub item dispatches REFRESHSCROLL;
 * the parent listens for it on every scroll and rebuilds all lists through UpdateUI. Init must run
 * before SetData, because UpdateUI uses the scroll and LookAtBuild references that Init fills in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Core.Event;
using Civilization.GameLogic.Scene.World;
using System.Collections;
using UnityEngine.UI;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Parent cell for one tile. It sorts the tile's labels into scrolls and rebuilds them whenever
    /// it gets new data or one of its sub cells reports an expired countdown.
    /// </summary>
    public class WorldSceneItem : ScrollCellBase
    {
        #region 成员变量
        /// <summary>
        /// Set only by SetData and null when the value passed there is not a WorldSceneData.
        /// UpdateUI reads its mTileCoord for every lookup and for every entry it creates.
        /// </summary>
        private WorldSceneData mWorldSceneData = null;

        /// <summary>
        /// Down gets the building name entries and Upper gets the tile timer and count entries when
        /// the layout is split. Middle gets both combined otherwise. Any of them stays null if its
        /// child is missing, and every use checks for that.
        /// </summary>
        private LoopScrollRect mDownScroll;
        private LoopScrollRect mUpperScroll;
        private LoopScrollRect mMiddleScroll;
        /// <summary>
        /// Holds the single army header entry. It is filled or cleared independently of the other
        /// three scrolls and is never hidden here.
        /// </summary>
        private LoopScrollRect mArmyScroll;
        /// <summary>
        /// Positioned by UpdateUI at the tile's world position with the data's canvas. Init adds
        /// the component when the GameObject lacks one.
        /// </summary>
        private LookAtBuild mLookatbuild = null;
        #endregion

        #region 接口方法
        /// <summary>
        /// Finds the four scrolls by child name and gives each WorldSceneSubItem as its cell type.
        /// It subscribes the same handler to REFRESHSCROLL on each scroll, so an expired countdown
        /// in any cell, in any scroll, rebuilds this whole item.
        /// </summary>
        public override void Init()
        {
            mArmyScroll = GetChild<LoopScrollRect>("ArmyScroll");
            if (mArmyScroll != null)
            {
                mArmyScroll.SetCellClass<WorldSceneSubItem>();
                mArmyScroll.AddEventListener(WorldSceneSubItem.REFRESHSCROLL, OnRefreshSceneItemScroll);
            }

            mDownScroll = GetChild<LoopScrollRect>("DownScroll");
            if (mDownScroll != null)
            {
                mDownScroll.SetCellClass<WorldSceneSubItem>();
                mDownScroll.AddEventListener(WorldSceneSubItem.REFRESHSCROLL, OnRefreshSceneItemScroll);
            }

            mUpperScroll = GetChild<LoopScrollRect>("UpperScroll");
            if (mUpperScroll != null)
            {
                mUpperScroll.SetCellClass<WorldSceneSubItem>();
                mUpperScroll.AddEventListener(WorldSceneSubItem.REFRESHSCROLL, OnRefreshSceneItemScroll);
            }

            mMiddleScroll = GetChild<LoopScrollRect>("MiddleScroll");
            if (mMiddleScroll != null)
            {
                mMiddleScroll.SetCellClass<WorldSceneSubItem>();
                mMiddleScroll.AddEventListener(WorldSceneSubItem.REFRESHSCROLL, OnRefreshSceneItemScroll);
            }

            // Reuses an existing LookAtBuild or adds one, so after Init the UpdateUI null check on
            // mLookatbuild only matters when Init was not called.
            mLookatbuild = GetComponent<LookAtBuild>();
            if (mLookatbuild == null)
            {
                mLookatbuild = gameObject.AddComponent<LookAtBuild>();
            }
        }

        /// <summary>
        /// Ignores the event payload: any expired countdown triggers a full rebuild from the
        /// current mWorldSceneData. The rebuild drops entries whose deadline has passed, because
        /// their remaining time is no longer positive.
        /// </summary>
        private void OnRefreshSceneItemScroll(BubbleEventBase b)
        {
            UpdateUI();
        }

        /// <summary>
        /// For each scroll it clears the cells and removes listeners before dropping the reference,
        /// so a late REFRESHSCROLL can no longer reach OnRefreshSceneItemScroll. Base cleanup runs
        /// last, after all scrolls are released.
        /// </summary>
        public override void Destroy()
        {
            if (mUpperScroll != null)
            {
                mUpperScroll.ClearCells(false);
                mUpperScroll.RemoveEventListeners();
                mUpperScroll = null;
            }
            if (mDownScroll != null)
            {
                mDownScroll.ClearCells(false);
                mDownScroll.RemoveEventListeners();
                mDownScroll = null;
            }
            if (mMiddleScroll != null)
            {
                mMiddleScroll.ClearCells(false);
                mMiddleScroll.RemoveEventListeners();
                mMiddleScroll = null;
            }
            if (mArmyScroll != null)
            {
                mArmyScroll.ClearCells(false);
                mArmyScroll.RemoveEventListeners();
                mArmyScroll = null;
            }

            base.Destroy();
        }

        /// <summary>
        /// Base data is stored first, then the value is cast. A value of another type gives null,
        /// and UpdateUI then only logs an error and leaves the scrolls showing whatever they held
        /// before.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            mWorldSceneData = value as WorldSceneData;

            UpdateUI();
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        private void UpdateUI()
        {
            // Without data there is no coordinate to look up, so nothing is rebuilt.
            if (mWorldSceneData == null)
            {
                LogHelper.LogError(new object[] { "mWorldSceneData is NULL" });
                return;
            }
            // Both lookups use the same coordinate and either may return null. A null tile skips
            // the tile entries and the renaming, and a null building switches to the resource-name
            // path and the combined layout.
            WorldBuildInfo build = WorldMapManager.Instance.WorldBuild.GetBuildInfo(mWorldSceneData.mTileCoord);
            TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo(mWorldSceneData.mTileCoord);

            // Building names go into buildItemList and counts and countdowns into tileItemList.
            // Which list an entry lands in decides the scroll it appears in under the split
            // layout.
            List<WorldSceneSubData> buildItemList = new List<WorldSceneSubData>();
            List<WorldSceneSubData> tileItemList = new List<WorldSceneSubData>();
            if (tileInfo != null)
            {
                // Renames the GameObject to the tile's server coordinates separated by a space;
                // for example, a tile at server (120, 45) becomes "120 45".
                gameObject.name = (tileInfo.ServerX.ToString() + " " + tileInfo.ServerY.ToString());
                if (mLookatbuild != null)
                {
                    // Converts the server coordinates to a world position so LookAtBuild can
                    // anchor this cell over the tile on the given canvas.
                    Vector3 targetPos = WorldMapManager.Instance.TileMap.GetWorldPosByData(tileInfo.ServerX, tileInfo.ServerY);
                    mLookatbuild.Init(targetPos, mWorldSceneData.mCanvas);
                }
                // Entries hold only the coordinate and a type. WorldSceneSubItem looks the counts
                // and times up again when it draws, so a count that drops to zero before drawing
                // gives an empty, collapsed cell.
                if (tileInfo.DrawArmyCount > 0)
                {
                    tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.DrawArmy));
                }
                if (tileInfo.DefendArmyCount > 0)
                {
                    tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.DefendArmy));
                }
                // Each deadline check subtracts the current server timestamp from a stored end
                // time and adds the entry only while the difference is positive. For example, with
                // end 1000 and now 940 the difference is 60 and the entry is added; at 1000 or
                // later it is not.
                if (tileInfo.AbandonTime - API.GameTime.GetServerTimestamp > 0)
                {
                    tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.AbandonTile));
                }
                if (tileInfo.OccupiedRestTime - API.GameTime.GetServerTimestamp > 0)
                {
                    tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.OccupyResTime));
                }
                
            }

            // A tile with no building can still show its resource name, but only when
            // GetTileResName returns a non-empty string.
            if (build == null)
            {
                string tileResName = Service.WorldSceneItemFun.GetTileResName(mWorldSceneData.mTileCoord);
                if (!string.IsNullOrEmpty(tileResName))
                {
                    buildItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.TileResName));
                }
            }
            else
            {
                // Names and building timers are added only when the building info reports this
                // exact coordinate as its own Coord. For any other coordinate the building
                // contributes no entries, although it still selects the split or combined layout
                // below.
                if (build.Coord == mWorldSceneData.mTileCoord)
                {
                    // Owner name comes before building name in the list, and each is added only
                    // when its string is non-empty. A null name info adds neither.
                    Service.WorldSceneItemFun.BuildNameInfo nameInfo = Service.WorldSceneItemFun.GetBuildName(build);

                    if (nameInfo != null)
                    {

                        if (!string.IsNullOrEmpty(nameInfo.mStrOwnerName))
                        {
                            buildItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.OwnerName));
                        }
                        if (!string.IsNullOrEmpty(nameInfo.mStrBuildName))
                        {
                            buildItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.BuildName));
                        }

                    }

                    // The building timer checks below are independent, so several countdowns can
                    // appear at once, in the order written here.
                    if (build.lAbandonTime - API.GameTime.GetServerTimestamp > 0)
                    {
                        tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.AbandonBuild));
                    }
                    // A declaration countdown needs both a declare state other than None and
                    // positive remaining time.
                    if (build.DeclareType != WorldBuildInfo.DeclareTypeEnum.None && build.lDeclareRestTime - API.GameTime.GetServerTimestamp > 0)
                    {
                        tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.DeclareTime));
                    }
                    if (build.UpgradeTime - API.GameTime.GetServerTimestamp > 0)
                    {
                        tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.UpgradeBuild));
                    }
                    // A study countdown is listed only while time remains and at least one study
                    // army is present. Either being zero hides it.
                    if (build.lStudyFinishTime - API.GameTime.GetServerTimestamp > 0 && build.nCurStudyArmyCount > 0)
                    {
                        tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.StudySingularity));
                    }
                    if (build.lBuildFinishTime - API.GameTime.GetServerTimestamp > 0)
                    {
                        tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.ConstructBuild));
                    }
                    if (build.lOccupyEndTime - API.GameTime.GetServerTimestamp > 0)
                    {
                        tileItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.OccupyBuildTime));
                    }

                }
            }

            // IsLockedGrid marks buildings whose grid config has exactly four values with the
            // third and fourth both zero. For example, {a, b, 0, 0} is locked, {a, b, 0, 1} is
            // not, and a three-value list is not. A locked building uses the combined layout.
            bool IsLockedGrid = false;
            // The serializer is fetched with an empty key. When it is missing, or there is no
            // building, IsLockedGrid stays false.
            var dPersonalBuildInfoSer = API.Serial.GetXmlSerializer<Xml.Serializer.DPersonalBuildInfoSer>(string.Empty);
            if(dPersonalBuildInfoSer != null && build != null)
            {
                var conf = dPersonalBuildInfoSer.GetBuildConfig((int)build.CityType);
                if (conf != null && conf.GridInfo != null && conf.GridInfo.Count == 4)
                {
                    if(conf.GridInfo[2] == 0 && conf.GridInfo[3] == 0)
                    {
                        IsLockedGrid = true;
                    }
                }
            }

            //没有建筑或者生成不包含下排土地情况，或者是着岸码头
            if (build == null || IsLockedGrid || build.CityType == CityType.CONF_CITY_TYPE_ISLAND || build.CityType == CityType.CONF_CITY_TYPE_BRIDGE ||
                build.CityType == CityType.CONF_CITY_TYPE_PORT)
            {
                // Tile entries come first, then building entries, so countdowns are listed before
                // names in the Middle scroll.
                ArrayList itemList = new ArrayList(tileItemList);
                itemList.AddRange(buildItemList);

                if (mMiddleScroll != null)
                {
                    // Each refill clears existing cells before setting the new objects and
                    // refreshing, so entries from the previous rebuild do not stay in the scroll.
                    mMiddleScroll.ClearCells(false);
                    mMiddleScroll.SetObjectsToFill(itemList);
                    mMiddleScroll.RefreshCells();
                    mMiddleScroll.gameObject.SetActive(true);
                }
                // The unused scrolls are cleared as well as hidden, so their cells do not keep old
                // entries while inactive.
                if (mDownScroll != null)
                {
                    mDownScroll.ClearCells(false);
                    mDownScroll.gameObject.SetActive(false);
                }
                if (mUpperScroll != null)
                {
                    mUpperScroll.ClearCells(false);
                    mUpperScroll.gameObject.SetActive(false);
                }


            }
            else
            {
                // Split layout: building names go in Down and countdowns and counts in Upper.
                // Middle is cleared and hidden so no entry shows twice.
                if (mDownScroll != null)
                {
                    mDownScroll.ClearCells(false);
                    mDownScroll.SetObjectsToFill(new ArrayList(buildItemList));
                    mDownScroll.RefreshCells();
                    mDownScroll.gameObject.SetActive(true);
                }
                if (mUpperScroll != null)
                {
                    mUpperScroll.ClearCells(false);
                    mUpperScroll.SetObjectsToFill(new ArrayList(tileItemList));
                    mUpperScroll.RefreshCells();
                    mUpperScroll.gameObject.SetActive(true);
                }
                if (mMiddleScroll != null)
                {
                    mMiddleScroll.ClearCells(false);
                    mMiddleScroll.gameObject.SetActive(false);
                }

            }


            // The army list holds at most one entry, a TileArmyName header. WorldSceneSubItem
            // later rebuilds the army dictionary itself and shows only its first army.
            List<WorldSceneSubData> armyItemList = new List<WorldSceneSubData>();

            // The dictionary is keyed by army state on the grid. Only whether it is non-empty
            // matters here.
            Dictionary<ArmyStateOnGrid, Civilization.GameLogic.ServerData.ArmyPosBase> armyStateDic = Service.WorldSceneItemFun.CreateArmyStatusOnGrid(tileInfo);
            if (armyStateDic != null && armyStateDic.Count > 0)
            {
                armyItemList.Add(new WorldSceneSubData(this.mWorldSceneData.mTileCoord, WorldSceneItemType.TileArmyName));
            }
            
            // With no armies the scroll is cleared and refreshed, so a header from an earlier
            // rebuild disappears. With armies it is filled directly without a ClearCells call
            // first.
            if (mArmyScroll != null)
            {
                if (armyItemList.Count > 0)
                {
                    mArmyScroll.SetObjectsToFill(new ArrayList(armyItemList));
                    mArmyScroll.RefreshCells();
                }
                else
                {
                    mArmyScroll.ClearCells(false);
                    mArmyScroll.RefreshCells();
                }
            }
           
        }
        #endregion

        #region WorldSceneItem
        /// <summary>
        /// 地图瓦块的实例，名称或图标
        /// </summary>
        public class WorldSceneSubItem : ScrollCellBase
        {
            /// <summary>
            /// Event id dispatched by a sub cell when its countdown reaches zero.
            /// WorldSceneItem.Init registers for it on each of its scrolls.
            /// </summary>
            public const int REFRESHSCROLL = 1345620;
            /// <summary>
            /// The cell's own RectTransform. SetActiveShowType sets its height per layout so the
            /// owning scroll can size the row.
            /// </summary>
            private RectTransform mThisRectTrans;
            #region 头像及名字
            //头像及名字
            private GameObject mHeadItemGo;
            /// <summary>
            /// Portrait group used by the TileArmyName layout. Role icon and frame are for other
            /// players; hero icon and frame are for the local player's own army.
            /// </summary>
            private RectTransform mHeadItemRectTrans;
            private CImage mHeadItem_Icon;
            private CPhotoImage mHeadItem_HeroIcon;
            private CImage mHeadItem_RoleFrame;
            private CImage mHeadItem_HeroFrame;
            private CText mHeadItem_NameTxt;
            private CImage mHeadItem_BG;
            #endregion


            #region 名字
            /// <summary>
            /// Name group with three variants, Bigger, Big and Small. The name cases in SetData
            /// show exactly one of them and hide the other two.
            /// </summary>
            private GameObject mNameItemGo;
            private RectTransform mNameItemRectTrans;
            private GameObject mNameItem_BiggerGo;
            private CImage mNameItem_Bigger_Icon;
            private CText mNameItem_Bigger_Txt;
            private GameObject mNameItem_BigGo;
            private CImage mNameItem_Big_Icon;
            private CText mNameItem_Big_Txt;
            private RectTransform mNameItem_SmallTrans;
            private CText mNameItem_Small_Txt;
            #endregion

            #region 图标
            /// <summary>
            /// Icon and count group used by the garrison entries, with the count drawn in blue.
            /// </summary>
            private GameObject mIconItemGo;
            private CImage mIconItem_Icon;
            private CText mIconItem_Txt;
            #endregion

            #region 进度
            /// <summary>
            /// Countdown group. The slider text is rewritten every tick by OnSliderTimer, and the
            /// number text shows the army count for the study and construction entries.
            /// </summary>
            private GameObject mSliderGo;
            private CText mSlider_Txt;
            private GameObject mSlider_NumTextGo;
            private CText mSlider_NumText;
            private CImage mSlider_Icon;

            private Slider mSlider;
            #endregion

            /// <summary>
            /// Current entry. Its Timer key identifies this cell's countdown, and its coordinate is
            /// passed to ClearActor when the cell is cleared.
            /// </summary>
            private WorldSceneSubData mWorldSceneSubData = null;

            /// <summary>
            /// Resolves every child by path under the cell root. Any missing child stays null, and
            /// SetActiveShowType does nothing at all when any of the references it checks is null.
            /// </summary>
            public override void Init()
            {
                mThisRectTrans = GetComponent<RectTransform>();
                #region 头像及名字
                mHeadItemGo = GetChild("HeadItem");
                mHeadItemRectTrans = GetChild<RectTransform>("HeadItem");
                mHeadItem_Icon = GetChild<CImage>("HeadItem/Head/HeadBg/Head");
                mHeadItem_HeroIcon = GetChild<CPhotoImage>("HeadItem/Head/HeadBg/HeroHead");
                mHeadItem_RoleFrame = GetChild<CImage>("HeadItem/Head/RoleHeadFrame");
                mHeadItem_HeroFrame = GetChild<CImage>("HeadItem/Head/HeroHeadFrame");
                mHeadItem_NameTxt = GetChild<CText>("HeadItem/text");
                mHeadItem_BG = GetChild<CImage>("HeadItem/BG");
                #endregion



                #region 名字
                mNameItemGo = GetChild("NameItem");
                mNameItemRectTrans = GetChild<RectTransform>("NameItem");
                mNameItem_BiggerGo = GetChild("NameItem/Bigger");
                mNameItem_Bigger_Icon = GetChild<CImage>("NameItem/Bigger/imgIcon");
                mNameItem_Bigger_Txt = GetChild<CText>("NameItem/Bigger/text");
                mNameItem_BigGo = GetChild("NameItem/Big");
                mNameItem_Big_Icon = GetChild<CImage>("NameItem/Big/imgIcon");
                mNameItem_Big_Txt = GetChild<CText>("NameItem/Big/text");
                mNameItem_SmallTrans = GetChild<RectTransform>("NameItem/Small");
                mNameItem_Small_Txt = GetChild<CText>("NameItem/Small/text");
                #endregion

                #region 图标
                mIconItemGo = GetChild("IconItem");
                mIconItem_Icon = GetChild<CImage>("IconItem/imgIcon");
                mIconItem_Txt = GetChild<CText>("IconItem/text");
                #endregion
                #region 进度
                mSliderGo = GetChild("Slider");
                mSlider_Txt = GetChild<CText>("Slider/SliderText");
                mSlider_NumTextGo = GetChild("Slider/NumText");
                mSlider_NumText = GetChild<CText>("Slider/NumText/Text");
                mSlider_Icon = GetChild<CImage>("Slider/imgIcon");
                mSlider = GetChild<Slider>("Slider");
                #endregion
            }

            /// <summary>
            /// Stops this cell's countdown and clears its tile actors before base teardown.
            /// </summary>
            public override void Destroy()
            {
                Clear();

                base.Destroy();
            }

            /// <summary>
            /// Runs the same cleanup as Destroy when the cell's data is cleared, so a timer cannot
            /// keep firing OnSliderTimer for an entry the cell no longer shows.
            /// </summary>
            public override void ClearData()
            {
                Clear();
                base.ClearData();
            }

            /// <summary>
            /// Does nothing without data. It destroys the countdown stored under the entry's Timer
            /// key and clears actors for its tile, but keeps mWorldSceneSubData set.
            /// </summary>
            private void Clear()
            {
                if (mWorldSceneSubData != null)
                {
                    Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mWorldSceneSubData.Timer);
                    Service.WorldSceneItemFun.ClearActor(mWorldSceneSubData.mTileCoord);
                }
            }

            /// <summary>
            /// Destroys every non-null controller in the dictionary, then empties it. A null
            /// dictionary is left alone.
            /// </summary>
            private void ClearDic(ref Dictionary<uint, Civilization.Launch.Utils.Character.CharacterController> dic)
            {
                if (dic == null)
                {
                    return;
                }
                foreach (var item in dic)
                {
                    if (item.Value != null)
                    {
                        item.Value.Destroy();
                    }
                }
                dic.Clear();
            }
            /// <summary>
            /// Removes only the entry under coord and destroys its controller when it is non-null.
            /// The key is removed even if its value is null, and an absent key changes nothing.
            /// </summary>
            private void ClearDic(uint coord, ref Dictionary<uint, Civilization.Launch.Utils.Character.CharacterController> dic)
            {
                if (dic == null)
                {
                    return;
                }
                if (dic.ContainsKey(coord))
                {
                    if (dic[coord] != null)
                    {
                        dic[coord].Destroy();
                    }
                    dic.Remove(coord);
                }
            }

            /// <summary>
            /// Base data is stored, then the value is cast. Returning on a null entry or a missing
            /// tile happens before SetActiveShowType, so the layout shown for the previous entry
            /// stays visible.
            /// </summary>
            public override void SetData(object obj)
            {
                base.SetData(obj);
                mWorldSceneSubData = obj as WorldSceneSubData;
                if (mWorldSceneSubData == null)
                {
                    return;
                }

                // Building info may be null. The building cases check it, while the tile cases use
                // tileInfo, which is known to be non-null after the next check.
                WorldBuildInfo buildInfo = WorldMapManager.Instance.WorldBuild.GetBuildInfo(mWorldSceneSubData.mTileCoord);
                TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo(mWorldSceneSubData.mTileCoord);
                if (tileInfo == null)
                {
                    return;
                }
                // The map tile may be null. It is only used for the terrain check in the army case
                // and the area check in the garrison case.
                Tile tile = WorldMapManager.Instance.GetTileByDataCoord(tileInfo.ServerX, tileInfo.ServerY);
                // Renames the GameObject after the entry type, for example "DrawArmy".
                name = mWorldSceneSubData.mWorldSceneItemType.ToString();
                // Stops any countdown already running under this entry's Timer key, so only the
                // case below can start a new one for this cell.
                if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(mWorldSceneSubData.Timer))
                {
                    Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mWorldSceneSubData.Timer);
                }

                // Resets to None, which hides every group and sets the height to 0. A case that
                // finds nothing to show therefore leaves the cell collapsed.
                SetActiveShowType(WorldSceneSubItemShowType.None);
                switch (mWorldSceneSubData.mWorldSceneItemType)
                {
                    case WorldSceneItemType.TileArmyName:
                        {
                            // The dictionary is rebuilt here instead of carried in the entry, so
                            // it reflects the armies at draw time. An empty result leaves the cell
                            // collapsed.
                            Dictionary<ArmyStateOnGrid, Civilization.GameLogic.ServerData.ArmyPosBase> armyStateDic = Service.WorldSceneItemFun.CreateArmyStatusOnGrid(tileInfo);
                            if (armyStateDic != null && armyStateDic.Count > 0)
                            {
                                SetActiveShowType(WorldSceneSubItemShowType.HeadName);

                                // Logs the tile's server position, for example "TilePos120,45",
                                // before the first army is drawn.
                                LogHelper.Log(new object[] { API.StringHelper.StringBuilder("TilePos", tileInfo.ServerX, ",", tileInfo.ServerY) });

                                // Only the first army is drawn: the loop ends with a break after
                                // one pass.
                                foreach (var item in armyStateDic)
                                {
                                    // The name colour comes from the army's position, alliance,
                                    // player name and id, with no tile ownership value.
                                    mHeadItem_NameTxt.color = API.MapRelationTools.GetSceneRelationColor(item.Value.nPosX, item.Value.nPosY, item.Value.allianceName, item.Value.playerName, item.Value.playerId, TileAds.GRID_BELONG_NULL);

                                    // Compares the army's player name with the local role name.
                                    // Another player's army shows their portrait and frame, while
                                    // the local player's army shows a hero portrait looked up by
                                    // army UID.
                                    if (item.Value.playerName != API.Role.Name)
                                    {
                                        mHeadItem_NameTxt.text = item.Value.playerName;
                                        mHeadItem_Icon.gameObject.SetActive(true);
                                        mHeadItem_HeroIcon.gameObject.SetActive(false);
                                        mHeadItem_HeroFrame.gameObject.SetActive(false);
                                        mHeadItem_RoleFrame.gameObject.SetActive(true);
                                        API.UITools.SetPortrait(mHeadItem_Icon, item.Value.iconID);
                                        API.UITools.SetHeadFrame(mHeadItem_RoleFrame, item.Value.frameID);
                                        mHeadItem_BG.ChangeSprite("ResNameBg");
                                    }
                                    else
                                    {
                                        mHeadItem_Icon.gameObject.SetActive(false);
                                        mHeadItem_HeroIcon.gameObject.SetActive(true);
                                        mHeadItem_HeroFrame.gameObject.SetActive(true);
                                        mHeadItem_RoleFrame.gameObject.SetActive(false);
                                        mHeadItem_NameTxt.text = item.Value.playerName;
                                        API.UITools.SetHeroPortraitByArmyUID(mHeadItem_HeroIcon, mHeadItem_NameTxt, item.Value.strArmyUID);
                                        mHeadItem_BG.ChangeSprite("ResNameBg");
                                    }

                                    // Copies the army's march and boat style onto the tile info
                                    // before creating an actor. Deep sea, lake and river terrain
                                    // gets a boat; every other terrain gets a soldier for the
                                    // army's state key.
                                    if (tile != null)
                                    {
                                        tileInfo.MarchStyle = item.Value.marchStyleID;
                                        tileInfo.BoatStyle = item.Value.boatStyle;
                                        var type = tile.GetTerrainType();
                                        if (type == LayerSetting.TypeEnum.DeepSea || type == LayerSetting.TypeEnum.Lake || type == LayerSetting.TypeEnum.River)
                                        {
                                            Service.WorldSceneItemFun.CreateBoat(tileInfo);
                                        }
                                        else
                                        {
                                            Service.WorldSceneItemFun.CreateSpSoldier(tileInfo, item.Key);
                                        }
                                    }
                                    break;
                                }
                                if (mHeadItemRectTrans != null)
                                {
                                    // Widens the portrait group to the name's preferred width plus
                                    // 40 and keeps its height.
                                    mHeadItemRectTrans.sizeDelta = new Vector2(mHeadItem_NameTxt.preferredWidth + 40, mHeadItemRectTrans.sizeDelta.y);
                                }
                            }
                           
                        }
                        break;
                    // TileResName and OwnerName share one path. With a building it shows the owner
                    // name in the Big variant; without one it shows the tile's resource name in
                    // the Small variant.
                    case WorldSceneItemType.TileResName:
                    case WorldSceneItemType.OwnerName:
                        {
                            if (buildInfo != null)
                            {
                                Service.WorldSceneItemFun.BuildNameInfo nameInfo = Service.WorldSceneItemFun.GetBuildName(buildInfo);

                                if (nameInfo != null)
                                {
                                    SetActiveShowType(WorldSceneSubItemShowType.IconName);

                                    mNameItem_BigGo.SetActive(true);
                                    mNameItem_SmallTrans.gameObject.SetActive(false);
                                    mNameItem_BiggerGo.gameObject.SetActive(false);

                                    // An empty owner icon name hides the icon, and the width below
                                    // then adds less padding.
                                    ChangeSprite(mNameItem_Big_Icon, nameInfo.mStrOwnerIcon);
                                    mNameItem_Big_Txt.text = nameInfo.mStrOwnerName;
                                    mNameItem_Big_Txt.color = nameInfo.mStrOwnerColor;
                                    if (mNameItemRectTrans != null)
                                    {
                                        // Width is the text's preferred width plus 30 while the
                                        // icon is visible, or plus 10 otherwise; for example, 100
                                        // becomes 130 or 110.
                                        mNameItemRectTrans.sizeDelta = new Vector2(mNameItem_Big_Txt.preferredWidth + (mNameItem_Big_Icon.gameObject.activeSelf ? 30 : 10), mNameItemRectTrans.sizeDelta.y);
                                    }
                                }
                            }
                            else
                            {
                                string tileResName = Service.WorldSceneItemFun.GetTileResName(mWorldSceneSubData.mTileCoord);
                                if (!string.IsNullOrEmpty(tileResName))
                                {
                                    SetActiveShowType(WorldSceneSubItemShowType.Name);

                                    mNameItem_BiggerGo.SetActive(false);
                                    mNameItem_BigGo.SetActive(false);
                                    mNameItem_SmallTrans.gameObject.SetActive(true);

                                    mNameItem_Small_Txt.text = tileResName;
                                    // With no building, the colour comes from the tile's alliance
                                    // and ownership value, and the player fields are empty.
                                    mNameItem_Small_Txt.color = API.MapRelationTools.GetSceneRelationColor(tileInfo.ServerX, tileInfo.ServerY, tileInfo.AllianceName, string.Empty,string.Empty ,tileInfo.Adscription);
                                    if (mNameItemRectTrans != null)
                                    {
                                        // The Small variant uses a fixed height of 25 and a width
                                        // of the text plus 30.
                                        mNameItemRectTrans.sizeDelta = new Vector2(mNameItem_Small_Txt.preferredWidth + 30, 25);
                                    }
                                }
                            }
                        }
                        break;
                    // Building names use the Bigger variant with a 28-pixel icon for wonders and
                    // CONF_CITY_TYPE_S, and the Big variant with the default 22-pixel icon for all
                    // other types. With no building it falls back to the resource name, as in the
                    // owner case.
                    case WorldSceneItemType.BuildName:
                        {
                            if (buildInfo != null)
                            {
                                Service.WorldSceneItemFun.BuildNameInfo nameInfo = Service.WorldSceneItemFun.GetBuildName(buildInfo);

                                if (nameInfo != null)
                                {
                                    if (buildInfo.isWonder() || buildInfo.CityType == CityType.CONF_CITY_TYPE_S)
                                    {
                                        SetActiveShowType(WorldSceneSubItemShowType.BiggerIconName);
                                        mNameItem_BigGo.SetActive(false);
                                        mNameItem_SmallTrans.gameObject.SetActive(false);
                                        mNameItem_BiggerGo.gameObject.SetActive(true);
                                        ChangeSprite(mNameItem_Bigger_Icon, nameInfo.mStrBuildIcon, 28);
                                        mNameItem_Bigger_Txt.text = nameInfo.mStrBuildName;
                                        mNameItem_Bigger_Txt.color = nameInfo.mStrBuildColor;
                                        if (mNameItemRectTrans != null)
                                        {
                                            mNameItemRectTrans.sizeDelta = new Vector2(mNameItem_Bigger_Txt.preferredWidth + (mNameItem_Bigger_Icon.gameObject.activeSelf ? 30 : 10), mNameItemRectTrans.sizeDelta.y);
                                        }
                                    }
                                    else
                                    {
                                        SetActiveShowType(WorldSceneSubItemShowType.IconName);
                                        mNameItem_BigGo.SetActive(true);
                                        mNameItem_SmallTrans.gameObject.SetActive(false);
                                        mNameItem_BiggerGo.gameObject.SetActive(false);

                                        ChangeSprite(mNameItem_Big_Icon, nameInfo.mStrBuildIcon);
                                        mNameItem_Big_Txt.text = nameInfo.mStrBuildName;
                                        mNameItem_Big_Txt.color = nameInfo.mStrBuildColor;
                                        if (mNameItemRectTrans != null)
                                        {
                                            mNameItemRectTrans.sizeDelta = new Vector2(mNameItem_Big_Txt.preferredWidth + (mNameItem_Big_Icon.gameObject.activeSelf ? 30 : 10), mNameItemRectTrans.sizeDelta.y);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                string tileResName = Service.WorldSceneItemFun.GetTileResName(mWorldSceneSubData.mTileCoord);
                                if (!string.IsNullOrEmpty(tileResName))
                                {
                                    SetActiveShowType(WorldSceneSubItemShowType.Name);

                                    mNameItem_BiggerGo.SetActive(false);
                                    mNameItem_BigGo.SetActive(false);
                                    mNameItem_SmallTrans.gameObject.SetActive(true);

                                    mNameItem_Small_Txt.text = tileResName;
                                    mNameItem_Small_Txt.color = API.MapRelationTools.GetSceneRelationColor(tileInfo.ServerX, tileInfo.ServerY, tileInfo.AllianceName, string.Empty,string.Empty, tileInfo.Adscription);
                                    if (mNameItemRectTrans != null)
                                    {
                                        mNameItemRectTrans.sizeDelta = new Vector2(mNameItem_Small_Txt.preferredWidth + 30, 25);
                                    }
                                }
                            }
                        }
                        break;
                    case WorldSceneItemType.DrawArmy:
                        {
                            // The count is read again at draw time. The 69 is the height the icon
                            // is scaled to, and the count is shown in blue.
                            int value = tileInfo.DrawArmyCount;
                            if (value > 0)
                            {
                                SetActiveShowType(WorldSceneSubItemShowType.IconValue);
                                ChangeSprite(mIconItem_Icon, "WorldMap_BlockInfo_OtherGarrison", 69);
                                mIconItem_Txt.text = value.ToString();
                                mIconItem_Txt.color = Color.blue;
                            }
                        }
                        break;

                    case WorldSceneItemType.DefendArmy:
                        {
                            int value = tileInfo.DefendArmyCount;
                            // The garrison is hidden only when the ruins battle service is
                            // running, the map tile is known, that service reports the tile's area
                            // as invisible, and the tile's player name is not the local role name.
                            bool isInvisible = API.DataService.StateRunning<Civilization.GameLogic.Service.RuinsBattleDataService>() &&  tile != null && API.DataService.Get<Civilization.GameLogic.Service.RuinsBattleDataService>().InvisiblePosInfo((int)tile.areaID) && tileInfo.PlayerName != API.Role.Name;
                            if (value > 0 && !isInvisible)
                            {
                                SetActiveShowType(WorldSceneSubItemShowType.IconValue);
                                ChangeSprite(mIconItem_Icon, "WorldMap_BlockInfo_OwnGarrison", 69);
                                mIconItem_Txt.text = value.ToString();
                                mIconItem_Txt.color = Color.blue;
                            }
                        }
                        break;

                    case WorldSceneItemType.OccupyResTime:
                        {
                            // Remaining seconds are recomputed from server time, cast to int and
                            // given to a count timer that calls OnSliderTimer with the count left.
                            long value = tileInfo.OccupiedRestTime - API.GameTime.GetServerTimestamp;
                            if (value > 0)
                            {
                                SetActiveShowType(WorldSceneSubItemShowType.Slider);
                                ChangeSprite(mSlider_Icon, "UI_BuildFunc_Training", 22);
                                Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mWorldSceneSubData.Timer, (int)value, OnSliderTimer);
                            }
                        }
                        break;
                    case WorldSceneItemType.AbandonTile:
                        {
                            long value = tileInfo.AbandonTime - API.GameTime.GetServerTimestamp;
                            if (value > 0)
                            {
                                SetActiveShowType(WorldSceneSubItemShowType.Slider);
                                ChangeSprite(mSlider_Icon, "UI_Common_Abandon", 22);
                                Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mWorldSceneSubData.Timer, (int)value, OnSliderTimer);
                            }
                        }
                        break;
                    // The building abandon countdown works like the tile one but reads the
                    // building's end time. It needs building info to show anything.
                    case WorldSceneItemType.AbandonBuild:
                        {
                            SetActiveShowType(WorldSceneSubItemShowType.None);
                            if (buildInfo != null)
                            {
                                long value = buildInfo.lAbandonTime - API.GameTime.GetServerTimestamp;
                                if (value > 0)
                                {
                                    SetActiveShowType(WorldSceneSubItemShowType.Slider);
                                    ChangeSprite(mSlider_Icon, "UI_Common_Abandon", 22);
                                    Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mWorldSceneSubData.Timer, (int)value, OnSliderTimer);
                                }
                            }
                        }
                        break;
                    case WorldSceneItemType.DeclareTime:
                        {
                            // Only the declaring and cancelling states show the slider. In either
                            // state the slider becomes visible even when no time remains, but the
                            // timer starts only for positive remaining time.
                            if (buildInfo != null)
                            {
                                switch (buildInfo.DeclareType)
                                {
                                    case WorldBuildInfo.DeclareTypeEnum.IsCancellingDeclaring:
                                    case WorldBuildInfo.DeclareTypeEnum.IsDeclaring:
                                        {
                                            SetActiveShowType(WorldSceneSubItemShowType.Slider);
                                            ChangeSprite(mSlider_Icon, "UI_BuildFunc_MopUp", 22);
                                            long restTime = buildInfo.lDeclareRestTime - API.GameTime.GetServerTimestamp;
                                            if (restTime > 0)
                                            {
                                                Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mWorldSceneSubData.Timer, (int)restTime, OnSliderTimer);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                    case WorldSceneItemType.UpgradeBuild:
                        {
                            if (buildInfo != null)
                            {
                                long value = buildInfo.UpgradeTime - API.GameTime.GetServerTimestamp;
                                if (value > 0)
                                {
                                    SetActiveShowType(WorldSceneSubItemShowType.Slider);
                                    ChangeSprite(mSlider_Icon, "UI_InnerBuildFunc_Upgrade", 22);
                                    Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mWorldSceneSubData.Timer, (int)value, OnSliderTimer);
                                }
                            }
                        }
                        break;
                    case WorldSceneItemType.StudySingularity:
                        {
                            if (buildInfo != null)
                            {
                                // Study shows the slider with the number text set to the current
                                // study army count, next to the research countdown.
                                long value = buildInfo.lStudyFinishTime - API.GameTime.GetServerTimestamp;
                                if (value > 0)
                                {
                                    SetActiveShowType(WorldSceneSubItemShowType.NumSlider);
                                    ChangeSprite(mSlider_Icon, "UI_Study", 22);
                                    Civilization.Core.Var.VarStore varStore = Civilization.Core.Var.VarStore.CreateVarStore();
                                    Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mWorldSceneSubData.Timer, (int)value, OnSliderTimer);
                                    if (mSlider_NumText != null)
                                    {
                                        mSlider_NumText.text = buildInfo.nCurStudyArmyCount.ToString();
                                    }

                                }
                            }
                        }
                        break;
                    case WorldSceneItemType.ConstructBuild:
                        {
                            if (buildInfo != null)
                            {
                                // Construction shows the slider while time remains. The countdown
                                // runs only when builders are present; otherwise the slider text
                                // is set once to a fixed UI string. The number text shows the
                                // builder count in both cases.
                                long value = buildInfo.lBuildFinishTime - API.GameTime.GetServerTimestamp;
                                if (value > 0)
                                {
                                    SetActiveShowType(WorldSceneSubItemShowType.NumSlider);
                                    ChangeSprite(mSlider_Icon, "UI_BuildFunc_Build", 22);
                                    if (buildInfo.nCurBuildArmyCount > 0)
                                    {
                                        Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mWorldSceneSubData.Timer, (int)value, OnSliderTimer);
                                    }
                                    else
                                    {
                                        mSlider_Txt.text = API.Text.GetUIString("AllianceBuildPanel28");
                                    }

                                    if (mSlider_NumText != null)
                                    {
                                        mSlider_NumText.text = buildInfo.nCurBuildArmyCount.ToString();
                                    }
                                }

                            }
                        }
                        break;
                    case WorldSceneItemType.OccupyBuildTime:
                        {
                            if (buildInfo != null)
                            {
                                // The occupation countdown sets its icon before switching layout.
                                // The order makes no difference, since SetActiveShowType does not
                                // touch the slider icon.
                                long value = buildInfo.lOccupyEndTime - API.GameTime.GetServerTimestamp;
                                if (value > 0)
                                {
                                    ChangeSprite(mSlider_Icon, "UI_Main_Icon_Army", 22);
                                    SetActiveShowType(WorldSceneSubItemShowType.Slider);
                                    Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mWorldSceneSubData.Timer, (int)value, OnSliderTimer);
                                }
                            }
                        }
                        break;
                    default:
                        {
                        }
                        break;
                }
            }

            /// <summary>
            /// Toggles the groups for one layout and sets the cell height: 45 for HeadName, 50 for
            /// IconValue, 30 for the name and slider layouts, and 0 for None. The width is always
            /// kept. It returns without changes if any of the checked references is null.
            /// </summary>
            private void SetActiveShowType(WorldSceneSubItemShowType showType)
            {
                if (mHeadItemGo == null || mNameItemGo == null || mIconItemGo == null || mSliderGo == null || mSlider_NumText == null || mThisRectTrans == null || mNameItem_Big_Icon == null)
                {
                    return;
                }
                switch (showType)
                {
                    case WorldSceneSubItemShowType.HeadName:
                        {
                            mNameItemGo.SetActive(false);
                            mIconItemGo.SetActive(false);
                            mSliderGo.SetActive(false);
                            // HeadName hides the number text explicitly. Of the other layouts,
                            // only NumSlider and None change it; the rest leave it as it was.
                            mSlider_NumTextGo.SetActive(false);


                            mHeadItemGo.SetActive(true);

                            mThisRectTrans.sizeDelta = new Vector2(mThisRectTrans.sizeDelta.x, 45);
                        }
                        break;
                    case WorldSceneSubItemShowType.BiggerIconName:
                        {
                            mNameItemGo.SetActive(true);
                            // Both icon layouts switch on the Big icon. The Name layout switches
                            // it off.
                            mNameItem_Big_Icon.gameObject.SetActive(true);
                            mIconItemGo.SetActive(false);
                            mSliderGo.SetActive(false);


                            mHeadItemGo.SetActive(false);

                            mThisRectTrans.sizeDelta = new Vector2(mThisRectTrans.sizeDelta.x, 30);
                        }
                        break;
                    case WorldSceneSubItemShowType.IconName:
                        {
                            mNameItemGo.SetActive(true);
                            mNameItem_Big_Icon.gameObject.SetActive(true);
                            mIconItemGo.SetActive(false);
                            mSliderGo.SetActive(false);


                            mHeadItemGo.SetActive(false);

                            mThisRectTrans.sizeDelta = new Vector2(mThisRectTrans.sizeDelta.x, 30);
                        }
                        break;
                    case WorldSceneSubItemShowType.Name:
                        {
                            mNameItemGo.SetActive(true);
                            mNameItem_Big_Icon.gameObject.SetActive(false);
                            mIconItemGo.SetActive(false);
                            mSliderGo.SetActive(false);

                            mHeadItemGo.SetActive(false);

                            mThisRectTrans.sizeDelta = new Vector2(mThisRectTrans.sizeDelta.x, 30);
                        }
                        break;
                    case WorldSceneSubItemShowType.IconValue:
                        {
                            mNameItemGo.SetActive(false);
                            mIconItemGo.SetActive(true);
                            mSliderGo.SetActive(false);


                            mHeadItemGo.SetActive(false);

                            mThisRectTrans.sizeDelta = new Vector2(mThisRectTrans.sizeDelta.x, 50);
                        }
                        break;
                    case WorldSceneSubItemShowType.Slider:
                        {
                            mNameItemGo.SetActive(false);
                            mIconItemGo.SetActive(false);
                            mHeadItemGo.SetActive(false);
                            mSliderGo.SetActive(true);

                            mThisRectTrans.sizeDelta = new Vector2(mThisRectTrans.sizeDelta.x, 30);
                        }
                        break;
                    case WorldSceneSubItemShowType.NumSlider:
                        {
                            mNameItemGo.SetActive(false);
                            mIconItemGo.SetActive(false);
                            mHeadItemGo.SetActive(false);
                            mSliderGo.SetActive(true);
                            // NumSlider differs from Slider only by turning on the number text
                            // child.
                            mSlider_NumTextGo.SetActive(true);

                            mThisRectTrans.sizeDelta = new Vector2(mThisRectTrans.sizeDelta.x, 30);
                        }
                        break;
                    default:
                        {
                            // None hides every group and collapses the row to height 0, which
                            // keeps empty entries from taking space in the scroll.
                            mNameItemGo.SetActive(false);
                            mIconItemGo.SetActive(false);
                            mSliderGo.SetActive(false);
                            mSlider_NumTextGo.SetActive(false);
                            mHeadItemGo.SetActive(false);

                            mThisRectTrans.sizeDelta = new Vector2(mThisRectTrans.sizeDelta.x, 0);
                        }
                        break;
                }
            }

            /// <summary>
            /// 计时
            /// </summary>
            private void OnSliderTimer(int iCount, Civilization.Core.Var.VarStore varStore)
            {
                // Called by the count timer with the seconds left. At zero or below it stops the
                // timer and dispatches REFRESHSCROLL so the parent rebuilds and drops the expired
                // entry. Otherwise it rewrites the slider text with the formatted time. Ticks
                // arriving without data or a slider group are ignored.
                if (mWorldSceneSubData != null && mSliderGo != null)
                {
                    if (iCount <= 0)
                    {
                        Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mWorldSceneSubData.Timer);

                        DispatchEvent(new UIEvent(REFRESHSCROLL));
                    }
                    else
                    {
                        if (mSlider_Txt != null)
                        {
                            mSlider_Txt.text = GetTitleContent(mWorldSceneSubData.mWorldSceneItemType, API.Tools.ConvertSecondToDate(iCount));
                        }
                    }
                }
            }

            /// <summary>
            /// Wraps the formatted time in a localized string chosen by entry type. Both abandon
            /// types share one key, and every other type, including upgrade and occupation, gets
            /// the bare time string.
            /// </summary>
            private string GetTitleContent(WorldSceneItemType worldSceneItemType, string strValue)
            {
                switch (worldSceneItemType)
                {
                    case WorldSceneItemType.StudySingularity:
                        return API.Text.GetUIString("UI_ResearchTime", strValue);
                    case WorldSceneItemType.OccupyResTime:
                        return API.Text.GetUIString("UI_UnlockTime", strValue);
                    case WorldSceneItemType.DeclareTime:
                        return API.Text.GetUIString("UI_DeclareTime", strValue);
                    case WorldSceneItemType.ConstructBuild:
                        return API.Text.GetUIString("UI_BuildTime", strValue);
                    case WorldSceneItemType.AbandonTile:
                    case WorldSceneItemType.AbandonBuild:
                        return API.Text.GetUIString("AbandonTime", strValue);
                    default:
                        return strValue;
                }
            }
            /// <summary>
            /// Hides the image when the sprite name is empty. Otherwise it sets the sprite at
            /// native size and scales it evenly so its height matches prefIconHeight; for example,
            /// a native height of 44 with the default 22 gives a scale of 0.5, and 46 with 69 gives
            /// 1.5.
            /// </summary>
            private void ChangeSprite(CImage image, string strSprite, float prefIconHeight = 22)
            {
                if (image == null)
                {
                    return;
                }

                image.gameObject.SetActive(!string.IsNullOrEmpty(strSprite));

                if (string.IsNullOrEmpty(strSprite))
                {
                    return;
                }
                image.ChangeSprite(strSprite);
                // Native size must be applied before reading sizeDelta, so the scale is computed
                // from the new sprite's height, not the previous one.
                image.SetNativeSize();
                RectTransform rt = image.GetComponent<RectTransform>();
                if (rt != null)
                {
                    var scale = prefIconHeight / rt.sizeDelta.y;
                    rt.localScale = new Vector3(scale, scale, scale);
                }

            }
        }
        #endregion



    }
}
