/*
 * Builds the tooltip rows shown for three kinds of world-map objects: alliance gold tiles,
 * resource blocks and bridges. Each class derives from RedeployTipsStyle and fills the inherited
 * strValue list of TipsInfo rows. The calls must come in order. Create reads the tile or building
 * data from fixed VarStore slots and adds the title rows. SetAdscription later adds the owner,
 * alliance, defender, climate and resource rows from a TileDetailInfo. The block and bridge styles
 * add empty placeholder rows in Create, and SetAdscription overwrites them by index, so
 * SetAdscription relies on Create having run first on the same instance.
 */
using System;
using System.Text;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Tooltip for an alliance gold tile. Unlike the other two styles it adds no placeholders in
    /// Create, and SetAdscription appends the ownership rows directly.
    /// </summary>
    public class TipsAllianceGoldStyle : RedeployTipsStyle
    {
        /// <summary>
        /// resType and resLevel together key the ResourcesBlockSerializer lookups, both for the
        /// block name in Create and for the occupation buff in SetAdscription.
        /// </summary>
        int resType;
        int resLevel;
        /// <summary>
        /// Passed only to InvisiblePosInfo to decide whether owner and alliance names are replaced
        /// by the question-mark text.
        /// </summary>
        int nRegionId;
        TileInfo tileInfo;
        /// <summary>
        /// Layer type whose enum name is used as a UI string key, giving the suffix of the climate
        /// row.
        /// </summary>
        LayerSetting.TypeEnum mType;
        /// <summary>
        /// Comes from VarStore slot 1 when the caller supplies one, otherwise from the global
        /// serializer registry.
        /// </summary>
        ResourcesBlockSerializer iconSer;
        public TipsAllianceGoldStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager) {
            showType = CityType.CONF_CITY_TYPE_ALLIANCEGOLD;
        }
        /// <summary>
        /// Slot layout: 0 holds the TileInfo, 1 an optional ResourcesBlockSerializer, 2 the
        /// resource type, 3 the level, 4 the region id and 5 the layer type. Every slot is read
        /// before the null check, so the fields are set even when no title row is added.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            tileInfo = varStore.GetObject(0) as TileInfo;
            iconSer = varStore.GetObject(1) as ResourcesBlockSerializer;
            resType = varStore.GetInt(2);
            resLevel = varStore.GetInt(3);
            nRegionId = varStore.GetInt(4);
            mType = (LayerSetting.TypeEnum)varStore.GetInt(5);
            // When this returns early, no title row is added and tileInfo stays null.
            // SetAdscription then returns at once as well.
            if (tileInfo == null)
            {
                Launch.Helpers.LogHelper.LogError(new object[]
                {
                    "TileInfo is NULL at TipsCitySStyle.Create()"
                });
                return;
            }
            if (iconSer == null)
                iconSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();

            // The title's detail text is the localized block name, then a space, then the level
            // text formatted from UIUnLockRegion007. For resLevel 3, that gives the block name
            // followed by the level string built with 3.
            string blockName = API.Text.GetUIString(iconSer.GetBlockName(resType, resLevel));
            blockName += " " + API.Text.GetUIString("UIUnLockRegion007", new object[] {resLevel});
            strValue.Add(new TipsInfo(GetTypeName(),
                    TipsInfoType.TileTip, blockName, false));
        }

        /// <summary>
        /// Appends rows in a fixed order: ownership, separator, protection and defenders,
        /// separator, climate and terrain, separator, alliance occupation and buff, then GM info. A
        /// missing climate buff ends the method before the last group.
        /// </summary>
        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null || tileInfo == null)
                return;
            // 采集的Key信息
            bool bCollectInfo = InvisiblePosInfo(nRegionId) && tileDetailInfo.strOwnerName != API.Role.Name;
            string resDesc = string.Empty;      // 占领描述
            if (!string.IsNullOrEmpty(tileInfo.AllianceName))
            {
                // An owned tile shows "[short]name" inside the ResourceDesc11 text, or the masked
                // string instead. An unowned tile with an alliance name falls back to the plain
                // ResourceDesc6 text.
                if (tileInfo.Adscription != TileAds.GRID_BELONG_NULL)
                {
                    resDesc = API.StringHelper.StringBuilder("[", tileInfo.AllianceShort, "]", tileInfo.AllianceName);
                    resDesc = bCollectInfo ? API.Text.GetUIString("UI_QuestionMask") : resDesc;
                    resDesc = API.Text.GetUIString("Redeploy_Tip_ResourceDesc11", new object[] { resDesc });
                }
                else
                {
                    resDesc = API.Text.GetUIString("Redeploy_Tip_ResourceDesc6");
                }

                if (tileDetailInfo.bCanAttack)
                {
                    strValue.Add(new TipsInfo(resDesc, TipsInfoType.ResDesc, string.Empty, false));
                }
                else // 显示不能占领的描述
                {
                    // The reason text is appended directly after the ownership text in the same
                    // row, with no separator added by this code.
                    resDesc = API.StringHelper.StringBuilder(resDesc, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                    strValue.Add(new TipsInfo(resDesc, TipsInfoType.ResDesc, string.Empty, false));
                }
                // Relation text in the first field and the alliance name, or the mask, in the
                // third.
                strValue.Add(new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance,
                    bCollectInfo ? API.Text.GetUIString("UI_QuestionMask") : tileDetailInfo.strAllianceName, false));
            }
            else
            {
                // Without an alliance name, only the ResourceDesc6 row is added, and no alliance
                // row.
                strValue.Add(new TipsInfo(API.Text.GetUIString("Redeploy_Tip_ResourceDesc6"), TipsInfoType.ResDesc, string.Empty, false));
            }
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty, false));   // 显示切割线
            // 驻防信息
            if (tileDetailInfo.lAvoidWarTime > 0)
            {
                // Remaining protection time is the stored end timestamp minus the current server
                // timestamp. For example, 1000 minus 940 gives the text "60". A result of zero or
                // less adds no row.
                long diffTime = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
                if (diffTime > 0)
                {
                    strValue.Add(new TipsInfo(diffTime.ToString(), TipsInfoType.AvoidWar, string.Empty, false));
                }
            }
            if (tileDetailInfo.nDefendersCount > 0) // 驻防数量与等级
            {
                // The defender row is the level text, then "x", then the count. UIUnLockRegion016
                // formats the level when bAddDefend is set, and UIUnLockRegion007 otherwise. Level
                // 3 with 5 defenders gives the level text followed by "x5".
                if (tileDetailInfo.bAddDefend)
                {
                    resDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nDefendersCount);
                }
                else
                {
                    resDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nDefendersCount);
                }
                strValue.Add(new TipsInfo(resDesc, TipsInfoType.Defenders, string.Empty, false));
            }
            if (tileDetailInfo.nDefendersTime > 0)  // 驻防持续时间
            {
                // The refresh countdown uses the same timestamp difference as the protection row.
                // The guard-leave row that follows is only added while this countdown is still
                // positive.
                long diffTime = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (diffTime > 0)
                {
                    strValue.Add(new TipsInfo(diffTime.ToString(), TipsInfoType.DefendersRefresh, string.Empty, false));
                    if (tileDetailInfo.bAddDefend)
                    {
                        // Same format as the defender row, but it uses the count of guards that
                        // leave instead of the current defender count.
                        resDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", new object[] { tileDetailInfo.nDefendersLevel }),
                            "x", tileDetailInfo.nGuardLeaveCount);
                    }
                    else
                    {
                        resDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", new object[] { tileDetailInfo.nDefendersLevel }),
                            "x", tileDetailInfo.nGuardLeaveCount);
                    }
                    strValue.Add(new TipsInfo(resDesc, TipsInfoType.GuardLeaveCount, string.Empty, false));
                }
            }

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty, false));   // 显示切割线
            // 显示气候
            WorldAreaSerializer areaSer = API.Serial.GetSerializer<WorldAreaSerializer>();
            // The area is looked up by the tile's server coordinates, cast to int. Its climate and
            // layer choose the buffs described below.
            Area area = WorldMapManager.Instance.GetArea((int)tileInfo.ServerX, (int)tileInfo.ServerY);
            int climate = (int)area.climate;
            ClimateBuffSerializer climbuffSer = API.Serial.GetSerializer<ClimateBuffSerializer>();
            ClimateBuffInfo climbuffInfo = climbuffSer.GetClimateBuff(climate);
            // Returning here skips the terrain, occupation and buff rows as well as ShowGMInfo.
            if (climbuffInfo == null)
            {
                Launch.Helpers.LogHelper.LogError(new object[]
                {
                    "ClimateBuffInfo is NULL at TipsCitySStyle.Create()"
                });
                return;
            }
            // The climate row is the localized buff name directly followed by the localized text
            // whose key is the layer enum's name.
            resDesc = API.StringHelper.StringBuilder(API.Text.GetUIString(climbuffInfo.BuffName), API.Text.GetUIString(mType.ToString()));
            strValue.Add(new TipsInfo(resDesc, TipsInfoType.Climate, string.Empty, false));
            // 气候描述
            BufferInfo bufferinfo = API.Buff.GetBufferInfo(climbuffInfo.BuffID);
            if (bufferinfo != null)
            {
                strValue.Add(new TipsInfo(API.Text.GetBuffString(bufferinfo.BuffDes),
                    TipsInfoType.ClimateDesc,  string.Empty, false));
            }
            TerrainBuffSerializer terrainSer = API.Serial.GetSerializer<TerrainBuffSerializer>();
            // The terrain buff is keyed by the area's layer. Its description is added as a second
            // ClimateDesc row, and it is not passed through GetBuffString.
            TerrainBuffInfo terrainInfo = terrainSer.GetTerrainBuffInfo((int)area.layer);
            if (terrainInfo != null)
            {
                strValue.Add(new TipsInfo(terrainInfo.BuffDes,
                     TipsInfoType.ClimateDesc, string.Empty, false));
            }

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty, false));   // 显示切割线
            // Row with empty text, typed AllianceOccupy.
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.AllianceOccupy, string.Empty, false));
            // 增益描述
            if (iconSer == null)
                iconSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            // The occupation buff is found through the resource config's OccupyBuff id. The row is
            // "BuffDesTitle" text, a newline and the buff description, and it is added only when
            // every lookup succeeds.
            ResourcesblockInfo resInfo = iconSer.GetRessourceInfo(resType, resLevel);
            if (resInfo != null)
            {
                BufferSerializer bufferSer = API.Serial.GetSerializer<BufferSerializer>();
                if (bufferSer != null)
                {
                    BufferInfo info = bufferSer.GetBufferInfo(resInfo.OccupyBuff);
                    if (info != null)
                    {
                        string title = API.Text.GetUIString("BuffDesTitle");
                        string desc = API.Text.GetBuffString(info.BuffDes);
                        strValue.Add(new TipsInfo(API.StringHelper.StringBuilder(title, "\n", desc),
                            TipsInfoType.Occupy, string.Empty, false));
                    }
                }
            }
            // 显示GM信息
            ShowGMInfo();
        }
    }

    /// <summary>
    /// Tooltip for an ordinary resource block. Create reserves the owner and alliance rows, and
    /// SetAdscription fills them in before appending defender, output and climate rows.
    /// </summary>
    public class TipsBlockStyle : RedeployTipsStyle
    {
        int resType;
        int resLevel;
        /// <summary>
        /// Passed only to InvisiblePosInfo to decide whether owner and alliance names are masked.
        /// </summary>
        int nRegionId;
        TileInfo info;
        LayerSetting.TypeEnum mType;
        public TipsBlockStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_BLOCK;
        }

        /// <summary>
        /// Uses the same slots as the gold style, except that slot 1 is not read: the block
        /// serializer always comes from the global registry. info is not null-checked before its
        /// Adscription is read below.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);
            info = varStore.GetObject(0) as TileInfo;
            resType = varStore.GetInt(2);
            resLevel = varStore.GetInt(3);
            nRegionId = varStore.GetInt(4);
            mType = (LayerSetting.TypeEnum)varStore.GetInt(5);
            var iconSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
            string blockName = API.Text.GetUIString(iconSer.GetBlockName(resType, resLevel));
            blockName += " " + API.Text.GetUIString("UIUnLockRegion007", new object[] { resLevel });
            
            strValue.Add(new TipsInfo(GetTypeName(),
                    TipsInfoType.TileTip, blockName, false));
            // Empty placeholder for the owner row, which SetAdscription replaces at index 1 when
            // strValue starts empty and the title is index 0.
            strValue.Add(new TipsInfo());
            // A second placeholder, for the alliance row, is added when the local player owns the
            // tile and belongs to a guild, or when someone else owns it and it carries an alliance
            // name.
            if (info.Adscription == TileAds.GRID_BELONG_SELF)
            {
                if (!string.IsNullOrEmpty(API.Role.GuildName))
                {
                    strValue.Add(new TipsInfo());
                }
            }
            else if (!string.IsNullOrEmpty(info.AllianceName))
            {
                strValue.Add(new TipsInfo());
            }
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty, false));   // 显示切割线
        }
        /// <summary>
        /// Overwrites the reserved rows first, then appends the protection, defender, output and
        /// climate rows followed by GM info. Any of the three error returns below ends the list
        /// early and skips ShowGMInfo.
        /// </summary>
        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null)
                return;
            if (strValue == null)
                return;

            // 采集的Key信息
            bool bCollectInfo = InvisiblePosInfo(nRegionId) && tileDetailInfo.strOwnerName!= API.Role.Name;
            // The Count check keeps the index write inside the list. An owner name gives
            // ResourceDesc9 for an owned tile and ResourceDesc6 otherwise, with the reason text
            // appended when the tile cannot be attacked. No owner gives ResourceDesc6.
            if (strValue.Count > 1)
            {
                if (!string.IsNullOrEmpty(tileDetailInfo.strOwnerName))
                {
                    string ownerName = bCollectInfo ? API.Text.GetUIString("UI_QuestionMask") : tileDetailInfo.strOwnerName;
                    if (info.Adscription != TileAds.GRID_BELONG_NULL)
                    {
                        ownerName = API.Text.GetUIString("Redeploy_Tip_ResourceDesc9", new object[] { ownerName });
                    }
                    else
                    {
                        ownerName = API.Text.GetUIString("Redeploy_Tip_ResourceDesc6");
                    }
                    if (tileDetailInfo.bCanAttack)
                    {
                        strValue[1] = new TipsInfo(ownerName, TipsInfoType.ResDesc, string.Empty, false);
                    }
                    else // 显示不能占领的描述
                    {
                        ownerName = API.StringHelper.StringBuilder(ownerName, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                        strValue[1] = new TipsInfo(ownerName, TipsInfoType.ResDesc, string.Empty, false);
                    }
                }
                else
                {
                    strValue[1] = new TipsInfo(API.Text.GetUIString("Redeploy_Tip_ResourceDesc6"), TipsInfoType.ResDesc, string.Empty, false);
                }
            }
            // Writes the alliance row into index 2 in place. That is the second placeholder when
            // Create added one; otherwise whatever row sits at index 2 is replaced.
            if (!string.IsNullOrEmpty(tileDetailInfo.strAllianceName) && strValue.Count > 2)
            {
                strValue[2] = new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance,
                    bCollectInfo ? API.Text.GetUIString("UI_QuestionMask") : tileDetailInfo.strAllianceName, false);
            }

            // 驻防信息
            if (tileDetailInfo.lAvoidWarTime > 0)
            {
                long diffTime = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
                if (diffTime > 0)
                {
                    strValue.Add(new TipsInfo(diffTime.ToString(), TipsInfoType.AvoidWar, string.Empty, false));
                }
            }

            if (tileDetailInfo.nDefendersCount > 0) // 驻防数量与等级
            {
                if (tileDetailInfo.bAddDefend)
                {
                    string defDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(defDesc, TipsInfoType.Defenders, string.Empty, false));
                }
                else
                {
                    string defDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(defDesc, TipsInfoType.Defenders, string.Empty, false));
                }
            }
            if (tileDetailInfo.nDefendersTime > 0)  // 驻防持续时间
            {
                long diffTime = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (diffTime > 0)
                {
                    strValue.Add(new TipsInfo(diffTime.ToString(), TipsInfoType.DefendersRefresh, string.Empty, false));
                    if (tileDetailInfo.bAddDefend)
                    {
                        string defDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(defDesc, TipsInfoType.GuardLeaveCount, string.Empty, false));
                    }
                    else
                    {
                        string defDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(defDesc, TipsInfoType.GuardLeaveCount, string.Empty, false));
                    }
                }
            }

            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty, false));   // 显示切割线
            // 显示产量
            if (tileDetailInfo.nOutput > 0 || resType > 4)
            {
                ResourcesBlockSerializer resourcesSer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                if (resourcesSer == null)
                {
                    Launch.Helpers.LogHelper.LogError(new object[]
                    {
                        "ResourcesBlockSerializer is NULL at TipsBlockStyle.SetAdscription()"
                    });
                    return;
                }
                ResourcesblockInfo resInfo = resourcesSer.GetRessourceInfo(resType, resLevel);
                if (resInfo == null)
                {
                    Launch.Helpers.LogHelper.LogError(new object[]
                    {
                        "ResourcesblockInfo is NULL at TipsBlockStyle.SetAdscription() by resType=" + resType + ",resLevell=" + resLevel
                    });
                    return;
                }
                // Types above 8, except 15, show an occupation description instead of an output
                // amount. Alliance-unlock resources build the key from OccupyDesc, "-" and the
                // player's world type. Alliance gold prefixes the key with "BuffDesTitle#". All
                // others use OccupyDesc as it stands.
                if (resType > 8 && resType != 15)
                {
                    if (API.UITools.BeAllianceUnlockRes(resInfo))
                    {
                        strValue.Add(new TipsInfo(API.Text.GetUIString(resInfo.OccupyDesc + "-" + API.Role.WorldType),
                            TipsInfoType.Occupy, string.Empty, false));
                    }
                    else if (API.UITools.BeAllianceGold(resInfo))
                    {
                        strValue.Add(new TipsInfo(API.Text.GetUIString("BuffDesTitle#" + resInfo.OccupyDesc),
                            TipsInfoType.Occupy, string.Empty, false));
                    }
                    else
                    {
                        strValue.Add(new TipsInfo(API.Text.GetUIString(resInfo.OccupyDesc),
                            TipsInfoType.Occupy, string.Empty, false));
                    }
                }
                else
                {
                    // The output row's type follows the configured output type. The template is
                    // chosen by two tests: bonus positive with configured Output below the actual
                    // output gives UIRedeploy20, and bonus positive otherwise gives UIRedeploy18.
                    // Without a bonus, UIRedeploy19 and UIRedeploy6 take the same two cases. For
                    // example, Output 100, nOutput 120 and bonus 20 gives UIRedeploy20 formatted
                    // with 120 and 20.
                    RedeployTipsStyle.TipsInfoType ResourceType = GetTipsTypeByRes(resInfo.OutputType);
                    if (tileDetailInfo.nPlayerBonus > 0) // 有科技加成，使用带加成描述
                    {
                        if (resInfo.Output < tileDetailInfo.nOutput)
                        {
                            strValue.Add(new TipsInfo(
                                API.Text.GetUIString("UIRedeploy20", new object[] { tileDetailInfo.nOutput, tileDetailInfo.nPlayerBonus }),
                                ResourceType,  string.Empty, false));
                        }
                        else
                        {
                            strValue.Add(new TipsInfo(
                                API.Text.GetUIString("UIRedeploy18", new object[] { tileDetailInfo.nOutput, tileDetailInfo.nPlayerBonus }),
                                ResourceType,  string.Empty, false));
                        }
                    }
                    else // 使用普通描述
                    {
                        if (resInfo.Output < tileDetailInfo.nOutput)
                        {
                            strValue.Add(new TipsInfo(API.Text.GetUIString("UIRedeploy19", new object[] { tileDetailInfo.nOutput }),
                                 ResourceType, string.Empty, false));
                        }
                        else
                        {
                            strValue.Add(new TipsInfo(API.Text.GetUIString("UIRedeploy6", new object[] { tileDetailInfo.nOutput }),
                                 ResourceType, string.Empty, false));
                        }
                    }
                }
            }

            // The area is fetched by the tile's server coordinates before the separator and
            // climate rows are added.
            Area area = WorldMapManager.Instance.GetArea((int)info.ServerX, (int)info.ServerY);
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty, false));   // 显示切割线
            // 显示气候
            int climate = (int)area.climate;
            ClimateBuffSerializer climbuffSer = API.Serial.GetSerializer<ClimateBuffSerializer>();
            ClimateBuffInfo climbuffInfo = climbuffSer.GetClimateBuff(climate);
            if (climbuffInfo == null)
            {
                Launch.Helpers.LogHelper.LogError(new object[]
                {
                    "ClimateBuffInfo is NULL at TipsCityCStyle.Create()"
                });
                // Returning here leaves out the climate rows and ShowGMInfo.
                return;
            }
            string climateDesc = API.StringHelper.StringBuilder(API.Text.GetUIString(climbuffInfo.BuffName), API.Text.GetUIString(mType.ToString()));
            strValue.Add(new TipsInfo(climateDesc, TipsInfoType.Climate, string.Empty, false));
            // 气候描述
            PreLoseSerializer preLoseSer = API.Serial.GetSerializer<PreLoseSerializer>();
            if (preLoseSer != null)
            {
                // The climate description here comes from the PreLose config keyed by the layer
                // type's integer value. It is not taken from the climate buff, as it is in the
                // gold style.
                PreLoseInfo preLoseInfo = preLoseSer.GetPreLoseInfoById((int)mType);
                if (preLoseInfo != null)
                {
                    strValue.Add(new TipsInfo(API.Text.GetBuffString(preLoseInfo.PreLoseDes),
                        TipsInfoType.ClimateDesc,  string.Empty, false));
                }
            }


            // 显示GM信息
            ShowGMInfo();
        }
    }

    /// <summary>
    /// Tooltip for a bridge building. It follows the same placeholder-then-overwrite pattern as the
    /// block style, but its ownership comes from a WorldBuildInfo and it ends with a fixed bridge
    /// description.
    /// </summary>
    public class TipsBridgeStyle : RedeployTipsStyle
    {
        WorldBuildInfo mBuildInfo;
        LayerSetting.TypeEnum mType;

        int nRegionId;
		/// <summary>
		/// Marks this style as the bridge type through showType.
		/// </summary>
		public TipsBridgeStyle(RedeployPanel parent, RedeployTipsManager tipsManager) : base(parent, tipsManager)
        {
            showType = CityType.CONF_CITY_TYPE_BRIDGE;
        }

        /// <summary>
        /// Slot 0 holds the WorldBuildInfo and slot 4 the region id. The layer type is read from
        /// slot 2, not slot 5 as in the tile styles. A missing build info logs, returns, and adds
        /// no rows.
        /// </summary>
        public override void Create(VarStore varStore)
        {
            base.Create(varStore);

            mBuildInfo = varStore.GetObject(0) as WorldBuildInfo;
            nRegionId = varStore.GetInt(4);
            if (mBuildInfo == null)
            {
                Launch.Helpers.LogHelper.LogError(new object[]
                {
                    "WorldBuildInfo is NULL at TipsCityCStyle.Create()"
                });
                return;
            }

            WorldAreaSerializer areaSerializer = varStore.GetObject(1) as WorldAreaSerializer;
            if (areaSerializer == null)
            {
                areaSerializer = API.Serial.GetSerializer<WorldAreaSerializer>();
            }

            mType = (LayerSetting.TypeEnum)varStore.GetInt(2);

            // The title is the localized bridge name followed by the level text for the building's
            // level. The bridge name is repeated as the row's detail text.
            string name = API.StringHelper.StringBuilder(API.Text.GetUIString("Redeploy_Bridge"), API.Text.GetUIString("UIUnLockRegion007", new object[] { mBuildInfo.Level }));
            strValue.Add(new TipsInfo(name, TipsInfoType.BuildTip, API.Text.GetUIString("Redeploy_Bridge"), false));

            // Owner placeholder at index 1. An alliance placeholder follows when the building's
            // player id equals the local player's and the player has a guild, or when another
            // player's bridge has an alliance name.
            strValue.Add(new TipsInfo());
            // 所属
            if (mBuildInfo.PlayerUID.Equals(API.Role.UniqueId))
            {
                if (!string.IsNullOrEmpty(API.Role.GuildName))
                {
                    strValue.Add(new TipsInfo());
                }
            }
            else if (!string.IsNullOrEmpty(mBuildInfo.AllianceName))
            {
                strValue.Add(new TipsInfo());
            }
            strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty, false));   // 显示切割线
        }

        /// <summary>
        /// Fills the reserved rows from the detail data, then appends protection and defender rows,
        /// a conditional separator, the bridge description and GM info. mBuildInfo from Create is
        /// read when an owner name is present.
        /// </summary>
        public override void SetAdscription(TileDetailInfo tileDetailInfo)
        {
            if (tileDetailInfo == null)
                return;
            // 采集的Key信息
            bool bCollectInfo = InvisiblePosInfo(nRegionId) && tileDetailInfo.strOwnerName!= API.Role.Name;
            if (strValue.Count > 1)
            {
                if (!string.IsNullOrEmpty(tileDetailInfo.strOwnerName))
                {
                    string ownerName = bCollectInfo ? API.Text.GetUIString("UI_QuestionMask") : tileDetailInfo.strOwnerName;
                    // The owner text is ResourceDesc5 formatted with the owner or the mask when
                    // the building has a player name. Otherwise it is ResourceDesc7, which is also
                    // used when the detail data has no owner name.
                    if (!string.IsNullOrEmpty(mBuildInfo.PlayerName))
                    {
                        ownerName = API.Text.GetUIString("Redeploy_Tip_ResourceDesc5", new object[] { ownerName });
                    }
                    else
                    {
                        ownerName = API.Text.GetUIString("Redeploy_Tip_ResourceDesc7");
                    }
                    if (tileDetailInfo.bCanAttack)
                    {
                        strValue[1] = new TipsInfo(ownerName, TipsInfoType.ResDesc, string.Empty, false);
                    }
                    else // 显示不能占领的描述
                    {
                        ownerName = API.StringHelper.StringBuilder(ownerName, API.Text.GetUIString("Redeploy_Tip_Reason1"));
                        strValue[1] = new TipsInfo(ownerName, TipsInfoType.ResDesc, string.Empty, false);
                    }
                }
                else
                {
                    strValue[1] = new TipsInfo(API.Text.GetUIString("Redeploy_Tip_ResourceDesc7"), TipsInfoType.ResDesc, string.Empty, false);
                }
            }
            if (strValue.Count > 2 && !string.IsNullOrEmpty(tileDetailInfo.strAllianceName))
            {
                strValue[2] = new TipsInfo(tileDetailInfo.strAllianceRelation, TipsInfoType.Alliance,
                    bCollectInfo ? API.Text.GetUIString("UI_QuestionMask") : tileDetailInfo.strAllianceName, false);
            }
            // 驻防信息
            long diffTime = tileDetailInfo.lAvoidWarTime - API.GameTime.GetServerTimestamp;
            if (diffTime > 0)
            {
                strValue.Add(new TipsInfo(diffTime.ToString(), TipsInfoType.AvoidWar, string.Empty, false));
            }
            if (tileDetailInfo.nDefendersCount > 0) // 驻防数量与等级
            {
                if (tileDetailInfo.bAddDefend)
                {
                    string defDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(defDesc, TipsInfoType.Defenders, string.Empty, false));

                }
                else
                {
                    string defDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nDefendersCount);
                    strValue.Add(new TipsInfo(defDesc, TipsInfoType.Defenders, string.Empty, false));
                }
            }
            if (tileDetailInfo.nDefendersTime > 0)  // 驻防持续时间
            {
                // diffTime is reused. After this line it holds the defender countdown, and it is
                // only replaced when nDefendersTime is positive, so the separator test below sees
                // whichever difference was computed last.
                diffTime = tileDetailInfo.nDefendersTime - API.GameTime.GetServerTimestamp;
                if (diffTime > 0)
                {
                    strValue.Add(new TipsInfo(diffTime.ToString(), TipsInfoType.DefendersRefresh, string.Empty, false));
                    if (tileDetailInfo.bAddDefend)
                    {
                        string defDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion016", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(defDesc, TipsInfoType.GuardLeaveCount, string.Empty, false));
                    }
                    else
                    {
                        string defDesc = API.StringHelper.StringBuilder(API.Text.GetUIString("UIUnLockRegion007", new object[] { tileDetailInfo.nDefendersLevel }),
                        "x", tileDetailInfo.nGuardLeaveCount);
                        strValue.Add(new TipsInfo(defDesc, TipsInfoType.GuardLeaveCount, string.Empty, false));
                    }
                }
            }
            // The separator appears when that last countdown is still positive, or when the detail
            // owner name differs from the local player's name.
            if(diffTime > 0 || !tileDetailInfo.strOwnerName.Equals(API.Role.Name))
            {
                strValue.Add(new TipsInfo(string.Empty, TipsInfoType.Separator, string.Empty, false));   // 显示切割线
            }
            // The fixed bridge description row, typed Occupy, is always the last row before the GM
            // info.
            strValue.Add(new TipsInfo(API.Text.GetUIString("BridgeDesc"),
                   TipsInfoType.Occupy, string.Empty, false));

            // 显示GM信息
            ShowGMInfo();
        }

    }
}
