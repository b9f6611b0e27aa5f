/*
 * Holds one requirement row for an upgrade list, filled by one of three setters: a building level
 * requirement, a resource amount, or a busy build queue slot. Each setter reads from
 * MainCityDataService or UI strings and writes the icon, name, condition text, state and source
 * tag. A setter leaves the properties unchanged when a lookup it needs fails. All properties have
 * private setters, so these methods are the only way to fill an instance.
 */
namespace Civilization.GameLogic.UI
{
    using UnityEngine;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.Service;
    using Civilization.GameLogic.Xml.Serializer;
    using Civilization.GameLogic.ServerData;
    using Civilization.Lanuch.Serializer;

    public class UpgradeItemCellData
    {


        public eFromSouce FromSouce { get; private set; }
        public UPGRADEITEM_STATE State { get; private set; }
        public string strIconName { get; private set; }
        public string strName { get; private set; }
        public string mCondition { get; private set; }
        public int BuildID { get; private set; }

        public int BuildType { get; private set; }

        public int BuildLevel { get; private set; }
        public bool IsBuild { get; private set; }

        public UpgradeItemCellData()
        {

        }

        /// <summary>
        /// Compares the required level with the highest-level built instance of buildType. For
        /// example, required 4 against a highest of 3 with a running timer gives SPEED_UP and "name
        /// 4/3" with 3 in red. The same case with no timer gives PRE_BUILD, and a highest level of
        /// 4 or more gives SATISFY.
        /// </summary>
        public void SetBuildingCellData(int buildType, int buildLevel)
        {
            if(API.DataService.StateRunning<MainCityDataService>())
            {
                var mainCityService = API.DataService.Get<MainCityDataService>();
                if(mainCityService != null)
                {
                    var buildInfo = mainCityService.GetBuildInfo(buildType);
                    var nCitybuildinfo = mainCityService.GetInnercityLevelupInfo(buildType, buildLevel);
                    // Nothing is written if the service is not running or if either the building
                    // config or the level-up entry for this level is missing.
                    if (buildInfo == null || nCitybuildinfo==null)
                        return;
                    strIconName = buildInfo.BuildIcon;
                    strName = buildInfo.BuildName;
                    BuildType = buildType;
                    IsBuild = true;
                    SBuildingInfo mInnerBuildInfo = mainCityService.GetBuildMaxLevelDataByType(buildType);
                    if (mInnerBuildInfo!=null)
                    {

                        BuildLevel = mInnerBuildInfo.mBuildLevel;                        
                        BuildID = mInnerBuildInfo.mChunkID;
                        if (mInnerBuildInfo.mBuildLevel >= buildLevel)
                        {
                            mCondition = API.StringHelper.StringBuilder(API.Text.GetUIString(buildInfo.BuildName), "     ", buildLevel, "/", mInnerBuildInfo.mBuildLevel);
                           
                        }
                        else
                        {
                            mCondition = API.StringHelper.StringBuilder(API.Text.GetUIString(buildInfo.BuildName), "     ", buildLevel, "/", "<color=#FF0000>", mInnerBuildInfo.mBuildLevel, "</color>");
                        }

                        if (mInnerBuildInfo.mBuildLevel >= buildLevel)
                        {
                            State = UPGRADEITEM_STATE.SATISFY;
                        }
                        else if (mInnerBuildInfo.Timer>0)
                        {
                            State = UPGRADEITEM_STATE.SPEED_UP;
                        }
                        else
                        {
                            State = UPGRADEITEM_STATE.PRE_BUILD;
                        }
                    }
                    else
                    {
                        // No building of this type exists, so the text reads 0/required, the state
                        // is PRE_BUILD and BuildLevel keeps its earlier value.
                        BuildID = 0;
                        mCondition = API.StringHelper.StringBuilder(API.Text.GetUIString(buildInfo.BuildName), "     ", 0, "/", buildLevel);
                        State = UPGRADEITEM_STATE.PRE_BUILD;

                    }

                    FromSouce = eFromSouce.PreBuild;
                }
            }

        }

        /// <summary>
        /// Needs no service: the icon and name come from UI strings keyed by a prefix plus the
        /// resource type number. For example, needing 1000 while holding 800 gives GET_MORE and
        /// "1000/800" with 800 in red; holding exactly 1000 is SATISFY.
        /// </summary>
        public void SetResCellData( int mResType, long mNum, long mHasCount)
        {
            strIconName = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResTypeIcon", mResType));
            BuildID = 0;
            BuildType = 0;
            IsBuild = false;
            strName = API.Text.GetUIString(API.StringHelper.StringBuilder("UIResType", mResType));
            if (mHasCount >= mNum)
            {
                State = UPGRADEITEM_STATE.SATISFY;
                mCondition = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(mNum), "/", API.Tools.CurrencyToString(mHasCount));
            }
            else
            {
                State = UPGRADEITEM_STATE.GET_MORE;
                mCondition = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(mNum), "/", "<color=#FF0000>", API.Tools.CurrencyToString(mHasCount), "</color>");
            }
            FromSouce = eFromSouce.Resource;
        }

        /// <summary>
        /// Describes a building occupying a queue slot, looked up by mBlankID. A level-up entry
        /// must exist for the building's next level, otherwise nothing is written. The condition
        /// text formats the building name with its remaining timer, and the state is always
        /// SPEED_UP.
        /// </summary>
        public void SetQueueCellData(int mBlankID, int index)
        {
            if (API.DataService.StateRunning<MainCityDataService>())
            {
                var mainCityService = API.DataService.Get<MainCityDataService>();
                if (mainCityService !=null)
                {
                    var daBuildingInfo = mainCityService.GetSBuildingInfo(mBlankID);
                    if (daBuildingInfo == null)
                        return;
                    var buildInfo = mainCityService.GetBuildInfo(daBuildingInfo.mBuildType);
                    InnercityLevelupInfo nCitybuildinfo = mainCityService.GetInnercityLevelupInfo(daBuildingInfo.mBuildType, daBuildingInfo.mBuildLevel+1);
                    if(buildInfo!=null && nCitybuildinfo !=null)
                    {
                        strIconName = buildInfo.BuildIcon;
                        BuildID = mBlankID;
                        BuildType = buildInfo.BuildType;
                        strName = buildInfo.BuildName;
                        IsBuild = true;
                        mCondition = API.Text.GetUIString("UIQueueUsed", API.Text.GetUIString(buildInfo.BuildName), API.Tools.ConvertSecondToDate(daBuildingInfo.Timer));
                        State = UPGRADEITEM_STATE.SPEED_UP;
                        FromSouce = eFromSouce.BuildQueue;
                    }

                }
            }

        }
    }
}
