/*
 * Panel that lists the personal buildings a player can place on one map grid, grouped under type
 * tabs, and reports the chosen building upward. OnShow receives the grid's position, resource
 * level, resource type and region and builds the tabs from a game-config string; turning a tab on,
 * or ActiveFirstToggle, fills the scroll list through RefreshHeadIconData. Each cell is a
 * PersonalBuildScrollItem that bubbles a choose event back here, and OnSelectedBuild packs the
 * building's city type with the stored grid values into CLICK_BUILD. The role's GM flag widens
 * both the tabs and the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;

using API = Civilization.GameLogic.API;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.GameFuncSwitch;

namespace Civilization.GameLogic.UI
{
    public class PersonalBuildPanel : IPanel
    {
        /// <summary>
        /// Event id dispatched to the owner when a building is picked; its VarStore holds city
        /// type, x, y, resource level, resource type and province id in that order.
        /// </summary>
        public const int CLICK_BUILD = 1001;

        private Button mBtnClose;
        private Button mBtnMask;
        private LoopVerticalScrollRect mBuildScrollRect;
        private CToggleGroup mTypeToggleGroup;
        private CToggle mTypeTogglePrefab;

        List<CToggle> mToggleList;

        private Xml.Serializer.DPersonalBuildInfo mBuildInfo;

        public PersonalBuildPanel()
            : base("PersonalBuildPanel", true)
        {

        }

        /// <summary>
        /// Grid context copied from the OnShow store; resource type and level drive tab and list
        /// filtering, and the region id is turned into a province id for land-type checks and the
        /// build event.
        /// </summary>
        private int mDataPosX = 0;
        private int mDataPosY = 0;
        private int mnResType = 0;
        private int mnResLv = 0;
        private int mnRegionID;

        public override void OnStart()
        {
            this.mBtnClose = this.GetChild<Button>("UI/ShowList/BtnClose");
            this.mBtnClose.onClick.AddListener(this.OnClickBtnCloseHandler);

            this.mBtnMask = this.GetChild<Button>("Frame/Mask");
            this.mBtnMask.onClick.AddListener(this.OnClickBtnCloseHandler);

            this.mBuildScrollRect = this.GetChild<LoopVerticalScrollRect>("UI/ShowList/ScrollRect");
            // Cells are PersonalBuildScrollItem instances; their choose event reaches
            // OnSelectedBuild through this scroll rect.
            this.mBuildScrollRect.SetCellClass<PersonalBuildScrollItem>();
            this.mBuildScrollRect.AddEventListener(PersonalBuildScrollItem.PersonalBuildPanel_ChooseBuild, this.OnSelectedBuild);

            // These callbacks stop world-map mouse panning while the list is dragged, so a drag
            // does not also move the map.
            this.mBuildScrollRect.OnBeginDragEvent.AddListener(this.OnScrollRectBeginDragCallBack);
            this.mBuildScrollRect.OnEndDragEvent.AddListener(this.OnScrollRectEndDragCallBack);

            this.mTypeToggleGroup = this.GetChild<CToggleGroup>("UI/ToggleGroup");
            this.mTypeToggleGroup.OnNotifyToggleOnEvent.AddListener(this.OnToggleGroupChanged);

            this.mTypeTogglePrefab = this.GetChild<CToggle>("UI/TabPrefab");
        }

        /// <summary>
        /// Refreshes the list for the turned-on tab, using its index, which ShowToggleGroup set to
        /// the config key, as the toggle type filter. A null toggle or a missing build serializer
        /// leaves the list as it is.
        /// </summary>
        private void OnToggleGroupChanged(CToggle toggle)
        {
            if (toggle == null)
                return;

            Xml.Serializer.DPersonalBuildInfoSer ser = API.Serial.GetXmlSerializer<Xml.Serializer.DPersonalBuildInfoSer>(string.Empty);
            if (ser == null)
            {
                return;
            }

            this.RefreshHeadIconData(ser.GetAllBuildConfig(), toggle.ToggleIndex);
        } 

        private void ShowlPic(RawImage rawImage, string strPath)
        {
            if (rawImage != null)
            {
                UIAtlas atlas = Helper.Asset.LoadAsset<UIAtlas>(strPath);
                if (atlas != null)
                {
                    rawImage.texture = atlas.texture;
                }
                else
                {
                    Helper.Asset.UnLoadAsset(atlas);
                }
            }
        }

        private void OnScrollRectEndDragCallBack(int index)
        {
            // Panning is turned back on only in the main scene, while begin-drag turns it off in
            // any scene where the map manager exists.
            if (WorldMapManager.Instance != null
                && API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.AllowMousePan(true);
            }
        }

        private void OnScrollRectBeginDragCallBack()
        {
            if (WorldMapManager.Instance != null)
            {
                WorldMapManager.Instance.AllowMousePan(false);
            }
        }

        private void OnSelectedBuild(Launch.Event.BubbleEventBase bEvent)
        {
            // The scroll item stores its build config as object 0 of the event data; other event
            // types or empty data are ignored.
            Launch.Event.BubbleEvent e = bEvent as Launch.Event.BubbleEvent;
            if (e != null && e.data != null)
            {
                DPersonalBuildInfo buildInfo = e.data.GetObject(0) as DPersonalBuildInfo;
                this.OnSelectedBuild(buildInfo);
            }
        }

        private void OnSelectedBuild(DPersonalBuildInfo mBuildInfo)
        {
            if (mBuildInfo == null)
            {
                Launch.Helpers.LogHelper.LogError("DPersonalBuildInfo is NULL at PersonalBuildPanel.OnSelectedBuild()");
                return;
            }

            this.mBuildInfo = mBuildInfo;

            // The region id from OnShow is mapped to a province id, which is sent as the last
            // value of the build event.
            int provinceId = WorldMapManager.Instance.GetRegionProvinceId(mnRegionID);

            // The order of these ints is what the CLICK_BUILD handler reads by index; reordering
            // them changes what it receives.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(mBuildInfo.CityType);
            varStore.AddInt(this.mDataPosX);
            varStore.AddInt(this.mDataPosY);
            varStore.AddInt(mnResLv);
            varStore.AddInt(mnResType);
            varStore.AddInt(provinceId);
            ////向上层发送建造建筑事件
            this.DispatchEvent(new UIEvent(CLICK_BUILD, varStore));
        }

        private void OnClickBtnCloseHandler()
        {
            // Both the close button and the background mask send this close request.
            this.DispatchEvent(new UIEvent((int)UIEventEnum.WINDOW_CloseSelf));
        }

        public override void OnShow(VarStore varStore = null)
        {
            // Expects at least five ints in this order: x, y, resource level, resource type,
            // region id.
            this.mDataPosX = varStore.GetInt(0);
            this.mDataPosY = varStore.GetInt(1);
            this.mnResLv = varStore.GetInt(2);
            this.mnResType = varStore.GetInt(3);
            this.mnRegionID = varStore.GetInt(4);

            // Only the tabs are built here; the list is filled once a tab is turned on or
            // ActiveFirstToggle runs.
            ShowToggleGroup();

            base.OnShow(varStore);
        }

        private void ShowToggleGroup()
        {
            if (mTypeTogglePrefab == null)
            {
                return;
            }
            
            GameConfigSerializer ser = API.Serial.GetSerializer<GameConfigSerializer>();
            if (ser == null)
            {
                return;
            }

            string typeStr = ser.GetGameConfigById("PersonalBuildToggleType");
            // The config string is split with ';' and ':' into tab keys and UI string ids; a
            // missing dictionary means no tabs.
            Dictionary<int, string> typeDict = API.StringHelper.SplitDictToIntStr(typeStr, ';', ':');
            if (typeDict == null)
            {
                return;
            }

            bool canBuildResource = CanBuildResource();

            // Each call starts a new toggle list and instantiates new tab objects under the group.
            mToggleList = new List<CToggle>();

            foreach (KeyValuePair<int, string> kv in typeDict)
            {
                // With the GM flag at 1 every tab is shown. Otherwise key 4 is the
                // resource-building tab: when this grid allows a resource building only that tab
                // is kept, otherwise it is dropped.
                if (API.Role.PbGMFlag == 1)
                {
                    // GM 全都显示
                }
                else
                {
                    if (canBuildResource)
                    {
                        // 显示资源建筑就过滤其它的
                        if (kv.Key != 4)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // 隐藏资源建筑，过滤它
                        if (kv.Key == 4)
                        {
                            continue;
                        }
                    }
                }

                GameObject go = Helper.Asset.Instantiate(mTypeTogglePrefab.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
                CText txt = API.UITools.GetChild<CText>("Text", go);
                if (txt != null)
                {
                    txt.text = API.Text.GetUIString(kv.Value);
                }

                CToggle childGroup = go.transform.GetComponent<CToggle>();

                if (childGroup != null)
                {
                    mToggleList.Add(childGroup);
                    // The config key becomes the toggle index, which OnToggleGroupChanged later
                    // passes on as the toggle type filter.
                    childGroup.SetToogleIndex(kv.Key);
                    childGroup.group = mTypeToggleGroup;
                    childGroup.transform.parent = mTypeToggleGroup.transform;
                    childGroup.transform.localScale = Vector3.one;
                    childGroup.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Must run after OnShow so the tabs exist. With tabs, the first one is handed to the group
        /// and set on, selecting its type; with none, the list is filled from all build configs
        /// with toggle type 0, which skips type filtering.
        /// </summary>
        public void ActiveFirstToggle()
        {
            if (mToggleList != null && mToggleList.Count > 0)
            {
                mTypeToggleGroup.NotifyToggleOn(mToggleList[0]);

                mToggleList[0].isOn = true;
            }
            else
            {
                Xml.Serializer.DPersonalBuildInfoSer ser = API.Serial.GetXmlSerializer<Xml.Serializer.DPersonalBuildInfoSer>(string.Empty);
                if (ser == null)
                {
                    return;
                }

                this.RefreshHeadIconData(ser.GetAllBuildConfig());
            }
        }

        // 当前资格格子是否可建造资源类
        bool CanBuildResource()
        {
            // Without the build serializer no resource building is allowed.
            Xml.Serializer.DPersonalBuildInfoSer ser = API.Serial.GetXmlSerializer<Xml.Serializer.DPersonalBuildInfoSer>(string.Empty);
            if (ser == null)
            {
                return false;
            }

            // 只要拥有任意 资源建造资格，那么就是返回真
            List<Xml.Serializer.DPersonalBuildInfo> list = ser.GetByToggleType(4);
            // True on the first toggle-type-4 config whose grid type equals this grid's resource
            // type and whose level list holds this grid's level; resource type 2 at level 3
            // matches BuildGridType 2 with levels {1,3}.
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].BuildGridType == mnResType
                    && list[i].BuildGridLevel != null
                    && list[i].BuildGridLevel.Contains(mnResLv))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// 刷新头像数据  从表读取
        /// </summary>
        private void RefreshHeadIconData(Civilization.GameLogic.Xml.Serializer.DPersonalBuildInfo[] buildInfoArr, int toggleType = 0)
        {
            // Needs both the build array and the ancient-country serializer; without either the
            // list keeps its old contents.
            Xml.Serializer.AncientCountrySerializer ac = API.Serial.GetXmlSerializer<Xml.Serializer.AncientCountrySerializer>(string.Empty);
            if (buildInfoArr == null || ac == null)
            {
                return;
            }

            List<LandType> types = null;
            int provinceId = WorldMapManager.Instance.GetRegionProvinceId(mnRegionID);
            // Land types of the province holding this region, used below to choose which
            // castle-level requirement each cell shows.
            ac.GetLandType(provinceId, ref types);

            List<PerCellData> list = new List<PerCellData>();
            for (int i = 0; i < buildInfoArr.Length; ++i)
            {
                // GM path: only the tab filter and the hide flag apply, and every cell is set to
                // use the alternate castle-level requirement.
                if (API.Role.PbGMFlag == 1)
                {
                    if (toggleType != 0 && toggleType != buildInfoArr[i].ToggleType)
                    {
                        continue;
                    }

                    // GM 配置了第几层 在界面上不显示
                    if (buildInfoArr[i] != null && buildInfoArr[i].DontShowInTheList != 1)
                    {
                        list.Add(new PerCellData(buildInfoArr[i], mnResType, mnResLv, API.Role.MainCityLevel, true));
                    }

                    continue;
                }

                // Normal path: a config must be visible and either match this grid's resource type
                // or pass CanBuildNormalBuild for this type and level, before the tab filter is
                // checked.
                if (buildInfoArr[i] != null && buildInfoArr[i].DontShowInTheList != 1
                    && (mnResType == buildInfoArr[i].BuildGridType || Xml.Serializer.DPersonalBuildInfoSer.CanBuildNormalBuild(buildInfoArr[i], mnResType, mnResLv))
                    )
                {
                    if (toggleType != 0 && toggleType != buildInfoArr[i].ToggleType)
                    {
                        continue;
                    }

                    // The grid-level check keeps entries with no level list, with a list that
                    // includes this grid's level, or with a list lacking level 6.
                    if (buildInfoArr[i].BuildGridLevel == null 
                            || buildInfoArr[i].BuildGridLevel.Contains(mnResLv)
                            || !buildInfoArr[i].BuildGridLevel.Contains(6) // 脚下
                        )
                    {
                        // Treasure mode counts only when the treasure module switch is on and the
                        // province has the GuildFight land type.
                        bool isGuildFightTreasureMode = 
                            API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_TRESURE) &&
                            types.Contains(LandType.GuildFight);

                        // The last flag is true on Neutral, NewLand or treasure-mode GuildFight
                        // land; the cell then reads NeedCastleLevelConfusion instead of
                        // NeedCastleLevel.
                        list.Add(new PerCellData(buildInfoArr[i], mnResType, mnResLv, API.Role.MainCityLevel, 
                            types.Contains(LandType.Neutral) || types.Contains(LandType.NewLand) || isGuildFightTreasureMode));
                    }
                }
            }

            // Sorting before filling orders cells by castle requirement, then by the material
            // check.
            list.Sort(SortCellData);

            //添加进Item容器
            mBuildScrollRect.ClearCells(false);
            // The scroll rect receives an ArrayList copy of the list, and RefreshCells rebuilds
            // the visible cells from it.
            mBuildScrollRect.SetObjectsToFill(new System.Collections.ArrayList(list));
            mBuildScrollRect.RefreshCells();
        }

        /// <summary>
        /// Orders cells by the first level's NeedCastleLevel ascending, breaking ties with
        /// EnoughConsumeItem, where -1 sorts before 1. Castle levels 5 and 3 give 1, so the right
        /// cell goes first. Any missing data makes the pair compare equal.
        /// </summary>
        private int SortCellData(PerCellData l, PerCellData r)
        {
            if (l == null || r == null ||
                l.mPerBuildInfo == null || r.mPerBuildInfo == null ||
                l.mPerBuildInfo.lvInfoArr == null || r.mPerBuildInfo.lvInfoArr == null)
            {
                return 0;
            }

            int isCan = l.mPerBuildInfo.lvInfoArr[0].NeedCastleLevel.CompareTo(r.mPerBuildInfo.lvInfoArr[0].NeedCastleLevel);
            if (isCan == 0)
            {
                isCan = EnoughConsumeItem(l.mPerBuildInfo.lvInfoArr[0]).CompareTo(EnoughConsumeItem(r.mPerBuildInfo.lvInfoArr[0]));
            }

            return isCan;
        }

        /// <summary>
        /// Returns -1 as soon as a consumed item with a known config has ItemVaule below the held
        /// card count, else 1; items without a config entry and levels without consumption give 1.
        /// </summary>
        private int EnoughConsumeItem(DPersonalBuildInfo.LvInfo lvInfo)
        {
            if (lvInfo.ItemConsume != null && lvInfo.ItemConsume.Count > 0)
            {
                for (int i = 0; i < lvInfo.ItemConsume.Count; ++i)
                {
                    int cardCount = API.DataService.Get<MaterialInfoService>()
                        .GetMaterialCardCount(lvInfo.ItemConsume[i].ItemName);
                    DSuperItemInfo itemInfo = DSerMgr.Ins.SuperItemSer.GetItemConfigInfo(lvInfo.ItemConsume[i].ItemName);
                    if (itemInfo == null)
                    {
                        continue;
                    }
                    if (lvInfo.ItemConsume[i].ItemVaule < cardCount)
                    {
                        return -1;
                    }
                }
            }
            return 1;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Unhooks the drag, choose and close listeners and drops those references before the
            // base teardown.
            if (this.mBuildScrollRect != null)
            {
                this.mBuildScrollRect.OnBeginDragEvent.RemoveListener(this.OnScrollRectBeginDragCallBack);
                this.mBuildScrollRect.OnEndDragEvent.RemoveListener(this.OnScrollRectEndDragCallBack);
                this.mBuildScrollRect.RemoveEventListener(PersonalBuildScrollItem.PersonalBuildPanel_ChooseBuild, this.OnSelectedBuild);
                mBuildScrollRect = null;
            }

            if (this.mBtnClose != null)
            {
                this.mBtnClose.onClick.RemoveListener(this.OnClickBtnCloseHandler);
                mBtnClose = null;
            }

            if (this.mTypeToggleGroup != null)
            {
                this.mTypeToggleGroup.OnNotifyToggleOnEvent.RemoveAllListeners();
                this.mTypeToggleGroup = null;
            }
           
            base.OnDestroy();
        }

        /// <summary>
        /// Per-cell snapshot handed to PersonalBuildScrollItem: the build config, this grid's
        /// resource type and level, the main city level at refresh time, and which castle-level
        /// requirement to use.
        /// </summary>
        public class PerCellData
        {
            public Civilization.GameLogic.Xml.Serializer.DPersonalBuildInfo mPerBuildInfo;
            public int mnResType;
            public int gridLv;
            public int castleLv;
            public bool isNeutralOrNewLandOrGuildFightInTreasureMode;
            public PerCellData(Civilization.GameLogic.Xml.Serializer.DPersonalBuildInfo buildInfo, int resType, int gridLevel, int castleLevel, bool isNeu)
            {
                this.mPerBuildInfo = buildInfo;
                this.mnResType = resType;
                this.gridLv = gridLevel;
                this.castleLv = castleLevel;
                this.isNeutralOrNewLandOrGuildFightInTreasureMode = isNeu;
            }
        }
    }
}
