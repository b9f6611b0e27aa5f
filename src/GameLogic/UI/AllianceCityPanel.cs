/*
 * Shows the alliance's territory list (cities, forts and other holdings) in a recycling scroll
 * list with category toggles, and a detail area with a picture and two description texts for the
 * selected entry. Each row is an AllianceCityCell. A row raises a bubbling UIEvent with one of the
 * ON_CLICK_* ids, and the panel handles it through listeners registered on mRect. The list data
 * comes from AlliancePanelService.CityList. AllianceService.CityFilter keeps which toggles are off
 * between openings. Two static fields carry the scroll position and selected row from one panel
 * instance to the next: OnDestroy writes them and ObjectsToFill reads them back.
 */
using System;
using System.Collections;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.Manager;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The lifecycle order matters: OnStart looks up the widgets and binds row events, OnShow
    /// restores the filter and fills the list, and OnDestroy saves the scroll state and unbinds
    /// everything. Most members assume OnStart has already assigned mRect and the description
    /// widgets.
    /// </summary>
    public class AllianceCityPanel : IPanel
    {
        #region ---变量
        /// <summary>
        /// 城市名称点击事件 4
        /// </summary>
        public const int ON_CLICK_CITYNAME = 2001;
        /// <summary>
        /// 自己主城坐标点击事件 4
        /// </summary>
        public const int ON_CLICK_MAINPOS = 2003;
        /// <summary>
        /// 删除向服务器请求 4
        /// </summary>
        public const int ON_CLICK_DELETE = 2004;
        /// <summary>
        /// 发送协议 4
        /// </summary>
        public const int SEND_CSMSG_ALLIANCE = 1001;

        /// <summary>
        /// Description text for the selected entry. OnClickCityName fills it, and OnClickDelete
        /// empties it when the selected row is deleted.
        /// </summary>
        private CText mCityDescText;
        /// <summary>
        /// Occupation or buff text for the selected entry. It is filled and cleared together with
        /// mCityDescText.
        /// </summary>
        private CText mBuffDescText;
        /// <summary>
        /// Container of the detail area. ObjectsToFill hides it when the filtered list is empty and
        /// shows it otherwise.
        /// </summary>
        private GameObject mCityDesc;
        /// <summary>
        /// 关闭按钮 5
        /// </summary>
        private Button mbtnClose;
        /// <summary>
        /// Recycling list that creates AllianceCityCell rows. Row events bubble up to it, and its
        /// SelectedIndex marks the highlighted row.
        /// </summary>
        private LoopScrollRect mRect;
        /// <summary>
        /// Each of these four toggles decides whether one bucket of CityListFilter is shown. A
        /// toggle that is missing counts as off, so its bucket is hidden.
        /// </summary>
        private CToggle mFamousFilter;
        private CToggle mCityFilter;
        private CToggle mFortFilter;
        private CToggle mWallFilter;
        private RawImage mBg;
        private RawImage mMask;
        /// <summary>
        /// Picture in the detail area. OnClickCityName swaps its texture and also sets its size and
        /// position for each entry type.
        /// </summary>
        private RawImage mPic;
        #endregion

        #region ---变量
        /// <summary>
        /// 联盟领地滚动条列表滚动位置
        /// </summary>
        private static float mScrollPercent = 0;
        /// <summary>
        /// Row index last selected when a panel instance was destroyed. The value -1 means no row
        /// was saved. It is static so a newly opened panel can select the same row again, as long
        /// as that index still fits the new list.
        /// </summary>
        private static int mScrollSelIndex = -1;
        #endregion

        /// <summary>
        /// Passes the panel name and a flag to the IPanel base constructor.
        /// </summary>
        public AllianceCityPanel()
            : base("AllianceCityPanel", true)
        {
        }

        #region ---循环列表重写的方法
        public override void OnStart()
        {
            // The background and the mask both load the same background image, and each is only
            // loaded if its child object exists.
            mBg = GetChild<RawImage>("Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
            mMask = GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
            mPic = GetChild<RawImage>("CityDecs/Icon");
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            // The close button is used without a null check, so the prefab must contain
            // UIFrame/btnClose.
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mFamousFilter = GetChild<CToggle>("CityList/CityFilter/Famous");
            mCityFilter = GetChild<CToggle>("CityList/CityFilter/City");
            mFortFilter = GetChild<CToggle>("CityList/CityFilter/Fort");
            mWallFilter = GetChild<CToggle>("CityList/CityFilter/Wall");
            mRect = GetChild<LoopScrollRect>("CityList/Scroll");
            // BindCallBack runs after mRect is looked up, because it registers the cell class and
            // the row event listeners on mRect.
            BindCallBack();
            mCityDesc = GetChild("CityDecs");
            mCityDescText = GetChild<CText>("CityDecs/Desc/Desc");
            mBuffDescText = GetChild<CText>("CityDecs/Buff/Desc");
        }

        private void BindCallBack()
        {
            if (mRect != null)
            {
                // The cell class must be set before the list creates any rows. Each row's events
                // then reach the three handlers below through mRect.
                mRect.SetCellClass<AllianceCityCell>();
                mRect.AddEventListener(ON_CLICK_CITYNAME, OnClickCityName);
                mRect.AddEventListener(ON_CLICK_MAINPOS, OnClickMainPos);
                mRect.AddEventListener(ON_CLICK_DELETE, OnClickDelete);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            // Both services must be running before any data is read. If either is stopped, the
            // list stays empty, but the toggle listeners below are still bound.
            if (API.UIService.StateRunning<AlliancePanelService>() && API.DataService.StateRunning<AllianceService>())
            {
                AllianceService service = API.DataService.Get<AllianceService>();
                //读取CityFilter是否缓存，缓存则反绑
                AlliancePanelService panelService = API.UIService.Get<AlliancePanelService>();
                if (panelService != null)
                {
                    // A code stored in CityFilter means that toggle was switched off: 0 is famous,
                    // 2 is fort and 3 is wall. For example, a saved filter of {2} turns Fort off
                    // and Famous and Wall on, and then the list is filled through CityListFilter.
                    // The City toggle is not restored here.
                    if (service.CityFilter != null && service.CityFilter.Count > 0)
                    {
                        mFamousFilter.isOn = !service.CityFilter.Contains(0);
                        mFortFilter.isOn = !service.CityFilter.Contains(2);
                        mWallFilter.isOn = !service.CityFilter.Contains(3);
                        ObjectsToFill(CityListFilter());
                    }
                    else if (panelService.CityList != null)
                    {
                        // With no saved filter, the full CityList is shown without filtering. It
                        // is copied into a new ArrayList first.
                        ObjectsToFill(new ArrayList(panelService.CityList));
                    }
                }
            }
            //绑定toggle选项
            if (mCityFilter != null)
            {
                // The toggle listeners are added only after the saved toggle states have been
                // restored above. Setting isOn earlier therefore does not call OnToggleValueChange
                // or write to CityFilter.
                mCityFilter.onValueChanged.AddListener(OnToggleValueChange);
            }
            if (mFamousFilter != null)
            {
                mFamousFilter.onValueChanged.AddListener(OnToggleValueChange);
            }
            if (mFortFilter != null)
            {
                mFortFilter.onValueChanged.AddListener(OnToggleValueChange);
            }
            if (mWallFilter != null)
            {
                mWallFilter.onValueChanged.AddListener(OnToggleValueChange);
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (API.UIService.StateRunning<AlliancePanelService>())
            {
                // Asks the panel service to query city info again before the panel is torn down.
                API.UIService.Get<AlliancePanelService>().QueryCityInfo();
            }
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mRect != null)
            {
                // The scroll position and selected row are saved into the static fields before
                // mRect is released. The next panel instance reads them in ObjectsToFill.
                mScrollPercent = mRect.verticalNormalizedPosition;
                mScrollSelIndex = mRect.SelectedIndex;
                mRect.RemoveEventListener(ON_CLICK_CITYNAME, OnClickCityName);
                mRect.RemoveEventListener(ON_CLICK_MAINPOS, OnClickMainPos);
                mRect.RemoveEventListener(ON_CLICK_DELETE, OnClickDelete);
                // mRect is set to null after clearing its cells. The delayed timer callbacks
                // UpdateScrollVe and RecovInertia check for null, so they do nothing once the
                // panel is gone.
                mRect.ClearCells(false);
                mRect = null;
            }
            if (mFamousFilter != null)
            {
                mFamousFilter.onValueChanged.RemoveListener(OnToggleValueChange);
                mFamousFilter = null;
            }
            if (mCityFilter != null)
            {
                mCityFilter.onValueChanged.RemoveListener(OnToggleValueChange);
                mCityFilter = null;
            }
            if (mFortFilter != null)
            {
                mFortFilter.onValueChanged.RemoveListener(OnToggleValueChange);
                mFortFilter = null;
            }
            if (mWallFilter != null)
            {
                mWallFilter.onValueChanged.RemoveListener(OnToggleValueChange);
                mWallFilter = null;
            }

            base.OnDestroy();
        }

        #endregion

        #region ---事件响应
        /// <summary>
        /// 筛选选项变化时保存状态并刷新列表
        /// </summary>
        /// <param name="t"></param>
        private void OnToggleValueChange(CToggle t)
        {
            // The state is saved before refilling, so the filter codes in AllianceService always
            // match the toggles that were just used to build the list.
            SaveToggleState();
            ObjectsToFill(CityListFilter());
        }

        /// <summary>
        /// 点击城市名称绑定pos描述
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickCityName(BubbleEventBase bEvent)
        {
            // The row packs its data in this order: slot 0 is the AllianceCityInfo and slot 1 is
            // the row index (see AllianceCityCell.OnClickCityName).
            UIEvent evt = bEvent as UIEvent;
            if (evt != null && evt.data != null)
            {
                AllianceCityInfo info = evt.data.GetObject(0) as AllianceCityInfo;
                int cellIndex = evt.data.GetInt(1);
                SelectCityCell(info, cellIndex);
            }
        }

        private void SelectCityCell(AllianceCityInfo cellInfo, int index)
        {
            OnClickCityName(cellInfo);
            // Setting SelectedIndex and then calling RefreshCells makes every visible row run
            // SetData again. Each row then updates its imgSelected highlight from the new
            // selection.
            mRect.SelectedIndex = index;
            mRect.RefreshCells();
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// 跳转坐标
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickMainPos(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null && evt.data != null)
            {
                // Slots 0 and 1 hold the X and Y coordinates from the row. They are put into the
                // confirmation text.
                string str = API.Text.GetUIString("AllianceMember023", evt.data.GetInt(0), evt.data.GetInt(1));
                API.CommonUI.ShowMsgBox(str, MessageBoxType.OK_CANCEL, delegate (VarStore store)
                {
                    // The callback passed to the message box dispatches the original row event
                    // again from this panel, so a listener above the panel receives the
                    // coordinates.
                    DispatchEvent(bEvent);
                });
            }
        }

        private void OnClickDelete(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null && evt.data != null)
            {
                // The row packs its data in this order: slot 0 is X, slot 1 is Y and slot 2 is the
                // row index (see AllianceCityCell.OnClickDeleteSure).
                int coordX = evt.data.GetInt(0);
                int coordY = evt.data.GetInt(1);
                int index = evt.data.GetInt(2);
                // The detail texts are emptied only when the deleted row is the selected one. If
                // another row is deleted, the current details stay.
                if (mRect.SelectedIndex == index)
                {
                    if (mCityDescText != null && mBuffDescText != null)
                    {
                        mCityDescText.text = string.Empty;
                        mBuffDescText.text = string.Empty;
                    }
                }
                VarStore newStore = VarStore.CreateVarStore();
                // The request payload is the integer 1 followed by X and Y, sent as a
                // CLIENT_CUSTOMMSG_FORT message.
                newStore.AddInt(1);
                newStore.AddInt(coordX);
                newStore.AddInt(coordY);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, newStore);
                AlliancePanelService allianceService = API.UIService.Get<AlliancePanelService>();
                if (allianceService != null)
                {
                    //删除指定城市
                    allianceService.RemoveList(coordX, coordY);
                    ArrayList objList = CityListFilter();
                    if (objList != null)
                    {
                        mRect.SetObjectsToFill(objList);
                    }
                }
            }
        }
        /// <summary>
        /// 点击关闭
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// 更新City列表滚动条的位置进度
        /// </summary>
        /// <param name="var"></param>
        private void UpdateScrollVe(VarStore var)
        {
            // The timer can fire after OnDestroy has released mRect, and this check covers that
            // case.
            if (mRect == null)
            {
                return;
            }
            // Restores the saved scroll position, then shows the content again. ObjectsToFill hid
            // the content 0.2 seconds earlier.
            mRect.verticalNormalizedPosition = mScrollPercent;
            mRect.content.gameObject.SetActive(true);
        }
        /// <summary>
        /// 恢复滚动条的惯性
        /// </summary>
        /// <param name="var"></param>
        private void RecovInertia(VarStore var)
        {
            if (mRect == null)
            {
                return;
            }
            // Switches inertia back on. ObjectsToFill turned it off while the saved position was
            // being restored.
            mRect.inertia = true;
        }

        /// <summary>
        /// 筛选标签
        /// </summary>
        /// <returns></returns>
        private ArrayList CityListFilter()
        {
            AlliancePanelService targetService = API.UIService.Get<AlliancePanelService>();
            // Returns null when the service is not available, when mRect is not assigned, or when
            // CityList is null. ObjectsToFill treats null as "leave the list unchanged".
            if (targetService == null)
            {
                return null;
            }
            if (mRect != null && targetService.CityList != null)
            {
                ArrayList newList = new ArrayList();
                for (int i = 0; i < targetService.CityList.Count; i++)
                {
                    AllianceCityInfo info = targetService.CityList[i];
                    //要塞
                    if (info.Type >= 101 && info.Type <= 147)
                    {
                        if (FortFilter())
                        {
                            newList.Add(info);
                        }
                    }
                    else if (info.Type == 8)
                    {
                        if (FamousFilter())
                        {
                            newList.Add(info);
                        }
                    }
                    else if (info.Type >= 1 && info.Type <= 7)
                    {
                        if (CityFilter())
                        {
                            newList.Add(info);
                        }
                    }
                    else
                    {
                        if (WallFilter())
                        {
                            newList.Add(info);
                        }
                    }
                    //根据筛选转移数据，项目初始化时所有的toggle都选由中
                }
                return newList;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 填充数据
        /// </summary>
        /// <param name="list"></param>
        private void ObjectsToFill(ArrayList list)
        {
            AlliancePanelService allianceService = API.UIService.Get<AlliancePanelService>();
            // A null list returns before anything changes, so the rows and selection shown before
            // stay as they were.
            if (allianceService == null || list == null)
            {
                return;
            }
            // Inertia is switched off while a saved scroll position is being restored.
            // RecovInertia switches it on again after 1 second.
            if (mScrollPercent > 0)
            {
                mRect.inertia = false;
            }
            mRect.ClearCells(false);
            mRect.SetObjectsToFill(list);

            if (list.Count == 0)
            {
                mCityDesc.gameObject.SetActive(false);
            }
            else
            {
                mCityDesc.gameObject.SetActive(true);
                // The saved row is selected again only if it still exists in the new list. For
                // example, a saved index of 5 with a 3-entry list falls back to row 0. Either way,
                // the detail area is filled for the selected entry.
                if (mScrollSelIndex != -1 && mScrollSelIndex < list.Count)
                {
                    mRect.SelectedIndex = mScrollSelIndex;
                    AllianceCityInfo targetInfo = list[mScrollSelIndex] as AllianceCityInfo;
                    OnClickCityName(targetInfo);
                }
                else if (list.Count > 0)
                {
                    mRect.SelectedIndex = 0;
                    AllianceCityInfo targetInfo = list[0] as AllianceCityInfo;
                    OnClickCityName(targetInfo);
                }
            }
            // If the saved position is 1 or more, the list is refilled with RefillCellsFromEnd
            // instead of the delayed position restore. If it is between 0 and 1, the content is
            // hidden, positioned after 0.2 seconds and then shown. If it is 0, no scroll restore
            // is done.
            if (mScrollPercent >= 1)
            {
                mRect.RefillCellsFromEnd();
                Helper.Timer.CreateNormalTimer("RecovInertia", 1.0f, RecovInertia);//重置滚动条速度恢复1.0s
            }
            else if (mScrollPercent > 0)
            {
                mRect.content.gameObject.SetActive(false);//消隐content
                Helper.Timer.CreateNormalTimer("UpdateScrollVe", 0.2f, UpdateScrollVe);//0.2s后，显示timer并刷新滚动条
                Helper.Timer.CreateNormalTimer("RecovInertia", 1.0f, RecovInertia);//重置滚动条速度恢复1.0s
            }
            // Forces the canvas layout to update now, so the new rows and the detail area are laid
            // out in this frame.
            Canvas.ForceUpdateCanvases();
        }
        /// <summary>
        /// 独立响应famousfilter
        /// </summary>
        /// <returns></returns>
        private bool FamousFilter()
        {
            // Returns true only if the Famous toggle exists and is on. FortFilter, CityFilter and
            // WallFilter below follow the same rule for their own toggles.
            bool filter = false;
            if (mFamousFilter != null && mFamousFilter.isOn)
            {
                filter = true;
            }
            return filter;
        }
        /// <summary>
        /// 独立响应Cityfilter
        /// </summary>
        /// <returns></returns>
        private bool CityFilter()
        {
            bool filter = false;
            if (mCityFilter != null && mCityFilter.isOn)
            {
                filter = true;
            }
            return filter;
        }
        /// <summary>
        /// 独立响应fortfilter
        /// </summary>
        /// <returns></returns>
        private bool FortFilter()
        {
            bool filter = false;
            if (mFortFilter != null && mFortFilter.isOn)
            {
                filter = true;
            }
            return filter;
        }
        /// <summary>
        /// 独立响应wallfilter
        /// </summary>
        /// <returns></returns>
        private bool WallFilter()
        {
            bool filter = false;
            if (mWallFilter != null && mWallFilter.isOn)
            {
                filter = true;
            }
            return filter;
        }

        /// <summary>
        /// 保存toggle选定状态,仅在toggle由监听处调用
        /// </summary>
        private void SaveToggleState()
        {
            // Writes the filter codes that OnShow reads back: 3 for wall, 2 for fort and 0 for
            // famous. A code is added when its toggle is off and removed when it is on. The City
            // toggle is never written. If AllianceService is not running, nothing is saved.
            if (!API.DataService.StateRunning<AllianceService>())
            {
                return;
            }
            AllianceService service = API.DataService.Get<AllianceService>();
            if (mWallFilter != null && !mWallFilter.isOn)
            {
                service.CityFilter.Add(3);
            }
            else
            {
                if (service.CityFilter.Contains(3))
                {
                    service.CityFilter.Remove(3);
                }
            }
            if (mFortFilter != null && !mFortFilter.isOn)
            {
                service.CityFilter.Add(2);
            }
            else
            {
                if (service.CityFilter.Contains(2))
                {
                    service.CityFilter.Remove(2);
                }
            }
            if (mFamousFilter != null && !mFamousFilter.isOn)
            {
                service.CityFilter.Add(0);
            }
            else
            {
                if (service.CityFilter.Contains(0))
                {
                    service.CityFilter.Remove(0);
                }
            }
        }

        /// <summary>
        /// Fills the detail picture and the two texts for one entry. Both the row click path and
        /// ObjectsToFill use it. A null entry leaves the details unchanged.
        /// </summary>
        private void OnClickCityName(AllianceCityInfo cityInfo)
        {
            if (cityInfo == null)
            {
                return;
            }
            if (mPic != null)
            {
                CityType type = (CityType)cityInfo.Type;
                // The two gold types use one fixed resource image and a fixed size and position.
                // They skip the world map style lookup.
                if (type == CityType.CONF_CITY_TYPE_ALLIANCEGOLD || type == CityType.CONF_CITY_TYPE_GOLD)
                {
                    API.UITools.SetRawImage(mPic, ResourceDefine.ResourceResearchPath, "res_10010");
                    mPic.rectTransform.sizeDelta = new Vector2(300, 300);
                    mPic.rectTransform.anchoredPosition = new Vector2(320, 140.8f);
                }
                else
                {
                    //需要根据城市坐标获取对应流派样式等资源
                    Area code = WorldMapManager.Instance.GetArea(cityInfo.CoordX, cityInfo.CorrdY);
                    RegionStyleSerializer styleSer = API.Serial.GetSerializer<RegionStyleSerializer>();
                    if (styleSer != null && code != null)
                    {
                        int provinceId = WorldMapManager.Instance.GetRegionProvinceId(code.index);
                        int styleId = styleSer.getRegionStyleId(provinceId);
                        uint cityResID = (uint)(10000 + cityInfo.Type);
                        uint combineid = API.MapTools.GetCombinResID(cityResID, 1, 0); //要塞只有L1
                        ResIDMaperPair targetResource = ResIDMaper.Get().GetResoucePairWithStyleID(combineid, styleId);
                        if (targetResource != null)
                        {
                            UIAtlas atlas = WorldMapManager.Instance.TileMap.GetCustomResAtlas(targetResource.PrefabPath);
                            if (atlas != null)
                            {
                                mPic.texture = atlas.texture;
                            }
                        }
                    }
                    // The size and position are chosen by type range. Types 101 to 147 get 320,
                    // types up to 8 get 400, and everything else gets 380.
                    if ((int)type >= 101 && (int)type <= 147)//要塞和基地
                    {
                        mPic.rectTransform.sizeDelta = new Vector2(320, 320);
                        mPic.rectTransform.anchoredPosition = new Vector2(320, 125f);
                    }
                    else if ((int)type <= 8)
                    {
                        mPic.rectTransform.sizeDelta = new Vector2(400, 400);
                        mPic.rectTransform.anchoredPosition = new Vector2(320, 140);
                    }
                    else
                    {
                        mPic.rectTransform.sizeDelta = new Vector2(380, 380);
                        mPic.rectTransform.anchoredPosition = new Vector2(320, 122);
                    }
                }
            }
            // Both texts are cleared first, so a lookup below that finds nothing leaves them empty
            // instead of showing the previous entry's text.
            mBuffDescText.text = string.Empty;
            mCityDescText.text = string.Empty;
            var worldSer = API.Serial.GetSerializer<WorldAreaSerializer>();
            var sBufferSer = API.Serial.GetSerializer<BufferSerializer>();
            var xmlAlliance = API.Serial.GetXmlSerializer<DAllianceBuildSer>();
            // CONF_CITY_TYPE_GOLD has no case here, so it goes to the default branch. Only
            // CONF_CITY_TYPE_ALLIANCEGOLD and CONF_CITY_TYPE_S have their own handling.
            switch ((CityType)cityInfo.Type)
            {
                case CityType.CONF_CITY_TYPE_ALLIANCEGOLD:
                    {
                        var resBlockSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                        if (xmlAlliance != null)
                        {
                            Civilization.GameLogic.Xml.Serializer.DAllianceBuildInfo bInfo = xmlAlliance.GetByType(cityInfo.Type);
                            if (bInfo != null)
                            {
                                mCityDescText.text = API.Text.GetUIString(bInfo.Desc);
                            }
                        }
                        if (resBlockSer != null)
                        {
                            ResourcesblockInfo info = resBlockSer.GetResourcesblockInfo(cityInfo.ID);
                            if (info != null)
                            {
                                // If the resource is unlocked for the alliance, the occupation
                                // text key gets "-" and the role's world type appended, so each
                                // world type can have its own wording.
                                if (API.UITools.BeAllianceUnlockRes(info))
                                {
                                    mBuffDescText.text = API.Text.GetUIString(info.OccupyDesc + "-" + API.Role.WorldType);   // 秘银资源 - 世界
                                }
                                else
                                {
                                    mBuffDescText.text = API.Text.GetUIString(info.OccupyDesc);
                                }
                            }
                        }
                        resBlockSer = null;
                    }
                    break;
                case CityType.CONF_CITY_TYPE_S:  //victory
                    {
                        if (worldSer != null)
                        {
                            // The buff text comes from the world area's occupation buff. The
                            // description key is built from NaturalName plus "_DES" even when no
                            // area info is found.
                            WorldAreaInfo info = worldSer.GetWorldAreaInfo(cityInfo.ID);
                            if (info != null)
                            {
                                BufferSerializer ser = API.Serial.GetSerializer<BufferSerializer>();
                                if (ser != null)
                                {
                                    BufferInfo bufferInfo = ser.GetBufferInfo(info.OccupyBuffID);
                                    if (bufferInfo != null)
                                    {
                                        string str = API.Text.GetBuffString(bufferInfo.BuffDes);
                                        mBuffDescText.text = str;
                                    }
                                }
                            }
                        }
                        mCityDescText.text = API.Text.GetRegionString((cityInfo.NaturalName + "_DES"));
                    }
                    break;
                default:
                    // For types 101 to 147, the buff text is the level text for the entry's type
                    // and level, and the description comes from the alliance build XML for that
                    // type.
                    if (cityInfo.Type >= 101 && cityInfo.Type <= 147)
                    {
                        GuidBuildLevelConfSerializer guidSer = API.Serial.GetSerializer<GuidBuildLevelConfSerializer>();
                        if (guidSer != null)
                        {
                            GuidBuildLevelConfInfo info = guidSer.GetGuidBuildLevelConfInfo(cityInfo.Type, cityInfo.Level);
                            if (info != null)
                            {
                                mBuffDescText.text = API.Text.GetUIString(info.LevelText);
                            }
                        }
                        if (xmlAlliance != null)
                        {
                            Civilization.GameLogic.Xml.Serializer.DAllianceBuildInfo bInfo = xmlAlliance.GetByType(cityInfo.Type);
                            if (bInfo != null)
                            {
                                mCityDescText.text = API.Text.GetUIString(bInfo.Desc);
                            }
                        }
                    }
                    else if (cityInfo.Type >= 19 && cityInfo.Type <= 48)   // 19-48蛮族城市类型
                    {
                        // For types 19 to 48, a NaturalName that contains "_" is looked up through
                        // the world area table to get its true name. The description and
                        // occupation keys are then built from that name.
                        if (worldSer != null && cityInfo.NaturalName.Contains("_"))
                        {
                            WorldAreaInfo info = worldSer.GetWorldAreaInfo(cityInfo.ID);
                            if (info != null)
                            {
                                mCityDescText.text = API.Text.GetRegionString((info.TrueName + "_DES"));
                                mBuffDescText.text = API.Text.GetRegionString("Occupydesc" + info.TrueName);
                            }
                        }
                        else
                        {
                            string cityDesc = API.Text.GetRegionString("City-" + cityInfo.Type.ToString() + "_DES");
                            // If GetRegionString returns the key unchanged, the lookup is treated
                            // as missing. For example, if "City-30_DES" comes back as
                            // "City-30_DES", the code tries NaturalName plus "_DES" instead.
                            if (cityDesc.Equals("City-" + cityInfo.Type.ToString() + "_DES"))
                            {
                                cityDesc = API.Text.GetRegionString(cityInfo.NaturalName + "_DES");
                            }
                            mCityDescText.text = cityDesc;
                            mBuffDescText.text = API.Text.GetRegionString("Occupydesc" + cityInfo.NaturalName);
                        }
                    }
                    else if (string.IsNullOrEmpty(cityInfo.BuffDesc))
                    {
                        mBuffDescText.text = API.Text.GetRegionString("Occupydesc" + cityInfo.NaturalName);
                        mCityDescText.text = API.Text.GetRegionString((cityInfo.NaturalName + "_DES"));
                    }
                    else
                    {
                        mBuffDescText.text = cityInfo.BuffDesc;
                        mCityDescText.text = cityInfo.NaturalName;
                    }
                    break;
            }
            sBufferSer = null;
            xmlAlliance = null;
        }

        #region ---循环列表项
        /// <summary>
        /// One row of the list. It shows the name, type, coordinates and level, and it reports
        /// clicks as bubbling UIEvents. The panel receives these events through listeners on mRect.
        /// The row reads index and Selected from ScrollCellBase.
        /// </summary>
        public class AllianceCityCell : ScrollCellBase
        {
            /// <summary>
            /// 项目信息
            /// </summary>
            private AllianceCityInfo mCityInfo;
            private GameObject mSelect;
            /// <summary>
            /// 名字
            /// </summary>
            private CText mName;
            /// <summary>
            /// 类型
            /// </summary>
            private CText mType;
            /// <summary>
            /// 坐标
            /// </summary>
            private CText mMainPos;
            private CText mLv;
            private Button mBtnCityName;
            private Button mBtnMainPos;
            private CButton mBtnDel;
            #region ---重写方法
            /// <summary>
            /// 初始化模板item  第一次创建的时候调用
            /// </summary>
            public override void Init()
            {
                mName = GetChild<CText>("Name/Text");
                mType = GetChild<CText>("txtCityType");
                mMainPos = GetChild<CText>("MainCoord/Text");
                mLv = GetChild<CText>("TXTlV");
                // This child button catches clicks on the row and reports them as a city name
                // click.
                mBtnCityName = GetChild<Button>("c");//隐形右键所用
                mBtnDel = GetChild<CButton>("BtnDelete");
                mSelect = GetChild("imgSelected");
                if (mBtnCityName != null)
                {
                    mBtnCityName.onClick.AddListener(OnClickCityName);
                }
                if (mBtnDel != null)
                {
                    mBtnDel.onClick.AddListener(OnClickDel);
                }
                mBtnMainPos = GetChild<Button>("MainCoord");
                if (mBtnMainPos != null)
                {
                    mBtnMainPos.onClick.AddListener(OnClickMainPos);
                }
            }

            /// <summary>
            /// 设置 Cell 数据
            /// 参数如果是 ＩEnumerable 接口类型，请在使用前先将它转换为List或者其他非延迟加载集合
            /// 以免该方法被频繁调用造成内存浪费
            /// </summary>
            public override void SetData(object value)
            {
                // A value that is not an AllianceCityInfo returns right away. The row's texts and
                // buttons then keep what they showed before.
                mCityInfo = value as AllianceCityInfo;
                if (mCityInfo == null)
                {
                    return;
                }
                gameObject.SetActive(true);
                if (mName != null)
                {
                    string name = API.ChatDataTool.ProcessBuildName(mCityInfo.NaturalName);
                    mName.text = name;
                    // A processed name that contains "_" is replaced by the region string of the
                    // world area's true name, if the area can be found. Otherwise the processed
                    // name stays.
                    if (name.Contains("_"))
                    {
                        WorldAreaSerializer serializer = API.Serial.GetSerializer<WorldAreaSerializer>();
                        if (serializer != null)
                        {
                            WorldAreaInfo info = serializer.GetWorldAreaInfo(mCityInfo.ID);
                            if (info != null)
                            {
                                mName.text = API.Text.GetRegionString(info.TrueName);
                            }
                        }
                    }
                }
                if (mType != null)
                {
                    mType.text = mCityInfo.strType;
                }

                if (mMainPos != null)
                {
                    mMainPos.text = "(" + mCityInfo.CoordX + "," + mCityInfo.CorrdY + ")";
                }
                if (mLv != null)
                {
                    mLv.text = API.Text.GetUIString("Global_Level", mCityInfo.Level.ToString());
                }
                if (mSelect != null)
                {
                    // Selected reflects mRect.SelectedIndex, so this highlight is only correct
                    // after the list refreshes the rows following a selection change.
                    mSelect.SetActive(Selected);
                }
                if (mBtnDel != null)
                {
                    // The delete button appears only if the role has the right to destroy guild
                    // buildings and the type is from 101 to 146. Type 147 is excluded.
                    if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_DESTORY_GUILD_BUILD))
                    {
                        //属于要塞类型
                        if (mCityInfo.Type >= 101 && mCityInfo.Type <= 147 && mCityInfo.Type != 147)
                        {
                            mBtnDel.gameObject.SetActive(true);
                        }
                        else
                        {
                            mBtnDel.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        mBtnDel.gameObject.SetActive(false);
                    }
                }
            }

            /// <summary>
            /// 销毁循环列表对象
            /// </summary>
            public override void Destroy()
            {
                if (mBtnMainPos != null)
                {
                    mBtnMainPos.onClick.RemoveListener(OnClickMainPos);
                    mBtnMainPos = null;
                }
                if (mBtnCityName != null)
                {
                    mBtnCityName.onClick.RemoveListener(OnClickCityName);
                    mBtnCityName = null;
                }
                if (mBtnDel != null)
                {
                    mBtnDel.onClick.RemoveListener(OnClickDel);
                    mBtnDel = null;
                }
                // The level text, the highlight object and mCityInfo are not released here.
                mName = null;
                mType = null;
                mMainPos = null;
            }
            #endregion


            #region ---点击事件响应
            /// <summary>
            /// 1.选中cell
            /// 2.点击主城坐标
            /// </summary>
            private void OnClickMainPos()
            {
                if (mCityInfo == null)
                {
                    return;
                }
                // Raises the city name event first, so the panel selects this row and shows its
                // details before the coordinate confirmation is dispatched.
                OnClickCityName();
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(mCityInfo.CoordX);
                store.AddInt(mCityInfo.CorrdY);
                DispatchEvent(new UIEvent(ON_CLICK_MAINPOS, store));
            }
            private void OnClickCityName()
            {
                if (mCityInfo == null)
                {
                    return;
                }
                // Packs the entry and then the row index. The panel's OnClickCityName reads them
                // back from slots 0 and 1.
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(mCityInfo);
                store.AddInt(index);
                DispatchEvent(new UIEvent(ON_CLICK_CITYNAME, store));
            }
            private void OnClickDel()
            {
                // Asks for confirmation first. Only the callback OnClickDeleteSure sends the
                // delete event.
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("AllianceFortInfoPanel8"), MessageBoxType.OK_CANCEL, OnClickDeleteSure);
            }
            private void OnClickDeleteSure(VarStore var)
            {
                if (mCityInfo == null)
                {
                    return;
                }
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(mCityInfo.CoordX);
                store.AddInt(mCityInfo.CorrdY);
                // Packs X, Y and the row index. The panel's OnClickDelete reads them back from
                // slots 0, 1 and 2.
                store.AddInt(index);
                DispatchEvent(new UIEvent(ON_CLICK_DELETE, store));
                // Hides the row right away. The panel then rebuilds the list without this entry.
                gameObject.SetActive(false);
            }
            #endregion
        }
        #endregion
    }
}
