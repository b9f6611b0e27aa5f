/*
 * Builds world-map labels and stationed-army visuals for tiles. NeedToShowTileItem decides whether
 * a tile needs anything drawn, using GetTileResName for resource labels and CreateArmyStatusOnGrid
 * for the army states worth showing. GetBuildName turns a WorldBuildInfo into the names, icons and
 * colors held in a BuildNameInfo. CreateBoat and CreateSpSoldier spawn one actor per tile
 * coordinate into a shared static dictionary, replacing an existing actor only when its object
 * name no longer matches, and ClearActor and ClearAllActor destroy those actors. The resource
 * serializer and the actor dictionary are both created lazily on first access.
 */
using UnityEngine;
using CharacterController = Civilization.Launch.Utils.Character.CharacterController;
using System.Collections.Generic;
using Civilization.Launch.Utils.Character;
using Civilization.GameLogic.Scene.World;
using Civilization.Lanuch.Serializer;


namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// All state is static, so every caller shares the same cached serializer and the same
    /// coordinate-to-actor table.
    /// </summary>
    public static class WorldSceneItemFun
    {
        /// <summary>
        /// Backing field for blockSerializer; it stays null until a serializer lookup succeeds.
        /// </summary>
        private static ResourcesBlockSerializer _blockSerializer;
        /// <summary>
        /// Returns true when the tile at coord has any of these: positive cool or defend army
        /// counts, an abandon or occupied-rest time still ahead of the server clock, a non-empty
        /// resource label, or at least one army state that CreateArmyStatusOnGrid keeps. A
        /// coordinate with no TileInfo gives false.
        /// </summary>
        public static bool NeedToShowTileItem( uint coord)
        {
            var tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo( coord );
            if( tileInfo != null )
            {
                // Times are compared by subtracting the server timestamp, so a value equal to the
                // current time counts as expired. Example: AbandonTime 1000 with server time 990
                // leaves 10 > 0, so the tile is shown.
                if( tileInfo.CoolArmyCount > 0 || tileInfo.DefendArmyCount > 0 || 
                    tileInfo.AbandonTime - API.GameTime.GetServerTimestamp > 0 || tileInfo.OccupiedRestTime - API.GameTime.GetServerTimestamp > 0 ||
                    !string.IsNullOrEmpty( GetTileResName( coord ) ) )
                {
                    return true;
                }
                // Checked last because it groups the whole army position list. It returns null for
                // a null or empty list, which is why both null and Count are tested.
                var ArmyStatusDic = CreateArmyStatusOnGrid( tileInfo );
                if( ArmyStatusDic != null && ArmyStatusDic.Count > 0 )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Builds the floating label for a resource block on the tile. It returns an empty string
        /// when names are turned off in settings, the tile is missing or not visible, the
        /// serializer is unavailable, or the block config is absent or has bShowTag off.
        /// </summary>
        public static string GetTileResName( uint coord  )
        {
            if( !API.Setting.WorldSceneName )
            {
                return string.Empty;
            }
            string ret = string.Empty;
            // TileInfo carries the server-side owner data, while the tile from GetTileByDataCoord
            // supplies resId, resLevel, areaID and visibility; the label needs both.
            var tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo( coord );
            var tile = WorldMapManager.Instance.GetTileByDataCoord( coord );
            if( tile != null && tile.Visible && blockSerializer != null )
            {
                var resBlockInfo = blockSerializer.GetRessourceInfo( tile.resId,tile.resLevel );
                if( resBlockInfo != null && resBlockInfo.bShowTag )
                {
                    // The remark is localized first and then passed with the level into the
                    // city-name format string.
                    ret = API.Text.GetUIString( "ui_landinfo_cityname", API.Text.GetUIString( resBlockInfo.Remark ), tile.resLevel.ToString()  );
                    // Only blocks whose OccupyType is 1 and that have an owning alliance get owner
                    // decoration; others keep the plain name. Example: alliance short "AB" and
                    // label "Mine" give "[AB]Mine".
                    if( resBlockInfo.OccupyType == 1 && tileInfo != null && !string.IsNullOrEmpty( tileInfo.AllianceName ) )
                    {
                        // During a running ruins battle, another player's tile in an area reported
                        // invisible shows the question-mark text instead of any name. A tile owned
                        // by the current role still gets the alliance prefix.
                        if( API.DataService.StateRunning<RuinsBattleDataService>() && 
                            API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo( (int)tile.areaID ) &&
                            tileInfo.PlayerName != API.Role.Name )
                        {
                            ret = API.Text.GetUIString( "UI_QuestionMask");
                        }
                        else
                            ret = API.StringHelper.StringBuilder( "[",tileInfo.AllianceShort,"]", ret );
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Maps one world building to its display fields. It returns null for a null building or
        /// when no tile exists at its server coordinates. The CityType checks run in this order:
        /// S-type or wonder, big treasure, bridge or port, the 101 to 147 range, and then the
        /// switch on CitySort.
        /// </summary>
        public static BuildNameInfo GetBuildName( WorldBuildInfo buildInfo )
        {
            if( buildInfo == null )
            {
                return null;
            }
            var tile = WorldMapManager.Instance.GetTileByDataCoord( (int)buildInfo.ServerX, (int)buildInfo.ServerY );
            if(  tile == null )
            {
                return null;
            }
            //体用废墟战中的角色提问
            bool isInvisible = false;
            // isInvisible is set only while the ruins battle service is running and the building
            // belongs to someone other than the current role. The area id comes from the tile.
            if (tile != null && API.DataService.StateRunning<RuinsBattleDataService>() && API.Role.Name != buildInfo.PlayerName)
            {
                isInvisible = API.DataService.Get<RuinsBattleDataService>().InvisiblePosInfo((int)tile.areaID);
            }
            string buildName = string.Empty;
            // A building with no PlayerUID but a Name gets that name formatted with its level; any
            // other building keeps the raw Name.
            if( string.IsNullOrEmpty( buildInfo.PlayerUID ) && !string.IsNullOrEmpty( buildInfo.Name ) )
            {
                buildName =  API.Text.GetUIString( "ui_landinfo_cityname", buildInfo.Name, buildInfo.Level );
            }
            else
            {
                buildName = buildInfo.Name;
            }
            // Owner text is chosen in this order: with neither a player name nor an alliance
            // short, the UIRedeploy8 text; otherwise the question mark when invisible; otherwise
            // the player name, prefixed by "[short]" when an alliance short exists. For example,
            // "AB" and "Hero" give "[AB]Hero".
            string ownerName = string.IsNullOrEmpty( buildInfo.PlayerName ) && string.IsNullOrEmpty( buildInfo.AllianceShort ) ? API.Text.GetUIString( "UIRedeploy8" ) :
                isInvisible? API.Text.GetUIString("UI_QuestionMask"): 
                string.IsNullOrEmpty( buildInfo.AllianceShort ) ? buildInfo.PlayerName : API.StringHelper.StringBuilder( "[",buildInfo.AllianceShort,"]",buildInfo.PlayerName );
            var ret = new BuildNameInfo();
            // Both colors start from the relation color for this building; the alliance branch
            // below resets the building color to white.
            ret.mStrBuildColor = ret.mStrOwnerColor = API.MapRelationTools.GetSceneRelationColor( buildInfo );
            //联盟
            if( buildInfo.CityType == CityType.CONF_CITY_TYPE_S || buildInfo.isWonder() )
            {
                ret.mStrOwnerName = isInvisible? API.Text.GetUIString("UI_QuestionMask"): buildInfo.AllianceName;
                ret.mStrOwnerIcon = "WorldMap_Alliance";
                ret.mStrBuildIcon = buildInfo.isWonder() ? "WorldMap_Miracle" : "WorldMap_FamousCityIcon";
                ret.mStrBuildName = buildInfo.Name;
                ret.mStrBuildColor = Color.white;
            }
            else if( buildInfo.CityType == CityType.CONF_CITY_TYPE_BIG_TREASURE)
            {
                //大秘宝
                if( !API.Setting.WorldSceneName )
                {
                    // With world names turned off, a big treasure shows nothing at all.
                    ret.mStrBuildName = ret.mStrBuildIcon = ret.mStrOwnerName = ret.mStrOwnerIcon = string.Empty;
                }
                else
                {
                    // The text key is built from the treasure type, so type 3 looks up
                    // "BigTreasure_3". The owner fields stay empty because a treasure has no owner
                    // line.
                    ret.mStrBuildName = API.Text.GetUIString( API.StringHelper.StringBuilder( "BigTreasure_",buildInfo.bigtreasureType ) );
                    ret.mStrBuildIcon = ret.mStrOwnerIcon = string.Empty;
                    ret.mStrOwnerName = string.Empty;
                }
            } 
            else if( buildInfo.CityType == CityType.CONF_CITY_TYPE_BRIDGE || buildInfo.CityType == CityType.CONF_CITY_TYPE_PORT )
            {
                //港口类型
                if( !API.Setting.WorldSceneName && string.IsNullOrEmpty( buildInfo.PlayerName ) )
                {
                    // An unowned bridge or port is blanked when world names are off; an owned one
                    // is still labelled either way.
                    ret.mStrBuildName = ret.mStrBuildIcon = ret.mStrOwnerName = ret.mStrOwnerIcon = string.Empty;
                    
                } 
                else if( string.IsNullOrEmpty( buildInfo.PlayerName ) )
                {
                    // For an unowned building the owner text comes from ownerName, which here is
                    // the UIRedeploy8 text unless an alliance short is set, and no player icon is
                    // shown.
                    ret.mStrOwnerName = ownerName;
                    ret.mStrOwnerIcon = string.Empty;
                    ret.mStrBuildName = API.Text.GetUIString( "ui_landinfo_cityname", buildInfo.Name, buildInfo.Level );
                }
                else
                {
                    ret.mStrOwnerName = ownerName;
                    ret.mStrOwnerIcon = "WorldMap_Player";
                    ret.mStrBuildName = API.Text.GetUIString( "ui_landinfo_cityname", buildInfo.Name, buildInfo.Level );
                }
                // This is assigned after the inner branches, so the port icon is set in all three
                // cases, including the blanked one.
                ret.mStrBuildIcon = "WorldMap_Port";
            }
            else if( (int)buildInfo.CityType >= 101 && (int)buildInfo.CityType <= 147 )
            {
                // For CityType values 101 through 147, only the owner line is used. It holds
                // "[short]" followed by the building's Name, and the building name and icons stay
                // empty.
                ret.mStrOwnerIcon= string.Empty;
                ret.mStrOwnerName = API.StringHelper.StringBuilder( "[",buildInfo.AllianceShort,"]",buildInfo.Name );
                ret.mStrBuildIcon = string.Empty;
                ret.mStrBuildName = string.Empty;
            }
            //个人
            else 
            {
                // Every building not matched above is split by CitySort.
                switch(buildInfo.CitySort)
                {
                    case WorldBuildInfo.eCitySort.MainCity:
                        // A main city shows only the player icon and owner text; mStrBuildIcon is
                        // not assigned in this case.
                        ret.mStrOwnerIcon = "WorldMap_Player";
                        ret.mStrOwnerName = ownerName;
                        ret.mStrBuildName = string.Empty;
                        break;
                    case WorldBuildInfo.eCitySort.FuShuCity:
                        // Attached cities follow the port pattern: they are blank when names are
                        // off and unowned. Otherwise they get owner text plus buildName, with the
                        // EXTRA_CITY text in brackets appended when a player owns the city.
                        if( !API.Setting.WorldSceneName && string.IsNullOrEmpty( buildInfo.PlayerName ) )
                        {
                            ret.mStrBuildName = ret.mStrBuildIcon = ret.mStrOwnerName = ret.mStrOwnerIcon = string.Empty;

                        }
                        else if( string.IsNullOrEmpty( buildInfo.PlayerName ) )
                        {
                            ret.mStrOwnerIcon = string.Empty;
                            ret.mStrOwnerName = ownerName;
                            ret.mStrBuildName = buildName;
                            ret.mStrBuildIcon = "WorldMap_SubCity";
                        }
                        else
                        {
                            ret.mStrOwnerIcon = "WorldMap_Player";
                            ret.mStrOwnerName = ownerName;
                            ret.mStrBuildName =  API.StringHelper.StringBuilder(buildName, "[", API.Text.GetUIString("EXTRA_CITY"), "]");
                            ret.mStrBuildIcon = "WorldMap_SubCity";
                        }
                        break;
                    case WorldBuildInfo.eCitySort.SubCity:
                        // Sub cities are labelled even with names off; an owned one gets the
                        // UISUBCITY text in brackets after its name.
                        if( string.IsNullOrEmpty( buildInfo.PlayerName ) )
                        {
                            ret.mStrOwnerIcon = string.Empty;
                            ret.mStrOwnerName = ownerName;
                            ret.mStrBuildName = buildName;
                            ret.mStrBuildIcon = "WorldMap_MainCity";
                        }
                        else
                        {
                            ret.mStrOwnerIcon = "WorldMap_Player";
                            ret.mStrOwnerName = ownerName;
                            ret.mStrBuildName =API.StringHelper.StringBuilder( buildName, "[", API.Text.GetUIString("UISUBCITY"),"]");
                            ret.mStrBuildIcon = "WorldMap_MainCity";
                        }
                        break;
                    case WorldBuildInfo.eCitySort.PersonalBuild:
                        // Personal builds show nothing when world names are off, whoever owns
                        // them.
                        if( !API.Setting.WorldSceneName )
                        {
                            ret.mStrBuildName = ret.mStrBuildIcon = ret.mStrOwnerName = ret.mStrOwnerIcon = string.Empty;
                        }
                        else
                        {
                            var buildSer = API.Serial.GetXmlSerializer<Xml.Serializer.DPersonalBuildInfoSer>();
                            // When the config serializer is missing or the building is invisible,
                            // none of the four strings is assigned, so they stay null.
                            if( buildSer != null && !isInvisible)
                            {
                                // Config is looked up by the numeric CityType. Without a matching
                                // item, the defaults set just below remain: buildName, no build
                                // icon, no owner text, and a player icon only when a player owns
                                // the building.
                                var item = buildSer.GetBuildConfig( (int)buildInfo.CityType ); 
                                ret.mStrBuildName = buildName;
                                ret.mStrBuildIcon = string.Empty;
                                ret.mStrOwnerName = string.Empty;
                                ret.mStrOwnerIcon = string.IsNullOrEmpty( buildInfo.PlayerName ) ? string.Empty : "WorldMap_Player";
                                if( item != null )
                                {
                                    // Trade buildings drop both owner fields, use the market icon
                                    // and show the raw Name rather than the level-formatted
                                    // buildName.
                                    if( item.BuildingType == Xml.Serializer.DPersonalBuildInfo.PersonalBuildingType.PBT_TRADE )
                                    {
                                        ret.mStrOwnerIcon = ret.mStrOwnerName = string.Empty;
                                        ret.mStrBuildIcon = "UI_InnerBuildFunc_Market";
                                        ret.mStrBuildName = buildInfo.Name;
                                    }
                                    // The two wild types and permanent occupation are the only
                                    // personal builds that show the owner text computed above.
                                    if( item.BuildingType == Xml.Serializer.DPersonalBuildInfo.PersonalBuildingType.PBT_WILD_ONE ||
                                        item.BuildingType == Xml.Serializer.DPersonalBuildInfo.PersonalBuildingType.PBT_WILD_TWO ||
                                        item.BuildingType == Xml.Serializer.DPersonalBuildInfo.PersonalBuildingType.PBT_OCCUPY_FOREVER )
                                    {
                                        ret.mStrOwnerName = ownerName;
                                    }

                                    // Falls back to the localized config name when the building
                                    // carries no name of its own.
                                    if( string.IsNullOrEmpty( ret.mStrBuildName ) )
                                    {
                                        ret.mStrBuildName = API.Text.GetUIString( item.Name );
                                    }
                                    //添加X区域名字
                                    if (item.ShowRegionName == 1)
                                    {
                                        // When ShowRegionName is 1, the localized region name for
                                        // the building's coordinates is placed directly before the
                                        // build name, with no separator added.
                                        string regionName =API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(buildInfo.ServerX, buildInfo.ServerY));
                                        ret.mStrBuildName = API.StringHelper.StringBuilder(regionName, ret.mStrBuildName);
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        // For the remaining sorts, the fields are blank when names are off and the
                        // building is unowned. Otherwise A and B city types get the fortress icon
                        // and all others get the sub-city icon.
                        if( !API.Setting.WorldSceneName && string.IsNullOrEmpty( buildInfo.PlayerName ) )
                        {
                            ret.mStrBuildName = ret.mStrBuildIcon = ret.mStrOwnerName = ret.mStrOwnerIcon = string.Empty;
                        }
                        else
                        {
                            if( buildInfo.CityType == CityType.CONF_CITY_TYPE_A || 
                                buildInfo.CityType == CityType.CONF_CITY_TYPE_B )
                            {
                                ret.mStrBuildIcon = "UI_BuildTips_Fortess";
                            }
                            else
                            {
                                ret.mStrBuildIcon = "WorldMap_SubCity";
                            }
                            if( string.IsNullOrEmpty( buildInfo.PlayerName ) )
                            {
                                ret.mStrOwnerIcon = string.Empty;
                                ret.mStrOwnerName = ownerName;
                                ret.mStrBuildName = buildName;
                            }
                            else
                            {
                                ret.mStrOwnerIcon = "WorldMap_Player";
                                ret.mStrOwnerName = ownerName;
                                // An owned building's name is replaced by the question mark when
                                // invisible; the owner text was already masked through ownerName.
                                ret.mStrBuildName = isInvisible? API.Text.GetUIString("UI_QuestionMask"): buildName;
                            }
                        }
                        break;
                }
            }
            return ret;   
        }
        /// <summary>
        /// Groups the tile's army positions by ArmyStateOnGrid. For each state listed in the
        /// switch, it keeps the last position of that state in list order. It returns null when
        /// tileInfo is null or the list is empty, and an empty dictionary when no listed state
        /// occurs.
        /// </summary>
        public static Dictionary<ArmyStateOnGrid, Civilization.GameLogic.ServerData.ArmyPosBase> CreateArmyStatusOnGrid( TileInfo tileInfo )
        {
            if( tileInfo == null )
            {
                return null;
            }
            var posList = tileInfo.armyPosList;
            if( posList == null || posList.Count < 1 )
            {
                return null;
            }
            var backList = new Dictionary<ArmyStateOnGrid, Civilization.GameLogic.ServerData.ArmyPosBase>();
            LayerSetting.TypeEnum terrainType = LayerSetting.TypeEnum.None;
            if( TileMap.list[0] != null )
            {
                int tileX = 0;
                int tileY = 0;
                    TileMap.list[0].GetTileCoordByData( tileInfo.ServerX, tileInfo.ServerY, ref tileX, ref tileY );
                var tile = Tile.Get( tileX, tileY );
                if( tile != null )
                {
                    terrainType = tile.GetTerrainType();
                }
            }
            List<Civilization.GameLogic.ServerData.ArmyPosBase> posList2;
            Dictionary<ArmyStateOnGrid, List<Civilization.GameLogic.ServerData.ArmyPosBase>> tmpDic =
                new Dictionary<ArmyStateOnGrid, List<Civilization.GameLogic.ServerData.ArmyPosBase>>();
            //筛选
            foreach( var item in posList )
            {
                // Grouping keeps the original list order within each state, so the last element
                // taken below is the last one received for that state.
                if( !tmpDic.ContainsKey( item.State ) )
                {
                    posList2 = new List<Civilization.GameLogic.ServerData.ArmyPosBase>();
                    tmpDic.Add( item.State, posList2 );
                }
                else
                {
                    posList2 = tmpDic[item.State];
                }
                posList2.Add( item );
            }

            Civilization.GameLogic.ServerData.ArmyPosBase tmpPos = null;
            // Walks the enum values from GRID_STATUS_DEFEND up to 15 as integers; grouped states
            // outside this range are dropped. Each state is visited once, so Add never receives a
            // duplicate key.
            for( ArmyStateOnGrid i = ArmyStateOnGrid.GRID_STATUS_DEFEND; (int)i < 16; i++ )
            {
                if( tmpDic != null &&tmpDic.ContainsKey( i ) )
                {
                    posList2 = tmpDic[i];
                    // A list in tmpDic is never empty, because one is created only when an item is
                    // added, so Count - 1 is always a valid index. Example: COLLECT entries A then
                    // B keep B.
                    tmpPos = posList2[posList2.Count - 1];
                    // States not named in the switch, such as GRID_STATUS_DEFEND, are skipped, so
                    // only these eleven states count as army activity for NeedToShowTileItem.
                    switch( i )
                    {
                        case ArmyStateOnGrid.GRID_STATUS_COLLECT:
                        case ArmyStateOnGrid.GRID_STATUS_TRAIN:
                        case ArmyStateOnGrid.GRID_STATUS_SEARCH:
                        case ArmyStateOnGrid.GRID_STATUS_SALVAGE:
                        case ArmyStateOnGrid.GRID_STATUS_TRADE:
                        case ArmyStateOnGrid.GRID_STATUS_SEC_SINGULARITY:
                        case ArmyStateOnGrid.GRID_STATUS_TRADE_TALK_TASK:
                            backList.Add(i,tmpPos);
                            break;
                        case ArmyStateOnGrid.GRID_STATUS_SINGULARITY_HUNT:
                        case ArmyStateOnGrid.GRID_STATUS_SINGULARITY_SECRETS:
                        case ArmyStateOnGrid.GRID_STATUS_SINGULARITY_ADDRESSING:
                        case ArmyStateOnGrid.GRID_STATUS_SINGULARITY_PROBE:
                            backList.Add( i, tmpPos );
                            break;
                    }
                }
            }
            return backList;
        }

        /// <summary>
        /// Display result of GetBuildName. The four strings are null until a branch assigns them,
        /// and both colors default to white.
        /// </summary>
        public class BuildNameInfo
        {
            public string mStrBuildName;
            public string mStrBuildIcon;
            public string mStrOwnerName;
            public string mStrOwnerIcon;
            public Color mStrOwnerColor = Color.white;
            public Color mStrBuildColor = Color.white;
        }
        /// <summary>
        /// Fetches the resource block serializer on first use; if the lookup returns null, it is
        /// tried again on the next access.
        /// </summary>
        private static ResourcesBlockSerializer blockSerializer
        {
            get
            {
                if( _blockSerializer == null )
                {
                    _blockSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                }
                return _blockSerializer;
            }
        }
        private static Dictionary<uint, CharacterController> _ListArmyStandDic;
        /// <summary>
        /// Holds one actor per tile coordinate and is shared by CreateBoat, CreateSpSoldier and
        /// both clear methods; the dictionary is created on first access.
        /// </summary>
        private static Dictionary<uint, CharacterController> mListArmyStandDic
        {
            get
            {
                if( _ListArmyStandDic == null )
                {
                    _ListArmyStandDic = new Dictionary<uint, CharacterController>();
                }
                return _ListArmyStandDic;
            }
        }
        /// <summary>
        /// Destroys the actor stored at coord and removes its entry. The loop breaks right after
        /// Remove, so the enumerator is never advanced over the changed dictionary. An entry whose
        /// value is null is left in place.
        /// </summary>
        public static void ClearActor( uint coord )
        {
            foreach( var item in mListArmyStandDic )
            {
                if( item.Key == coord )
                {
                    if( item.Value != null )
                    {
                        item.Value.Destroy();
                        mListArmyStandDic.Remove( coord );
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Destroys every stored actor, then empties the table with one Clear, because removing
        /// entries inside the foreach would break enumeration.
        /// </summary>
        public static void ClearAllActor()
        {
            foreach( var item in mListArmyStandDic )
            {
                if( item.Value != null )
                {
                    item.Value.Destroy();
                }
            }
            mListArmyStandDic.Clear();
        }
        /// <summary>
        /// Shows the boat for a tile. It does nothing without TileInfo, a running world scene
        /// service, or the style config. An existing boat whose object name matches is reused at
        /// full alpha; anything else at that coordinate is destroyed first.
        /// </summary>
        public static void CreateBoat( TileInfo tileInfo )
        {
            if( tileInfo == null )
            {
                return;
            }

            var styleConfDs = API.Serial.GetXmlSerializer<Xml.Serializer.StyleConfSerializer>();
            if( !API.SceneService.StateRunning<GameLogic.Service.WorldSceneService>() || styleConfDs == null )
            {
                return;
            }

            // The object name doubles as the identity check. It is built from the raw BoatStyle
            // before the zero fallback below, so style 0 is named "BoatStyle0" while style 200 is
            // drawn.
            var resStr = API.StringHelper.StringBuilder( "BoatStyle", tileInfo.BoatStyle.ToString() );
            //名字不同时清除
            if( mListArmyStandDic.ContainsKey( tileInfo.Coord ) )
            {
                var actor = mListArmyStandDic[tileInfo.Coord] as BoatController;
                if( actor != null && actor.gameObject != null && actor.gameObject.name == resStr  )
                {
                    actor.SetAlpha( 1f );
                    return;
                }
                else
                {
                    // This branch is also reached when the stored actor is not a BoatController,
                    // since the cast then gives null.
                    ClearActor( tileInfo.Coord );
                }
            }
            GameObject spLayer = null;
            var tileMap = API.SceneService.Get<GameLogic.Service.WorldSceneService>().mWorldMarch.mTileMap;
            if( tileMap != null )
            {
                // If no March layer is found, the method returns after any old actor has already
                // been cleared, which leaves the tile without an actor.
                spLayer = tileMap.GetCustomLayer( "March", 50 );
            }

            if (spLayer == null)
            {
                return;
            }

            var boatStyle = tileInfo.BoatStyle;
            if (boatStyle == 0)
            {
                Launch.Helpers.LogHelper.Log("boatStyle is " + boatStyle + "!");
                // Zero is logged and replaced with style 200 for the model and for both config
                // lookups.
                boatStyle = 200;
            }

            int sortLayerCount = 1;
            var ret = styleConfDs.GetDataByID(boatStyle, UI.STYLE_TYPE.STYLE_TYPE_SHIPFLAG);
            var uiPos = (Vector2)Scene.World.WorldMapManager.Instance.TileMap.GetUIPosByData(tileInfo.ServerX, tileInfo.ServerY);

            var sp = new BoatController(spLayer, Vector3.zero, boatStyle, sortLayerCount, Launch.Define.GameLayerSortDefine.Layer_Lower);
            sp.gameObject.name = resStr;
            // Stored under the tile coordinate so that the name check above, ClearActor and
            // ClearAllActor can find it later.
            mListArmyStandDic.Add( tileInfo.Coord, sp );
            sp.Init();
            // The model is placed at the tile's UI position and then rotated 45 degrees about z.
            sp.gameObject.transform.localPosition = (Vector3)uiPos;

                sp.gameObject.transform.localRotation = Quaternion.Euler(0, 0,45);
            // Scales the formation offset by 0.7 with no rotation or translation, so the default
            // (0, 0.1) becomes (0, 0.07).
            var matrix4 = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0,0,0), Vector3.one * 0.7f);

            // GridOffset from the ship-flag style entry sets the offset; without a config entry,
            // the default is used.
            if( ret != null )
            {
                    sp.formationPos = (Vector3)ret.GridOffset;
            }
            else
            {
                sp.formationPos = (Vector3)new Vector2(0, 0.1f);
            }

            sp.martixFormationPos = matrix4.MultiplyPoint3x4(sp.formationPos);
            // The scaled offset is added to the world position that results from the local
            // position set above.
            sp.gameObject.transform.position = sp.martixFormationPos + sp.gameObject.transform.position;
            ((CharacterController)sp).Play((Vector3)Vector2.zero, (Vector3)Vector2.zero);

            //调整走路的速度
            float _speed = 1.0f;
            // Idle speed comes from the same ship-flag style entry; 1.0 is kept when the
            // serializer or the entry is missing.
            var styleConSer = API.Serial.GetXmlSerializer<Xml.Serializer.StyleConfSerializer>();
            if (styleConSer != null)
            {
                var ssStyle = styleConSer.GetDataByID(boatStyle, UI.STYLE_TYPE.STYLE_TYPE_SHIPFLAG);
                if (ssStyle != null)
                {
                    _speed = ssStyle.IdleSpeed;
                }
            }
            sp.SetSpeed(_speed);
        }
        /// <summary>
        /// Shows the soldier model for an army state on a tile, following the same reuse-or-replace
        /// flow as CreateBoat but with march styles. The name combines the state and the raw
        /// MarchStyle, so a change in either one replaces the actor.
        /// </summary>
        public static void CreateSpSoldier( TileInfo tileInfo, ArmyStateOnGrid armyStateOnGrid )
        {
            if( tileInfo == null )
                return;

            var styleConfDs = API.Serial.GetXmlSerializer<Xml.Serializer.StyleConfSerializer>();
            if( !API.SceneService.StateRunning<GameLogic.Service.WorldSceneService>() || styleConfDs == null )
            {
                return;
            }

            var resStr = API.StringHelper.StringBuilder( armyStateOnGrid.ToString(),"_MarchStyle_",tileInfo.MarchStyle.ToString() );
            //名字不同时清除
            if( mListArmyStandDic.ContainsKey( tileInfo.Coord ) )
            {
                // A stored actor that is not a MapArmyController, or that has no game object, is
                // cleared as well.
                var actor = mListArmyStandDic[tileInfo.Coord] as MapArmyController;
                if( actor != null && actor.gameObject != null )
                {
                    if(actor.gameObject.name == resStr)
                    {
                        actor.SetAlpha( 1f );
                        return;
                    }
                    else
                    {
                        ClearActor( tileInfo.Coord );
                    }
                }
                else
                {
                    ClearActor( tileInfo.Coord );
                }
            }
            GameObject spLayer = null;
            var tileMap = API.SceneService.Get<GameLogic.Service.WorldSceneService>().mWorldMarch.mTileMap;
            if( tileMap != null )
            {
                spLayer = tileMap.GetCustomLayer( "March", 50 );
            }

            if (spLayer == null)
            {
                return;
            }

            var marchStyle = tileInfo.MarchStyle;
            if (marchStyle == 0)
            {
                Launch.Helpers.LogHelper.Log("marchStyle is " + marchStyle + "!");
                // Zero is logged and replaced with march style 300.
                marchStyle = 300;
            }

            var ret = styleConfDs.GetDataByID(marchStyle, UI.STYLE_TYPE.STYLE_TYPE_MARCHFLAG);
            var marStyle = styleConfDs.GetDataByID(marchStyle, UI.STYLE_TYPE.STYLE_TYPE_MARCHFLAG);
            var uiPos = (Vector2)Scene.World.WorldMapManager.Instance.TileMap.GetUIPosByData(tileInfo.ServerX, tileInfo.ServerY);

            var sp = new MapArmyController(false, marchStyle, 1, Launch.Define.GameLayerSortDefine.Layer_Lower, 100);
            sp.gameObject.name = resStr;
            mListArmyStandDic.Add(tileInfo.Coord, sp);
            sp.Init();
            sp.gameObject.transform.localPosition = (Vector3)uiPos;
            // The scale is (300, 600, 300) times 0.7, which gives (210, 420, 210).
            sp.gameObject.transform.localScale =  new Vector3( 300, 600, 300 ) * 0.7f;
            sp.gameObject.transform.localRotation =  Quaternion.Euler(0,0,45);
            SpriteRenderer spRenderer = sp.gameObject.GetComponent<SpriteRenderer>();
            if(spRenderer != null)
            {
                // Moves the sprite into the Label sorting layer when the object carries a
                // SpriteRenderer.
                spRenderer.sortingLayerName = "Label";
            }
            var matrix4 = Matrix4x4.TRS( Vector3.zero, Quaternion.Euler( 0, 0, 0 ), Vector3.one * 0.7f );

            if( ret != null )
            {
                    sp.formationPos = (Vector3)ret.GridOffset;
            }
            else
            {
                // The fallback offset (-0.05, 0.25) becomes (-0.035, 0.175) after the 0.7 matrix.
                sp.formationPos = (Vector3)new Vector2(-0.05f,0.25f);
            }

            sp.martixFormationPos = matrix4.MultiplyPoint3x4(sp.formationPos);
            sp.gameObject.transform.position = sp.martixFormationPos + sp.gameObject.transform.position;
            // Collect plays "Collect", train plays "Drill", and every other state, listed or not,
            // plays "Search"; the last argument is true in all cases.
            switch(armyStateOnGrid)
            {
                case ArmyStateOnGrid.GRID_STATUS_COLLECT:
                    sp.Play( "Collect", (Vector3)Vector2.zero, (Vector3)Vector2.zero, true );
                    break;
                case ArmyStateOnGrid.GRID_STATUS_SEARCH:
                    sp.Play( "Search", (Vector3)Vector2.zero, (Vector3)Vector2.zero, true );
                    break;
                case ArmyStateOnGrid.GRID_STATUS_TRAIN:
                    sp.Play( "Drill", (Vector3)Vector2.zero, (Vector3)Vector2.zero, true );
                    break;
                case ArmyStateOnGrid.GRID_STATUS_TRADE_TALK_TASK:
                    sp.Play("Search", (Vector3)Vector2.zero, (Vector3)Vector2.zero, true);
                    break;
                case ArmyStateOnGrid.GRID_STATUS_TRADE:
                    sp.Play("Search", (Vector3)Vector2.zero, (Vector3)Vector2.zero, true);    
                    break;
                case ArmyStateOnGrid.GRID_STATUS_SEC_SINGULARITY:
                    sp.Play("Search", (Vector3)Vector2.zero, (Vector3)Vector2.zero, true);
                    break;
                default:
                    sp.Play("Search", (Vector3)Vector2.zero, (Vector3)Vector2.zero, true);
                    break;
            }
            //调整走路的速度
            float _speed = 1.0f;
            // Idle speed comes from the march-flag entry for the resolved style, with 1.0 kept
            // when that entry is unavailable.
            var styleConSer = API.Serial.GetXmlSerializer<Xml.Serializer.StyleConfSerializer>();
            if (styleConSer != null)
            {
                var ssStyle = styleConSer.GetDataByID(marchStyle, UI.STYLE_TYPE.STYLE_TYPE_MARCHFLAG);
                if (ssStyle != null)
                {
                    _speed = ssStyle.IdleSpeed;
                }
            }
            sp.SetSpeed(_speed);
        }
    }
}
