/*
 * Holds the data shared by the player's land and resource list and its cells: enums for the kind
 * of info, land and buff, a LandresInfo record for each listed tile, and integer ids for click
 * events. LandresInfo.Init fills a record. For personal builds and the four basic resource kinds,
 * it also asks the personal-build data service and config serializers for the display name and
 * whether upgrading is offered. GetTypeName turns the land kind into a localized label.
 * PlayerResInfoCell reads these records, and its EventId enum reuses the CLICK_ constants as the
 * ids of the events it dispatches.
 */
using System;
using Civilization.Launch.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    public class PlayerInfoHelper 
    {
        public enum InfoType
        {
            None,
            Role,
            City,
        }
        /// <summary>
        /// None is -1, so SubCity has the value 0; PlayerResInfoCell tests (int)mInfoType == 0 to
        /// single out SubCity, so reordering these members changes which entries it treats that
        /// way.
        /// </summary>
        public enum LandInfoType
        {
            None = -1,
            SubCity,
            AttachCity,
            SpecialRes,
            Food,
            Wood,
            Iron,
            Stone,
            BaseLand,
            Other,
            PerBuild
        }
        public enum BuffType
        { 
            None,

            Fight,

            Economy,

            Assist,
        }

        /// <summary>
        /// One row of the list. Fields start at -1 or empty until Init runs. The four time fields
        /// are server timestamps that the cell subtracts from API.GameTime.GetServerTimestamp; a
        /// value above 0 means that countdown is active.
        /// </summary>
        public class LandresInfo
        {
            public string mResName = string.Empty;
            public int mLevel = -1;
            public LandInfoType mInfoType = LandInfoType.None;
            public int mCoordX = -1; //coord
            public int mCoordY = -1;//coord
            public string mRegionName = string.Empty;
            public long mAbandonTime = -1;
            public long mDelayedTime = -1;
            public long mUpradeTime = -1;
            public long mFinishTime = -1;
            public bool mbCancelDestroyPersonal = false;
            public bool mbCanUpgrade = false;
            /// <summary>
            /// Shown by the cell only when above 0; otherwise the yield icon is hidden.
            /// </summary>
            public long mLYield = 0;

            /// <summary>
            /// Overwrites every field. The defaults of 0 for the abandon and delay times and -1 for
            /// the upgrade and finish times all mean "no countdown" to the cell, which tests for
            /// &gt; 0. mbCanUpgrade is reset to false and only the lookups below set it to true, so
            /// a missing service, serializer, record or config leaves it false and keeps the given
            /// name.
            /// </summary>
            public void Init(string resName,
              int level,
              LandInfoType type,
              int coodX,
              int coodY,
              string regionName,
              long abandonTime = 0,
              long delayedTime = 0,
              long yield = 0,
              long upgradeTime = -1,
              long buildFinishTime = -1,
              bool bCancelDestroyPersonal = false)
            {
                mResName = resName;
                mLevel = level;
                mInfoType = type;
                mCoordX = coodX;
                mCoordY = coodY;
                mRegionName = regionName;
                mAbandonTime = abandonTime;
                mDelayedTime = delayedTime;
                mLYield = yield;
                mUpradeTime = upgradeTime;
                mFinishTime = buildFinishTime;
                mbCancelDestroyPersonal = bCancelDestroyPersonal;
                mbCanUpgrade = false;

                // Personal builds take their display name from the build config, and offer
                // upgrading only when that config's CanLevelUp equals 1.
                if (type == LandInfoType.PerBuild)
                {
                    DPersonalBuildInfoSer info = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>();
                    PersonalBuildDataService personalDataService = API.DataService.Get<PersonalBuildDataService>();
                    if (personalDataService != null && info != null)
                    {
                        PersonalBuildRecordData personalBuildData = personalDataService.GetPersonalData(mCoordX, mCoordY);
                        if (personalBuildData != null)
                        {
                            DPersonalBuildInfo personalBuildInfo = info.GetBuildConfig(personalBuildData.Type);
                            if (personalBuildInfo != null)
                            {
                                mResName = personalBuildInfo.Name;
                                mbCanUpgrade = personalBuildInfo.CanLevelUp == 1;
                            }
                        }
                    }
                }
                else if (type == LandInfoType.Food || type == LandInfoType.Iron || type == LandInfoType.Wood || type == LandInfoType.Stone)
                {
                    // For the four basic resource kinds, the name is left as given, and upgrading
                    // is offered when the button-function config for the tile's build type lists
                    // UPGRADE in FSelfBtnFun.
                    PersonalBuildDataService personalDataService = API.DataService.Get<PersonalBuildDataService>();
                    var btnSer = API.Serial.GetSerializer<RedeployButtonSerializer>();
                    DPersonalBtnFunSer btnFunSer = API.Serial.GetXmlSerializer<DPersonalBtnFunSer>();
                    if (personalDataService != null && btnSer != null && btnFunSer != null)
                    {
                        PersonalBuildRecordData personalBuildData = personalDataService.GetPersonalData((ushort)mCoordX, (ushort)mCoordY);
                        if (personalBuildData != null)
                        {
                            DPersonalBtnFunInfo personalBtnFunInfo = btnFunSer.GetByCityType(personalBuildData.Type);
                            
                            if (personalBtnFunInfo != null && personalBtnFunInfo.FSelfBtnFun != null && personalBtnFunInfo.FSelfBtnFun.Contains((int)PersonalBuildFunType.UPGRADE))
                            {
                                mbCanUpgrade = true;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Replaces only the abandon time; the delay, upgrade and finish times keep their
            /// values.
            /// </summary>
            public void ResetTimeData(long newTime)
            {
                mAbandonTime = newTime;
            }

            public bool EqualCoord(int x, int y)
            {
                if (mCoordX == x && mCoordY == y)
                { return true; }
                else
                { return false; }
            }

            /// <summary>
            /// Both coordinates combined into one int by API.Tools.Mergeint.
            /// </summary>
            public int Coord
            {
                get
                { return API.Tools.Mergeint(mCoordX, mCoordY); }
            }

            /// <summary>
            /// Food, Wood, Stone and Iron share one label key. A kind with no case, such as None,
            /// logs an error and returns an empty string.
            /// </summary>
            public string GetTypeName()
            {
                string typeName = string.Empty;
                switch (mInfoType)
                {
                    case LandInfoType.SubCity:
                        {
                            typeName = API.Text.GetUIString("ui_landinfo_fencheng");
                        }
                        break;
                    case LandInfoType.AttachCity:
                        {
                            typeName = API.Text.GetUIString("ui_landinfo_fushuchengshi");
                        }
                        break;
                    case LandInfoType.Food:
                        {
                            typeName = API.Text.GetUIString("ui_landinfo_ziyuan"); ;
                        }
                        break;
                    case LandInfoType.Wood:
                        {
                            typeName = API.Text.GetUIString("ui_landinfo_ziyuan");
                        }
                        break;
                    case LandInfoType.Stone:
                        {
                            typeName = API.Text.GetUIString("ui_landinfo_ziyuan");
                        }
                        break;
                    case LandInfoType.Iron:
                        {
                            typeName = API.Text.GetUIString("ui_landinfo_ziyuan");
                        }
                        break;
                    case LandInfoType.BaseLand:
                        {
                            typeName = API.Text.GetUIString("Res_0");
                        }
                        break;
                    case LandInfoType.SpecialRes:
                        {
                            // Side effect: a SpecialRes entry named "Res_15" is rewritten to Food
                            // on the record itself, so every later read of mInfoType, including
                            // the cell's style and icon choices, sees Food.
                            if (mResName == "Res_15")
                            { 
                                this.mInfoType = LandInfoType.Food;
                                typeName = API.Text.GetUIString("ui_landinfo_ziyuan");
                            }
                            else
                                typeName = API.Text.GetUIString("ui_landinfo_teshuziyuan");
                        }
                        break;
                    case LandInfoType.Other:
                        {
                            typeName = API.Text.GetUIString("AllianceCity007");
                        }
                        break;
                    case LandInfoType.PerBuild:
                        {
                            typeName = API.Text.GetUIString("UIRedeploy13");
                        }
                        break;
					default:
					{
                            LogHelper.LogError("type is error!!");
                        }
						break;
                }
                return typeName;
            }
        }

        /// <summary>
        /// Event ids, which must stay distinct because PlayerResInfoCell.EventId maps onto them.
        /// The cell bubbles the _Item ids and CLICK_GancelDropPersonalBuild_Server as event ids to
        /// its parent. CLICK_Goback_Server is the first int of the custom map message in
        /// OnClickGoback, and CLCIK_Coord_Server is the first int of the upgrade payload.
        /// </summary>
        public const int CLICK_Coord_Item = 1;
        public const int CLCIK_Coord_Server = 2;
        public const int CLICK_Abandon_Item = 3;
        public const int CLICK_Abandon_Server = 4;
        public const int CLICK_Goback_Item = 5;
        public const int CLICK_Goback_Server = 6;
        public const int CLICK_GancelDropPersonalBuild_Server = 7;
        public const int CLCIK_Upgrade_Item = 8;

        public const int MAX_RES_SUMS = 10;
    }
}
