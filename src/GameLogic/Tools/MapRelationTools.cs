/*
 * Works out how a tile, building, region, march or alliance relates to the local player, and turns
 * that relation into scene colors, minimap colors or world-map icon names. The
 * GetRegionRelationLogic overloads compare owner name, UID and alliance against API.Role, then
 * fall back to GetRelationByAlliance, which maps WorldRegionService's alliance relation. The color
 * and icon methods then switch on the resulting RegionRelationLogic value. Resolving a plain
 * building can also write a fresh RegionState back into WorldRegionService. Position and region
 * checks ask RuinsBattleDataService about invisible spots and treat other-owned ones there as
 * enemy unless the island survive state is ISP_CLOSED.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Scene.World;
using static Civilization.GameLogic.Define.ServerMsgDefine;

namespace Civilization.GameLogic.Tools
{
	//颜色，地图归属，城市关系工具
	public class MapRelationTools
    {
		//小地图：区域：我的
		readonly Color MINIMAP_COLOR_REGION_MINE = new Color(0.0f / 255.0f, 255.0f / 255.0f, 0.0f / 255.0f, 180f / 255.0f);
		//小地图：区域：盟友
		readonly Color MINIMAP_COLOR_REGION_ALLY = new Color(38.0f / 255.0f, 38.0f / 255.0f, 227.0f / 255.0f, 200f / 255.0f);
		//小地图：区域：好友
		readonly Color MINIMAP_COLOR_REGION_FRIEND = new Color(0.0f / 255.0f, 170.0f / 255.0f, 255.0f / 255.0f, 100f / 255.0f);
		//小地图：区域：中立
		readonly Color MINIMAP_COLOR_REGION_NEUTRAL = new Color(255.0f / 255.0f, 205.0f / 255.0f, 0.0f / 255.0f, 50f / 255.0f);
		//小地图：区域：敌人
		readonly Color MINIMAP_COLOR_REGION_ENEMY = new Color(168.0f / 255.0f, 0.0f / 255.0f, 0.0f / 255.0f, 180f / 255.0f);
		//小地图：区域：侵略者
		readonly Color MINIMAP_COLOR_REGION_ENEMY_ALL = new Color(255.0f / 255.0f, 90.0f / 255.0f, 0.0f / 255.0f, 90f / 255.0f);
		//小地图：区域：空
		readonly Color MINIMAP_COLOR_REGION_NULL = Color.clear;

		//场景中：区域：我的
		readonly Color SCENE_COLOR_REGION_MINE = new Color(80.0f / 255.0f, 209.0f / 255.0f, 57.0f / 255.0f);
		//场景中：区域：盟友
		readonly Color SCENE_COLOR_REGION_ALLY = new Color(83.0f / 255.0f, 192.0f / 255.0f, 237.0f / 255.0f);
		//场景中：区域：好友
		readonly Color SCENE_COLOR_REGION_FRIEND = new Color(200.0f / 255.0f, 150.0f / 255.0f, 71.0f / 255.0f);
		//场景中：区域：中立
		readonly Color SCENE_COLOR_REGION_NEUTRAL = new Color(191.0f / 255.0f, 177.0f / 255.0f, 112.0f / 255.0f);
		//场景中：区域：敌人
		readonly Color SCENE_COLOR_REGION_ENEMY = new Color(255.0f / 255.0f, 59.0f / 255.0f, 59.0f / 255.0f);
		//场景中：区域：野外
		readonly Color SCENE_COLOR_REGION_NPC = new Color(217.0f / 255.0f, 217.0f / 255.0f, 217.0f / 255.0f);
		/// <summary>
		/// The class holds only readonly colors, so construction needs no setup.
		/// </summary>
		public MapRelationTools()
        {

        }

		//获得颜色 场景中
		// posX,          //x坐标
		// posY,          //y坐标
		// allianceName,  //联盟名
		// playerName,    //玩家名
		// playerUID,     //玩家uid
		public Color GetSceneRelationColor(int posX, int posY, string allianceName, string playerName, string playerUID = "", TileAds tileAds = TileAds.GRID_BELONG_NULL)
		{
			// Resolves the relation first and then colors it. With the default tileAds of
			// GRID_BELONG_NULL, the owner strings decide the relation.
			RegionRelationLogic eCurRelation = GetRegionRelationLogic(posX, posY, allianceName, playerName, playerUID, tileAds);
			return GetSceneRelationColor(eCurRelation);
		}
		//获得颜色 场景中
		//build  //建筑信息
		public Color GetSceneRelationColor(WorldBuildInfo build)
		{
			// GetRegionRelationLogic(WorldBuildInfo) reads members of build, so a null building
			// must be answered with the wild color before that call.
			if (build == null)
				return SCENE_COLOR_REGION_NPC;
			// For buildings that are not forts, personal buildings or big treasures, resolving the
			// relation can update WorldRegionService's cached region as a side effect.
			return GetSceneRelationColor(GetRegionRelationLogic(build));
		}
		//获得颜色 场景中
		//eRelation
		public Color GetSceneRelationColor(RegionRelationLogic eRelation)
		{
			// ENEMY and ENEMY_GROUP_NOGUILD share the red, and NULL and NEUTRALITY share the
			// neutral color. Any value not listed falls through to the wild gray below.
			switch (eRelation)
			{
				case RegionRelationLogic.GUILD_RELATION_SELF: return SCENE_COLOR_REGION_MINE;
				case RegionRelationLogic.GUILD_RELATION_SAME: return SCENE_COLOR_REGION_ALLY;
				case RegionRelationLogic.GUILD_RELATION_FRIEND: return SCENE_COLOR_REGION_FRIEND;
				case RegionRelationLogic.GUILD_RELATION_ENEMY: return SCENE_COLOR_REGION_ENEMY;
				case RegionRelationLogic.GUILD_RELATION_ENEMY_GROUP_NOGUILD: return SCENE_COLOR_REGION_ENEMY;
				case RegionRelationLogic.GUILD_RELATION_NULL: return SCENE_COLOR_REGION_NEUTRAL;
				case RegionRelationLogic.GUILD_RELATION_NEUTRALITY: return SCENE_COLOR_REGION_NEUTRAL;
				case RegionRelationLogic.GUILD_RELATION_NPC: return SCENE_COLOR_REGION_NPC;
			}
			return SCENE_COLOR_REGION_NPC;
		}
		//获得颜色 小地图中
		//info
		public Color GetMinimapColorByRegionState(RegionState info)
		{
			// This mapping differs from the scene one: ENEMY_GROUP_NOGUILD gets its own orange and
			// wild regions are transparent. Every unlisted value, including NULL and NEUTRALITY,
			// uses the neutral yellow.
			RegionRelationLogic eCurRelation = GetRegionRelationLogic(info);
			Color retAreaColor;
			switch (eCurRelation)
			{
				// SELF and SAME return at once, so the per-alliance color override below can never
				// replace them.
				case RegionRelationLogic.GUILD_RELATION_SELF:
					//自己
					return MINIMAP_COLOR_REGION_MINE;
				case RegionRelationLogic.GUILD_RELATION_SAME:
					return MINIMAP_COLOR_REGION_ALLY;
				case RegionRelationLogic.GUILD_RELATION_ENEMY_GROUP_NOGUILD:
					retAreaColor = MINIMAP_COLOR_REGION_ENEMY_ALL;
					break;
				case RegionRelationLogic.GUILD_RELATION_ENEMY:
					retAreaColor = MINIMAP_COLOR_REGION_ENEMY;
					break;
				case RegionRelationLogic.GUILD_RELATION_FRIEND:
					//结盟
					retAreaColor = MINIMAP_COLOR_REGION_FRIEND;
					break;
				case RegionRelationLogic.GUILD_RELATION_NPC:
					//野外
					retAreaColor = MINIMAP_COLOR_REGION_NULL;
					break;
				default:
					retAreaColor = MINIMAP_COLOR_REGION_NEUTRAL;
					break;
			}
			// For every other relation except plain ENEMY, a guild-owned region takes its guild's
			// assigned color from AllianceService while that service runs. For example, a FRIEND
			// region whose guild maps to id 3 shows GetAllianceClrByID(3) instead of the friend
			// blue.
			if (eCurRelation != RegionRelationLogic.GUILD_RELATION_ENEMY && !string.IsNullOrEmpty(info.GuildName) && API.DataService.StateRunning<AllianceService>())
			{

				Dictionary<string, int> nClr = API.DataService.Get<AllianceService>().NationUsedClr;
				// The ContainsKey check keeps the indexer from throwing for guilds that have no
				// entry.
				if (nClr.ContainsKey(info.GuildName))
				{
					int nClrId = nClr[info.GuildName];
					// An id of -1 means no color is assigned, so the relation color is kept.
					if (nClrId != -1)
					{
						retAreaColor = API.DataService.Get<AllianceService>().GetAllianceClrByID(nClrId);
					}
				}
			}

			return retAreaColor;
		}
		//获得区域某种图标：小地图，世界地图
		// regionId //区域ID
		public string GetRegionRelationIcon(int regionId)
		{
			// A region id with no cached region resolves to NPC and therefore gets the no-owner
			// icon. NEUTRALITY is not listed, so it reaches the default icon.
			switch (GetRegionRelationLogic(regionId))
			{
				case RegionRelationLogic.GUILD_RELATION_SELF:
				case RegionRelationLogic.GUILD_RELATION_SAME:
					return "UI_WorldMap_City_Self";
				case RegionRelationLogic.GUILD_RELATION_ENEMY:
				case RegionRelationLogic.GUILD_RELATION_ENEMY_GROUP_NOGUILD:
					return "UI_WorldMap_City_Enemy";
				case RegionRelationLogic.GUILD_RELATION_FRIEND:
					return "UI_WorldMap_City_Ally";
				case RegionRelationLogic.GUILD_RELATION_NULL:
				case RegionRelationLogic.GUILD_RELATION_NPC:
					return "UI_WorldMap_City_NoOwner";
				default:
					return "UI_WorldMap_City_Neutrality";
			}
		}
		/// <summary>
		/// Builds a fresh RegionState from the building's owner, alliance and area. Adscrip is
		/// computed here so the RegionState overload can judge it.
		/// </summary>
		private RegionRelationLogic UpdateLocalData(WorldBuildInfo build, Area nArea, ref RegionState regionState)
		{
			regionState.PlayerUID = build.PlayerUID;
			regionState.GuildName = build.AllianceName;
			regionState.AreaID = nArea.index;
			regionState.Adscrip = GetRegionAds(regionState);
			// A building with neither owner UID nor alliance is wild. Its Adscrip would be None
			// anyway.
			if (!string.IsNullOrEmpty(build.PlayerUID) || !string.IsNullOrEmpty(build.AllianceName))
			{
				return GetRegionRelationLogic(regionState);
			}
			else
			{
				return RegionRelationLogic.GUILD_RELATION_NPC;
			}
		}
		/// <summary>
		/// Checks in a fixed order: the player's own UID gives Mine, then any guild name gives Ally
		/// when it matches the player's guild and Other when it does not. Failing those, another
		/// UID gives Other, and otherwise None. Example: the player's guild name with another
		/// player's UID gives Ally.
		/// </summary>
		public RegionAds GetRegionAds(RegionState region)
		{
			string strUid = API.Role.UniqueId;
			string strGuldID = API.Role.GuildName;
			if (!string.IsNullOrEmpty(region.PlayerUID) && region.PlayerUID.Equals(strUid))
				return RegionAds.Mine;
			if (!string.IsNullOrEmpty(region.GuildName))
			{
				// When the player has no guild, a non-empty region guild cannot match, so the
				// result is Other.
				if (region.GuildName == strGuldID)
					return RegionAds.Ally;
				return RegionAds.Other;
			}
			else if (!string.IsNullOrEmpty(region.PlayerUID))
			{
				return RegionAds.Other;
			}
			return RegionAds.None;
		}
		public RegionRelationLogic GetRegionRelationLogic(WorldBuildInfo build)
		{
			RegionRelationLogic eCurRelation = RegionRelationLogic.GUILD_RELATION_NPC;

			// Forts, personal buildings and big-treasure cities are resolved from coordinates and
			// owner strings alone. Only other buildings go through the area cache below.
			if (build.isAllianceFort())
			{
				eCurRelation = GetRegionRelationLogic((int)build.ServerX, (int)build.ServerY, build.AllianceName, build.PlayerName, build.PlayerUID);
			}
			else if (build.isPersonalBuild())
			{
				eCurRelation = GetRegionRelationLogic((int)build.ServerX, (int)build.ServerY, build.AllianceName, build.PlayerName, build.PlayerUID);
			}
			else if (build.CityType == CityType.CONF_CITY_TYPE_BIG_TREASURE)
			{
				eCurRelation = GetRegionRelationLogic((int)build.ServerX, (int)build.ServerY, build.AllianceName, build.PlayerName, build.PlayerUID);
			}
			else
			{
				// If there is no area at the position, or the region service is not running, the
				// building stays wild.
				Area nArea = WorldMapManager.Instance.GetArea((int)build.ServerX, (int)build.ServerY);
				if (nArea != null && API.DataService.StateRunning<WorldRegionService>())
				{
					// A missing cached region leaves eCurRelation at NPC, and the comparison below
					// decides.
					RegionState regionState = API.DataService.Get<WorldRegionService>().GetRegion(nArea.index);
					if (regionState != null)
					{
						eCurRelation = GetRegionRelationLogic(regionState);
					}
					RegionState newRegion = new RegionState();
					// The relation is rebuilt from the building itself. When it differs from the
					// cached one, the new state replaces the cache and the area atlas and block
					// are refreshed. Example: the cache says NEUTRALITY but the building now
					// belongs to the player's guild, so SAME is stored and returned.
					RegionRelationLogic newrelation = UpdateLocalData(build, nArea, ref newRegion);
					if (eCurRelation != newrelation)
					{
						eCurRelation = newrelation;
						API.DataService.Get<WorldRegionService>().UpdateRegion(newRegion);
						API.DataService.Get<WorldRegionService>().SetAreaUIAtlas(eCurRelation, nArea);
						API.DataService.Get<WorldRegionService>().UpdateRegionBlock(newRegion);
					}

				}
			}

			return eCurRelation;
		}
		/// <summary>
		/// March relations use only four outcomes. A matching name is checked first, so it wins
		/// over every later rule.
		/// </summary>
		public MarchInfo.Relation GetMarchRelation(string playerName, string allianceName)
		{
			MarchInfo.Relation eCurRelation = MarchInfo.Relation.REL_TYPE_MINE;

			if (playerName == API.Role.Name)
			{
				eCurRelation = MarchInfo.Relation.REL_TYPE_MINE;
				return eCurRelation;
			}
			// With no alliance and no player name, the march belongs to no one and counts as a
			// stranger.
			if (string.IsNullOrEmpty(allianceName) && string.IsNullOrEmpty(playerName))
			{
				eCurRelation = MarchInfo.Relation.REL_TYPE_STRANGER;
				return eCurRelation;
			}
			// While the player has no guild, both branches give STRANGER, so every march not the
			// player's own is a stranger.
			if (string.IsNullOrEmpty(API.Role.GuildName))
			{
				if (string.IsNullOrEmpty(playerName))
				{
					eCurRelation = MarchInfo.Relation.REL_TYPE_STRANGER;
				}
				else
				{
					eCurRelation = MarchInfo.Relation.REL_TYPE_STRANGER;
				}
			}
			else if (allianceName == API.Role.GuildName)
			{
				eCurRelation = MarchInfo.Relation.REL_TYPE_GUILD;
			}
			else
			{
				// Once the player has a guild, any other alliance is an enemy, including an empty
				// alliance name. Example: a player in guild "A" sees a guildless march, "" differs
				// from "A", so the result is ENEMY.
				eCurRelation = MarchInfo.Relation.REL_TYPE_ENEMY;
			}
			return eCurRelation;
		}
		//获得关系 世界地图
		// playerName, //玩家名
		// allianceName, //联盟名
		public RegionRelationLogic GetRegionRelationLogic(string playerName, string allianceName)
		{
			// Same order of checks as GetMarchRelation. However, a named owner seen by a guildless
			// player becomes ENEMY_GROUP_NOGUILD, and a different alliance goes through
			// GetRelationByAlliance.
			RegionRelationLogic eCurRelation = RegionRelationLogic.GUILD_RELATION_NPC;
			if (playerName == API.Role.Name)
			{
				eCurRelation = RegionRelationLogic.GUILD_RELATION_SELF;
				return eCurRelation;
			}
			if (string.IsNullOrEmpty(allianceName) && string.IsNullOrEmpty(playerName))
			{
				eCurRelation = RegionRelationLogic.GUILD_RELATION_NPC;
				return eCurRelation;
			}
			if (string.IsNullOrEmpty(API.Role.GuildName))
			{
				if (string.IsNullOrEmpty(playerName))
				{
					eCurRelation = RegionRelationLogic.GUILD_RELATION_NPC;
				}
				else
				{
					eCurRelation = RegionRelationLogic.GUILD_RELATION_ENEMY_GROUP_NOGUILD;
				}
			}
			else if (allianceName == API.Role.GuildName)
			{
				eCurRelation = RegionRelationLogic.GUILD_RELATION_SAME;
			}
			else
			{
				eCurRelation = GetRelationByAlliance(allianceName);
			}
			return eCurRelation;
		}
		//获得关系 世界地图
		// posX,          //x坐标
		// posY,          //y坐标
		// allianceName,  //联盟名
		// playerName,    //玩家名
		// playerUID,     //玩家uid
		public RegionRelationLogic GetRegionRelationLogic(int posX, int posY, string allianceName, string playerName, string playerUID = "", TileAds tileAds = TileAds.GRID_BELONG_NULL)
		{
			//默认为野外关系
			RegionRelationLogic eCurRelation = RegionRelationLogic.GUILD_RELATION_NPC;

			RuinsBattleDataService runsData = API.DataService.Get<RuinsBattleDataService>();
			bool hasInvisible = false;
			// If the ruins service is absent, hasInvisible stays false. A position counts as
			// invisible only while the island survive state is not ISP_CLOSED.
			if (runsData != null)
				hasInvisible = runsData.InvisiblePosInfo(posX, posY) && API.Role.IslandSurviveState != ISLAND_MSG.IsLandSurvivePlayerState.ISP_CLOSED;
			// A server-given tile ownership takes precedence over the name checks, except on
			// invisible positions. A tileAds value not listed falls through to the name checks.
			if (!hasInvisible)
			{
				if (tileAds != TileAds.GRID_BELONG_NULL)
				{
					switch (tileAds)
					{
						case TileAds.GRID_BELONG_ALLIANCE:
						//本联盟
						return RegionRelationLogic.GUILD_RELATION_SAME;
						case TileAds.GRID_BELONG_EMENY_ALLIANCE:
						//敌对联盟
						return RegionRelationLogic.GUILD_RELATION_ENEMY;
						case TileAds.GRID_BELONG_SELF:
						//我自己
						return RegionRelationLogic.GUILD_RELATION_SELF;
						case TileAds.GRID_BELONG_FRIEND_ALLIANCE:
						//好友联盟
						return RegionRelationLogic.GUILD_RELATION_FRIEND;
						// OTHER, NOT_IN_ALLIANCE and NEUTRAL_ALLIANCE all map to neutrality.
						case TileAds.GRID_BELONG_OTHER:
						return RegionRelationLogic.GUILD_RELATION_NEUTRALITY;
						case TileAds.GRID_BELONG_NOT_IN_ALLIANCE:
						//不在联盟中
						return RegionRelationLogic.GUILD_RELATION_NEUTRALITY;
						case TileAds.GRID_BELONG_NEUTRAL_ALLIANCE:
						return RegionRelationLogic.GUILD_RELATION_NEUTRALITY;
					}
				}
			}
			//自己
			if (playerName == API.Role.Name || playerUID == API.Role.UniqueId)
			{
				// Self matches on either name or UID, and it is checked before the invisibility
				// rule, so the player's own things never turn into enemies.
				eCurRelation = RegionRelationLogic.GUILD_RELATION_SELF;
				return eCurRelation;
			}
			//没有公会，没有自己名字，那就是野外了
			if (string.IsNullOrEmpty(allianceName) && string.IsNullOrEmpty(playerName) && string.IsNullOrEmpty(playerUID))
			{
				// An ownerless position is wild, even when it is invisible.
				eCurRelation = RegionRelationLogic.GUILD_RELATION_NPC;
				return eCurRelation;
			}

			//如果是废墟，直接敌对
			if (!string.IsNullOrEmpty(allianceName) || !string.IsNullOrEmpty(playerName) || !string.IsNullOrEmpty(playerUID))
			{
				// Any owned position that is invisible is an enemy, even if it belongs to the
				// player's own alliance.
				if (hasInvisible)
				{
					eCurRelation = RegionRelationLogic.GUILD_RELATION_ENEMY;
					return eCurRelation;
				}
			}

			// For a guildless player, a UID-only owner with empty name and alliance gets past the
			// wild check above but ends as NPC in this branch.
			if (string.IsNullOrEmpty(API.Role.GuildName))
			{
				//自己没有公会
				if (!string.IsNullOrEmpty(allianceName))
				{
					eCurRelation = RegionRelationLogic.GUILD_RELATION_ENEMY_GROUP_NOGUILD;
				}
				else if (string.IsNullOrEmpty(playerName))
				{
					eCurRelation = RegionRelationLogic.GUILD_RELATION_NPC;
				}
				else
				{
					eCurRelation = RegionRelationLogic.GUILD_RELATION_ENEMY_GROUP_NOGUILD;
				}
			}
			else if (allianceName == API.Role.GuildName)
			{
				eCurRelation = RegionRelationLogic.GUILD_RELATION_SAME;
			}
			else
			{
				// This covers every alliance unequal to the player's, an empty one included, and
				// leaves it to the service lookup.
				eCurRelation = GetRelationByAlliance(allianceName);
			}
			return eCurRelation;
		}
		//获得关系 世界地图
		// regionId //区域ID
		public RegionRelationLogic GetRegionRelationLogic(int regionId)
		{
			// With no cached region for the id, the result is wild.
			RegionState region = API.DataService.Get<WorldRegionService>().GetRegion(regionId);
			if (region != null)
			{
				return GetRegionRelationLogic(region);
			}
			return RegionRelationLogic.GUILD_RELATION_NPC;
		}
		//获得关系 世界地图
		// region	//关系信息
		public RegionRelationLogic GetRegionRelationLogic(RegionState region)
		{
			// An Adscrip of None returns before PlayerUID is read, so ownerless regions never
			// reach the UID comparison.
			if (region.Adscrip == RegionAds.None)
				return RegionRelationLogic.GUILD_RELATION_NPC;
			// The own-UID check comes before the ruins check, so the player's regions stay SELF
			// even at invisible spots.
			if (region.PlayerUID.Equals(API.Role.UniqueId))
			{
				return RegionRelationLogic.GUILD_RELATION_SELF;
			}
			RuinsBattleDataService ruinsData = API.DataService.Get<RuinsBattleDataService>();
			if(ruinsData != null)
            {
				// This check applies while the island state is anything but ISP_CLOSED, as in the
				// position overload.
				if(ruinsData.InvisiblePosInfo(region.AreaID) && API.Role.IslandSurviveState != ISLAND_MSG.IsLandSurvivePlayerState.ISP_CLOSED)
                {
					// An invisible area is an enemy whatever guild holds it.
					return RegionRelationLogic.GUILD_RELATION_ENEMY;
				}
            }

			if (!string.IsNullOrEmpty(region.GuildName))
			{
				eGuideRelation eGuildRelation = region.eRelation;
				//自己没有公会
				if (string.IsNullOrEmpty(API.Role.GuildName))
				{
					// A guildless player sees every guild-owned region as ENEMY_GROUP_NOGUILD.
					return RegionRelationLogic.GUILD_RELATION_ENEMY_GROUP_NOGUILD;
				}
				else if (region.GuildName.Equals(API.Role.GuildName))
				{
					return RegionRelationLogic.GUILD_RELATION_SAME;
				}
				else
				{
					return GetRelationByAlliance(region.GuildName);//视野内工会关系
				}
			}
			else
			{
				// A region owned by a player with no guild is neutral here, whereas the position
				// overload would treat such an owner by guild logic.
				return RegionRelationLogic.GUILD_RELATION_NEUTRALITY;
			}
		}
		//关系信息
		//GuildName //联盟名
		public RegionRelationLogic GetRelationByAlliance(string GuildName)
		{
			// The service's own-guild relation maps to SAME. FRIEND, AFFILIATED and GET_AFFILIATE
			// all map to FRIEND, and ENEMY maps to ENEMY. Anything else becomes NULL, which the
			// scene colors as neutral and the icon shows as no owner.
			eGuideRelation eGuildRelation = API.DataService.Get<WorldRegionService>().GetRelationByAllianceName(GuildName);//视野内工会关系
			switch (eGuildRelation)
			{
				case eGuideRelation.GUILD_RELATION_SELF:
					return RegionRelationLogic.GUILD_RELATION_SAME;
				case eGuideRelation.GUILD_RELATION_FRIEND:
				case eGuideRelation.GUILD_RELATION_AFFILIATED:
				case eGuideRelation.GUILD_RELATION_GET_AFFILIATE:
					return RegionRelationLogic.GUILD_RELATION_FRIEND;
				case eGuideRelation.GUILD_RELATION_ENEMY:
					return RegionRelationLogic.GUILD_RELATION_ENEMY;
				default:
					return RegionRelationLogic.GUILD_RELATION_NULL;
			}
		}
        /// <summary>
        /// There is nothing to release, because the class holds only readonly colors.
        /// </summary>
        public void Destroy()
        {
        }
    }
}
