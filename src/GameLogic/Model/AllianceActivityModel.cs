/*
 * Assembles the alliance activity screen data for the current world age. GetAllianceActivityData
 * collects activity type IDs from the server-side alliance activity service and from the current
 * age's world trend config, then removes duplicates and drops types whose function switch is off.
 * For each remaining type it builds an AllianceActivityMain from the main config, with its text,
 * UI types and tasks. Each task's rewards are resolved through AwardItemCellDataModel from a
 * reward ID plus a drop group. GetAllianceActivityMainList rebuilds that data on every call and
 * hides further activities by ID according to a role flag and update-module switches.
 */
using System;
using System.Collections.Generic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.Model
{
    // 任务
    public class AllianceActivityTask
    {
        public string TaskID;
        public string TaskDesc;
        public int MinWinScore;
        public int MaxWinScore;
        public int MinLoseScore;
        public int MaxLoseScore;
        public int MinExploit;
        /// <summary>
        /// Filled from the task config's MaxExploit.
        /// </summary>
        public int MaxExplot;
        /// <summary>
        /// Reward items from the task's reward ID come first, followed by the items of its drop
        /// group.
        /// </summary>
        public List<AwardItemData> AwardContent;
        public string occupyGuild = System.String.Empty;
        public int occupySecond;
    }
    /// <summary>
    /// One UI element type parsed from the main config's UIType list. Only Type and an empty
    /// Content are set by the builder here; Title stays null.
    /// </summary>
    public class UIType
    {
        public int Type;
        public string Title;
        public string Content;
    }
    //主活动项
    public class AllianceActivityMain
    {
        public int Type;
        public string MainID;
        /// <summary>
        /// Stays null when the main config has no Group, so readers must handle a null task list as
        /// well as an empty one.
        /// </summary>
        public List<AllianceActivityTask> Data = null;
        public string MainDesc;
        /// <summary>
        /// Concatenation of the localized strings for each comma-separated text key. It stays null
        /// when the config's ContentDesc yields no keys.
        /// </summary>
        public string ContentDesc;
        public long BeginTime;
        public long EndTime;

        /// <summary>
        /// Always a list once built, though it may be empty.
        /// </summary>
        public List<UIType> UITypes;
    }
    //联盟活动数据
    public class AllianceActivityData
    {
        public string TimeName;
        public List<AllianceActivityMain> Data = null;
        /// <summary>
        /// Remaining time of the current age: CurAgeDay minus the time elapsed since the age began.
        /// It stays 0 when the age's trend config is missing.
        /// </summary>
        public long MaxLeftTime;
        public AllianceActivityData() { }
    }

    public class AllianceActivityModel
    {
        public AllianceActivityModel()
        { 
        }

        public static AllianceActivityData GetAllianceActivityData()
        {
            // Any of these serializers may be null. Each use below is guarded, so a missing one
            // just leaves that part unfilled.
            WorldTrendSer worldTrendSerializer = API.Serial.GetXmlSerializer<WorldTrendSer>();
            var worldTrendService = API.DataService.Get<WorldTrendDataService>();
            DAllianceActivityMainSer allianceActivityMainSerializer = API.Serial.GetXmlSerializer<DAllianceActivityMainSer>();
            AllianceActivityTaskSerializer allianceActivityTaskSerializer = API.Serial.GetXmlSerializer<AllianceActivityTaskSerializer>();
            // Type IDs as strings in first-seen order: server-reported activities first, then
            // those listed for the current age. The Contains checks keep each ID once.
            List<string> allActivityTypes = new List<string>();
            var _AllianceActivityDataService = API.DataService.Get<AllianceActivityDataService>();
            if (_AllianceActivityDataService != null && _AllianceActivityDataService.AllianceActivityData != null)
            {
                for (int i = 0; i < _AllianceActivityDataService.AllianceActivityData.Count; i++)
                {
                    AllianceActivity allianceActivity = _AllianceActivityDataService.AllianceActivityData[i];
                    if (allianceActivity != null)
                    {
                        if (!allActivityTypes.Contains(allianceActivity.nID.ToString()))
                        {
                            allActivityTypes.Add(allianceActivity.nID.ToString());
                        }
                    }
                }
            }

            AllianceActivityData allianceActivityData = null;
            if (worldTrendService != null)
            {
                int curAgeID = (int)worldTrendService.CurAgeId;
                allianceActivityData = new AllianceActivityData();
                allianceActivityData.TimeName = worldTrendService.GetTrendName();
                // Elapsed time in server timestamp units. For example, CurAgeBeginTime 200,
                // timestamp 500 and CurAgeDay 1000 give a progress of 300 and a MaxLeftTime of
                // 700.
                long timeProgress = API.GameTime.GetServerTimestamp - worldTrendService.CurAgeBeginTime;
                //worldTrend.xml
                if (worldTrendSerializer != null)
                {
                    WorldTrendInfoExt worldTrendInfo = worldTrendSerializer.GetWorldTrendInfo(curAgeID);
                    if (worldTrendInfo != null)
                    {
                        allianceActivityData.MaxLeftTime = worldTrendService.CurAgeDay - timeProgress;
                        string activityTypeStr = worldTrendInfo.AllianceActivity;
                        if (!String.IsNullOrEmpty(activityTypeStr))
                        {
                            // The age config lists types as a comma-separated string such as
                            // "1,3". Empty pieces are dropped, and IDs already reported by the
                            // server are not added again.
                            string[] activityTypeArray = API.StringHelper.Split(activityTypeStr, ',', StringSplitOptions.RemoveEmptyEntries);
                            if (activityTypeArray != null)
                            {
                                for (int i = 0; i < activityTypeArray.Length; i++)
                                {
                                    if (!allActivityTypes.Contains(activityTypeArray[i]))
                                    {
                                        allActivityTypes.Add(activityTypeArray[i]);
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // Only a missing world trend data service leads here. A missing trend config still
            // yields data, with only the server-reported types.
            if (allianceActivityData == null)
            {
                return null;
            }

            allianceActivityData.Data = new List<AllianceActivityMain>();
            for (int i = 0; i < allActivityTypes.Count; i++)
            {
                string actType = allActivityTypes[i];
                // An unparsable ID becomes 0.
                int activityType = API.StringHelper.IntParse(actType, 0);
                // Maps type N to the switch N-1 places after SWITCH_FUNCTION_ALLIANCEACTIVITY1. So
                // type 1 checks that switch and type 3 checks the one two after it. A type
                // switched off is skipped before any config lookup.
                if (!API.GameFunc.GetGameFuncSate(SWITCH_FUNCTION.SWITCH_FUNCTION_ALLIANCEACTIVITY1 - 1 + activityType))
                    continue;
                //AllianceActivitMain.xml
                if (allianceActivityMainSerializer != null)
                {

                    DAllianceActivityMainInfo allianceActivityMainInfo = allianceActivityMainSerializer.GetByID(actType);
                    // Types with no main config entry are left out of the result.
                    if (allianceActivityMainInfo != null)
                    {
                        AllianceActivityMain allianceActivityMain = new AllianceActivityMain();
                        allianceActivityMain.Type = allianceActivityMainInfo.Type;
                        allianceActivityMain.MainID = allianceActivityMainInfo.ID;
                        allianceActivityMain.MainDesc = allianceActivityMainInfo.TitleDesc;
                        string[] contents = API.StringHelper.Split(allianceActivityMainInfo.ContentDesc, ',', StringSplitOptions.RemoveEmptyEntries);
                        if (contents != null && contents.Length > 0)
                        {
                            string cnt = String.Empty;
                            for (int t = 0; t < contents.Length; t++)
                            {
                                string id = contents[t];
                                if (!String.IsNullOrEmpty(id))
                                {
                                    // Each key is resolved to UI text and appended with no
                                    // separator between pieces.
                                    cnt = API.StringHelper.StringBuilder(cnt, API.Text.GetUIString(id));
                                }
                            }
                            allianceActivityMain.ContentDesc = cnt;
                        }
                        string[] elemets = API.StringHelper.Split(allianceActivityMainInfo.UIType, ',', StringSplitOptions.RemoveEmptyEntries);
                        allianceActivityMain.UITypes = new List<UIType>();
                        if (elemets != null && elemets.Length > 0)
                        {
                            for (int j = 0; j < elemets.Length; j++)
                            {
                                // An unparsable UI type entry becomes Type 0 instead of being
                                // dropped.
                                int type = API.StringHelper.IntParse(elemets[j], 0);
                                UIType uiType = new UIType();
                                uiType.Type = type;
                                uiType.Content = String.Empty;
                                allianceActivityMain.UITypes.Add(uiType);
                            }
                        }

                        if (!String.IsNullOrEmpty(allianceActivityMainInfo.Group))
                        {
                            string[] taskIDArray = API.StringHelper.Split(allianceActivityMainInfo.Group, ',', StringSplitOptions.RemoveEmptyEntries);
                            if (taskIDArray != null)
                            {
                                allianceActivityMain.Data = new List<AllianceActivityTask>();
                                for (int j = 0; j < taskIDArray.Length; j++)
                                {
                                    string taskID = taskIDArray[j];
                                    //AllianceActivityTask.xml
                                    if (allianceActivityTaskSerializer != null)
                                    {
                                        // Task IDs with no task config entry are skipped, so Data
                                        // can be shorter than the Group list.
                                        AllianceActivityTaskInfo taskInfo = allianceActivityTaskSerializer.GetAllianceActivityTaskInfo(taskID);
                                        if (taskInfo != null)
                                        {
                                            AllianceActivityTask aliTask = new AllianceActivityTask();
                                            aliTask.TaskID = taskInfo.ID;
                                            aliTask.TaskDesc = taskInfo.DescID;
                                            aliTask.MinWinScore = taskInfo.MinWinScore;
                                            aliTask.MaxWinScore = taskInfo.MaxWinScore;
                                            aliTask.MinLoseScore = taskInfo.MinLoseScore;
                                            aliTask.MaxLoseScore = taskInfo.MaxLoseScore;
                                            aliTask.MinExploit = taskInfo.MinExploit;
                                            aliTask.MaxExplot = taskInfo.MaxExploit;
                                            List<string> rewardIDs = new List<string>();
                                            rewardIDs.Add(taskInfo.RewardID);
                                            List<AwardItemData> awardItemDatas = new List<AwardItemData>();
                                            AwardItemCellDataModel.GetAwardItemCellData(rewardIDs, ref awardItemDatas, false);
                                            List<AwardItemData> dropItems = new List<AwardItemData>();
                                            // DropGroupID is expanded through the drop and item
                                            // group configs. Its items, random ones included, are
                                            // appended after the fixed reward items.
                                            AwardItemCellDataModel.GetDropItemCellData(taskInfo.DropGroupID, ref dropItems, false);
                                            if (dropItems != null && dropItems.Count > 0)
                                            {
                                                awardItemDatas.AddRange(dropItems);
                                            }
                                            aliTask.AwardContent = awardItemDatas;
                                            allianceActivityMain.Data.Add(aliTask);
                                        }
                                    }
                                }
                            }
                        }
                        // The main entry is added even when it ended up with no tasks.
                        allianceActivityData.Data.Add(allianceActivityMain);
                    }
                }


            }

            return allianceActivityData;
        }

        /// <summary>
        /// Calls GetAllianceActivityData each time, so every call rereads services and config.
        /// Returns an empty list, never null.
        /// </summary>
        public static List<AllianceActivityMain> GetAllianceActivityMainList()
        {
            AllianceActivityData data = GetAllianceActivityData();
            List<AllianceActivityMain> list = new List<AllianceActivityMain>();
            if (data != null && data.Data != null)
            {
                for (int i = 0; i < data.Data.Count; i++)
                {
                    AllianceActivityMain item = data.Data[i];
                    if (item != null)
                    {
                        // Main IDs 13 and 14 are shown only when the role's NewWorldChat flag is
                        // set.
                        if (API.Role.NewWorldChat == false && (item.MainID == "13" || item.MainID == "14"))
                        {
                            continue;
                        }
                        // Each check from here hides the listed main IDs while the matching update
                        // module is switched off.
                        if (!API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWLAND) && item.MainID == "17")
                        {
                            continue;
                        }
                        if (!API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_EXPANSION) && (item.MainID == "15" || item.MainID == "16"))
                        {
                            continue;
                        }
                        if (!API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_PROTECT) && (item.MainID == "24"))
                        {
                            continue;
                        }
                        // ID 28 is hidden only when both the ANCIENT and CIVILIZATION modules are
                        // off; either one being on keeps it.
                        if (!API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_ANCIENT) && !API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_CIVILIZATION) && (item.MainID == "28"))
                        {
                            continue;
                        }
                        if (!API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_ANCIENT) && (item.MainID == "25"))
                        {
                            continue;
                        }
                        if ((!API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWPLAYERPROTECT) 
                            || API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWPLAYERPROTECT) 
                            || API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_ANCIENT))
                            && (item.MainID == "18" || item.MainID == "19" || item.MainID == "20" || item.MainID == "21" || item.MainID == "22" || item.MainID == "23"))
                        {
                            continue;
                        }
                        list.Add(item);
                    }
                }
            }
            return list;
        }
    }
}
