/*
 * Drives the top-middle strip of the main UI: a sub-city and tile counter, a city selector with a
 * dropdown and left and right arrows, a city-war score panel and an alliance attack notice.
 * OnStart finds the widgets by child path and hooks two events that stay for the whole lifetime.
 * OnShow and OnHide bind and unbind the role properties and the city-record event that matter only
 * while visible, and OnDestroy removes the rest. City switching flows from InitCity, which fills
 * the dropdown and DropInfoDic together and sets CurrentIndex, through the arrow and dropdown
 * handlers into OnSwichScene. The city-war event sets cityWar, myUID and otherUID for the click
 * handlers to read, then refreshes the alliance notice, whose visibility depends on the war panel.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Launch.Tools;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Lanuch.Utils;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Keeps little state of its own beyond the selector position and the last city-war event;
    /// counts are read from role properties and data services each time they are redrawn.
    /// </summary>
    public class MidTopMainPart : BaseMainPart
    {
        private UnityEngine.UI.Extends.CText mCityCountText;

        private UnityEngine.UI.Extends.CText mTileCount;

        private UnityEngine.UI.Extends.CButton mbtnLandInfo;
        
        private UnityEngine.UI.Extends.CButton NextCity;
        
        private UnityEngine.UI.Extends.CButton PrevCity;
        private Dropdown dropdown;
        /// <summary>
        /// Position of the selected city in both the dropdown options and DropInfoDic; it is set
        /// before dropdown.value is assigned, so OnSelectCity can tell user picks apart from
        /// programmatic changes.
        /// </summary>
        private int CurrentIndex;
        /// <summary>
        /// City UIDs in the same order as the dropdown options, each stored as both key and value;
        /// filled only by InitCity, and a UID already present is not added again.
        /// </summary>
        private Lanuch.Utils.DictionaryEx<string, string> DropInfoDic = new DictionaryEx<string, string>();
        private GameObject mCityRoot;
        
        /// <summary>
        /// 战区玩法
        /// </summary>
        private GameObject mCityWarGo;
        private Button myScoreBtn;
        private Button myCityWarOtherScoreBtn;
        
        private UnityEngine.UI.Extends.CText myCityWarScore;
        private UnityEngine.UI.Extends.CText myCityWarOtherScore;
        private Button mCityWarBtn;
        
        /// <summary>
        /// Per the comments in the score click handlers, these hold packed world coordinates of the
        /// two sides; both are set from the city-war event.
        /// </summary>
        private int myUID;
        private int otherUID;
        
        /// <summary>
        /// Last war mode read from the city-war event; OnClickWar uses it to pick the activity
        /// page, and it keeps its default until the first event arrives.
        /// </summary>
        private Service.RuinsBattleDataService.CityWar cityWar;
        
        /// <summary>
        /// 军团攻防动态提醒
        /// </summary>
        private GameObject mAllianceNoticeGo;
        private UnityEngine.UI.Extends.CText mAllianceNoticeName;
        private UnityEngine.UI.Extends.CText mAllianceNoticeState;
        private Button mAllianceNoticeBtn;
        private AllianceNoticeDataService _alNoticeDataSvr;

        /// <summary>
        /// Fetches the notice service on first use and caches it; while Get returns null, the
        /// lookup is repeated on every access.
        /// </summary>
        private AllianceNoticeDataService mAlNoticeDataSvr
        {
            get
            {
                if (_alNoticeDataSvr == null)
                {
                    _alNoticeDataSvr = API.DataService.Get<AllianceNoticeDataService>();
                }

                return _alNoticeDataSvr;
            }
        }
        
        /// <summary>
        /// Must run before OnShow: InitCity and the selector handlers use dropdown, mCityRoot and
        /// the counter text without null checks, while the city-war and notice widgets are checked
        /// because those children may be absent.
        /// </summary>
        public override void OnStart(Transform fFatherNodeTrans, Canvas canvas)
        {
            base.OnStart(fFatherNodeTrans, canvas);

            mCityCountText = API.UITools.GetChild<UnityEngine.UI.Extends.CText>("Statics/tile/txtSubCityNum", fFatherNodeTrans.gameObject);
            mTileCount = API.UITools.GetChild<UnityEngine.UI.Extends.CText>("Statics/tile/TileCount", fFatherNodeTrans.gameObject);

            mbtnLandInfo = API.UITools.GetChild<UnityEngine.UI.Extends.CButton>("Statics/tile/btnClick", fFatherNodeTrans.gameObject);
            mbtnLandInfo.onClick.AddListener(ClickShowLandInfoPanel);

            mCityRoot = API.UITools.GetChild("Statics/ChangeCity", fFatherNodeTrans.gameObject);
            PrevCity = API.UITools.GetChild<UnityEngine.UI.Extends.CButton>("Statics/ChangeCity/imgCityName/btnGoLeftCity", fFatherNodeTrans.gameObject);
            PrevCity.onClick.AddListener(OnClickPrev);

            NextCity = API.UITools.GetChild<UnityEngine.UI.Extends.CButton>("Statics/ChangeCity/imgCityName/btnGoRightCity", fFatherNodeTrans.gameObject);
            NextCity.onClick.AddListener(OnClickNext);

            dropdown = API.UITools.GetChild<Dropdown>("Statics/ChangeCity/imgCityName/CityDropdown", fFatherNodeTrans.gameObject);
            dropdown.onValueChanged.AddListener(OnSelectCity);
            
            
            ////////前往战区按钮/////////

            mCityWarGo = API.UITools.GetChild("CityWarGo", fFatherNodeTrans.gameObject);
            // Starts hidden; only OnRuinsBattleOpen shows it, and UpdateAllianceAttackNotice reads
            // its activeSelf to decide whether the notice may appear.
            if (mCityWarGo != null)
            {
                mCityWarGo.gameObject.SetActive(false);
            }

            // The score buttons and score texts share the children Text1 and Text2, so clicking a
            // side's score moves the map to that side.
            myScoreBtn = API.UITools.GetChild<Button>("CityWarGo/Text1", fFatherNodeTrans.gameObject);
            if (myScoreBtn != null)
            {
                myScoreBtn.onClick.AddListener(OnClickMyScore);
            }
            
            myCityWarOtherScoreBtn = API.UITools.GetChild<Button>("CityWarGo/Text2", fFatherNodeTrans.gameObject);
            if (myCityWarOtherScoreBtn != null)
            {
                myCityWarOtherScoreBtn.onClick.AddListener(OnClickmyCityWarOtherScore);
            }

            mCityWarBtn = API.UITools.GetChild<Button>("CityWarGo/Button", fFatherNodeTrans.gameObject);
            if (mCityWarBtn != null)
            {
                mCityWarBtn.onClick.AddListener(OnClickWar);
            }

            myCityWarScore = API.UITools.GetChild<UnityEngine.UI.Extends.CText>("CityWarGo/Text1", fFatherNodeTrans.gameObject);
            myCityWarOtherScore = API.UITools.GetChild<UnityEngine.UI.Extends.CText>("CityWarGo/Text2", fFatherNodeTrans.gameObject);
            
            //开服活动：城市攻防战 
            API.Event.Add(EventDefine.RuinsBattleOpenEvent, OnRuinsBattleOpen);
            //军团攻防动态提醒
            mAllianceNoticeGo = API.UITools.GetChild("AllianceAtkNotice", fFatherNodeTrans.gameObject);
            mAllianceNoticeName = API.UITools.GetChild<UnityEngine.UI.Extends.CText>("AllianceAtkNotice/Text1", fFatherNodeTrans.gameObject);
            mAllianceNoticeState = API.UITools.GetChild<UnityEngine.UI.Extends.CText>("AllianceAtkNotice/Text2", fFatherNodeTrans.gameObject);
            mAllianceNoticeBtn = API.UITools.GetChild<Button>("AllianceAtkNotice/Button", fFatherNodeTrans.gameObject);
            if (mAllianceNoticeBtn != null)
            {
                mAllianceNoticeBtn.onClick.AddListener(OnClickAllianceNoticeHandler);
            }

            // This subscription and the city-war one above are removed only in OnDestroy, not in
            // OnHide, so the war panel and notice keep updating while the part is hidden.
            API.Event.Add(EventDefine.Reserved_Message_Define_17, OnAllianceNoticeHandler);
        }

        /// <summary>
        /// Moves to the next city and wraps past the end; with three cities and CurrentIndex 2 it
        /// becomes 3, exceeds Count - 1 = 2 and wraps to 0. Does nothing with one city or none.
        /// </summary>
        private void OnClickNext()
        {
            if (DropInfoDic != null && DropInfoDic.Count > 1)
            {
                CurrentIndex++;
                if (CurrentIndex < 0)
                {
                    CurrentIndex = DropInfoDic.Count - 1;
                }

                if (CurrentIndex > DropInfoDic.Count - 1)
                {
                    CurrentIndex = 0;
                }

                // CurrentIndex is already updated, so the onValueChanged callback raised by this
                // assignment finds index equal to CurrentIndex in OnSelectCity and does not
                // switch; the single switch happens in OnSwichScene below, after the caption is
                // set.
                dropdown.value = CurrentIndex;
                dropdown.captionText.text = dropdown.options[CurrentIndex].text;
                OnSwichScene();
            }
        }
        
        /// <summary>
        /// Mirror of OnClickNext: with three cities and CurrentIndex 0 it drops to -1 and wraps to
        /// Count - 1 = 2.
        /// </summary>
        private void OnClickPrev()
        {
            if (DropInfoDic != null && DropInfoDic.Count > 1)
            {
                CurrentIndex--;
                if (CurrentIndex < 0)
                {
                    CurrentIndex = DropInfoDic.Count - 1;
                }

                if (CurrentIndex > DropInfoDic.Count - 1)
                {
                    CurrentIndex = 0;
                }

                dropdown.value = CurrentIndex;
                dropdown.captionText.text = dropdown.options[CurrentIndex].text;
                OnSwichScene();
            }
        }
        
        /// <summary>
        /// Reached from the dropdown, including programmatic value changes; the equality check
        /// filters those out because the arrow handlers and InitCity set CurrentIndex before
        /// assigning dropdown.value.
        /// </summary>
        private void OnSelectCity(int index)
        {
            if (index != CurrentIndex)
            {
                CurrentIndex = index;
                OnSwichScene();
            }
        }

        /// <summary>
        /// Opens the city scene for the city at CurrentIndex; it skips when the list is empty, when
        /// CurrentIndex and dropdown.value disagree, or when no UID comes back for the index.
        /// </summary>
        private void OnSwichScene()
        {
            if (DropInfoDic != null && DropInfoDic.Count > 0 && CurrentIndex == dropdown.value)
            {
                string uid = string.Empty;
                DropInfoDic.GetTryValue(CurrentIndex, out uid);
                if (!string.IsNullOrEmpty(uid))
                {
                    // Compares against the role's main-city UID so GotoCityScene receives the
                    // main-city flag; Vector3.zero is passed as the position argument.
                    bool bMain = API.Role.MainCityUID.Equals(uid);
                    API.CommonUI.GotoCityScene(uid, bMain, Vector3.zero);
                }
            }
        }
        
        
        /// <summary>
        /// Fills the counter and the city selector from current data, then binds six role
        /// properties and the city-record event; OnHide undoes exactly these, so the two lists must
        /// stay paired. The counter is skipped while CityInfoService is not running.
        /// </summary>
        public override void OnShow(bool isWorldScene)
        {
            base.OnShow(isWorldScene);
            if (API.DataService.StateRunning<CityInfoService>())
            {
                SetCityCount(API.DataService.Get<CityInfoService>().SubCityCount, API.Role.PartCityMaxCount,
                    API.Role.ExtraCityCount, API.Role.ExtraCityMaxCount);
            }

            InitCity();
            // All four count properties share one handler because SetCityCount always redraws the
            // whole text from the current values.
            API.Role.BindProp("SubCityCount", OnSubCityChangeHandler, true);
            API.Role.BindProp("PartCityMaxCounts", OnSubCityChangeHandler, true);
            API.Role.BindProp("ExtraCityCount", OnSubCityChangeHandler, true);
            API.Role.BindProp("ExtraCityMaxCounts", OnSubCityChangeHandler, true);
            API.Role.BindProp("GridAmount", OnGridChangeHandler, true);
            API.Role.BindProp("GridMaxAmount", OnGridMaxChangeHandler, true);

            API.Event.Add(EventDefine.CityRecord_Change, OnCityChange);
        }
        
        /// <summary>
        /// Rebuilds the selector only in the city scene and only when a record is added or removed;
        /// the first int of the event data is read as the RecordMode, and other modes are ignored.
        /// </summary>
        private void OnCityChange(ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
                {
                    RecordMode mode = (RecordMode) oEvent.data.GetInt(0);
                    if (mode == RecordMode.ADD || mode == RecordMode.REMOVE)
                    {
                        InitCity();
                    }
                }
            }
        }

        /// <summary>
        /// Always resets to an empty, hidden selector first, so outside the city scene, or while
        /// MainCityDataService or CityInfoService is not running, the selector stays hidden.
        /// </summary>
        private void InitCity()
        {
            DropInfoDic.Clear();
            mCityRoot.SetActive(false);
            dropdown.ClearOptions();
            CurrentIndex = 0;
            if (API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene)
            {
                if (API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService svr = API.DataService.Get<MainCityDataService>();
                    if (svr != null)
                    {
                        if (API.DataService.StateRunning<CityInfoService>())
                        {
                            CityInfoService infoSvr = API.DataService.Get<CityInfoService>();
                            if (infoSvr != null)
                            {
                                List<string> listData = new List<string>();

                                List<ServerData.City> cityList = infoSvr.CityList;
                                if (cityList != null && cityList.Count > 0)
                                {
                                    ServerData.City city = null;
                                    for (int i = 0; i < cityList.Count; i++)
                                    {
                                        city = cityList[i];
                                        if (city != null)
                                        {
                                            // Marks the city the scene is showing now; if no UID
                                            // matches, CurrentIndex stays 0 and the first option
                                            // is selected.
                                            if (city.strUID.Equals(svr.strCityUID))
                                            {
                                                CurrentIndex = i;
                                            }

                                            // The option label is the city name, while DropInfoDic
                                            // keeps the UID that switching needs.
                                            listData.Add(city.strName);
                                            if (!DropInfoDic.ContainsKey(city.strUID))
                                            {
                                                DropInfoDic.Add(city.strUID, city.strUID);
                                            }
                                        }
                                    }
                                }

                                dropdown.AddOptions(listData);

                                // Set after AddOptions so the index exists; because CurrentIndex
                                // already holds this value, any resulting OnSelectCity call starts
                                // no scene switch. The root is shown even when the city list was
                                // empty.
                                dropdown.value = CurrentIndex;
                                mCityRoot.SetActive(true);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Unbinds exactly what OnShow bound, before the base hide; the city-war and notice
        /// subscriptions from OnStart stay in place.
        /// </summary>
        public override void OnHide()
        {
            API.Role.UnBindProp("SubCityCount", OnSubCityChangeHandler);
            API.Role.UnBindProp("PartCityMaxCounts", OnSubCityChangeHandler);
            API.Role.UnBindProp("ExtraCityMaxCounts", OnSubCityChangeHandler);
            API.Role.UnBindProp("ExtraCityCount", OnSubCityChangeHandler);
            API.Role.UnBindProp("GridAmount", OnGridChangeHandler);
            API.Role.UnBindProp("GridMaxAmount", OnGridMaxChangeHandler);

            API.Event.Remove(EventDefine.CityRecord_Change, OnCityChange);

            base.OnHide();
        }

        /// <summary>
        /// Removes every button and dropdown listener added in OnStart and both OnStart event
        /// subscriptions; the city-war and notice widget fields are also cleared, while the counter
        /// and selector widgets keep their references.
        /// </summary>
        public override void OnDestroy()
        {
            if (myScoreBtn != null)
            {
                myScoreBtn.onClick.RemoveListener(OnClickMyScore);
                myScoreBtn = null;
            }

            if (myCityWarOtherScoreBtn != null)
            {
                myCityWarOtherScoreBtn.onClick.RemoveListener(OnClickmyCityWarOtherScore);
                myCityWarOtherScoreBtn = null;
            }

            if (mCityWarBtn != null)
            {
                mCityWarBtn.onClick.RemoveListener(OnClickWar);
                mCityWarBtn = null;
            }
            
            if (mAllianceNoticeBtn != null)
            {
                mAllianceNoticeBtn.onClick.RemoveListener(OnClickAllianceNoticeHandler);
                mAllianceNoticeBtn = null;
            }

            myCityWarScore = null;
            myCityWarOtherScore = null;

            if (mbtnLandInfo != null)
            {
                mbtnLandInfo.onClick.RemoveListener(ClickShowLandInfoPanel);
            }

            if (PrevCity != null)
            {
                PrevCity.onClick.RemoveListener(OnClickPrev);
            }

            if (NextCity != null)
            {
                NextCity.onClick.RemoveListener(OnClickNext);
            }

            if (dropdown != null)
            {
                dropdown.onValueChanged.RemoveListener(OnSelectCity);
            }
            API.Event.Remove(EventDefine.RuinsBattleOpenEvent, OnRuinsBattleOpen);
            API.Event.Remove(EventDefine.Reserved_Message_Define_17, OnAllianceNoticeHandler);
            base.OnDestroy();
        }

        /// <summary>
        /// Jumps to the noticed position: in the world scene the map moves in place, and from any
        /// other scene GotoWorldScene is called with that position. Nothing happens without notice
        /// data.
        /// </summary>
        private void OnClickAllianceNoticeHandler()
        {
            if (mAlNoticeDataSvr != null && mAlNoticeDataSvr.mGuildNoticeData != null)
            {
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    WorldMapManager.Instance.OnWorldMapGotoPos(mAlNoticeDataSvr.mGuildNoticeData.nPosX,
                        mAlNoticeDataSvr.mGuildNoticeData.nPosY, true);
                }
                else
                {
                    API.CommonUI.GotoWorldScene(mAlNoticeDataSvr.mGuildNoticeData.nPosX,
                        mAlNoticeDataSvr.mGuildNoticeData.nPosY);
                }
            }
        }

        //城市攻防战 开始事件
        private void OnRuinsBattleOpen(ObjectEvent oEvent)
        {
            if (oEvent != null)
            {
                // Reads only when GetCount reports more than eight; Position is reset so the
                // fields are read from the start, and their order must match the sender: status,
                // war mode, a 64-bit time, then name, UID and count for self and then for the
                // other side. The time is read so the later fields stay aligned.
                if (oEvent.data.GetCount()>8)
                {
                    oEvent.data.Position=0;                    
                    Service.RuinsBattleDataService.BATTLE_MODEL_STATUS status = (Service.RuinsBattleDataService.BATTLE_MODEL_STATUS)oEvent.data.GetInt();
                    cityWar = (Service.RuinsBattleDataService.CityWar)oEvent.data.GetInt();

                    long lTime = oEvent.data.GetInt64();

                    string SelfName=oEvent.data.GetWideStr();
                    myUID = oEvent.data.GetInt();
                    int SelfCount=oEvent.data.GetInt();
                    
                    string otherName=oEvent.data.GetWideStr();
                    otherUID = oEvent.data.GetInt();
                    int otherCount=oEvent.data.GetInt();
                    
                    // The island, America and Oceania begin statuses hide the war panel whatever
                    // the war mode; after them, the panel shows only for Fight or CountryFight
                    // while in the world scene, and any other combination hides it.
                    if (status == Service.RuinsBattleDataService.BATTLE_MODEL_STATUS.ISLAND_BEGIN)
                    {
                        if (mCityWarGo!=null)
                        {
                            mCityWarGo.gameObject.SetActive(false);
                        }
                    }
                    else if (status == Service.RuinsBattleDataService.BATTLE_MODEL_STATUS.AMERICA_BEGIN
                    || status == Service.RuinsBattleDataService.BATTLE_MODEL_STATUS.OCEANIA_BEGIN )
                    {
                        if (mCityWarGo!=null)
                        {
                            mCityWarGo.gameObject.SetActive(false);
                        }
                    }
                    else if(cityWar==Service.RuinsBattleDataService.CityWar.Fight && API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                    {
                        if (mCityWarGo!=null)
                        {
                            mCityWarGo.gameObject.SetActive(true);
                        }

                        if (myCityWarScore != null)
                        {
                            // Fight and CountryFight fill the same name and count into different
                            // text keys, 009 and 010; both names pass through GetRegionString
                            // first.
                            myCityWarScore.text = API.Text.GetUIString("AllianceActivityPanel009",API.Text.GetRegionString(SelfName), SelfCount);
                        }

                        if (myCityWarOtherScore != null)
                        {
                            myCityWarOtherScore.text = API.Text.GetUIString("AllianceActivityPanel009",API.Text.GetRegionString( otherName), otherCount);
                        }
                    }
                    else if (cityWar==Service.RuinsBattleDataService.CityWar.CountryFight && API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                    {
                        if (mCityWarGo!=null)
                        {
                            mCityWarGo.gameObject.SetActive(true);
                        }

                        if (myCityWarScore != null)
                        {
                            myCityWarScore.text = API.Text.GetUIString("AllianceActivityPanel010",API.Text.GetRegionString(SelfName), SelfCount);
                        }

                        if (myCityWarOtherScore != null)
                        {
                            myCityWarOtherScore.text = API.Text.GetUIString("AllianceActivityPanel010",API.Text.GetRegionString( otherName), otherCount);
                        }
                    }
                    else
                    {
                        if (mCityWarGo!=null)
                        {
                            mCityWarGo.gameObject.SetActive(false);
                        }
                    }
                    
                    // Runs after the panel's visibility is settled, since the notice is suppressed
                    // whenever the war panel is active.
                    UpdateAllianceAttackNotice();
                }
            }
        }

        /// <summary>
        /// The event data is not read; UpdateAllianceAttackNotice rereads all state itself.
        /// </summary>
        private void OnAllianceNoticeHandler(ObjectEvent oEvent)
        {
            UpdateAllianceAttackNotice();
        }

        /// <summary>
        /// Shows the notice only when the war panel is not showing, the scene is the world scene,
        /// notice data exists and its last update is less than 22 behind the server timestamp: 1000
        /// and 985 differ by 15 and show it, 1000 and 970 differ by 30 and hide it. Only the two
        /// events rerun this, so the notice does not expire on its own.
        /// </summary>
        private void UpdateAllianceAttackNotice()
        {
            bool bShowMine = false;
            bool bCityWarStatus = mCityWarGo != null && mCityWarGo.gameObject.activeSelf;
            if (!bCityWarStatus && API.Scene.CurSceneType == SceneManager.SceneType.MainScene &&
                mAlNoticeDataSvr != null && mAlNoticeDataSvr.mGuildNoticeData != null &&
                API.GameTime.GetServerTimestamp - mAlNoticeDataSvr.mGuildNoticeData.lLastUpdateTime < 22)
            {
                bShowMine = true;
            }

            // When the check passes but one of the notice widgets is missing, the notice is left
            // as it was.
            if (bShowMine)
            {
                if (mAlNoticeDataSvr != null && mAlNoticeDataSvr.mGuildNoticeData != null &&
                    mAllianceNoticeGo != null && mAllianceNoticeName != null && mAllianceNoticeState != null)
                {
                    mAllianceNoticeGo.gameObject.SetActive(true);
                    mAllianceNoticeName.text = mAlNoticeDataSvr.mGuildNoticeData.strNickName;
                    // A positive nCurGuard shows the UI_WorldTreasure_06 label with
                    // nCurGuard/nMaxGuard; otherwise the UIRedeploy15 label is followed by
                    // nCurDur/nMaxDur, each formatted by CurrencyToString.
                    if (mAlNoticeDataSvr.mGuildNoticeData.nCurGuard > 0)
                    {
                        mAllianceNoticeState.text = API.StringHelper.StringBuilder(
                            API.Text.GetUIString("UI_WorldTreasure_06"), mAlNoticeDataSvr.mGuildNoticeData.nCurGuard,
                            "/",
                            mAlNoticeDataSvr.mGuildNoticeData.nMaxGuard);
                    }
                    else
                    {
                        mAllianceNoticeState.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UIRedeploy15"),":", API.Tools.CurrencyToString(mAlNoticeDataSvr.mGuildNoticeData.nCurDur, true), "/",
                            API.Tools.CurrencyToString(mAlNoticeDataSvr.mGuildNoticeData.nMaxDur, true));
                    }
                }
            }
            else if (mAllianceNoticeGo != null)
            {
                mAllianceNoticeGo.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Moves the world map to the own side, whose coordinates MathTools.SplitShort unpacks from
        /// myUID into two ushorts; does nothing outside the world scene, and before any city-war
        /// event myUID is 0.
        /// </summary>
        private void OnClickMyScore()
        {
            //由于服务端沟通，这两个值暂时移到UID里边
            ushort newWorldPosX = 0;
            ushort newWorldPosY = 0;
            MathTools.SplitShort((uint) myUID, out newWorldPosX, out newWorldPosY);

            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(newWorldPosX, newWorldPosY, true);
            }
        }

        /// <summary>
        /// Same as OnClickMyScore, but unpacks otherUID, the opposing side.
        /// </summary>
        private void OnClickmyCityWarOtherScore()
        {
            //由于服务端沟通，这两个值暂时移到UID里边
            ushort newWorldPosX = 0;
            ushort newWorldPosY = 0;
            MathTools.SplitShort((uint) otherUID, out newWorldPosX, out newWorldPosY);

            if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
            {
                WorldMapManager.Instance.OnWorldMapGotoPos(newWorldPosX, newWorldPosY, true);
            }
        }

        /// <summary>
        /// Opens the alliance activity panel on the page for the current war mode; the id depends
        /// on the world type, checked as old world, then new world 2, then anything else, so Fight
        /// maps to 21, 23 or 22 and CountryFight to 18, 20 or 19. Any other mode opens nothing.
        /// </summary>
        private void OnClickWar()
        {
            if (cityWar == Service.RuinsBattleDataService.CityWar.Fight)
            {
                int activityIndex = 0;
                if (API.Role.IsOldWorld)
                {
                    activityIndex = AllianceActivityPanelService.GetActivityIndex("21");
                }
                else if (API.Role.IsNewWorld2)
                {
                    activityIndex = AllianceActivityPanelService.GetActivityIndex("23");
                }
                else
                {
                    activityIndex = AllianceActivityPanelService.GetActivityIndex("22");
                }

                // The panel receives the resolved index as the only int in a fresh VarStore.
                VarStore param = VarStore.CreateVarStore();
                param.AddInt(activityIndex);

                API.UIService.Open<AllianceActivityPanelService>(param);
            }
            else if (cityWar == Service.RuinsBattleDataService.CityWar.CountryFight)
            {
                int activityIndex = 0;
                if (API.Role.IsOldWorld)
                {
                    activityIndex = AllianceActivityPanelService.GetActivityIndex("18");
                }
                else if (API.Role.IsNewWorld2)
                {
                    activityIndex = AllianceActivityPanelService.GetActivityIndex("20");
                }
                else
                {
                    activityIndex = AllianceActivityPanelService.GetActivityIndex("19");
                }

                VarStore param = VarStore.CreateVarStore();
                param.AddInt(activityIndex);
                API.UIService.Open<AllianceActivityPanelService>(param);
            }
        }

        /// <summary>
        /// Does not open the panel itself; it bubbles MainPanel.CLICK_LandInfo with no data through
        /// DispatchEvent for a listener higher up to handle.
        /// </summary>
        void ClickShowLandInfoPanel()
        {
            BubbleEvent eventData = new BubbleEvent(MainPanel.CLICK_LandInfo, null);
            DispatchEvent(eventData);
        }

        /// <summary>
        /// Writes both pairs into one text, main counts first: with 3, 5, 1 and 2 the pieces are 3,
        /// "/", 5, ",", 1, "/", 2, which join as 3/5,1/2.
        /// </summary>
        public void SetCityCount(int count, int countMax, int ExtraCount, int ExtraMax)
        {
            mCityCountText.text =  API.StringHelper.StringBuilder(count, "/", countMax, ",",ExtraCount, "/", ExtraMax);
        }

        /// <summary>
        /// Skipped while CityInfoService is not running, so the text keeps its last value.
        /// </summary>
        private void OnSubCityChangeHandler()
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                SetCityCount(API.DataService.Get<CityInfoService>().SubCityCount, API.Role.PartCityMaxCount,
                    API.Role.ExtraCityCount, API.Role.ExtraCityMaxCount);
            }
        }

        private void OnGridChangeHandler()
        {
            ShowTileCount();
        }

        private void OnGridMaxChangeHandler()
        {
            ShowTileCount();
        }

        /// <summary>
        /// Shows owned grids over the maximum, such as 120/300, read fresh from the role on each
        /// call; a no-op when the text child was not found.
        /// </summary>
        public void ShowTileCount()
        {
            if(mTileCount != null)
                mTileCount.text =  API.StringHelper.StringBuilder(API.Role.GridAmount, "/", API.Role.GridMaxAmount);
        }
    }
}
