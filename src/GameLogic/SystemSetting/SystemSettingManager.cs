/*
 * Holds the player's client-side settings as fields, loads them from AidedService storage in Init,
 * and writes each one back under its key constant whenever a property setter receives a changed
 * value. Most setters compare against the cached field first, so assigning the current value
 * neither writes storage nor fires side effects such as sound, shader, panel or world-view
 * refreshes. Some getters override the stored value at read time, so guide state, the GM flag and
 * era data can change what callers see without touching storage. Numeric settings are
 * range-checked in their setters, and two of them load lazily on first read. BackToLogin returns
 * the client to the login scene and refreshes the server notice.
 */
using System;
using Civilization.Core.Interface;
using Civilization.GameLogic.Guide;
using Civilization.Launch.Utils;
using Civilization.Lanuch.Utils;
using UnityEngine;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Helpers;
using Civilization.Core;
using Civilization.Core.Net;
using Civilization.GameLogic.Service;
using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.SystemSetting
{
    /// <summary>
    /// Implements IDestroy with an empty Destroy; all real work happens in Init, the property
    /// setters and BackToLogin.
    /// </summary>
    public class SystemSettingManager : IDestroy
    {
        #region Key
        /// <summary>
        /// Each constant is the storage key its setting is saved under. The string is what
        /// persists, not the constant name: KeyBattleAlert holds "BattleAlert" and KeyLevelLimit
        /// holds "ChatLevelLimit". Editing a string strands any value already saved under the old
        /// key.
        /// </summary>
        public const string KeyAutoRecruitWhenLoadArmy = "KeyAutoRecruitWhenLoadArmy";
        public const string KeyShowSmallArmyItem = "KeyShowSmallArmyItem";
        public const string KeyWorldSceneName = "KeyWorldSceneName";
        public const string KEYWORD_SHOW_DISCORD = "KeyShowDiscord";
        public const string KeyNotCloseChooseArmyPanel = "KeyNotCloseChooseArmyPanel";  // 是否关闭选择部队面板
        public const string KeyBatchLoadArmyFormation = "KeyBatchLoadArmyFormation";      // 是否一键配置阵型
        public const string KeyBattleEffectSetting = "KeyBattleEffectSetting";              // 减低战斗效果
        public const string KeyBattleOverview45 = "KeyBattleOverview45";                    // 45度战斗视角
        public const string KeyMarchDeviation = "KeyMarchDeviation";                        // 行军路线偏移
        public const string KeyFullScreen = "KeyFullScreen";                                // 窗口全屏
        public const string KeyBattleAlert = "BattleAlert";                                  // 出生迁城战报
        public const string KeyShowMarchStyle = "KeyShowMarchStyle";                         // 是否开启简洁的行军面板
        public const string KeyArmyLighting = "KeyArmyLighting";                             // 部队光源等级
        public const string KeyFightSceneLighting = "KeyFightSceneLighting";                 // 战斗场景光源开关
        public const string KeyMainSceneFog = "KeyMainSceneFog";                             // 主城场景迷雾开关
        public const string KeyShowReportPreview = "KeyShowReportPreview";  // 简陋     
        public const string KeyMainCityBuildQueue = "KeyMainCityBuildQueue";  // 提示面板： 主城建造队列
        public const string KeyOfficialLeiSure = "KeyOfficialLeiSure";  // 提示面板： 雷神宴
        public const string KeyAllianceEmail = "KeyAllianceEmail"; //提示面板：联盟邮件 
        public const string KeyCastleTreasureBeAttacking = "KeyCastleTreasureBeAttacking"; // 提示面板： 城堡宝藏正在攻击
        public const string KeyMainSubBuildBeAttacked = "KeyMainSubBuildBeAttacked"; // 提示面板： 主城副城被攻击
        public const string KeyVilliageDockFerryBeAttacked = "KeyVilliageDockFerryBeAttacked"; // 提示面板： 村庄码头渡轮被攻击  
        public const string KeyTerritoryBeAttacked = "KeyTerritoryBeAttacked";    // 提示面板： 领土被攻击
        public const string KeyCastleBeAttacked = "KeyCastleBeAttacked"; // 提示面板： 城堡被攻击
        public const string KeyAllianceMemberBeAttacked = "KeyAllianceMemberBeAttacked"; // 提示面板： 联盟成员被攻击
        public const string KeyLevelLimit = "ChatLevelLimit";
        public const string KeyOnLevelLimit = "ChatLevelLimitOn";

        #endregion
        #region Setting
        /// <summary>
        /// ShowHighlightAdsTile and GM_CanSelect are plain public flags that this class neither
        /// loads nor saves, so they start at false on every run.
        /// </summary>
        public bool ShowHighlightAdsTile = false;
        public bool GM_CanSelect = false;
        /// <summary>
        /// The backing fields below hold their initializers only until Init. LoadPlayerPrefs then
        /// supplies its own defaults for absent keys, and these can differ: notcloseChoArmyPanel
        /// starts true but becomes false when nothing is stored under KeyNotCloseChooseArmyPanel.
        /// </summary>
        private bool _showSmallArmyItem = false;
        private bool _AutoRecruitWhenLoadArmy = false;
        private bool worldSceneName = true;
        private bool showDiscord = true;
        private bool notcloseChoArmyPanel = true;
        private bool batchLoadArmy = false; // 是否一键配置阵型
        
        #region 聊天等级限制
        /// <summary>
        /// Zero means not yet read from storage, and the ChatLevelLimit getter loads it on first
        /// access. The lowest accepted value is 1 or 6, so once loaded the cached value never
        /// returns to zero.
        /// </summary>
        private int chatLevelLimit = 0;
        #endregion
        /// <summary>
        /// Runtime-only: this class neither loads nor saves it.
        /// </summary>
        public bool ForceMainPanelToPhoneMode = false;  //是否强制主界面按手机模式处理
        #region 音乐 音效
        /// <summary>
        /// Sound and music on/off states persist as 1/0 ints under these keys, and volumes persist
        /// as floats.
        /// </summary>
        public const string KEYWORD_SOUND_STATE = "game_sound_state";
        public const string KEYWORD_SOUND_VOLUME = "game_sound_volume";
        public const string KEYWORD_MUSIC_STATE = "game_music_state";
        public const string KEYWORD_MUSIC_VOLUME = "game_music_volume";
        private bool sound_state = true;
        private float sound_volume = 0.5f; //音量统一按0-1.0
        private bool music_state = true;
        private float music_volume = 0.5f;
        #endregion
        #region boat Type
        public int BoatType = 0;
        #endregion
        
        #region Asset Support
        /// <summary>
        /// The asset-support flags here and the SuperBattleDebugMode flag below are runtime-only;
        /// nothing in this class persists them.
        /// </summary>
        public bool ShowObjIndex = false;
        public bool QuickAttack = false;
        public bool OpenAutoSaoDang = false;
        #endregion
        #region Battle Setting
        public bool SuperBattleDebugMode = false;
        /// <summary>
        /// Zero marks battleAlert as unloaded. The BattleAlert getter fills it on first read, and
        /// from then on it stays within 30 to 100.
        /// </summary>
        private int battleAlert = 0;
        /// <summary>
        /// LoadPlayerPrefs overwrites this. When no value is stored, it picks 80 or 0 from the
        /// screen's aspect ratio.
        /// </summary>
        private int marchDeviation = 0;
        /// <summary>
        /// Valid range is BattleEffectSettingLow to BattleEffectSettingMax, 0 to 2. The load
        /// default is 1.
        /// </summary>
        private int battleEffectSetting = 1;//减低战斗效果
        private bool battleOverview45 = true;
        private bool fullScreen = false;
        private bool simpleMarchStyle = true;
        private bool fightSceneLighting = true;
        private bool mainSceneFog = true;
        /// <summary>
        /// The battle display toggles from here through BattlePause, and EnableShowCityName below,
        /// are plain runtime flags that this class does not persist.
        /// </summary>
        public bool ShowBattleEffect = true;
        public bool ShowBattleFlag = true;
        public bool ShowBattleUI = true;
        public bool ShowBattleNameState = false;
        public bool EnableBattleCamera = false;
        public bool BattlePause = false;

        #endregion
        public bool EnableShowCityName = true;
        #region 行军路线偏移
        /// <summary>
        /// 行军路线偏移
        /// </summary>
        public int MarchDeviationLimit
        {
            get
            {
                // With MarchDeviationLow, this bounds the values MarchDeviation's setter accepts,
                // 0 to 100 inclusive.
                return 100;
            }
        }
        public int MarchDeviationLow
        {
            get
            {
                return 0;
            }
        }
        #endregion
        #region NotCloseChoArmyEnter
        public bool NotCloseChoArmyPanel
        {
            get { return notcloseChoArmyPanel; }
            set
            {
                // Setters compare with the cached field first, so reassigning the same value does
                // no storage write. Booleans are stored as 1 for true and 0 for false, and they
                // read back as true only when the stored int is exactly 1.
                if (value != notcloseChoArmyPanel)
                {
                    notcloseChoArmyPanel = value;
                    AidedService.SetInt(KeyNotCloseChooseArmyPanel, notcloseChoArmyPanel == true ? 1 : 0);
                }
            }
        }
        #endregion
        #region Show High Light Tile
        public bool ShowSmallArmyItem
        {
            get
            {
                // While the guide service exists and reports HasGuide, the getter answers false
                // without altering the saved preference. The saved choice applies again once
                // HasGuide turns false.
                GuideDataService guideData = API.DataService.Get<GuideDataService>();
                if (guideData != null && guideData.HasGuide())
                {
                    return false;
                }
                return _showSmallArmyItem;
            }
            set
            {
                if (value != _showSmallArmyItem)
                {
                    _showSmallArmyItem = value;
                    AidedService.SetInt(KeyShowSmallArmyItem, _showSmallArmyItem == true ? 1 : 0);
                }
            }
        }
        #endregion
        #region Auto Recruit When Load Amry
        public bool AutoRecruitWhenLoadArmy
        {
            get
            {
                // Same guide override as ShowSmallArmyItem: during a guide, auto-recruit reads as
                // off whatever the player saved.
                GuideDataService guideData = API.DataService.Get<GuideDataService>();
                if (guideData != null && guideData.HasGuide())
                {
                    return false;
                }
                return _AutoRecruitWhenLoadArmy;
            }
            set
            {
                if (value != _AutoRecruitWhenLoadArmy)
                {
                    _AutoRecruitWhenLoadArmy = value;
                    AidedService.SetInt(KeyAutoRecruitWhenLoadArmy, _AutoRecruitWhenLoadArmy == true ? 1 : 0);
                }
            }
        }
        #endregion
        //WorldScene Name
        public bool WorldSceneName
        {
            get
            {
                // When LaunchInfo.bGM is false, names are always reported as shown; the stored
                // toggle matters only when bGM is set.
                if (!LaunchInfo.bGM)
                {
                    return true;
                }
                return worldSceneName;
            }
            set
            {
                if(value != worldSceneName)                
                {
                    worldSceneName = value;
                    AidedService.SetInt(KeyWorldSceneName, worldSceneName == true ? 1 : 0);
                    // Tile names are refreshed right after the change. This also happens when bGM
                    // is false, where the getter keeps returning true.
                    API.CommonUI.UpdateTileName();
                }
            }
        }
        //Show DiscordFacebook
        public bool ShowDiscord
        {
            get
            {
                return showDiscord;
            }
            set
            {
                if(value != showDiscord)
                {
                    showDiscord = value;
                    AidedService.SetInt(KEYWORD_SHOW_DISCORD, showDiscord == true ? 1 : 0);
                    // The Discord/Facebook button is refreshed only if the UI service currently
                    // returns a MainPanelService instance.
                    MainPanelService mainPanelService = API.UIService.Get<MainPanelService>();
                    if(mainPanelService != null)
                    {
                        mainPanelService.UpdateDiscordFaceBookBtn();
                    }
                }
            }
        }
        //一键配置上阵
        public bool BatchLoadArmy
        {
            get
            {
                return batchLoadArmy;
            }
            set
            {
                if(value != batchLoadArmy)
                {
                    batchLoadArmy = value;
                    AidedService.SetInt(KeyBatchLoadArmyFormation, batchLoadArmy == true ? 1 : 0);
                }
            }
        }
        #region 音效
        public bool SoundState
        {
            get
            {
                return sound_state;
            }
            set
            {
                if (value != sound_state)
                {
                    sound_state = value;
                    // The sound system receives the new state before it is saved, so the change
                    // applies at once.
                    API.Sound.SetGameSFXActive(sound_state);
                    AidedService.SetInt(KEYWORD_SOUND_STATE, sound_state == true ? 1 : 0);
                }
            }
        }
        /// <summary>
        /// 音量统一按0-1.0
        /// </summary>
        public float SoundVolume
        {
            get
            {
                return sound_volume;
            }
            set
            {
                // The float comparison is exact, so any different value, however small the change,
                // is pushed to the sound system and saved.
                if (value != sound_volume)
                {
                    sound_volume = value;
                    API.Sound.SetGameSFXVolume(sound_volume);
                    AidedService.SetFloat(KEYWORD_SOUND_VOLUME, sound_volume);
                }
            }
        }
        #endregion
        #region 背景音乐
        public bool MusicState
        {
            get
            {
                return music_state;
            }
            set
            {
                if (value != music_state)
                {
                    music_state = value;
                    // Music on/off is applied to the sound system immediately, then saved as 1/0.
                    API.Sound.SetGameMusicActive(music_state);
                    AidedService.SetInt(KEYWORD_MUSIC_STATE, music_state == true ? 1 : 0);
                }
            }
        }
        /// <summary>
        /// 音量统一按0-1.0
        /// </summary>
        public float MusicVolume
        {
            get
            {
                return music_volume;
            }
            set
            {
                if (value != music_volume)
                {
                    music_volume = value;
                    API.Sound.SetGameMusicVolume(music_volume);
                    AidedService.SetFloat(KEYWORD_MUSIC_VOLUME, music_volume);
                }
            }
        }
        #endregion
        #region 聊天等级限制
        public int ChatLevelLimit
        {
            get
            {
                // Lazy load: the stored value defaults to ChatLevelLimitLow and is raised to it if
                // lower. For example, with bInternet false, Low is 6, so a stored 3 becomes 6.
                // Only the lower bound is enforced on this path.
                if (chatLevelLimit == 0)
                {
                    int l = AidedService.GetInt(KeyLevelLimit, ChatLevelLimitLow);
                    chatLevelLimit = l < ChatLevelLimitLow ? ChatLevelLimitLow : l;
                }
                return chatLevelLimit;
            }

            set
            {
                // Values outside ChatLevelLimitLow to ChatLevelLimitTop are dropped without
                // effect. Top comes from the current era's data, so the accepted range can shift
                // as the era changes. For example, with Low 6 and Top 20, 25 is dropped and 15 is
                // cached and saved.
                if(value >= ChatLevelLimitLow && value <= ChatLevelLimitTop)
                {
                    chatLevelLimit = value;
                    AidedService.SetInt(KeyLevelLimit, value);
                }   
            }
        }

        public int ChatLevelLimitLow
        {
            get
            {
                // The minimum chat level is 1 when LaunchInfo.bInternet is set and 6 otherwise. It
                // also serves as the load default and the floor on load.
                if (LaunchInfo.bInternet)
                {
                    return 1;
                }
                return 6;
            }
        }

        //出生迁城战报
        public int BattleAlertLimit
        {
            get
            {
                return 100;
            }
        }
        public int BattleAlertLow
        {
            get
            {
                return 30;
            }
        }
        public int BattleAlert
        {
            get
            {
                // The first read loads from storage with BattleAlertLimit as the default, then
                // clamps into BattleAlertLow to BattleAlertLimit. Nothing stored gives 100, a
                // stored 10 gives 30, and a stored 150 gives 100.
                if (battleAlert == 0)
                {
                    int l = AidedService.GetInt(KeyBattleAlert, BattleAlertLimit);
                    battleAlert = l < BattleAlertLow ? BattleAlertLow : l;
                    battleAlert = battleAlert > BattleAlertLimit ? BattleAlertLimit : battleAlert;
                }
                return battleAlert;
            }

            set
            {
                // Only values from 30 to 100 are accepted; any other value leaves both the cached
                // and the stored value unchanged.
                if(value >= BattleAlertLow && value <= BattleAlertLimit)
                {
                    battleAlert = value;
                    AidedService.SetInt(KeyBattleAlert, value);
                }
            }
        }
        public int MarchDeviation
        {
            get
            {
                return marchDeviation;
            }
            set
            {
                // Out-of-range values are dropped, but the main panel's army deviation refresh
                // below runs on every assignment, accepted or not.
                if(value >= MarchDeviationLow && value <= MarchDeviationLimit)
                {
                    AidedService.SetInt(KeyMarchDeviation, value);
                    marchDeviation = value;
                }
                MainPanelService mainPanelService = API.UIService.Get<MainPanelService>();
                if (mainPanelService != null)
                {
                    mainPanelService.UpdateArmyDeviation();
                }
            }
        }
        public int BattleEffectSettingLow
        {
            get
            {
                return 0;
            }
        }
        public int BattleEffectSettingMax
        {
            get
            {
                return 2;
            }
        }
        public int BattleEffectSetting
        {
            get
            {
                return battleEffectSetting;
            }
            set
            {
                // Values outside 0 to 2 are ignored. An accepted value is saved first and then
                // cached.
                if(value >= BattleEffectSettingLow && value <= BattleEffectSettingMax)
                {
                    AidedService.SetInt(KeyBattleEffectSetting, value);
                    battleEffectSetting = value;
                }
            }
        }
        public bool BattleOverview45
        {
            get
            {
                // Reads always report true. The setter still caches the player's choice and saves
                // it under KeyBattleOverview45.
                return true;
            }
            set
            {
                if (value != battleOverview45)
                {
                    battleOverview45 = value;
                    AidedService.SetInt(KeyBattleOverview45, battleOverview45 == true ? 1 : 0);
                }
            }
        }
        public bool FullScreen
        {
            get
            {
                return fullScreen;
            }
            set
            {
                if (value != fullScreen)
                {
                    fullScreen = value;
                    AidedService.SetInt(KeyFullScreen, fullScreen == true ? 1 : 0);
                }
            }
        }
        public bool SimpleMarchStyle
        {
            get
            {
                return simpleMarchStyle;
            }
            set
            {
                if(value != simpleMarchStyle)
                {
                    simpleMarchStyle = value;
                    AidedService.SetInt(KeyShowMarchStyle, simpleMarchStyle == true ? 1 : 0);
                }
            }
        }
        public bool FightSceneLighting
        {
            get
            {
                return fightSceneLighting;
            }
            set
            {
                if(value != fightSceneLighting)
                {
                    fightSceneLighting = value;
                    AidedService.SetInt(KeyFightSceneLighting, fightSceneLighting == true ? 1 : 0);
                }
            }
        }
        public bool MainSceneFog
        {
            get
            {
                return mainSceneFog;
            }
            set
            {
                if (value != mainSceneFog)
                {
                    mainSceneFog = value;
                    AidedService.SetInt(KeyMainSceneFog, mainSceneFog == true ? 1 : 0);
                }
            }
        }
        private bool showReportPreview = true;
        public bool ShowReportPreview
        {
            get
            {
                return showReportPreview;
            }
            set
            {
                if(value != showReportPreview)
                {
                    showReportPreview = value;
                    AidedService.SetInt(KeyShowReportPreview, showReportPreview == true ? 1 : 0);
                }
            }
        }

        // 显示提示面板主城建造队列
        private bool mainCityBuildQueue = true;
        /// <summary>
        /// The notice-panel toggles from here through AllianceMemberBeAttacked all default to on,
        /// both as field initializers and as load defaults, and each persists as 1/0 under its own
        /// key.
        /// </summary>
        public bool MainCityBuildQueue
        {
            get
            {
                return mainCityBuildQueue;
            }
            set
            {
                if (value != mainCityBuildQueue)
                {
                    mainCityBuildQueue = value;
                    AidedService.SetInt(KeyMainCityBuildQueue, mainCityBuildQueue == true ? 1 : 0);
                }
            }
        }

        // 显示提示面板雷神宴
        private bool officialLeiSure = true;
        public bool OfficialLeiSure
        {
            get
            {
                return officialLeiSure;
            }
            set
            {
                if (value != officialLeiSure)
                {
                    officialLeiSure = value;
                    AidedService.SetInt(KeyOfficialLeiSure, officialLeiSure == true ? 1 : 0);
                }
            }
        }

        // 显示提示面板联盟邮件
        private bool allianceEmail = true;
        public bool AllianceEmail
        {
            get
            {
                return allianceEmail;
            }
            set
            {
                if (value != allianceEmail)
                {
                    allianceEmail = value;
                    AidedService.SetInt(KeyAllianceEmail, allianceEmail == true ? 1 : 0);
                }
            }
        }

        // 显示提示面板城堡宝藏正在攻击
        private bool castleTreasureBeAttacking = true;
        public bool CastleTreasureBeAttacking
        {
            get
            {
                return castleTreasureBeAttacking;
            }
            set
            {
                if (value != castleTreasureBeAttacking)
                {
                    castleTreasureBeAttacking = value;
                    AidedService.SetInt(KeyCastleTreasureBeAttacking, castleTreasureBeAttacking == true ? 1 : 0);
                }
            }
        }

        // 显示提示面板主城副城被攻击
        private bool mainSubBuildBeAttacked = true;
        public bool MainSubBuildBeAttacked
        {
            get
            {
                return mainSubBuildBeAttacked;
            }
            set
            {
                if (value != mainSubBuildBeAttacked)
                {
                    mainSubBuildBeAttacked = value;
                    AidedService.SetInt(KeyMainSubBuildBeAttacked, mainSubBuildBeAttacked == true ? 1 : 0);
                }
            }
        }

        // 显示提示面板村庄码头渡轮被攻击
        private bool villiageDockFerryBeAttacked = true;
        public bool VilliageDockFerryBeAttacked
        {
            get
            {
                return villiageDockFerryBeAttacked;
            }
            set
            {
                if (value != villiageDockFerryBeAttacked)
                {
                    villiageDockFerryBeAttacked = value;
                    AidedService.SetInt(KeyVilliageDockFerryBeAttacked, villiageDockFerryBeAttacked == true ? 1 : 0);
                }
            }
        }

        // 显示提示面板领土被攻击
        private bool territoryBeAttacked = true;
        public bool TerritoryBeAttacked
        {
            get
            {
                return territoryBeAttacked;
            }
            set
            {
                if (value != territoryBeAttacked)
                {
                    territoryBeAttacked = value;
                    AidedService.SetInt(KeyTerritoryBeAttacked, territoryBeAttacked == true ? 1 : 0);
                }
            }
        }

        // 显示提示面板城堡被攻击
        private bool castleBeAttacked = true;
        public bool CastleBeAttacked
        {
            get
            {
                return castleBeAttacked;
            }
            set
            {
                if (value != castleBeAttacked)
                {
                    castleBeAttacked = value;
                    AidedService.SetInt(KeyCastleBeAttacked, castleBeAttacked == true ? 1 : 0);
                }
            }
        }

        // 显示提示面板联盟成员被攻击
        private bool allianceMemberBeAttacked = true;
        public bool AllianceMemberBeAttacked
        {
            get
            {
                return allianceMemberBeAttacked;
            }
            set
            {
                if (value != allianceMemberBeAttacked)
                {
                    allianceMemberBeAttacked = value;
                    AidedService.SetInt(KeyAllianceMemberBeAttacked, allianceMemberBeAttacked == true ? 1 : 0);
                }
            }
        }
        public const string KEYWORD_GRAPHIC_QUALITY = "game_graphic_quality";
        public int graphic_quality = 0;


        public const string KEYWORD_REGION_COLOR = "worldmap_region_color";
        #region 是否显示领土颜色
        private bool region_color = true;
        #endregion
        //消息提示开关
        public const string KEYWORD_NOTICE_MESSAGE = "receive_notice_message";
        private bool notice_message = true;

        public const string KEYWORD_VIEWDISTANCE_MESSAGE = "view_distance_message";
        /// <summary>
        /// viewdistance_message starts true but LoadPlayerPrefs sets it to false when nothing is
        /// stored, because its load default is 0.
        /// </summary>
        private bool viewdistance_message = true;
        public const string KEYWORD_INNERVIEWDISTANCE_MESSAGE = "view_inner_distance_message";
        /// <summary>
        /// Inner view distance defaults to on. LoadPlayerPrefs checks HasKey for it instead of
        /// relying on a GetInt default.
        /// </summary>
        private bool innerviewdistance_message = true;
        //客户端安装检测
        public const string KEYWORD_CLIENT_VERSION = "client_install_version";
        //客户端录制开关
        public const string KEYWORD_CLIENT_REC_SWITCH = "click_client_rec_switch";

        /// <summary>
        /// The recording switch is off by default and persists as 1/0 under
        /// KEYWORD_CLIENT_REC_SWITCH.
        /// </summary>
        private bool rec_switch = false;
        //客户端安装更新
        public void SetClientVersion(string installVersion)
        {
            // Writes through Helper.Sdk.Aided device storage instead of AidedService, which the
            // other settings use; GetClientVersion reads the same key back.
            Civilization.Core.Helpers.Helper.Sdk.Aided.SaveDataToDevice(KEYWORD_CLIENT_VERSION, installVersion, true);
        }

        public bool GetClientVersion(string installVersion)
        {
            // Returns true when the version saved on the device differs from installVersion. With
            // nothing saved the read yields "0", so any other version string reports a change.
            string ver = Civilization.Core.Helpers.Helper.Sdk.Aided.GetDataFromDevice(KEYWORD_CLIENT_VERSION, "0");
            return ver != installVersion;
        }
        private ArmyLightingEnum armyLighting = ArmyLightingEnum.Middle;
        public ArmyLightingEnum ArmyLighting
        {
            get
            {
                return armyLighting;
            }
            set
            {
                if (value != armyLighting)
                {
                    armyLighting = value;
                    // The enum is saved as its int value.
                    AidedService.SetInt(KeyArmyLighting, (int)armyLighting);
                    WorldViewService worldViewService = API.DataService.Get<WorldViewService>();
                    if (worldViewService != null)
                    {
                        // Close turns army lighting off in the world view, while Middle or High
                        // re-apply the view values. Nothing is applied when WorldViewService is
                        // unavailable, although the value is still saved.
                        if (value == ArmyLightingEnum.Close)
                        {
                            worldViewService.DisableArmyLighting();
                        }
                        else
                        {
                            worldViewService.UpdateViewValue();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Loaded from KeyOnLevelLimit with default on, and kept by the ChatLevelLimitOn setter.
        /// </summary>
        private bool chatLvLimitOn = true;
        public int ChatLevelLimitTop
        {   
            get
            {
                // The maximum chat level comes from the era-region data for the current age:
                // CurAgeId selects the entry, and its Level string is parsed to an int. If the
                // world trend service, the serializer or the entry is missing, 20 is used.
                WorldTrendDataService wData = API.DataService.Get<WorldTrendDataService>();
                var xmlSerializer = API.Serial.GetXmlSerializer<DEraRegionSer>(string.Empty);
                if (xmlSerializer != null && wData != null)
                {
                    int ageId = (int)wData.CurAgeId;
                    DEraRegionInfo info = xmlSerializer.GetEraRegionInfoByEra(ageId);
                    if(info != null)
                    {
                        return API.Tools.IntParse(info.Level);
                    }
                }
                return 20;
            }
        }
        public bool ChatLevelLimitOn
        {
            get
            {
                // Reads always report true. The setter still caches chatLvLimitOn and saves it.
                return true;
            }
            set
            {
                if (value != chatLvLimitOn)
                {
                    chatLvLimitOn = value;
                    AidedService.SetInt(KeyOnLevelLimit, chatLvLimitOn == true ? 1 : 0);
                }
            }
        }
        public GameGraphicQuality GraphicQuality
        {
            get
            {
                // graphic_quality is a public int that is cast to GameGraphicQuality on read.
                // LoadPlayerPrefs fills it with 2 when nothing is stored.
                return (GameGraphicQuality)graphic_quality;
            }
            set
            {
                int v = (int)value;
                if (graphic_quality != v)
                {
                    graphic_quality = v;
                    AidedService.SetInt(KEYWORD_GRAPHIC_QUALITY, graphic_quality);
                }
            }
        }
        public bool RegionColor
        {
            get
            {
                return region_color;
            }
            set
            {
                if (region_color != value)
                {
                    region_color = value;
                    // Pushes region-line visibility to all shaders as the global AreaLineVisible:
                    // 0.6 when region colours are on, 0 when off.
                    Shader.SetGlobalFloat("AreaLineVisible", region_color == true ? 0.6f : 0);
                    AidedService.SetInt(KEYWORD_REGION_COLOR, region_color == true ? 1 : 0);
                }
            }
        }
        public bool NoticeMessage
        {
            get
            {
                return notice_message;
            }
            set
            {
                if (notice_message != value)
                {
                    notice_message = value;
                    AidedService.SetInt(KEYWORD_NOTICE_MESSAGE, notice_message == true ? 1 : 0);
                }
            }
        }

        public bool ViewDistance
        {
            get { return viewdistance_message; }
            set
            {
                if(viewdistance_message!=value)
                {
                    viewdistance_message = value;
                    // Only persisted; unlike InnerViewDistance, this setter triggers no refresh or
                    // event.
                    AidedService.SetInt(KEYWORD_VIEWDISTANCE_MESSAGE, viewdistance_message ? 1 : 0);
                }
            }
        }

        public bool InnerViewDistance
        {
            get { return innerviewdistance_message; }
            set
            {
                if (innerviewdistance_message != value)
                {
                    innerviewdistance_message = value;
                    // Bounds are refreshed only while the main city scene state is running. The
                    // save and the event below happen in every case.
                    if (API.SceneService.StateRunning<MainCitySceneService>())//如果在主城里
                    {
                        MainCitySceneService sceService = API.SceneService.Get<MainCitySceneService>();
                        if (sceService != null)
                        {
                            sceService.FreshBounds();
                        }
                    }

                    AidedService.SetInt(KEYWORD_INNERVIEWDISTANCE_MESSAGE, innerviewdistance_message ? 1 : 0);
                    // The event carries a single bool, the new inner view distance value, in a
                    // fresh VarStore.
                    VarStore tmpvs = VarStore.CreateVarStore();
                    tmpvs.AddBool(innerviewdistance_message);
                    API.Event.Send(EventDefine.Reserved_Message_Define_4, tmpvs);
                }
            }
        }

        /// <summary>
        /// Method form of the ViewDistance getter; both return viewdistance_message.
        /// </summary>
        public bool GetViewDistance()
        {
            return viewdistance_message;
        }
        public bool RecSwitch
        {
            get { return rec_switch; }
            set
            {
                if (rec_switch != value)
                {
                    rec_switch = value;
                    AidedService.SetInt(KEYWORD_CLIENT_REC_SWITCH, rec_switch ? 1 : 0);
                }
            }
        }

        private int _showTalentLearnStyle = 0;
        public int ShowTalentLearnStyle
        {
            get { return _showTalentLearnStyle; }
            // Held only in memory; LoadPlayerPrefs and BackToLogin both reset it to 0.
            set
            {
                if (_showTalentLearnStyle != value)
                {
                    _showTalentLearnStyle = value;
                }
            }
        }
        #endregion
        #endregion
        #region 初始化
        /// <summary>
        /// Must run before the properties reflect saved values; until then every field holds its
        /// initializer.
        /// </summary>
        public void Init()
        {
            LoadPlayerPrefs();
        }
        #endregion
        #region 加载本地设置
        private void LoadPlayerPrefs()
        {
            // Each GetInt call's second argument is the default used when the key is absent; a
            // flag is true only when the result equals 1.
            _AutoRecruitWhenLoadArmy = (AidedService.GetInt(KeyAutoRecruitWhenLoadArmy, 0) == 1);
            _showSmallArmyItem = (AidedService.GetInt(KeyShowSmallArmyItem, 0) == 1);
            worldSceneName = (AidedService.GetInt(KeyWorldSceneName, 1) == 1);
            mainCityBuildQueue = (AidedService.GetInt(KeyMainCityBuildQueue, 1) == 1);
            officialLeiSure = (AidedService.GetInt(KeyOfficialLeiSure, 1) == 1);
            allianceEmail = (AidedService.GetInt(KeyAllianceEmail, 1) == 1);
            castleTreasureBeAttacking = (AidedService.GetInt(KeyCastleTreasureBeAttacking, 1) == 1);
            mainSubBuildBeAttacked = (AidedService.GetInt(KeyMainSubBuildBeAttacked, 1) == 1);
            villiageDockFerryBeAttacked = (AidedService.GetInt(KeyVilliageDockFerryBeAttacked, 1) == 1);
            territoryBeAttacked = (AidedService.GetInt(KeyTerritoryBeAttacked, 1) == 1);
            castleBeAttacked = (AidedService.GetInt(KeyCastleBeAttacked, 1) == 1);
            allianceMemberBeAttacked = (AidedService.GetInt(KeyAllianceMemberBeAttacked, 1) == 1);
            batchLoadArmy = (AidedService.GetInt(KeyBatchLoadArmyFormation, 0) == 1);
            battleEffectSetting = AidedService.GetInt(KeyBattleEffectSetting, 1);
            showDiscord = (AidedService.GetInt(KEYWORD_SHOW_DISCORD, 1) == 1);
            notcloseChoArmyPanel = (AidedService.GetInt(KeyNotCloseChooseArmyPanel, 0) == 1);
            showReportPreview = (AidedService.GetInt(KeyShowReportPreview, 1) == 1);
            sound_state = (1 == AidedService.GetInt(KEYWORD_SOUND_STATE, 1));
            // Volumes fall back to the current field value, 0.5, when absent.
            sound_volume = AidedService.GetFloat(KEYWORD_SOUND_VOLUME, sound_volume);
            music_state = (1 == AidedService.GetInt(KEYWORD_MUSIC_STATE, 1));
            music_volume = AidedService.GetFloat(KEYWORD_MUSIC_VOLUME, music_volume);
            graphic_quality = AidedService.GetInt(KEYWORD_GRAPHIC_QUALITY, 2);
            region_color = 1 == AidedService.GetInt(KEYWORD_REGION_COLOR, 1);
            // -1 marks an absent key, and the fallback depends on aspect ratio. For example,
            // 2400x1080 gives about 2.22, which is above 2.0, so 80; 1920x1080 gives about 1.78,
            // so 0. The fallback is only cached, not written to storage.
            marchDeviation = AidedService.GetInt(KeyMarchDeviation, -1);
            if(marchDeviation == -1)
            {
                if ((float)Screen.width / (float)Screen.height > 2.0f)
                {
                    marchDeviation = 80;
                }
                else
                {
                    marchDeviation = 0;
                }
            }
            BattleEffectSetting = AidedService.GetInt(KeyBattleEffectSetting, 1);
            simpleMarchStyle = (AidedService.GetInt(KeyShowMarchStyle, 0) == 1);
            // The stored int is cast directly to ArmyLightingEnum, with Middle as the default.
            armyLighting = (ArmyLightingEnum)AidedService.GetInt(KeyArmyLighting, (int)ArmyLightingEnum.Middle);
            notice_message = 1 == AidedService.GetInt(KEYWORD_NOTICE_MESSAGE, 1);
            viewdistance_message = 1 == AidedService.GetInt(KEYWORD_VIEWDISTANCE_MESSAGE, 0);
            mainSceneFog = AidedService.GetInt(KeyMainSceneFog, 1) == 1;
            fightSceneLighting = AidedService.GetInt(KeyFightSceneLighting, 1) == 1;
            battleOverview45 = AidedService.GetInt(KeyBattleOverview45, 1) == 1;
            fullScreen = AidedService.GetInt(KeyFullScreen, 0) == 1;
            // An absent key means inner view distance is on. When the key exists, the 0 passed to
            // GetInt is never used.
            if (!AidedService.HasKey(KEYWORD_INNERVIEWDISTANCE_MESSAGE)) 
            {
                innerviewdistance_message = true;
            }
            else
            {
                innerviewdistance_message = 1 == AidedService.GetInt(KEYWORD_INNERVIEWDISTANCE_MESSAGE, 0);
            }
            rec_switch = AidedService.GetInt(KEYWORD_CLIENT_REC_SWITCH, 0) == 1;
            chatLvLimitOn = AidedService.GetInt(KeyOnLevelLimit, 1) == 1;
            _showTalentLearnStyle = 0;
            // Applies the loaded region colour state to the shader global, because RegionColor's
            // setter pushes it only when the value changes.
            Shader.SetGlobalFloat("AreaLineVisible", region_color == true ? 0.6f : 0);
        }
        #endregion
        #region 回退到登陆
        public void BackToLogin()
        {
            // The server state request passes an empty callback, so its result is not handled
            // here.
            ServerStateManager.GetInstance().RequestServerState(() =>
            {

            });
            // On WLS_SUCCESS the downloaded notice is stored in Config, and the billboard panel is
            // refreshed if the UI service returns one; other statuses are ignored.
            ConfigUpdater.LoadNoticeFile((_file, _status, _data, _vs) =>
            {
                if (_status == WebLoadStatus.WLS_SUCCESS)
                {
                    LogHelper.LogWarning("ConfigUpdater::OnNoticeLoadCompleted ", _file);
                    Config.SetServerNotice(_data);
                    BillboardPanelService billboardPanelService = API.UIService.Get<BillboardPanelService>();
                    if(billboardPanelService != null)
                    {
                        billboardPanelService.FreshPanel();
                    }
                }
            });

            API.Scene.GoBackLogin();

            // The property setter resets the talent learn style to 0 after the scene switch.
            ShowTalentLearnStyle = 0;
        }
        #endregion
        /// <summary>
        /// Does nothing; saved settings remain in storage.
        /// </summary>
        public void Destroy()
        {

        }
        /// <summary>
        /// Member order fixes the ints saved under KeyArmyLighting, Close 0, Middle 1 and High 2,
        /// so reordering the members changes what saved values mean.
        /// </summary>
        public enum ArmyLightingEnum
        {
            Close,
            Middle,
            High
        }
    }
}
