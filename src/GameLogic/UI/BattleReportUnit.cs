/*
 * Holds one battle report entry and turns its raw fields into localized display text. SetItemInfo
 * splits a '|'-separated record and fills the role side, the enemy side and the shared battle
 * fields, then hands the comma-separated extra info to ParseSubBattleType for challenge details.
 * mBrrColSubType must already be assigned before SetItemInfo runs, because it decides which side
 * the first eleven fields belong to. The text methods (GetLandType, GetOccupyState,
 * GetAttackTargetName, GetAttackResultStr) only read the fields. mOccupyState and the map position
 * are among the fields that no method here assigns. ResultSpritName is a static lookup from a
 * fight result to a sprite name.
 */
using UnityEngine;
using System;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.UI
{
    public class BattleReportUnit
    {
        /// <summary>
        /// Exact field count SetItemInfo accepts: two sides of eleven fields each (22) plus
        /// thirteen shared fields, indices 0 to 34. A record with any other count is ignored as a
        /// whole, and every field keeps its previous value.
        /// </summary>
        public const int SolveStringLength = 35;

        public int mBrrSourceType;
        public long mBrrColDate;
        public string mstrBrrColUid;
        public string mPlayerName;
        public int mBrrColSubType;
        public int mBrrColPosX;
        public int mBrrColPosY;
        public int mBrrColResult;
        public int mBrrColIsRead;   //是否查看过，主城和州府打开后点击的第一次报告为已读
        public int mBrrColIsCollect;
        public int mBattleArenaScore; //竞技场积分
        public AttackResult mOccupyState;    //主城、州府、关隘争夺战 (策划理解)
        public int mSubItemNums;

        public int mBrrColRoleFormation;
        public string mstrBrrColRoleName;
        public string mstrBrrColRoleGuildName;             //联盟名字
        public string mstrBrrColRoleCmdr;
        public int mstrBrrColRoleSuitID;
        public int mBrrColRoleCmdrLevel;
        public int mBrrColRoleCmdrRankLevel;
        public int mBrrColRoleRedRankLevel;
        public int mBrrRoleResultSum;
        public int mBrrColRoleSolidersSum;
        public int mRoleSoldierLvType;
        /// <summary>
        /// Resolves the role-side commander through GeneralInfoService by its config id and returns
        /// that general's army id. It returns an empty string when the commander id is null or
        /// empty, when the service is not available, or when no general matches. Which player is on
        /// the role side depends on mBrrColSubType at parse time.
        /// </summary>
        public string ArmyID
        {
            get
            {
                if (string.IsNullOrEmpty(mstrBrrColRoleCmdr))
                    return string.Empty;
                var generalService = API.DataService.Get<GeneralInfoService>();
                if(generalService!=null)
                {
                    General general =  generalService.GetGeneralByCfg(mstrBrrColRoleCmdr);
                    if (general != null)
                        return general.strArmyID;
                }
                return string.Empty;
            }
        }

        public int mBrrColEnemyFormation;
        public string mstrBrrColEnemyName;
        public string mstrBrrColEnemyGuildName;             //联盟名字
        public string mstrBrrColEnemyCmdr;
        public int mstrBrrColEnemySuitID;
        public int mBrrColEnemyCmdrLevel;
        public int mBrrColEnemyCmdrRankLevel;
        public int mBrrColEnemyRedRankLevel;
        public int mBrrEnemyResultSum;
        public int mBrrColEnemySolidersSum;
        public int mEnemySoliderLvType;

        public int mConstructDestoryValue;
        public CityType mConstructType;
        public int mConstructLevel;
        public string mConstructName;
        public int mTerrainType;
        public int mShowSceneType;
        public int mRandomSeed;
        public int mBattleDeltaTime;
        public bool isNPC;      //玩家或者NPC

        //额外数据
        public string mAdditional_info = string.Empty;

        public ChallengeType challengeType;       //挑战类型
        public int challengeLevel;                //挑战关卡/难度

        public int mFlowId = -1;
        /// <summary>
        /// Stays BT_NONE until SetItemInfo reads field 27. ParseSubBattleType switches on this
        /// value.
        /// </summary>
        public BattleType mBattleType = BattleType.BT_NONE;
        public string mBattleId = string.Empty;

        public string resultPreparePlayer = string.Empty;
        //聚合相关数据
        public bool mIsFatherItem = true;
        public int subItemIndex = -1;

        public string mstrFatherBrrColUid;
        public BattleReportArrowState mItemArrowState = BattleReportArrowState.None;
        public int mWinCount;
        public string playerID = string.Empty;

        /// <summary>
        /// Parses one record in a fixed field order with a single running index. Numeric fields go
        /// through IntParse with 0 as the fallback, and string fields are stored as they are.
        /// translatePlayerName also sends both player names through GetStringPlus.
        /// </summary>
        public void SetItemInfo(string unitStr, bool translatePlayerName = false)
        {
            string[] unitInfo = API.StringHelper.Split(unitStr, '|');
            int index = 0;
            // Only a record of exactly SolveStringLength fields is parsed. A shorter or longer
            // record leaves the unit unchanged, and ParseSubBattleType does not run.
            if (unitInfo.Length == SolveStringLength)
            {
                //攻打玩家时战报和防守战报的赋值刚好相反
                if (mBrrColSubType == 0)
                {
                    // With subtype 0, fields 0 to 10 fill the role side and fields 11 to 21 fill
                    // the enemy side.
                    mBrrColRoleFormation = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mstrBrrColRoleName = unitInfo[index++];
                    mstrBrrColRoleGuildName = unitInfo[index++];
                    mstrBrrColRoleCmdr = unitInfo[index++];
                    mstrBrrColRoleSuitID = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColRoleCmdrLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColRoleCmdrRankLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColRoleRedRankLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrRoleResultSum = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColRoleSolidersSum = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mRoleSoldierLvType = API.StringHelper.IntParse(unitInfo[index++], 0);

                    mBrrColEnemyFormation = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mstrBrrColEnemyName = unitInfo[index++];
                    mstrBrrColEnemyGuildName = unitInfo[index++];
                    mstrBrrColEnemyCmdr = unitInfo[index++];
                    mstrBrrColEnemySuitID = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColEnemyCmdrLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColEnemyCmdrRankLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColEnemyRedRankLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrEnemyResultSum = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColEnemySolidersSum = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mEnemySoliderLvType = API.StringHelper.IntParse(unitInfo[index++], 0);
                }
                else
                {
                    // With any nonzero subtype, the same eleven-field layout is read enemy side
                    // first (fields 0 to 10), then role side (fields 11 to 21).
                    mBrrColEnemyFormation = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mstrBrrColEnemyName = unitInfo[index++];
                    mstrBrrColEnemyGuildName = unitInfo[index++];
                    mstrBrrColEnemyCmdr = unitInfo[index++];
                    mstrBrrColEnemySuitID = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColEnemyCmdrLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColEnemyCmdrRankLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColEnemyRedRankLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrEnemyResultSum = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColEnemySolidersSum = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mEnemySoliderLvType = API.StringHelper.IntParse(unitInfo[index++], 0);

                    mBrrColRoleFormation = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mstrBrrColRoleName = unitInfo[index++];
                    mstrBrrColRoleGuildName = unitInfo[index++];
                    mstrBrrColRoleCmdr = unitInfo[index++];
                    mstrBrrColRoleSuitID = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColRoleCmdrLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColRoleCmdrRankLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColRoleRedRankLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrRoleResultSum = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mBrrColRoleSolidersSum = API.StringHelper.IntParse(unitInfo[index++], 0);
                    mRoleSoldierLvType = API.StringHelper.IntParse(unitInfo[index++], 0);
                }

                // From field 22 on, the layout no longer depends on the subtype, so both branches
                // must consume exactly 22 fields before this point.
                mConstructDestoryValue = API.StringHelper.IntParse(unitInfo[index++], 0);
                // The parsed int is cast to CityType without a range check. An unknown value
                // reaches the default branches of the text methods.
                mConstructType = (CityType)API.StringHelper.IntParse(unitInfo[index++], 0);
                mConstructLevel = API.StringHelper.IntParse(unitInfo[index++], 0);
                mConstructName = unitInfo[index++];
                mTerrainType = API.StringHelper.IntParse(unitInfo[index++], 0); //地形itemIndex
                // Field 27. It has to be set before ParseSubBattleType runs, because that method
                // switches on it.
                mBattleType = (BattleType)API.StringHelper.IntParse(unitInfo[index++], 0);
                mRandomSeed = API.StringHelper.IntParse(unitInfo[index++], 0);
                mBattleId = unitInfo[index++];
                mBattleDeltaTime = API.StringHelper.IntParse(unitInfo[index++], 0);
                // Field 31. It is the comma-separated input for ParseSubBattleType, and its first
                // entry is never read there.
                mAdditional_info = unitInfo[index++];
                resultPreparePlayer = unitInfo[index++];
                // Field 33. Only the value 1 marks an NPC; any other value counts as false.
                isNPC = API.Tools.IntParse(unitInfo[index++], 0) == 1;
                // Enemy names are translated for NPCs even without the flag, while the role name
                // is translated only on request. Translation reads no fields, so the index stays
                // on field 34.
                if (isNPC || translatePlayerName)
                {
                    mstrBrrColEnemyName = API.Text.GetStringPlus(mstrBrrColEnemyName);
                }

                if (translatePlayerName)
                {
                    mstrBrrColRoleName = API.Text.GetStringPlus(mstrBrrColRoleName);
                }


                // Field 34 is the last one, and index ends at 35.
                mShowSceneType = API.StringHelper.IntParse(unitInfo[index++], 0);
                // Runs last so that mBattleType and mAdditional_info are both filled from the
                // current record.
                ParseSubBattleType();

            }
        }

        /// <summary>
        /// A freshly created unit counts as empty through the name check, because
        /// mstrBrrColRoleName starts as null. A formation of -1 also marks it empty, although the
        /// parse fallback is 0.
        /// </summary>
        public bool DataIsEmpty()
        {
            return string.IsNullOrEmpty(mstrBrrColRoleName) || mBrrColRoleFormation == -1;
        }

        /// <summary>
        /// Splits mAdditional_info on ',' and reads entries by position; entry 0 is skipped. For
        /// BT_YANWU, "a,3,5" gives challengeType 3 and challengeLevel 5. If there are fewer
        /// entries, the later fields keep their old values.
        /// </summary>
        private void ParseSubBattleType()
        {
            string[] info = mAdditional_info.Split(',');
            switch (mBattleType)
            {
                case BattleType.BT_YANWU:
                    if (info.Length > 1)
                    {
                        // int.Parse has no fallback, unlike the level on the next read. A
                        // non-numeric second entry throws a FormatException out of SetItemInfo.
                        challengeType = (ChallengeType)int.Parse(info[1]);
                    }
                    if (info.Length > 2)
                    {
                        challengeLevel = API.Tools.IntParse(info[2], 0);
                    }
                    break;
                case BattleType.BT_UNLOCK:
                    int solution = info.Length > 1 ? API.Tools.IntParse(info[1], 0) : 0;
                    break;
            }
        }

        /// <summary>
        /// Only block and fort get their own label. Every other construct type, including unknown
        /// values, is shown with the city label.
        /// </summary>
        public string GetLandType()
        {
            string strLand = string.Empty;
            switch (mConstructType)
            {
                case CityType.CONF_CITY_TYPE_BLOCK:
                    strLand = API.Text.GetUIString("UIBattleReport_tudi");
                    break;
                case CityType.CONF_CITY_TYPE_FORT:
                    strLand = API.Text.GetUIString("UIBattleReport_yaosai");
                    break;
                default:
                    strLand = API.Text.GetUIString("UIBattleReport_chengshi");
                    break;
            }
            return strLand;
        }

        /// <summary>
        /// Returns text only when the report is marked occupied: the capture label for subtype 0
        /// and the loss label otherwise. Every other state gives an empty string.
        /// </summary>
        public string GetOccupyState()
        {
            var occupyState = mOccupyState;
            var state = string.Empty;
            if (mBrrColSubType == 0)
            {
                if (occupyState == AttackResult.BATTLE_REPORT_IS_OCCUPY)
                {
                    state = API.Text.GetUIString("UIBattleReport_zhan");
                }
            }
            else
            {
                if (occupyState == AttackResult.BATTLE_REPORT_IS_OCCUPY)
                {
                    state = API.Text.GetUIString("UIBattleReport_diushi");
                }
            }
            return state;
        }

        /// <summary>
        /// 获取攻击的据点名称
        /// </summary>
        /// <returns></returns>
        public string GetAttackTargetName()
        {
            // Stays empty when mConstructName is null. The ruins check below can still replace it.
            string str = string.Empty;
            if (mConstructName != null)
            {
                str = API.ChatDataTool.ProcessBuildName(mConstructName);

                // Swaps a marker token in the processed name for its localized prefix. For
                // example, "BRANCH_CITYHill" becomes the localized BRANCH_CITY text followed by
                // "Hill". A name with both markers ends up with the EXTRA_CITY text first, because
                // that check runs second and prepends.
                if (str.Contains("BRANCH_CITY"))
                {
                    str = API.Text.GetUIString("BRANCH_CITY") + str.Replace("BRANCH_CITY", string.Empty);
                }

                if (str.Contains("EXTRA_CITY"))
                {
                   
                    str = API.Text.GetUIString("EXTRA_CITY") + str.Replace("EXTRA_CITY", string.Empty);
                }
            }
            // While the ruins service is running and reports this position as hidden, the name is
            // masked regardless of what was built above. The position comes from mBrrColPosX and
            // mBrrColPosY, which SetItemInfo does not fill.
            if ((API.DataService.StateRunning<RuinsBattleDataService>() && API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo(mBrrColPosX, mBrrColPosY)))
            {
                str = API.Text.GetUIString("UI_QuestionMask");
            }

            return str;
        }

        /// <summary>
        /// Picks a title key by mBrrColSubType, then mOccupyState, then mConstructType, and passes
        /// the level and a target name as format arguments. Some building types replace the target
        /// with a fixed localized building name. For example, subtype 0, not occupied, FORT and
        /// level 5 gives GetUIString("UIBattleReport_weizhanLingYaoSai", 5, the GuildBuilding_121
        /// text). Combinations without a branch return an empty string.
        /// </summary>
        public string GetAttackResultStr()
        {
            int level = mConstructLevel;
            // Computed once, before any branch, even where the chosen key uses a fixed building
            // name instead.
            string target = GetAttackTargetName();
            var occupyState = mOccupyState;
            string strTitle = string.Empty;

            // Subtype 0 produces a title for both not-occupied and occupied states. Any other
            // state gives an empty string.
            if (mBrrColSubType == 0)
            {
                if (occupyState == AttackResult.BATTLE_REPORT_NOT_OCCUPY)
                {
                    switch (mConstructType)
                    {
                        case CityType.CONF_CITY_TYPE_BRIDGE:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLing", level, API.Text.GetUIString("Redeploy_Bridge"));
                            break;
                        case CityType.CONF_CITY_TYPE_ALLIANCEGOLD:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLing", level, API.Text.GetUIString("Res_100"));
                            break;
                        case CityType.CONF_CITY_TYPE_BLOCK:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLingTuDi", level, target);
                            break;
                        case CityType.CONF_CITY_TYPE_FORT:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLingYaoSai", level, API.Text.GetUIString("GuildBuilding_121"));
                            break;
                        case CityType.CONF_CITY_TYPE_PRODUCT:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLing", level, API.Text.GetUIString("GuildBuilding_122"));
                            break;
                        case CityType.CONF_CITY_TYPE_CASTLE:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLing", level, API.Text.GetUIString("GuildBuilding_125"));
                            break;
                        case CityType.CONF_CITY_TYPE_INFO:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLing", level, API.Text.GetUIString("GuildBuilding_124"));
                            break;
                        case CityType.CONF_CITY_TYPE_ARENA:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLing", level, API.Text.GetUIString("GuildBuilding_123"));
                            break;
                        case CityType.CONF_CITY_TYPE_ISLAND:
                        case CityType.CONF_CITY_TYPE_PORT:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLing", level, target);
                            break;
                        case CityType.CONF_CITY_TYPE_C_0:
                        case CityType.CONF_CITY_TYPE_C_1:
                        case CityType.CONF_CITY_TYPE_C_2:
                        case CityType.CONF_CITY_TYPE_C_3:
                        case CityType.CONF_CITY_TYPE_C_4:
                        case CityType.CONF_CITY_TYPE_A:
                        case CityType.CONF_CITY_TYPE_B:
                        case CityType.CONF_CITY_TYPE_S:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLingChengShi", level, target);
                            break;
                        default:
                            strTitle = API.Text.GetUIString("UIBattleReport_weizhanLing", level, target);
                            break;
                    }
                }
                else if (occupyState == AttackResult.BATTLE_REPORT_IS_OCCUPY)
                {
                    // This branch lists more building types than the not-occupied one. Types such
                    // as WARNNING, MILITARY or CATAPULT get their fixed names only here; when not
                    // occupied, they fall to the default and show the target name.
                    switch (mConstructType)
                    {
                        case CityType.CONF_CITY_TYPE_BRIDGE:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("Redeploy_Bridge"));
                            break;
                        case CityType.CONF_CITY_TYPE_ALLIANCEGOLD:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("Res_100"));
                            break;
                        case CityType.CONF_CITY_TYPE_BLOCK:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLingTuDi", level, target);
                            break;
                        case CityType.CONF_CITY_TYPE_FORT:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLingYaoSai", level, API.Text.GetUIString("GuildBuilding_121"));
                            break;
                        case CityType.CONF_CITY_TYPE_PRODUCT:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_122"));
                            break;
                        case CityType.CONF_CITY_TYPE_CASTLE:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_125"));
                            break;
                        case CityType.CONF_CITY_TYPE_INFO:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_124"));
                            break;
                        case CityType.CONF_CITY_TYPE_ARENA:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_123"));
                            break;
                        case CityType.CONF_CITY_TYPE_WARNNING:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_126"));
                            break;
                        case CityType.CONF_CITY_TYPE_MILITARY:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_127"));
                            break;
                        case CityType.CONF_CITY_TYPE_BIGWARNNING:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_128"));
                            break;
                        case CityType.CONF_CITY_TYPE_SPRING_HOLY:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_129"));
                            break;
                        case CityType.CONF_CITY_TYPE_RES_HOLY:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_130"));
                            break;
                        case CityType.CONF_CITY_TYPE_WAR_WARNNING:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_131"));
                            break;
                        case CityType.CONF_CITY_TYPE_WAR_FORT:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_132"));
                            break;
                        case CityType.CONF_CITY_TYPE_CATAPULT:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_133"));
                            break;
                        case CityType.CONF_CITY_TYPE_COMMAND_POST:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_134"));
                            break;
                        case CityType.CONF_CITY_TYPE_BARRACKS:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, API.Text.GetUIString("GuildBuilding_135"));
                            break;
                        case CityType.CONF_CITY_TYPE_ISLAND:
                        case CityType.CONF_CITY_TYPE_PORT:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, target);
                            break;
                        case CityType.CONF_CITY_TYPE_C_0:
                        case CityType.CONF_CITY_TYPE_C_1:
                        case CityType.CONF_CITY_TYPE_C_2:
                        case CityType.CONF_CITY_TYPE_C_3:
                        case CityType.CONF_CITY_TYPE_C_4:
                        case CityType.CONF_CITY_TYPE_A:
                        case CityType.CONF_CITY_TYPE_B:
                        case CityType.CONF_CITY_TYPE_S:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLingChengShi", level, target);
                            break;
                        default:
                            strTitle = API.Text.GetUIString("UIBattleReport_zhanLing", level, target);
                            break;
                    }
                }
            }
            else
            {
                // A nonzero subtype produces a title only when the report is marked occupied. Only
                // block and fort have their own keys; every other type uses the city key.
                if (occupyState == AttackResult.BATTLE_REPORT_IS_OCCUPY)
                {
                    switch (mConstructType)
                    {
                        case CityType.CONF_CITY_TYPE_BLOCK:
                            strTitle = API.Text.GetUIString("UIBattleReport_diushiTuDi", level, target);
                            break;
                        case CityType.CONF_CITY_TYPE_FORT:
                            strTitle = API.Text.GetUIString("UIBattleReport_diushiYaoSai", level, target);
                            break;
                        default:
                            strTitle = API.Text.GetUIString("UIBattleReport_diushiChengShi", level, target);
                            break;
                    }
                }
            }
            return strTitle;
        }


        /// <summary>
        /// Maps each listed result to a sprite name. Any unlisted value returns an empty string.
        /// </summary>
        public static string ResultSpritName(FightResultType fResult)
        {
            switch (fResult)
            {
                case FightResultType.Draw:
                    return "idraw";
                case FightResultType.Win:
                    return "ivictory";
                case FightResultType.Failure:
                    return "idefeat";
                case FightResultType.ALL_DIE:
                    return "alldie";
                case FightResultType.NoFight:
                    return "inowar";
                default:
                    break;
            }
            return string.Empty;
        }
    }
}
