/*
 * A scroll-list cell that renders one LandresInfo: name, level, yield, type label, coordinates,
 * region, and a set of buttons chosen by whichever countdown or capability the record has. SetData
 * stores the record, builds a timer name from its coordinates, runs the Show methods and then
 * RefreshStyle. RefreshStyle picks a layout and may start a countdown timer whose ticks come back
 * to OnTimer. When a countdown reaches zero, OnTimer zeroes all the record's times and runs
 * RefreshStyle again, so the next applicable layout appears. Button handlers pack coordinates and
 * flags into a VarStore and bubble them to the parent as events. The one exception is the
 * cancel-destroy go-back, which sends a map message to the server directly.
 */
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using UnityEngine;
using Civilization.Core.Timer;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using System;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Scene.World;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    public class PlayerResInfoCell : ScrollCellBase
    {
        /// <summary>
        /// The cell's events as the panel listens for them (the ids of PlayerInfoHelper).
        /// </summary>
        public enum EventId
        {
            goTo = PlayerInfoHelper.CLICK_Coord_Item,
            Abndon = PlayerInfoHelper.CLICK_Abandon_Item,
            GoBack = PlayerInfoHelper.CLICK_Goback_Item,
            CancelDrop = PlayerInfoHelper.CLICK_GancelDropPersonalBuild_Server,
            Upgrade = PlayerInfoHelper.CLCIK_Upgrade_Item,
        }

        private CText mlbName;
        private CText mlbLevel;
        private CText mlbTypeName;
        private CButton mbtnCoord;
        private CText mlbCoordName;
        private CText mlbRegionName;
        private CText mlbAreaName;
        private CButton mbtnAbandon;
        private CButton mbtnUpgrade;
        private GameObject mGobackNode;
        private CButton mbtnGoback;
        private CText mlbTime;
        private CText mTextDelayedTime;
        private CText mTextUpgradeTime;
        private CText mTextYield;
        private CImage mImageYield;

        /// <summary>
        /// The record stored by SetData. The click handlers cast m_data again instead, which holds
        /// the same object.
        /// </summary>
        private PlayerInfoHelper.LandresInfo mTempLandresInfo = null;

        /// <summary>
        /// Timer name built from a fixed prefix and the tile's coordinates. It is used to create,
        /// check and destroy this cell's countdown.
        /// </summary>
        private string mTimeKeyName = string.Empty;

        public PlayerResInfoCell()
            : base()
        { }

        /// <summary>
        /// Must run before SetData, because the Show methods write to these widgets without null
        /// checks. Destroy removes the four listeners added here.
        /// </summary>
        public override void Init()
        {
            mlbName = this.GetChild<CText>("resname");
            mlbLevel = this.GetChild<CText>("resLevel");
            mlbTypeName = this.GetChild<CText>("restype");
            mbtnCoord = this.GetChild<CButton>("BtnPosition");
            mbtnCoord.onClick.AddListener(OnClickCoord);
            mlbCoordName = this.GetChild<CText>("BtnPosition/location");
            mlbRegionName = this.GetChild<CText>("BtnPosition/name");
            mlbAreaName = this.GetChild<CText>("BtnPosition/Area");
            mbtnAbandon = this.GetChild<CButton>("abandon");
            mbtnAbandon.onClick.AddListener(OnClickAbandon);
            mGobackNode = GetChild("GoBackNode");
            mbtnGoback = this.GetChild<CButton>("GoBackNode/GoBackBtn");
            mbtnGoback.onClick.AddListener(OnClickGoback);
            mbtnUpgrade = this.GetChild<CButton>("upgradeBtn");
            mbtnUpgrade.onClick.AddListener(OnClickUpgrade);
            mlbTime = this.GetChild<CText>("GoBackNode/GoBackBtn/time");
            mTextDelayedTime = this.GetChild<CText>("DelayedTime");
            mTextUpgradeTime = this.GetChild<CText>("upgradeTime");
            mTextYield = this.GetChild<CText>("resYield/num");
            mImageYield = this.GetChild<CImage>("resYield");
        }

        /// <summary>
        /// If the value is null or not a LandresInfo, only a warning is logged and the widgets keep
        /// whatever they showed before.
        /// </summary>
        public override void SetData(System.Object value)
        {
            base.SetData(value);
            mTempLandresInfo = m_data as PlayerInfoHelper.LandresInfo;
            if (mTempLandresInfo != null)
            {
                // For a tile at x=12, y=34 the name is built from "playerResInfoAbandonTime_", 12
                // and 34. The same name is used for every countdown kind, not only abandon.
                mTimeKeyName = API.StringHelper.StringBuilder("playerResInfoAbandonTime_", mTempLandresInfo.mCoordX, mTempLandresInfo.mCoordY);
                ShowNameAndLevelAndYield();
                ShowTypeName();
                ShowCoord();
                ShowRegionName();
                RefreshStyle();
            }
            else
            { LogHelper.LogWarning("SetData()  grid data is null!!!"); }
        }
        /// <summary>
        /// The countdown is destroyed before the base clears the data. Otherwise a recycled cell
        /// would keep ticking OnTimer against the record it is about to lose.
        /// </summary>
        public override void ClearData()
        {
            if (Helper.Timer.IsHaveTimer(mTimeKeyName))
            { Helper.Timer.DestroyTimer(mTimeKeyName); }

            base.ClearData();
        }

        /// <summary>
        /// Requires SetData to have stored a LandresInfo, because it reads mTempLandresInfo without
        /// a null check.
        /// </summary>
        public bool EqualCell(int x, int y)
        {
            if ((x == mTempLandresInfo.mCoordX) && (y == mTempLandresInfo.mCoordY))
            { return true; }
            else return false;
        }

        private void ShowNameAndLevelAndYield()
        {
            if (mTempLandresInfo == null || mlbName == null || mlbLevel == null)
            { return; }
            // Names carrying a city marker show the localized marker text followed by the rest of
            // the name. For example, "BRANCH_CITY2" gives the text for the "BRANCH_CITY" key
            // followed by "2".
            if (mTempLandresInfo.mResName.Contains("BRANCH_CITY"))
            {
                mlbName.text = API.StringHelper.StringBuilder(API.Text.GetUIString("BRANCH_CITY"), mTempLandresInfo.mResName.Replace("BRANCH_CITY", string.Empty));
            }
            else if (mTempLandresInfo.mResName.Contains("EXTRA_CITY"))
            {
                mlbName.text = API.StringHelper.StringBuilder(API.Text.GetUIString("EXTRA_CITY"), mTempLandresInfo.mResName.Replace("EXTRA_CITY", string.Empty));
            }
            else
            {
                // Any other name is used directly as a UI string key.
                mlbName.text = API.Text.GetUIString(mTempLandresInfo.mResName);
            }
            mlbLevel.text = API.Text.GetUIString("Global_Level", mTempLandresInfo.mLevel);

            // The yield icon's sprite depends on the land kind through GetImageNameByType.
            if (mTempLandresInfo.mLYield > 0)
            {
                mImageYield.gameObject.SetActive(true);
                mImageYield.ChangeSprite(GetImageNameByType());
                mTextYield.text = mTempLandresInfo.mLYield.ToString();
            }
            else
            { mImageYield.gameObject.SetActive(false); }
        }

        /// <summary>
        /// For example, Iron gives type 3, so the key is built from "UIResTypeIcon" and 3. The UI
        /// string looked up for that key is used as the sprite name.
        /// </summary>
        private string GetImageNameByType()
        {
            int type = GetTypeByType();
            string imageName = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResTypeIcon", type));
            return imageName;
        }

        /// <summary>
        /// Wood, Iron and Stone map to 2, 3 and 4. Every other kind, including SpecialRes, Food,
        /// BaseLand, Other and any unlisted value, maps to 1.
        /// </summary>
        private int GetTypeByType()
        {
            switch (mTempLandresInfo.mInfoType)
            {
                case PlayerInfoHelper.LandInfoType.SpecialRes:
                    return 1;
               
                case PlayerInfoHelper.LandInfoType.Food:
                    return 1;
                case PlayerInfoHelper.LandInfoType.Wood:
                    return 2;
                case PlayerInfoHelper.LandInfoType.Iron:
                    return 3;
                case PlayerInfoHelper.LandInfoType.Stone:
                    return 4;
                case PlayerInfoHelper.LandInfoType.BaseLand:
                    return 1;
                default:
                case PlayerInfoHelper.LandInfoType.Other:
                    return 1;
            }
        }

        private void ShowTypeName()
        {
            mlbTypeName.text = mTempLandresInfo.GetTypeName();
        }

        /// <summary>
        /// While the ruins battle service runs and reports this position as invisible, both
        /// coordinates are replaced by the question-mark text; OnClickCoord refuses to navigate in
        /// the same case.
        /// </summary>
        private void ShowCoord()
        {
            
            if (API.DataService.StateRunning<RuinsBattleDataService>() && API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(mTempLandresInfo.mCoordX, mTempLandresInfo.mCoordY))
            {
                mlbCoordName.text = API.Text.GetUIString("UIRedeploy_Info", API.Text.GetUIString("UI_QuestionMask"), API.Text.GetUIString("UI_QuestionMask"));
            }
            else
            {
                mlbCoordName.text = API.Text.GetUIString("UIRedeploy_Info", mTempLandresInfo.mCoordX, mTempLandresInfo.mCoordY);
            }
        }

        /// <summary>
        /// The region label comes from the record's region name. The area label comes from the
        /// world map's lookup for the coordinates, so the two can differ.
        /// </summary>
        private void ShowRegionName()
        {
            mlbRegionName.text = API.Text.GetRegionString(mTempLandresInfo.mRegionName);
            string cityRegionName = API.Text.GetRegionString(Civilization.GameLogic.Scene.World.WorldMapManager.Instance.GetRegionCityName2(mTempLandresInfo.mCoordX, mTempLandresInfo.mCoordY));
            mlbAreaName.text = cityRegionName;
        }

        /// <summary>
        /// Picks the layout by precedence: build finish (5), upgrade (4), Other-kind entries (0),
        /// abandon (3), delay (1), upgradable (6), otherwise plain (2). Only the first matching
        /// time starts a countdown. For example, mFinishTime = now + 90 gives style 5, shows 90
        /// seconds, and counts down from 90 even if an abandon time is also set.
        /// </summary>
        private void RefreshStyle()
        {
            if ((mTempLandresInfo.mFinishTime > 0))
            {
                SetShowStyle(5);
                long remainSeconds = mTempLandresInfo.mFinishTime - API.GameTime.GetServerTimestamp;
                ShowTime(remainSeconds);
                // OnTimer treats the count it receives as the remaining seconds. If the timestamp
                // has already passed, remainSeconds is zero or negative.
                Helper.Timer.CreateCountTimer(mTimeKeyName, remainSeconds, OnTimer, null, false);
            }
            else if ((mTempLandresInfo.mUpradeTime > 0))
            {
                SetShowStyle(4);
                long remainSeconds = mTempLandresInfo.mUpradeTime - API.GameTime.GetServerTimestamp;
                ShowTime(remainSeconds);
                Helper.Timer.CreateCountTimer(mTimeKeyName, remainSeconds, OnTimer, null, false);
            }
            else if (mTempLandresInfo.mInfoType == PlayerInfoHelper.LandInfoType.Other && mTempLandresInfo.mResName != "Res_15" && mTempLandresInfo.mResName != API.Text.GetUIString("Res_15"))
            {
                // Other-kind entries that are not "Res_15", either as the raw key or as its
                // localized text, get no buttons and no countdown even when abandon or delay times
                // are set. Finish and upgrade countdowns are checked earlier, so they still show.
                SetShowStyle(0);
            }
            else if ((mTempLandresInfo.mAbandonTime > 0))
            {
                SetShowStyle(3);
                long remainSeconds = mTempLandresInfo.mAbandonTime - API.GameTime.GetServerTimestamp;
                ShowTime(remainSeconds);
                Helper.Timer.CreateCountTimer(mTimeKeyName, remainSeconds, OnTimer, null, false);
            }
            else if ((mTempLandresInfo.mDelayedTime > 0))
            {
                SetShowStyle(1);
                long remainSeconds = mTempLandresInfo.mDelayedTime - API.GameTime.GetServerTimestamp;
                ShowTime(remainSeconds);
                Helper.Timer.CreateCountTimer(mTimeKeyName, remainSeconds, OnTimer, null, false);
            }
            else if (mTempLandresInfo.mbCanUpgrade)
            { SetShowStyle(6); }
            else
            { SetShowStyle(2); }
        }

        /// <summary>
        /// Layouts: 0 hides everything, 1 shows only the delay text, 2 only the abandon button, 3
        /// only the go-back node with its timer text, 4 and 5 only the upgrade-time text, and 6
        /// both the abandon and upgrade buttons. An unlisted value leaves the widgets as they were.
        /// </summary>
        private void SetShowStyle(int showType)
		{
            switch (showType)
            {
                case 0:
                    mbtnAbandon.gameObject.SetActive(false);
                    mGobackNode.SetActive(false);
                    mTextDelayedTime.gameObject.SetActive(false);
                    mTextUpgradeTime.gameObject.SetActive(false);
                    mbtnUpgrade.gameObject.SetActive(false);
                    break;
                case 1:
                    mbtnAbandon.gameObject.SetActive(false);
                    mGobackNode.SetActive(false);
                    mTextDelayedTime.gameObject.SetActive(true);
                    mTextUpgradeTime.gameObject.SetActive(false);  
                    mbtnUpgrade.gameObject.SetActive(false);
                    break;
                case 2:
                    mbtnAbandon.gameObject.SetActive(true);
                    mGobackNode.SetActive(false);
                    mTextDelayedTime.gameObject.SetActive(false);
                    mTextUpgradeTime.gameObject.SetActive(false);
                    mbtnUpgrade.gameObject.SetActive(false);
                    break;
                case 3:
                    mbtnAbandon.gameObject.SetActive(false);
                    mGobackNode.SetActive(true);
                    mTextDelayedTime.gameObject.SetActive(false);
                    mTextUpgradeTime.gameObject.SetActive(false);
                    mbtnUpgrade.gameObject.SetActive(false);
                    break;
                case 4:
                // Build finish and upgrade share one layout; ShowTime chooses the text prefix by
                // checking mFinishTime first.
                case 5:
                    mbtnAbandon.gameObject.SetActive(false);
                    mGobackNode.SetActive(false);
                    mTextDelayedTime.gameObject.SetActive(false);
                    mTextUpgradeTime.gameObject.SetActive(true);
                    mbtnUpgrade.gameObject.SetActive(false);
                    break;
                case 6:
                    mbtnAbandon.gameObject.SetActive(true);
                    mGobackNode.SetActive(false);
                    mTextDelayedTime.gameObject.SetActive(false);
                    mTextUpgradeTime.gameObject.SetActive(false);
                    mbtnUpgrade.gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// If the record or the time labels are gone, the timer destroys itself so it stops calling
        /// back into this cell.
        /// </summary>
        private void OnTimer(int iCount, VarStore varStore)
        {
            if (mTempLandresInfo == null || mlbTime == null || mTextDelayedTime == null)
            {
                if (Helper.Timer.IsHaveTimer(mTimeKeyName))
                { Helper.Timer.DestroyTimer(mTimeKeyName); }
                return;
            }

            // Zeroing all four times makes RefreshStyle skip every countdown branch. For example,
            // an expired abandon countdown falls through to style 6 if upgradable, otherwise to 2,
            // or to 0 for Other entries.
            if (iCount <= 0)
            {
                mTempLandresInfo.mAbandonTime = 0;
                mTempLandresInfo.mDelayedTime = 0;
                mTempLandresInfo.mUpradeTime = 0;
                mTempLandresInfo.mFinishTime = 0;
                RefreshStyle();
            }
            else
            { ShowTime(iCount); }
        }

        /// <summary>
        /// Writes to a label using the same precedence as RefreshStyle: finish and upgrade write
        /// the upgrade-time text, abandon writes the go-back timer text, and anything else writes
        /// the delay text. A value of 0 empties the label. A value outside the DateTime tick bounds
        /// leaves the text unchanged.
        /// </summary>
        private void ShowTime(long secondValue)
        {
            if (secondValue >= DateTime.MinValue.Ticks && secondValue <= DateTime.MaxValue.Ticks)
            {
                string result = API.Tools.ConvertSecondToDate(secondValue);
                if ((mTempLandresInfo.mFinishTime > 0))
                {
                    if (secondValue == 0)
                    {
                        mTextUpgradeTime.text = string.Empty;
                    }
                    else
                    {
                        mTextUpgradeTime.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_Building"), " ", result);
                    }
                }
                else if ((mTempLandresInfo.mUpradeTime > 0))
                {
                    if (secondValue == 0)
                    {
                        mTextUpgradeTime.text = string.Empty;
                    }
                    else
                    {
                        mTextUpgradeTime.text = API.StringHelper.StringBuilder(API.Text.GetUIString("FortUpgradePanel4"), " ", result);
                    }
                }
                else if ((mTempLandresInfo.mAbandonTime > 0))
                {
                    if (secondValue == 0)
                    {
                        mlbTime.text = string.Empty;
                    }
                    else
                    {
                        mlbTime.text = API.Text.GetUIString("ui_landinfo_abandontime", result);
                    }
                }
                else
                {
                    if (secondValue == 0)
                    { mTextDelayedTime.text = string.Empty; }
                    else
                    { mTextDelayedTime.text = API.Text.GetUIString("UI_UnlockTime", result); }
                }
            }
        }

        /// <summary>
        /// Bubbles the coordinates (x, then y) under CLICK_Coord_Item, unless the ruins battle
        /// hides this position.
        /// </summary>
        private void OnClickCoord()
        {
            PlayerInfoHelper.LandresInfo landResInfo = m_data as PlayerInfoHelper.LandresInfo;
            if (landResInfo == null)
            { return; }
            if (API.DataService.StateRunning<RuinsBattleDataService>() && API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(landResInfo.mCoordX, landResInfo.mCoordY))
            { return; }
            VarStore clickVar = VarStore.CreateVarStore();
            clickVar.AddInt(landResInfo.mCoordX);
            clickVar.AddInt(landResInfo.mCoordY);
            BubbleEvent bubbleEvent = new BubbleEvent(PlayerInfoHelper.CLICK_Coord_Item, clickVar);
            DispatchEvent(bubbleEvent);
        }

        /// <summary>
        /// SubCity entries (value 0) only show a system message and dispatch nothing. Other entries
        /// bubble x, y and a flag that is false for AttachCity and true otherwise.
        /// </summary>
        private void OnClickAbandon()
        {
            PlayerInfoHelper.LandresInfo landResInfo = m_data as PlayerInfoHelper.LandresInfo;
            if (landResInfo == null) { return; }
            if ((int)landResInfo.mInfoType == 0)
            {
                API.CommonUI.ShowSystemText( API.Text.GetUIString("UIRedeploy52"), Lanuch.SystemText.SystemType.Text, false);
                return;
            }
            VarStore clickVar = VarStore.CreateVarStore();
            clickVar.AddInt(landResInfo.mCoordX);
            clickVar.AddInt(landResInfo.mCoordY);
            if (landResInfo.mInfoType == PlayerInfoHelper.LandInfoType.AttachCity)
            {
                clickVar.AddBool(false);
            }
            else
            {
                clickVar.AddBool(true);
            }
            BubbleEvent bubbleEvent = new BubbleEvent(PlayerInfoHelper.CLICK_Abandon_Item, clickVar);
            DispatchEvent(bubbleEvent);
        }

        /// <summary>
        /// Returns silently when the service or the build record at these coordinates is missing. A
        /// missing tile or area only leaves the level, terrain type or area id at 0. The listener
        /// reads the payload in this order: CLCIK_Coord_Server, x, y, level, terrain type,
        /// WorldBuildInfo, area id.
        /// </summary>
        private void OnClickUpgrade()
        {
            PlayerInfoHelper.LandresInfo landResInfo = m_data as PlayerInfoHelper.LandresInfo;
            if (landResInfo == null)
            { return; }
            PersonalBuildDataService personalDataService = API.DataService.Get<PersonalBuildDataService>();
            if (personalDataService == null)
            {
                return;
            }
            int level = 0;
            int terrainType = 0;
            int areaId = 0;
            Tile tile = WorldMapManager.Instance.GetTileByDataCoord(landResInfo.mCoordX, landResInfo.mCoordY);
            PersonalBuildRecordData buildRecord = personalDataService.GetPersonalData((ushort)landResInfo.mCoordX, (ushort)landResInfo.mCoordY);
            if (buildRecord == null)
            {
                return;
            }

            // Describes the build from its stored record together with the current role's guild
            // names and account id.
            WorldBuildInfo worldBuildTab = new WorldBuildInfo((uint)buildRecord.Coord, (CityType)buildRecord.Type, buildRecord.BuildName, API.Role.GuildName, API.Role.GuildShort, buildRecord.BuildLevel, API.Role.AccountUID);
            if (tile != null)
            {
                level = tile.resLevel;
                terrainType = (int)tile.GetTerrainType();
            }
            Area area = WorldMapManager.Instance.GetArea(landResInfo.mCoordX, landResInfo.mCoordY);
            if (area != null)
            {
                areaId = ((int)area.parent);
            }

            VarStore var = VarStore.CreateVarStore();
            var.AddInt(PlayerInfoHelper.CLCIK_Coord_Server);
            var.AddInt(landResInfo.mCoordX);
            var.AddInt(landResInfo.mCoordY);
            var.AddInt(level);
            var.AddInt(terrainType);
            var.AddObject(worldBuildTab);
            var.AddInt(areaId);
            BubbleEvent bubbleEvent = new BubbleEvent(PlayerInfoHelper.CLCIK_Upgrade_Item, var);
            DispatchEvent(bubbleEvent);
        }

        /// <summary>
        /// Go-back either cancels a personal-build destroy on the server or bubbles a go-back event
        /// to the parent.
        /// </summary>
        private void OnClickGoback()
        {
            PlayerInfoHelper.LandresInfo landResInfo = m_data as PlayerInfoHelper.LandresInfo;
            if (landResInfo == null) { return; }
            // For a cancel-destroy record, the request goes straight to the server as a custom map
            // message. The method returns before the timer is destroyed, so the countdown keeps
            // running.
            if (landResInfo.mbCancelDestroyPersonal)
            {
                VarStore cancelVar = VarStore.CreateVarStore();
                cancelVar.AddInt(PlayerInfoHelper.CLICK_Goback_Server);
                cancelVar.AddInt(landResInfo.mCoordX);
                cancelVar.AddInt(landResInfo.mCoordY);
                Helper.Net.SendCustom(Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, cancelVar);
                return;
            }
            VarStore clickVar = VarStore.CreateVarStore();
            clickVar.AddInt(landResInfo.mCoordX);
            clickVar.AddInt(landResInfo.mCoordY);
            // The flag is false for AttachCity and SubCity (value 0) and true for every other
            // kind.
            if (landResInfo.mInfoType == PlayerInfoHelper.LandInfoType.AttachCity || (int)landResInfo.mInfoType == 0)
            {
                clickVar.AddBool(false);
            }
            else
            {
                clickVar.AddBool(true);
            }
            // Personal builds use the CLICK_GancelDropPersonalBuild_Server id and everything else
            // uses CLICK_Goback_Item, so the parent tells the two apart by event id.
            BubbleEvent bubbleEvent = new BubbleEvent((landResInfo.mInfoType == PlayerInfoHelper.LandInfoType.PerBuild ? PlayerInfoHelper.CLICK_GancelDropPersonalBuild_Server : PlayerInfoHelper.CLICK_Goback_Item), clickVar);
            DispatchEvent(bubbleEvent);

            // Stopping the countdown here leaves the last timer text on screen until the cell
            // receives new data.
            if (Helper.Timer.IsHaveTimer(mTimeKeyName))
            { Helper.Timer.DestroyTimer(mTimeKeyName); }
        }

        /// <summary>
        /// Removes the listeners added in Init and stops the countdown before the base tears the
        /// cell down, so no callback reaches a destroyed cell.
        /// </summary>
        public override void Destroy()
        {
            if (mbtnCoord != null)
            {
                mbtnCoord.onClick.RemoveListener(OnClickCoord);
            }
            if (mbtnAbandon != null)
            {
                mbtnAbandon.onClick.RemoveListener(OnClickAbandon);
            }
            if (mbtnGoback != null)
            {
                mbtnGoback.onClick.RemoveListener(OnClickGoback);
            }
            if (mbtnUpgrade != null)
            {
                mbtnUpgrade.onClick.RemoveListener(OnClickUpgrade); 
            }
            
            if (Helper.Timer.IsHaveTimer(mTimeKeyName))
            { Helper.Timer.DestroyTimer(mTimeKeyName); }
            mlbName = null;
            mlbTypeName = null;
            mbtnCoord = null;
            mlbCoordName = null;
            mlbRegionName = null;
            mlbTime = null;
            mbtnAbandon = null;
            mbtnGoback = null;
            base.Destroy();
        }
    }
}
